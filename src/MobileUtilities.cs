using System;
using UnityEngine;

/// <summary>
/// Screen shapes that need their own layout, and the device's memory.
/// </summary>
public static class MobileUtilities
{
    /// <summary>
    /// A tall screen with a notch, as the iPhone X's (2436 x 1125, about 2.16 : 1).
    /// </summary>
    public static bool IsIPhoneX()
    {
        return GetAspectRatio() > 2.1f;
    }

    /// <summary>
    /// A 4 : 3 screen, as an iPad's.
    /// </summary>
    public static bool IsScreen3_4()
    {
        float aspect = GetAspectRatio();
        return aspect > 0f && aspect < 1.4f;
    }

    /// <summary>
    /// The memory of the device in MB.
    /// </summary>
    public static int GetSystemMemory()
    {
        return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    /// <summary>
    /// The long side over the short side of the screen (0 when the screen has no size).
    /// </summary>
    static float GetAspectRatio()
    {
        float width = Screen.width;
        float height = Screen.height;
        if (width <= 0f || height <= 0f)
            return 0f;
        return Mathf.Max(width, height) / Mathf.Min(width, height);
    }
}
