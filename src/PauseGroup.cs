/*
 * Singleton pause menu. When shown, it copies the audio mute flags into two toggles and writes
 * them back when the toggles are clicked. Exit goes through a confirmation popup whose answers
 * raise the static OnQuit or OnResume actions. It also opens and closes an exit panel, which
 * collapses when the player presses outside it.
 */
using SelneRa;
using System;
using UnityEngine;

public class PauseGroup : GuiSingleton<PauseGroup>
{
    public GameObject 	_BackContent;
    public UIToggle     _MusicToggle;
    public UIToggle     _SFXToggle;
    
    public static Action OnQuit;
    public static Action OnResume;
    
    /// <summary>
    /// True while _BackContent is shown. ToggleBackContent flips it, and Update reads it to decide
    /// whether outside presses are checked.
    /// </summary>
    public bool mIsExitContentOn;
    
    public override void Update()
    {
        base.Update();
        
        // The press position is converted to world space with the UI camera and tested against the
        // panel's absolute widget bounds on x and y. Any press outside those bounds collapses the
        // panel.
        if (Input.GetMouseButtonDown(0) && mIsExitContentOn)
        {
            Bounds contentBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_BackContent.transform);
            Vector3 pressPos = Input.mousePosition; 
            pressPos = UICamera.currentCamera.ScreenToWorldPoint(pressPos);
            
            if (pressPos.x < contentBounds.min.x || pressPos.x > contentBounds.max.x ||
                pressPos.y < contentBounds.min.y || pressPos.y > contentBounds.max.y)
            {
                ToggleBackContent();
            }
        }
    }   
    public static void ShowPause()
    {
        PauseGroup.Instance.Show();
    }
    
    public void ToggleBackContent()
    {
        mIsExitContentOn = !mIsExitContentOn;
        _BackContent.SetActive(mIsExitContentOn);
        // The back button is visible exactly when the exit content is hidden, so only one of the
        // two is ever active.
        _BackButton.gameObject.SetActive(!mIsExitContentOn);
    }
    
    public void OnExitClicked()
    {
        GuiManager.Instance.popupPanel.ShowPanel("quit_confirmation", "yes", OnQuitMatch, "cancel", OnResumeMatch, true, false, true, null,
                                                       false, "exit_tournament_title");
    }

    public void OnMusicClicked()
    {
        AudioController.MusicMuted = _MusicToggle.value;
    }

    public void OnSoundClicked()
    {
        AudioController.SoundMuted = _SFXToggle.value;
    }
    
    void OnQuitMatch()
    {
        // Either static action may have no listener, so each is checked for null before it is
        // invoked.
        if (OnQuit != null)
            OnQuit();
    }
    
    void OnResumeMatch()
    {
        if (OnResume != null)
            OnResume();
    }
    
    protected override void OnShown()
    {
        base.OnShown();
        // A toggle's value means "muted", so a checked toggle matches a muted channel in both
        // directions.
        _MusicToggle.value = AudioController.MusicMuted;
        _SFXToggle.value = AudioController.SoundMuted;
    }
}
