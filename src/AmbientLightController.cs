/*
 * Drives the sun, moon, ambient colour and fog from the time controller's day/night value. Each
 * tick reads timeController.dayNightValue, rescales it with v * 2 - 1, and recomputes target
 * values. FixedUpdate then eases the real lights and RenderSettings toward those targets and picks
 * which light casts shadows. Start applies the targets at once, so the scene opens already
 * matching the time of day. Targets are recomputed only while timeController.shouldPassTime is
 * true; otherwise they keep their last values.
 */
using Mirror;
using UnityEngine;

public class AmbientLightController : NetworkBehaviour, CanTick
{
    #region Variables

    [Header("Ambient lighting")]
    [SerializeField]
    private float lightingLerpRate = 5;

    [SerializeField]
    private float maxSunIntensity = 1f,
        maxSunShadowStrength = 1f, 

        maxMoonIntensity = 0.0025f, 
        maxMoonShadowStrength = 0.25f;

    [SerializeField]
    private Game game;

    [SerializeField]
    private TimeController timeController;

    [SerializeField]
    private Light sunLight,
        moonLight;

    [SerializeField]
    private Color ambientLightColorDay,
        ambientLightColorNight;

    [Header("Fog")]
    [SerializeField]
    private float fogLerpRate = 5;

    [SerializeField]
    private float fogStartDistanceDay = 10,
        fogStartDistanceNight;

    [SerializeField]
    private float fogEndDistanceDay = 80,
        fogEndDistanceNight = 40;

    [SerializeField]
    private Color ambientFogColorDay,
        ambientFogColorNight;

    /// <summary>
    /// Targets are serialized so they can be watched in the inspector, but every tick that passes
    /// time overwrites them.
    /// </summary>
    [Header("Current target values")]
    [SerializeField]
    private float targetSunIntensity;

    [SerializeField]
    private float targetMoonIntensity, 
        targetSunShadowStrength, 
        targetMoonShadowStrength, 
        targetFogStartDistance, 
        targetFogEndDistance;

    [SerializeField]
    private Color targetAmbientLightColor,
        targetAmbientFogColor;

    /// <summary>
    /// fullDayNightValue is the rescaled value: its positive side drives the sun and its negative
    /// side drives the moon.
    /// </summary>
    private float dayNightValue, 
        fullDayNightValue;

    private GameObject currentShadowPriority;
    #endregion

    #region Built-in methods
    void Start()
    {
        dayNightValue = timeController.dayNightValue;
        // Example: dayNightValue 0 gives -1, 0.5 gives 0 and 1 gives 1.
        fullDayNightValue = dayNightValue * 2 - 1;   

        // Passing true writes the targets straight to the lights, so there is no fade from the
        // scene's saved values on the first frames.
        CalculateAmbientLighting(true);
        CalculateFogDistance(true);

        // currentShadowPriority starts null, so this first call always hands shadows to one of the
        // two lights.
        UpdateShadowPriority();
    }

