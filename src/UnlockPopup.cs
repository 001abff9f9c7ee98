using UnityEngine;
using System;

public class UnlockPopup : MonoBehaviour {

    public UIButton yesButton, noButton;
    /// <summary>
    /// Used in OnUnlock event to determine which vault item should be unlocked.
    /// </summary>
    private VaultData focused;

    /// <summary>
    /// Occurs when vault passes video unlock condition and consumes hard currencies.
    /// </summary>
    public event Action<VaultData> OnUnlock;

    void Awake()
    {
        UIEventListener.Get(yesButton.gameObject).onClick += (GameObject g) =>
        {
            // OnUnlock has no null check, so a listener must be attached before yes is clicked.
            OnUnlock(focused);
            gameObject.SetActive(false);
        };

        UIEventListener.Get(noButton.gameObject).onClick += (GameObject g) =>
        {
            gameObject.SetActive(false);
        };
    }

    /// <summary>
    /// The popup is activated before focused is set. Both happen in this call, so a click always
    /// sees the new data.
    /// </summary>
    public void Open(VaultData vaultData)
    {
        gameObject.SetActive(true);
        focused = vaultData;
    }
}
