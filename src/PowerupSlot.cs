using UnityEngine;

/// <summary>
/// A power-up button of the match HUD: the power-up it activates and the free charges left.
/// </summary>
public class PowerupSlot : MonoBehaviour
{
    public PowerupType _PowerupType = PowerupType.Undefined;
    public CGWidget _CountWidget;
    public Collider _Collider;

    private bool mDisabled;

    public bool pIsDisabled
    {
        get { return mDisabled; }
    }

    /// <summary>
    /// Shows the free charges of the slot's power-up.
    /// </summary>
    public void UpdateSlot()
    {
        int count = 0;
        if (PowerupManager.Instance != null && PowerupManager.Instance.freePowerUps != null)
        {
            PowerupManager.Instance.freePowerUps.TryGetValue(_PowerupType, out count);
        }

        if (_CountWidget != null)
        {
            _CountWidget.SetText(count.ToString(), true);
        }
    }

    public void EnablePowerUpSlot()
    {
        mDisabled = false;
        if (_Collider != null)
            _Collider.enabled = true;
    }

    /// <summary>
    /// The slot's button (NGUI sends OnClick to the collider's object): the power-up is activated for
    /// the shot being lined up, free while the player holds charges of it, else at its current price.
    /// </summary>
    void OnClick()
    {
        if (mDisabled)
            return;

        int free = 0;
        int price = 0;
        PowerupManager.Instance.freePowerUps.TryGetValue(_PowerupType, out free);
        if (PowerupManager.Instance.powerupPrice != null)
            PowerupManager.Instance.powerupPrice.TryGetValue(_PowerupType, out price);
        PowerupManager.ActivatePowerup(_PowerupType, price, free > 0);
    }

    /// <summary>
    /// The slot takes no more presses (the ball is kicked, the match is over).
    /// </summary>
    public void DisablePowerUpSlot()
    {
        mDisabled = true;
        if (_Collider != null)
            _Collider.enabled = false;
    }
}
