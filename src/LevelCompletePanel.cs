using UnityEngine;

/// <summary>
/// The panel shown over the pitch when a career level has been completed.
/// </summary>
public class LevelCompletePanel : GuiPanel
{
}
