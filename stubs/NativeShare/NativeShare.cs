// Stand-in for the NativeShare plugin (the device's share sheet): there is no share target here, so a share
// is printed and goes nowhere.
using UnityEngine;

public class NativeShare
{
    /// <summary>Opens the share sheet for an app invite: printed, nothing is shared.</summary>
    public static void CGSendAppInvite(string subject, string text)
    {
        Debug.Log("[NativeShare stand-in] no share target; not shared: " + subject + " " + text);
    }
}
