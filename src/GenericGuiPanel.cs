using UnityEngine;

// Class derived from GuiPanel for use where there is no panel implemented, or don't need additional methods
public class GenericGuiPanel : GuiPanel
{
    protected override void OnShown()
    {
        base.OnShown();
    }
}
