/*
 * On the server, each tick nudges the synced wind direction by a small random step and then fires
 * a client RPC. On each client, that RPC pushes the wind and snow values into particle systems.
 * The SyncVar scale fields (windSpeed, snowEmissionRate, snowVelocityRate, windDirection) are the
 * shared state that the client-side setters read. Awake fills game before Start reads its
 * timeController.
 */
using UnityEngine;
using Mirror;
using UnityEngine.UI;

/// <summary>
/// A controller for the game weather
/// </summary>
public class WeatherController : NetworkBehaviour, CanTick {
    public Game game;
    TimeController timeController;

    // Weather controller properties
    public int defaultSnowEmission = 200;
    public float defaultWindSpeed = 2;
    public int defaultWindEmission = 2;
    public float maxWindSpeed = 20;
    public float maxSnowEmissionRate = 20;

    public float windVariation = 0.5f;
    public float windDirectionChangeRate = 0.1f;

    /// <summary>
    /// The scale of the wind, from `0.0` to `1.0`
    /// </summary>
    /// <returns></returns>
    [SyncVar] public float windSpeed = 1;

    /// <summary>
    /// The scale of the snow, from `0.0` to `1.0`
    /// </summary>
    /// <returns></returns>
    [SyncVar] public float snowEmissionRate = 1;

    /// <summary>
    /// The scale of the snow, from `0.0` to `1.0`
    /// </summary>
    /// <returns></returns>
    [SyncVar] public float snowVelocityRate = 0.5f;

    [SyncVar] public float windDirection; // In degrees
    public ParticleSystem snowFX;
    public ParticleSystem[] windFXList;

    private int weatherOffset;
    public float changeWeatherThreshold = 0.999f;
    public bool shouldChangeWeather = true;

    void Awake() {
        game = GetComponent<Game>();
    }

    void Start() {
        weatherOffset = UnityEngine.Random.Range(0, 10_000_000);
        timeController = game.timeController;
    }


    /// <summary>
    /// Runs once per game tick through CanTick. ServerCallback and the NetworkServer.active check
    /// both stop clients from calculating weather.
    /// </summary>
    [ServerCallback]
    void CanTick.TickUpdate()
    {
        // Server only
        if (!NetworkServer.active) { return; }

        // Calculate weather control properties
        CalculateWeather();

        // Update weather on clients
        UpdateWeather();
    }

    [ServerCallback]
    public void CalculateWeather() {
        // Server only
        if (!NetworkServer.active) { return; }

        // The range is scaled by 10000 and divided back, so a change rate of 0.1 gives a step
        // between -0.1 and 0.1 degrees per tick. The direction is never wrapped, but Cos, Sin and
        // Euler accept any angle.
        windDirection = windDirection + UnityEngine.Random.Range(-10000 * windDirectionChangeRate, 10000 * windDirectionChangeRate) / 10000;
    }

    /// <summary>
    /// Called on the server, this runs on clients, which then read their own synced copies of the
    /// scale fields.
    /// </summary>
    [ClientRpc]
    public void UpdateWeather() {
        // Change wind speed and direction
        SetWindVelocity();

        // Change snow particle effect
        SetSnowParticleMultiplier();
    }

    public void SetWindVelocity() {
        // Snow velocity
        float xWind = GetWindSpeedX();
        float zWind = GetWindSpeedZ();

        ParticleSystem.VelocityOverLifetimeModule snowVelModule = snowFX.GetComponent<ParticleSystem>().velocityOverLifetime;
        ParticleSystem.MinMaxCurve minMaxCurveAtRadomTwoConstantsX = snowVelModule.x;
        ParticleSystem.MinMaxCurve minMaxCurveAtRadomTwoConstantsZ = snowVelModule.z;

        // With the defaults, a direction of 0 gives xWind 2, so x velocity ranges from 2*0.5-0.5 =
        // 0.5 to 1.5.
        minMaxCurveAtRadomTwoConstantsX.constantMin = xWind * snowVelocityRate - windVariation;
        minMaxCurveAtRadomTwoConstantsX.constantMax = xWind * snowVelocityRate + windVariation;

        minMaxCurveAtRadomTwoConstantsZ.constantMin = zWind * snowVelocityRate - windVariation;
        minMaxCurveAtRadomTwoConstantsZ.constantMax = zWind * snowVelocityRate + windVariation;

        // MinMaxCurve is a struct copy, so the edited curves take effect only once they are
        // assigned back to the module.
        snowVelModule.x = minMaxCurveAtRadomTwoConstantsX;
        snowVelModule.z = minMaxCurveAtRadomTwoConstantsZ;

        // Wind
        foreach (ParticleSystem windFX in windFXList) {
            // Only the yaw follows windDirection; the effect's existing X and Z rotation are kept.
            windFX.transform.rotation = Quaternion.Euler(new Vector3(windFX.transform.rotation.eulerAngles.x, windDirection, windFX.transform.rotation.eulerAngles.z));

            ParticleSystem.EmissionModule windEmissionRate = windFX.emission;
            ParticleSystem.MinMaxCurve minMaxCurveAtRadomTwoConstants = windEmissionRate.rateOverTime;
            // With the defaults, this is 2*1 ± 0.5, so 1.5 to 2.5 particles per second.
            minMaxCurveAtRadomTwoConstants.constantMin = defaultWindEmission * windSpeed - windVariation;
            minMaxCurveAtRadomTwoConstants.constantMax = defaultWindEmission * windSpeed + windVariation;
            windEmissionRate.rateOverTime = minMaxCurveAtRadomTwoConstants;
        }
    }

    public void SetSnowParticleMultiplier() {
        // Snow FX
        var snowEmissionModule = snowFX.GetComponent<ParticleSystem>().emission;
        // Assigning a float sets a constant rate, 200*1 = 200 per second with the defaults.
        snowEmissionModule.rateOverTime = defaultSnowEmission * this.snowEmissionRate;
    }

    public float GetWindSpeedX() {
        return defaultWindSpeed * windSpeed * Mathf.Cos(windDirection * Mathf.Deg2Rad);
    }

    public float GetWindSpeedZ() {
        // Z is negated so that the vector matches Unity's clockwise yaw: at 90 degrees the wind is
        // (0, -2), where a +X axis points after that rotation.
        return -defaultWindSpeed * windSpeed * Mathf.Sin(windDirection * Mathf.Deg2Rad);
    }
}
