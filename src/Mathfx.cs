using UnityEngine;

/// <summary>
/// Easing functions, usable as an Interpolator.
/// </summary>
public static class Mathfx
{
    /// <summary>Eases in and out: slow at both ends.</summary>
    public static Vector3 Hermite(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, value * value * (3f - 2f * value));
    }
}
