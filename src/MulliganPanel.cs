using System;
using UnityEngine;

/// <summary>
/// The retake (mulligan) button of the match HUD: slides in after a kick, tells its listener the
/// price when pressed, and is switched off when no retake is possible.
/// </summary>
public class MulliganPanel : MonoBehaviour
{
    public event Action<int> HandleMulliganOnPress;

    public int _Price;
    public CGWidget _PriceWidget;
    public Collider _Button;

    [NonSerialized]
    public bool mulliganShown;

    public void AnimateMulliganIn()
    {
        mulliganShown = true;
        gameObject.SetActive(true);
        if (_Button != null)
            _Button.enabled = true;
        UpdateUI();
    }

    public void AnimateMulliganOut()
    {
        mulliganShown = false;
        gameObject.SetActive(false);
    }

    public void DisableMulligan()
    {
        if (_Button != null)
            _Button.enabled = false;
    }

    /// <summary>
    /// Shows the retake's price (free while free retakes are left).
    /// </summary>
    public void UpdateUI()
    {
        int free = 0;
        if (PowerupManager.Instance != null && PowerupManager.Instance.freePowerUps != null)
        {
            PowerupManager.Instance.freePowerUps.TryGetValue(PowerupType.Retake, out free);
        }

        if (_PriceWidget != null)
        {
            _PriceWidget.SetText(free > 0 ? free.ToString() : _Price.ToString(), true);
        }
    }

    /// <summary>
    /// The button's click handler.
    /// </summary>
    public void OnClick()
    {
        if (HandleMulliganOnPress != null)
            HandleMulliganOnPress(_Price);
    }
}
