using UnityEngine;

/// <summary>
/// Vibrates the device. There is no device here: the request is logged.
/// </summary>
public static class Vibration
{
    public static void Vibrate(long inMilliseconds)
    {
        Debug.Log("Vibration::Vibrate " + inMilliseconds + " ms");
    }
}
