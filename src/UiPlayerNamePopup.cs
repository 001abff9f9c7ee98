/*
 * Shows the display-name popup. It loads its prefab asynchronously and changes its text depending
 * on whether the first name change has already been done. The name is checked locally for a
 * minimum length, then sent to the server. On success it updates the local player, starts the bot
 * tutorial the first time, and tells both the ISetter that opened it and the static event
 * listeners.
 */
using UnityEngine;
using BRADADEX.WebService;
using System;
using SelneRa;
using Newtonsoft.Json;
using SelneRa.Gameplay;
using SelneRa.Gameplay.Achievements;

public class UiPlayerNamePopup : GuiPanel
{
 
  
    [SerializeField]
    UIInput mName;
    [SerializeField]
    CGWidget mInvalidTextObject;

    [SerializeField]
    CGWidget mDescription;
    [SerializeField]
    GameObject                  mCloseButton;
    [SerializeField]
    UILabel                     mLblDescription;
    [SerializeField]
    UILabel mLblDescriptionBig;
    [SerializeField]
    GameObject                  mRonaldo;

    /// <summary>
    /// Fired after every successful rename, after any ISetter has been told.
    /// </summary>
    public static Action<string> OnPlayerNameChanged;
    ISetter mSetter;

    public static void ShowUi()
    {
        ShowUi(null);
    }

    public static void ShowUi(ISetter setter)
    {
        UiLoadingCursor.Show(true);
        // The setter travels as load user data, so OnPopUpLoaded can attach it to the new
        // instance.
        ResourceManager.Load("profile/Panel - Playername", OnPopUpLoaded, ResourceManager.ResourceType.Object, setter);
    }

    

    static void OnPopUpLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData) //Prefab Loading Callback
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            UiPlayerNamePopup obj = Utilities.Instantiate<UiPlayerNamePopup>(inObject, "playerNamePanel", GuiManager.Instance._StatePanels.transform);

            if(inUserData is ISetter)
            {
                obj.mSetter = inUserData as ISetter;
            }

            // Until the name-change tutorial is complete, a larger first-time prompt with its
            // character is shown. After that, a smaller description is shown instead.
            if (!TutorialManager.Instance.IsTutorialComplete("PlayerNameChange"))
            {
                obj.mLblDescriptionBig.text = Localization.Get("What_Your_Name");
                obj.mRonaldo.SetActive(true);
                obj.mLblDescriptionBig.gameObject.SetActive(true);
                obj.mLblDescription.gameObject.SetActive(false);

            }
            else
            {
                obj.mLblDescription.text= Localization.Get("know_Your_Name");
                obj.mRonaldo.SetActive(false);
                obj.mLblDescriptionBig.gameObject.SetActive(false);
                obj.mLblDescription.gameObject.SetActive(true);
            }
            obj.Show(true);
        }
        // The cursor is cleared even when loading fails, and in that case no popup appears.
        UiLoadingCursor.Show(false);
    }

    public void OnNameChange(string inText)
    {
        mName.value = inText;
    }

    protected override void OnShown()
    {
        base.OnShown();
        // When canChangeDisplayName is null, the close button is removed and the description
        // sprite is made fully transparent, so the popup can only be left by entering a valid
        // name.
        if (UserData.pPlayer.canChangeDisplayName != null)
		{
            mDescription.SetText(Localization.Get("Change_name"));
        }
        else
        {
            mCloseButton.SetActive(false);
            mDescription._Sprite.color = new Color(0, 0, 0, 0);
        }
        
    }

    public void OnOKClicked()
    {
        // The minimum length comes from CommonData and defaults to 2. For example, "A" is rejected
        // and "Al" is sent to the server.
        if (!string.IsNullOrEmpty(mName.value) && mName.value.Length >= CommonData.GetInt("MinLettersForDisplayName",2))
        {
            GSUserData.SetNewDisplayName(mName.value, OnNameChangedSuccessfully);
            UserNotifyManager.pInstance.DisableShowiningPopup();
        }
        else
        {
            mInvalidTextObject.SetText(Localization.Get("invalidName"));
            mInvalidTextObject.gameObject.SetActive(true);
            mInvalidTextObject.GetComponent<Animator>().SetTrigger("In");
        }
    }

    void OnNameChangedSuccessfully(bool success)
    {
        if (success)
        {
            UserData.pPlayer.SetDisplayName(mName.value);
            // This first-time branch runs only once, because the tutorial is marked complete
            // before the bot tutorial is started.
            if (!TutorialManager.Instance.IsTutorialComplete("PlayerNameChange")) // make sure we trigger this only once
            {
                Data.Persistent.MarkTutorialComplete("PlayerNameChange", false);
                TutorialMatchManager.Instance.SubscribeForEvents();

                TutorialManager.Instance.StartTutorial("TutorialvsBot", false);
            }

            if(mSetter != null)
            {
                mSetter.Set(mName.value);
            }

            if (OnPlayerNameChanged != null)
            {
                OnPlayerNameChanged(mName.value);
            }
            Hide(true);
        }
        else
        {
            // A server rejection shows the same message as a local validation failure.
            mInvalidTextObject.SetText(Localization.Get("invalidName"));
            mInvalidTextObject.gameObject.SetActive(true);
            mInvalidTextObject.GetComponent<Animator>().SetTrigger("In");
        }
    }

    public void OnCancelClicked()
    {
       Hide(true);
    }

}
