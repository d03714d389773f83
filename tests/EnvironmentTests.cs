/*
 * Runs frames on a scene from Scene.Build and checks the day and night clock, the sun and moon,
 * fog, and the wind with the particles it drives. Parallel test runs are turned off for the
 * assembly because the engine stubs keep objects, input and render settings in static members that
 * all tests share.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EnvironmentTests
{
    [Fact]
    public void GameTicksTheTimeOfDayEachFrame()
    {
        Scene scene = Scene.Build();
        scene.time.daySpeed = 2;

        Engine.Frame(50);

        // Ticks advance by daySpeed each frame, so 50 frames at 2 add 100 to the scene's starting
        // 2500. Within the day half, 0 to 5000, a value of 2600 gives a sine just under 1.
        Assert.Equal(2600, scene.time.ticks);
        Assert.True(scene.time.isDay);
        Assert.Equal(0.5f + Mathf.Pow(Mathf.Sin(2600 * Mathf.PI / 5000), 0.6f) / 2, scene.time.dayNightValue, 4);
        Assert.True(Quaternion.Angle(scene.lights.transform.rotation, Quaternion.Euler(scene.time.targetLightAngle, -30, 0)) < 5);
        scene.time.dayCount = 3;
        // A cycle is 10000 ticks, so setting dayCount to 3 keeps the time within the day: 3 ×
        // 10000 + 2600.
        Assert.Equal(32600, scene.time.ticks);
        Assert.Equal(3, scene.time.dayCount);
    }

    [Fact]
    public void AdvanceStopsAtTheNextHalfCycleBoundary()
    {
        Scene scene = Scene.Build();
        // From 4998, a step of 3 would cross 5000, so the frame stops on that boundary, where
        // night begins. The following frame then moves by nightSpeed, 4.
        Scene.Set(scene.time, "currentTicks", 4998f);
        scene.time.daySpeed = 3;
        scene.time.nightSpeed = 4;
        Engine.Frame();
        Assert.Equal(5000, scene.time.ticks);
        Assert.True(scene.time.isNight);
        Engine.Frame();
        Assert.Equal(5004, scene.time.ticks);

        Scene.Set(scene.time, "currentTicks", 9998f);
        Engine.Frame();
        Assert.Equal(10000, scene.time.ticks);
        Assert.True(scene.time.isDay);
        Assert.Equal(1, scene.time.dayCount);
    }

    [Fact]
    public void AmbientLightAndFogFollowTheDayNightValue()
    {
        Scene scene = Scene.Build();
        Light moon = GameObject.Find("Moon").GetComponent<Light>();
        Engine.Frame();
        Assert.Equal(1, scene.sun.intensity, 3);
        Assert.Equal(80, RenderSettings.fogEndDistance, 1);
        Assert.Equal(LightShadows.Soft, scene.sun.shadows);

        Scene.Set(scene.time, "currentTicks", 7500f);
        Engine.Frame(150);

        Assert.True(scene.time.isNight);
        Assert.Equal(-1, scene.sun.intensity, 2);
        Assert.Equal(0.0025f, moon.intensity, 3);
        Assert.Equal(40, RenderSettings.fogEndDistance, 0);
        Assert.Equal(LightShadows.None, scene.sun.shadows);
        Assert.Equal(LightShadows.Soft, moon.shadows);
    }

    [Fact]
    public void WindWalksBoundedAndDrivesTheParticles()
    {
        Scene scene = Scene.Build();
        for (int i = 0; i < 50; i++)
        {
            float before = scene.weather.windDirection;
            Engine.Frame();
            Assert.InRange(scene.weather.windDirection - before, -0.1f, 0.1f);
        }

        float direction = scene.weather.windDirection, xWind = 2 * Mathf.Cos(direction * Mathf.Deg2Rad);
        // For a direction of 0, xWind is 2, which gives the snow an x minimum of 0.5 and a z
        // maximum of 0.5.
        Assert.Equal(xWind * 0.5f - 0.5f, scene.snow.velocityOverLifetime.x.constantMin, 4);
        Assert.Equal(0.5f - Mathf.Sin(direction * Mathf.Deg2Rad), scene.snow.velocityOverLifetime.z.constantMax, 4);
        Assert.Equal(Mathf.Repeat(direction, 360), scene.wind.transform.rotation.eulerAngles.y, 2);
        Assert.Equal(2.5f, scene.wind.emission.rateOverTime.constantMax);
        Assert.Equal(200, scene.snow.emission.rateOverTime.constantMax);
    }
}
