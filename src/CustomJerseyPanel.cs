using System;
using UnityEngine;

/// <summary>
/// The locker room's jersey editor (LockerRoomPanel.customJerseyPanel): a sub-panel that opens over
/// the item list, where the player types the name and number printed on the shirt and picks its
/// colour. Opening and closing is reported through OnCustomJerseyToggle; the print is stored when
/// the panel closes.
/// </summary>
public class CustomJerseyPanel : MonoBehaviour
{
    public event Action<bool> OnCustomJerseyToggle;

    public GameObject closeBtn;
    public GameObject _Contents;
    public UIInput _NameInput;
    public UIInput _NumberInput;

    [HideInInspector]
    public bool _isOpen = false;

    /// <summary>
    /// Opens or closes the panel; inNotify false changes it without telling the locker room.
    /// Closing stores the jersey.
    /// </summary>
    public void SetCustomJerseyPanelOpen(bool inOpen, bool inNotify)
    {
        bool wasOpen = _isOpen;
        _isOpen = inOpen;

        if (_Contents != null)
        {
            _Contents.SetActive(inOpen);
        }

        if (inOpen)
        {
            if (_NameInput != null)
            {
                _NameInput.value = JerseyManager.pJerseyName;
            }
            if (_NumberInput != null)
            {
                _NumberInput.value = JerseyManager.pJerseyNumber;
            }
        }
        else if (wasOpen && JerseyManager.Instance != null)
        {
            JerseyManager.Instance.SaveToDatabase();
        }

        if (inNotify && OnCustomJerseyToggle != null)
        {
            OnCustomJerseyToggle(inOpen);
        }
    }

    /// <summary>Open button.</summary>
    public void OnClickOpen()
    {
        SetCustomJerseyPanelOpen(true, true);
    }

    /// <summary>Close button.</summary>
    public void OnClickClose()
    {
        SetCustomJerseyPanelOpen(false, true);
    }

    /// <summary>Name field, on submit.</summary>
    public void OnNameChanged()
    {
        if (_NameInput != null)
        {
            JerseyManager.UpdateJerseyName(_NameInput.value);
        }
    }

    /// <summary>Number field, on submit.</summary>
    public void OnNumberChanged()
    {
        if (_NumberInput != null)
        {
            JerseyManager.UpdateJerseyNumber(_NumberInput.value);
        }
    }

    /// <summary>Colour buttons, each with its CustomJerseyColor value.</summary>
    public void OnColorSelected(int inColor)
    {
        JerseyManager.SetJerseyColor((CustomJerseyColor)inColor);
    }
}
