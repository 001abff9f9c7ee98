using UnityEngine;
using System;

public class PurchaseConfirmationPanel : GuiPanel
{
    /// <summary>
    /// The okay button.
    /// </summary>
    public GameObject btnOkay;

    /// <summary>
    /// The cancel button.
    /// </summary>
    public GameObject btnCancel;

    /// <summary>
    /// The okay cost label.
    /// </summary>
    public UILabel lblOkayText;

    /// <summary>
    /// The item name label.
    /// </summary>
    public UILabel lblItemName;

    #region Private Vars
    private Action _okCallback;

    private Action _cancelCallback;

    private int _yOffset;
    #endregion

    void Start()
    {
        UIEventListener.Get(this.btnOkay).onClick += this.HandleBtnOkayOnClicked;
        UIEventListener.Get(this.btnCancel).onClick += this.HandleBtnCancelOnClicked;
    }

    public override void Update()
    {
        base.Update();
        // Escape acts as cancel, except while a tutorial is active.
        if (Input.GetKeyDown(KeyCode.Escape) && !Singleton<TutorialManager>.Instance.IsTutorialActive)
        {
            this.HandleBtnCancelOnClicked(null);
        }
    }

    /// <summary>
    /// Shows the panel.
    /// </summary>
    /// <param name="itemName">Item name.</param>
    /// <param name="cost">Cost.</param>
    /// <param name="okCallback">Ok callback.</param>
    /// <param name="cancelCallback">Cancel callback.</param>
    public void ShowPanel(string itemName, int cost, Action okCallback, Action cancelCallback, int yOffset = 0)
    {
        // The previous offset is undone before the new one is applied, so offsets do not add up
        // across repeated calls.
        ApplyYOffset(false);
        _yOffset = 0;
       
        Show();

        this._okCallback = okCallback;
        this._cancelCallback = cancelCallback;

        this.lblItemName.text = itemName;
        this.lblOkayText.text = cost.ToString();
        this._yOffset = yOffset;
        ApplyYOffset(true);
    }

    /// <summary>
    /// Handles the on clicked event of the btn okay.
    /// </summary>
    /// <param name="obj">Object.</param>
    private void HandleBtnOkayOnClicked(GameObject obj)
    {
        if (this._okCallback != null)
        {
            this._okCallback();
        }
        // The ok callback may already have hidden the panel, so it is only hidden if still shown.
        if (this.isShown)
        {
            this.Hide();
        }
    }

    /// <summary>
    /// Handles the on clicked event of the btn Close.
    /// </summary>
    /// <param name="obj">Object.</param>
    private void HandleBtnCancelOnClicked(GameObject obj)
    {
        Cancel();
    }

    /// <summary>
    /// Cancel this instance.
    /// </summary>
    public void Cancel()
    {
        // Cancel always hides the panel, whether or not a callback is set.
        if (this._cancelCallback != null)
        {
            this._cancelCallback();
        }
        this.Hide();
    }
    /// <summary>
    /// Applies the Y offset so that the panel appears slightly lower than usual
    /// so as to not obscure the more important information in an overlay above it
    /// </summary>
    /// <param name="apply">If set to <c>true</c> apply.</param>
    private void ApplyYOffset(bool apply)
    {
        Vector3 v = base.gameObject.transform.localPosition;

        if (apply)
        {
            v.y += _yOffset;
        }
        else
        {
            v.y -= _yOffset;
        }

        base.gameObject.transform.localPosition = v;
    }
}
