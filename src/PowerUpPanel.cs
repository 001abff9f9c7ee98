using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The power-up panel of the match HUD: its slots, opened and closed with the match.
/// </summary>
public class PowerUpPanel : MonoBehaviour
{
    public List<PowerupSlot> _PowerUpSlots = new List<PowerupSlot>();
    public UITweener _OpenTween;

    private bool mOpen;

    public bool pIsOpen
    {
        get { return mOpen; }
    }

    public void TogglePowerupPanelOpen(bool inOpen)
    {
        mOpen = inOpen;
        if (_OpenTween != null)
        {
            _OpenTween.Play(inOpen);
        }
        if (inOpen)
        {
            UpdateAllPowerUpSlots();
        }
    }

    public void Hide(bool inHide)
    {
        gameObject.SetActive(!inHide);
    }

    public void UpdateAllPowerUpSlots()
    {
        foreach (PowerupSlot slot in _PowerUpSlots)
        {
            if (slot != null)
            {
                slot.EnablePowerUpSlot();
                slot.UpdateSlot();
            }
        }
    }

    /// <summary>
    /// Shows the charges left after a power-up was used.
    /// </summary>
    public void UpdatePowerUpSlot()
    {
        foreach (PowerupSlot slot in _PowerUpSlots)
        {
            if (slot != null)
                slot.UpdateSlot();
        }
    }

    public void DisablePowerUpSlot()
    {
        foreach (PowerupSlot slot in _PowerUpSlots)
        {
            if (slot != null)
                slot.DisablePowerUpSlot();
        }
    }
}
