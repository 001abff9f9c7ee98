using UnityEngine;

/// <summary>
/// One language of the language list. A click asks the panel to switch to the language named on
/// the label; SetSelected marks it (and unmarks the panel's other buttons).
/// </summary>
public class LanguageButton : MonoBehaviour
{
    public UILabel label;
    public GameObject _SelectedMark;

    [HideInInspector]
    public LanguageSelectPanel languagePanel;

    bool mSelected = false;

    public bool pIsSelected
    {
        get { return mSelected; }
    }

    void OnClick()
    {
        if (languagePanel != null)
        {
            languagePanel.LanguageChanged(this);
        }
    }

    public void SetSelected(bool inSelected)
    {
        mSelected = inSelected;
        if (_SelectedMark != null)
        {
            _SelectedMark.SetActive(inSelected);
        }

        if (inSelected && languagePanel != null)
        {
            for (int i = 0; i < languagePanel.buttonsList.Count; i++)
            {
                if (languagePanel.buttonsList[i] != null && languagePanel.buttonsList[i] != this)
                {
                    languagePanel.buttonsList[i].SetSelected(false);
                }
            }
        }
    }
}
