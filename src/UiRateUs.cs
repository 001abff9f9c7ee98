using System;
using UnityEngine;

/// <summary>
/// The "rate us" panel the career map shows from a set level on. Either button hides it; the rate
/// button reports OnRateUs, the close button OnClose.
/// </summary>
public class UiRateUs : GuiPanel
{
    public event Action OnRateUs;
    public event Action OnClose;

    /// <summary>Rate button.</summary>
    public void OnClickRateUs()
    {
        Hide(true);
        if (OnRateUs != null)
        {
            OnRateUs();
        }
    }

    /// <summary>Close button.</summary>
    public void OnClickClose()
    {
        Hide(true);
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
