using UnityEngine;
using System;

public class VaultSlot : MonoBehaviour
{
    public UILabel title;
    public UILabel description;
    public UISprite videoFrame;
    public UISprite playVideoIcon;
    public UISprite videoLockedIcon;
    public string videoPath = string.Empty;
    public int id;

    /// <summary>
    /// Reference to how data of this instance.
    /// </summary>
    private VaultData _vaultData;

    /// <summary>
    /// Locked status
    /// </summary>
    private bool _locked;

    /// <summary>
    /// Gets or sets the _locked.
    /// </summary>
    /// <value>If true, locked.</value>
    public bool locked
    {
        get
        {
            return _locked;
        }
        private set
        {
            ToggleLock(value);
        }
    }

    /// <summary>
    /// Occurs when on press.
    /// </summary>
    public event Action<VaultData> OnPress;

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick += (GameObject obj) =>
        {
            // OnPress is invoked without a null check, and before SetData it gets null.
            OnPress(_vaultData);
        };
    }

    /// <summary>
    /// Assign data to this instance. The passed data will later be unlocked.
    /// </summary>
    public void SetData(VaultData data)
    {
        _vaultData = data;
        // This subscription is never removed, and calling SetData twice with the same data
        // subscribes UpdateUI twice.
        _vaultData.OnDataChanged += UpdateUI; 
        UpdateUI();
    }

    void UpdateUI()
    {
        title.text = _vaultData.title;
        description.text = _vaultData.description;
        videoPath = _vaultData.videoPath;
        id = _vaultData.id;
        locked = _vaultData.locked;
        // The thumbnail is chosen by a zero-based id shown with two digits and starting at 1. For
        // example, id 0 gives "Vault_Thumb_01".
        videoFrame.spriteName = "Vault_Thumb_" + (id + 1).ToString("00");
    }

    /// <summary>
    /// Toggles icon display and adjust back color(alpha of parent widget from parent widget) based on \a lockValue.
    /// </summary>
    /// <param name="lockValue">If set to <c>true</c> lock value.</param>
    public void ToggleLock(bool lockValue)
	{
		_locked = lockValue;
		// A locked slot is grayed out and shows the lock icon in place of the play icon.
		videoFrame.color = !_locked ? Color.white : Color.gray;
        playVideoIcon.gameObject.SetActive(!_locked);
        videoLockedIcon.gameObject.SetActive(_locked);
    }
}
