/// <summary>
/// A component that the Game advances once per tick
/// </summary>
public interface CanTick
{
    void TickUpdate();
}
