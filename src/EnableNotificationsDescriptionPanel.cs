using UnityEngine;

public class EnableNotificationsDescriptionPanel : GuiPanel
{
    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Close()
    {
        // Only hides the panel.
        Hide();
    }
}
