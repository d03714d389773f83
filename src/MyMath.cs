using UnityEngine;

public static class MyMath
{
    /// <summary>
    /// Modulo whose result takes the sign of the divisor, so it is in [0, m) for m > 0
    /// </summary>
    public static float FixedMod(float a, float m)
    {
        return a - m * Mathf.Floor(a / m);
    }
}
