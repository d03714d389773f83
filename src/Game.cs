using UnityEngine;

/// <summary>
/// Holds the world, the local player and the time, and ticks every CanTick on its object
/// </summary>
public class Game : MonoBehaviour
{
    public World world;
    public Player player;
    public TimeController timeController;

    void FixedUpdate()
    {
        foreach (CanTick tickable in GetComponents<CanTick>())
        {
            tickable.TickUpdate();
        }
    }
}
