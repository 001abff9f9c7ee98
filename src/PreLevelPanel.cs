using System;
using UnityEngine;

/// <summary>
/// The panel shown before a career level (StageManager.currentMatch) starts, with the level's
/// number. Play reports OnPlayPressed and hides it; close only hides it.
/// </summary>
public class PreLevelPanel : GuiPanel
{
    public event Action OnPlayPressed;

    public UILabel _LevelLabel;

    protected override void OnShown()
    {
        base.OnShown();
        if (_LevelLabel != null && StageManager.Instance != null)
        {
            _LevelLabel.text = (StageManager.currentMatch + 1).ToString();
        }
    }

    /// <summary>Play button.</summary>
    public void OnClickPlay()
    {
        Hide(true);
        if (OnPlayPressed != null)
        {
            OnPlayPressed();
        }
    }

    /// <summary>Close button.</summary>
    public void OnClickClose()
    {
        Hide(true);
    }
}
