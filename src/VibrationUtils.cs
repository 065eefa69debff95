using UnityEngine;

/// <summary>
/// Device vibration feedback.
/// </summary>
public static class VibrationUtils
{
    public enum VibrationType
    {
        Medium,
        Strong
    }

    /// <summary>
    /// The device offers one vibration only, so every type uses it.
    /// </summary>
    public static void Vibrate(VibrationType type)
    {
        Handheld.Vibrate();
    }
}
