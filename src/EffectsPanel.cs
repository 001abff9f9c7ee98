/*
 * Keeps at most one of two effect objects visible: each Show method activates its own object and
 * deactivates the other, and hiding the panel deactivates both. Every reference is null-checked,
 * so either one may be left unassigned.
 */
using UnityEngine;

public class EffectsPanel : GuiPanel
{
    #region Fields

    #region Public Fields
    public GameObject               _LevelWon;
    public GameObject             _UnlockGate;

    #endregion

    #endregion

    #region Unity Methods

    protected override void OnHidden()
    {
        base.OnHidden();

        if (_LevelWon != null)
        {
            _LevelWon.SetActive(false);
        }

        if (_UnlockGate != null)
        {
            _UnlockGate.SetActive(false);
        }
    }
    public void ShowLevelWonEffects()
    {
        if (_LevelWon != null)
        {
            _LevelWon.SetActive(true);
        }

        if (_UnlockGate != null)
        {
            _UnlockGate.SetActive(false);
        }
    }

    public void ShowUnlockGateEffects()
    {
        if (_LevelWon != null)
        {
            _LevelWon.SetActive(false);
        }

        if (_UnlockGate != null)
        {
            _UnlockGate.SetActive(true);
        }
    }


    #endregion
}
