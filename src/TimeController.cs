using UnityEngine;
using Mirror;

/// <summary>
/// Controls the passage of ticks
/// to the actual daily time
/// </summary>
public class TimeController : NetworkBehaviour, CanTick {
    public Game game;

    /// <summary>
    /// Ticks in game days
    /// </summary>
    /// <returns></returns>
    [SyncVar]
    public readonly int ticksInCycle = 10_000;
    [SerializeField] private float lightRotationLerpRate = 2.5f;

    public float daySpeed = 1f;
    public float nightSpeed = 1f;
    [SerializeField] private float lightAngleY = -30f;
    [SerializeField] private float lightAngleZ = 0f;
    [SerializeField] private static float dayStarts = 0f;
    [SerializeField] private static float nightStarts = 0.5f;

    [SerializeField]
    [SyncVar] private float currentTicks = 25f * 100;

    public GameObject lightsParent;
    [SyncVar] public float targetLightAngle;
    public bool shouldPassTime = true;

    void Awake() {
        game = GetComponent<Game>();
    }

    void Start() {
        // Calculate initial sun light rotation
        CalculateSunLightRotation(true);
    }

    [ServerCallback]
    void Update() {
        // Server only
        if (!NetworkServer.active) { return; }
    }

    [ServerCallback]
    void CanTick.TickUpdate()
    {
        // Server only
        if (!NetworkServer.active) { return; }

        // Advance time using ticks
        AdvanceTime();

        // Calculate world angle
        CalculateSunLightRotation();
    }

    void FixedUpdate() {
        LerpSunLightRotation();
    }

    /// <summary>
    /// Get current tick time relative to the ticks in a cycle
    /// </summary>
    /// <returns></returns>
    public int GetTime() {
        return ticks % ticksInCycle;
    }

    /// <summary>
    /// The current ticks
    /// </summary>
    /// <returns></returns>
    public int ticks {
        // The stored tick count is fractional so that speeds below 1 still build up across ticks.
        get => Mathf.FloorToInt(currentTicks);
        private set => currentTicks = value;
    }

    public float dayNightValue {
        get {
            // Gives 0.5 at the start and middle of the cycle, rising toward 1 during the first
            // half and falling toward 0 during the second; the 0.6 power flattens the peaks.
            return (GetTime() <= ticksInCycle / 2f ? 1 : -1) * Mathf.Pow(Mathf.Abs(Mathf.Sin(GetTime() * Mathf.PI / (ticksInCycle / 2f))), 0.6f) / 2 + 0.5f;
        }
    }


    /// <summary>
    /// Day covers the first half of the cycle with the static bounds 0 and 0.5, so isNight is the
    /// second half.
    /// </summary>
    public bool isDay { get => GetTime() >= ticksInCycle * dayStarts && GetTime() < ticksInCycle * nightStarts; }
    public bool isNight { get => !isDay; }

    public int dayCount {
        // Integer division floors, so day 0 covers ticks 0 to 9999 with the default cycle.
        get => ticks / ticksInCycle;
        // Keeps the time within the current day while replacing the day count; negative counts
        // become day 0.
        set => ticks = Mathf.Max(value, 0) * ticksInCycle + (ticks % ticksInCycle);
    }

    public int currentPhase {
        // The index of the current half-cycle, so at 4999 ticks the phase is 0 and the next clamp
        // boundary is 5000.
        get => Mathf.FloorToInt(ticks / (ticksInCycle / 2f));
    }


    public void AdvanceTime() {
        if (shouldPassTime) {
            // Clamps the advance at the next half-cycle boundary, so a tick never skips past a
            // day/night change; with 10000 ticks and speed 3 at 4998, time stops at 5000 before
            // the next phase.
            currentTicks = Mathf.Min((currentPhase + 1) * (ticksInCycle / 2f), currentTicks + (isDay ? daySpeed : nightSpeed));
        }
    }

    void CalculateSunLightRotation(bool updateImmediately = false) {
        if (shouldPassTime) {
            float x = GetTime();
            float c = ticksInCycle;

            // Card points [(1/4, 0), (1/2, 90), (3/4, 180), (1, -90)]
            targetLightAngle = MyMath.FixedMod(65.53076f * Mathf.Atan(((MyMath.FixedMod(x + c / 4, c / 2)) - c / 4) / (c / 20)) + 180 * Mathf.Floor(MyMath.FixedMod(x + c / 4, c) / (c / 2)), 360);

            // Update lights
            if (updateImmediately) {
                // Only the X angle is snapped here; the lerp then moves Y and Z toward the
                // serialized angles.
                lightsParent.transform.rotation = Quaternion.Euler(new Vector3(targetLightAngle, lightsParent.transform.rotation.eulerAngles.y, lightsParent.transform.rotation.eulerAngles.z));
            }
        }
    }

    void LerpSunLightRotation() {
        // Update lights
        Quaternion targetAngle = Quaternion.Euler(new Vector3(targetLightAngle, lightAngleY, lightAngleZ));
        // Scales by frame time, so the sun eases toward the target rather than jumping with each
        // server tick.
        lightsParent.transform.rotation = Quaternion.Lerp(lightsParent.transform.rotation, targetAngle, lightRotationLerpRate * Time.deltaTime);
    }
}
