using UnityEngine;

// Class derived from GuiPanel for use where there is no panel implemented, or don't need additional methods
public class GenericGuiPanel : GuiPanel
{
    /// <summary>
    /// Leaves the base OnShown unused, so isShown is never set here and the panel never moves under
    /// the iPhone X scaler.
    /// </summary>
    protected override void OnShown()
    {
    }
}
