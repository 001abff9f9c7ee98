/*
 * Shows terms with optional accept and cancel buttons. Start wires both buttons and three link
 * labels to handlers, and the link handlers open fixed web pages through Application.OpenURL.
 * ShowEula decides whether the buttons appear and stores a callback that runs only on accept.
 */
using UnityEngine;

public class EulaPanel : GuiPanel
{
    public GameObject agreeButton;
    public GameObject cancelButton;

    System.Action _successAction;

    public UILabel tosLink;
    public UILabel competitionLink;
    public UILabel privacyLink;

    void Start()
    {
        UIEventListener.Get(agreeButton).onClick                                += OnAgree;
        UIEventListener.Get(cancelButton).onClick                               += OnCancel;
        UIEventListener.Get(tosLink.gameObject).onClick                         += OnTosClicked;
        UIEventListener.Get(competitionLink.gameObject).onClick                 += OnCompetitionTerms;
        UIEventListener.Get(privacyLink.gameObject).onClick                     += OnPrivacyPolicy;

    }

    public void ShowEula(bool showButtons = false, System.Action successAction = null)
    {
        agreeButton.SetActive(showButtons);
        cancelButton.SetActive(showButtons);
        // A later ShowEula replaces the stored callback; cancelling does not clear it.
        _successAction                                                          = successAction;
        Show();
    }
    void OnAgree(GameObject go)
    {
        Hide();

        if(_successAction != null)
        {
            _successAction();
            // Cleared after it runs, so the callback fires once per ShowEula.
            _successAction                                                      = null;
        }
       
        // Buttons are hidden after either choice, so a later ShowEula with the default false shows
        // a read-only view.
        agreeButton.SetActive(false);
        cancelButton.SetActive(false);
    }

    void OnCancel(GameObject go)
    {
        Hide();
        agreeButton.SetActive(false);
        cancelButton.SetActive(false);
    }

    void OnTosClicked(GameObject go)
    {
        Application.OpenURL("http://www.footballstarapp.example/app/terms-of-service/");
    }

    void OnCompetitionTerms(GameObject go)
    {
        Application.OpenURL("http://www.footballstarapp.example/app/competition-terms/");
    }

    void OnPrivacyPolicy(GameObject go)
    {
        Application.OpenURL("http://www.footballstarapp.example/app/privacy-policy/");
    }
}