    void Update()
    {
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Called through the CanTick interface rather than by Unity. It only refreshes the targets;
    /// the lights move in FixedUpdate.
    /// </summary>
    void CanTick.TickUpdate()
    {
        dayNightValue = timeController.dayNightValue;
        fullDayNightValue = dayNightValue * 2 - 1;

        CalculateAmbientLighting();
        CalculateFogDistance();
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate is the fixed step. With rate 5 and a 0.02 step, each call
    /// closes 10% of the remaining gap.
    /// </summary>
    void FixedUpdate()
    {
        LerpLighting();
        LerpFogDistance();

        UpdateShadowPriority();
    }

    private void CalculateAmbientLighting(bool updateImmediately = false)
    {
        if (timeController.shouldPassTime)
        {
            // Sun and moon targets mirror each other. At fullDayNightValue 0.5 with the defaults,
            // the sun target is 0.5 and the moon target is -0.00125.
            targetSunIntensity = fullDayNightValue * maxSunIntensity;
            targetMoonIntensity = -fullDayNightValue * maxMoonIntensity;
            targetSunShadowStrength = fullDayNightValue * maxSunShadowStrength;
            targetMoonShadowStrength = -fullDayNightValue * maxMoonShadowStrength;
            // Colours blend on the raw dayNightValue, which has a floor of 0.01, so full night
            // colour is never quite reached. At 0.5 the colour is halfway between night and day.
            targetAmbientLightColor = ambientLightColorNight + Mathf.Max(dayNightValue, 0.01f) * (ambientLightColorDay - ambientLightColorNight);
            targetAmbientFogColor = ambientFogColorNight + Mathf.Max(dayNightValue, 0.01f) * (ambientFogColorDay - ambientFogColorNight);

            if (updateImmediately)
            {
                sunLight.intensity = targetSunIntensity;
                sunLight.shadowStrength = targetSunShadowStrength;
                moonLight.intensity = targetMoonIntensity;
                moonLight.shadowStrength = targetMoonShadowStrength;
                RenderSettings.ambientLight = targetAmbientLightColor;
                RenderSettings.fogColor = targetAmbientFogColor;
            }
        }
    }

    private void CalculateFogDistance(bool updateImmediately = false)
    {
        if (timeController.shouldPassTime)
        {
            // With the defaults at dayNightValue 0.5, fog start is 0 + 0.5 * 10 = 5 and fog end is
            // 40 + 0.5 * 40 = 60.
            targetFogStartDistance = fogStartDistanceNight + Mathf.Max(dayNightValue, 0.01f) * (fogStartDistanceDay - fogStartDistanceNight);
            targetFogEndDistance = fogEndDistanceNight + Mathf.Max(dayNightValue, 0.01f) * (fogEndDistanceDay - fogEndDistanceNight);

            if (updateImmediately)
            {
                RenderSettings.fogStartDistance = targetFogStartDistance;
                RenderSettings.fogEndDistance = targetFogEndDistance;
            }
        }
    }

    /// <summary>
    /// Each value moves a fraction lightingLerpRate * deltaTime toward its target, so changes fade
    /// in over several steps instead of jumping.
    /// </summary>
    private void LerpLighting()
    {
        sunLight.intensity = Mathf.Lerp(sunLight.intensity, targetSunIntensity, lightingLerpRate * Time.deltaTime);
        sunLight.shadowStrength = Mathf.Lerp(sunLight.shadowStrength, targetSunShadowStrength, lightingLerpRate * Time.deltaTime);
        moonLight.intensity = Mathf.Lerp(moonLight.intensity, targetMoonIntensity, lightingLerpRate * Time.deltaTime);
        moonLight.shadowStrength = Mathf.Lerp(moonLight.shadowStrength, targetMoonShadowStrength, lightingLerpRate * Time.deltaTime);
        RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, targetAmbientLightColor, lightingLerpRate * Time.deltaTime);
        RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, targetAmbientFogColor, lightingLerpRate * Time.deltaTime);
    }

    private void LerpFogDistance()
    {
        RenderSettings.fogStartDistance = Mathf.Lerp(RenderSettings.fogStartDistance, targetFogStartDistance, fogLerpRate * Time.deltaTime);
        RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, targetFogEndDistance, fogLerpRate * Time.deltaTime);
    }

    /// <summary>
    /// The shadow settings are rewritten only when the owner changes, which currentShadowPriority
    /// tracks. Any sun intensity above zero gives the sun soft shadows; zero or below hands them to
    /// the moon.
    /// </summary>
    private void UpdateShadowPriority()
    {
        if (sunLight.intensity > 0 && currentShadowPriority != sunLight.gameObject)
        {
            moonLight.shadows = LightShadows.None;
            sunLight.shadows = LightShadows.Soft;
            currentShadowPriority = sunLight.gameObject;
        }
        else if (sunLight.intensity <= 0 && currentShadowPriority != moonLight.gameObject)
        {
            sunLight.shadows = LightShadows.None;
            moonLight.shadows = LightShadows.Soft;
            currentShadowPriority = moonLight.gameObject;
        }
    }
    #endregion
}
