using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TimeTests
{
    [Fact]
    public void GameTicksTheTimeOfDayEachFrame()
    {
        Engine.Clear();
        NetworkServer.connections.Clear();
        NetworkServer.connections[0] = new NetworkConnectionToClient(0);
        NetworkServer.active = true;
        GameObject lights = new GameObject("Lights");
        GameObject gameObject = new GameObject("Game");
        gameObject.SetActive(false);
        Game game = gameObject.AddComponent<Game>();
        gameObject.AddComponent<NetworkIdentity>();
        TimeController time = gameObject.AddComponent<TimeController>();
        game.timeController = time;
        time.lightsParent = lights;
        time.daySpeed = 2;
        gameObject.SetActive(true);

        for (int i = 0; i < 50; i++) { Engine.Frame(); }

        Assert.Equal(2600, time.ticks);
        Assert.True(time.isDay);
        Assert.Equal(0.5f + Mathf.Pow(Mathf.Sin(2600 * Mathf.PI / 5000), 0.6f) / 2, time.dayNightValue, 4);
        Assert.True(Quaternion.Angle(lights.transform.rotation, Quaternion.Euler(time.targetLightAngle, -30, 0)) < 5);
        time.dayCount = 3;
        Assert.Equal(32600, time.ticks);
        Assert.Equal(3, time.dayCount);
    }
}
