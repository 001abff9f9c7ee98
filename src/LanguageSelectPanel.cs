/*
 * Builds one button per language known to Localization and lets the player switch the game
 * language. Start creates the buttons and reorders their labels so the current language comes
 * first. It then indexes the buttons by label text in the buttons dictionary, which SelectLanguage
 * reads to highlight the chosen one. Selecting a language stores its code in PlayerPrefs and on
 * the player, switches Localization and notifies listeners.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Facebook.Unity;

using SelneRa;

public class LanguageSelectPanel : GuiPanel
{
    public UITable _Table;
    public LanguageButton buttonPrefab;
    public List<LanguageButton> buttonsList = new List<LanguageButton>();

    public Action OnLanguageChanged;
			
    private string mSelectedLanguage;

    Dictionary<string,LanguageButton> buttons = new Dictionary<string, LanguageButton>();

	public void Start()
	{
        init();

        sort();

        SelectLanguage(Localization.language);
	}

    private void OnEnable()
    {
        // Snapshot taken when the panel opens; Close compares against it so user details are sent
        // to the server only when the language actually changed.
        mSelectedLanguage = Localization.language;
    }

    void init() {
		foreach (string lang in Localization.knownLanguages.Keys)
        {
			LanguageButton btn = NGUITools.AddChild(_Table.gameObject, buttonPrefab.gameObject).GetComponent<LanguageButton>();
            ButtonCreated(btn, Localization.knownLanguages[lang].language);
        } 

        _Table.Reposition();
    }     

    void ButtonCreated(LanguageButton btn, string language)
    {
        btn.label.text = language;
        btn.languagePanel = this;

        buttonsList.Add(btn);

        btn.gameObject.SetActive(true);

    }    

    void sort() 
    {
        List<string> usernameList = new List<string>();
        for (int i = 0; i < buttonsList.Count; i++)
        {
            usernameList.Add(buttonsList[i].label.text);
        }

        string user = Localization.language;
        buttonsList[0].label.text = user;

        // Moves the remaining labels down one slot, skipping the current language. For example,
        // with labels A, B, C and B current, slot 1 gets A, and slot 2 skips B and gets C, giving
        // B, A, C.
        int itemIndex = 0;
        for (int i = 1; i < buttonsList.Count; i++)
        {
            if (usernameList[itemIndex] != user)
            {
                buttonsList[i].label.text = usernameList[itemIndex];
                itemIndex++;
                buttonsList[i].enabled = false;
            }
            else
            {
                buttonsList[i].label.text = usernameList[itemIndex + 1];
                itemIndex = itemIndex + 2;
                buttonsList[i].enabled = false;
            }
        }

        for (int i = 0; i < buttonsList.Count; i++)
        {
            // Keys are the reordered labels, so each key maps to the button that now shows that
            // language.
            buttons.Add(buttonsList[i].label.text, buttonsList[i]);
        }

        _Table.Reposition();
    }

    public void Close()
    {
        Hide(true);
              
        ResourceManager.Unload("languagepanel/Panel - SelectLanguage", false, true);

        if (!string.IsNullOrEmpty(mSelectedLanguage) && !mSelectedLanguage.Equals(Localization.language))
        {
            BRADADEX.WebService.GSUserData.ChangeUserDetails(null);               
        }
    }

	public void LanguageChanged(LanguageButton languageButton)
    {
        SelectLanguage(languageButton.label.text);
    }

    public void SelectLanguage(string language)
    {
        string languageCode = Utilities.GetLanguageCodeFor(language);
        PlayerPrefs.SetString("Language", languageCode);
        UserData.pPlayer.SetPlayerLanguage(languageCode);
        Localization.language = language;
        // Needs sort to have run, because the lookup uses the display name as the key.
        buttons[Localization.language].SetSelected(true);

        if (OnLanguageChanged != null)
        {
            OnLanguageChanged.Invoke();
        }

        SelneRa.Gameplay.Achievements.CGAchievementManager.OnAchievementConfigLoaded();    
    }
}
