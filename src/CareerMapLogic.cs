/*
 * Runs the career map screen as a state. Init first checks that quest data is ready, and if it is
 * not, shows an error popup whose OK button returns to "MainMenu". Otherwise it loads stage match
 * info, shows the map and its panels, and starts the intro music, which is switched to the loop
 * when the intro ends. Pressing a match stores the match in StageManager and opens the pre-level
 * panel, loading its prefab the first time. That panel's Play button leads, after a transition and
 * short waits, to the "Single Player" state. DeInit removes the handlers and hides every shown
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using GameSparks.Core;
using GameSparks.Api.Responses;
using SelneRa.UI;
using SelneRa.Gameplay;
using SelneRa.SoccerHeroes;
using Firebase;
using Firebase.Messaging;
using GameSparks.Api.Requests;

public class CareerMapLogic : StateBase
{
    public CareerMapPanel careerMapPanel;
    public UICareerHud _CareerMapHud;
    public PreLevelPanel _PreLevelUI;
    public int _FocusCount;
    public AudioClip _MainMenuIntro;
    public AudioClip _MainMenuLoop;
    public CareerMap _CareerMap;
    public bool[] stageCompletion = new bool[5];
    /// <summary>
    /// True only when a QuestManager exists and reports its quest data ready. Init checks this
    /// before doing any other setup.
    /// </summary>
    private bool pCanEnterCareerMode
    {
        get
        {
            return QuestManager.Instance != null && QuestManager.Instance.pIsQuestDataReady;
        }
    }

    /// <summary>
    /// Play is hooked here only when the pre-level panel is already assigned. A panel loaded at
    /// runtime is hooked in OnPreLevelUILoaded instead.
    /// </summary>
    public void Start()
    {
        PostMatchLogic.CelebrationTime += HearCelebration;
        _FocusCount = 0;

        if (_PreLevelUI != null)
        {
            _PreLevelUI.OnPlayPressed += HandleOnPlayPressed;
        }
    }

    /// <summary>
    /// Subscribed at the end of a successful Init. It cancels any popup still shown once the
    /// machine moves to a state other than "Career Map".
    /// </summary>
    private void HandleOnStateChange()
    {
        if (GuiManager.Instance != null && GuiManager.Instance.popupPanel.isShown && fsm.current.name != "Career Map")
            GuiManager.Instance.popupPanel.CancelPanel();
    }

    private void OnApplicationFocus(bool inFocus)
    {
        if (inFocus)
        {
            // When there is no sale promo item this is -1, which the > 0 test below turns into
            // "never reset". For example, with 3, the 3rd, 6th and 9th focus gains clear
            // _SalePromoShown.
            int adLaunchCount = (SalePromoManager.pSalePromoItem != null ? SalePromoManager.pSalePromoItem.LaunchSessionsToShowSalePromo : -1);
            ++_FocusCount;
            if (adLaunchCount > 0 && _FocusCount % adLaunchCount == 0 && careerMapPanel != null) careerMapPanel._SalePromoShown = false;
        }
    }

    /// <summary>
    /// Stops repeated match presses from starting a second prefab load while one is pending. It is
    /// cleared on a load error or when the panel finishes tweening out.
    /// </summary>
    private bool mIsLoadingPreLevelUI = false;
    private void HandleOnTweenOutComplete()
    {
        mIsLoadingPreLevelUI = false;
    }

    /// <summary>
    /// With a GuiManager, the transition panel is shown and its delay is waited out first. LoadGame
    /// then waits another 0.3 s before hiding the cursor and switching state.
    /// </summary>
    private void HandleOnPlayPressed()
    {
        if (GuiManager.Instance != null)
        {
            GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
            StartCoroutine(HandleOnTweenInComplete(GuiManager.Instance._TransitionDeay));
        }
        else
        {
            StartCoroutine(HandleOnTweenInComplete(0f));
        }
    }

    IEnumerator HandleOnTweenInComplete(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        StartCoroutine(LoadGame());
    }

    IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(0.3f);
        UiLoadingCursor.Show(false);
        fsm.ChangeState("Single Player");
    }

    /// <summary>
    /// On the error path nothing is subscribed. DeInit's removals are then no-ops, because removing
    /// a handler that was never added does nothing for C# events.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        if (!pCanEnterCareerMode)
        {
            ShowErrorMessage();
            return;
        }

        FriendManager.pCanShowNotification = true;
        SelneRa.AudioController.OnAudioClipSoundEvent += OnAudioClipSoundEvent;
        GuiSingleton<UiMainMenu>.Instance.Hide(true);
        _CareerMap.gameObject.SetActive(true);

        Data.Instance.Save();

        PlayerModelAligner.Instance.SetPositionMode(PositionMode.Home);
        // Sets StageManager.CurrentStageMatchInfo from the database's stage data before the panel
        // is shown.
        HandleMatchInfo(PlayerIOManager.Database.GetStageData());

        careerMapPanel.Show(true);
        _CareerMapHud.Show(true);

        if (!SelneRa.AudioController.MusicMuted)
        {
            AudioController.MusicVolume = _CareerMap.pAudioManager._MainMenuBGVolume;
            // The intro is started only if neither track is already playing, so music carries on
            // across a return to this state.
            if (!AudioController.IsPlayingMusic(_MainMenuIntro) && !AudioController.IsPlayingMusic(_MainMenuLoop))
            {
                AudioController.PlayMusic(_MainMenuIntro, "MainMenu", false, 1f);
            }
        }
        _CareerMap.Init();

        fsm.OnStateChange += HandleOnStateChange;
    }

    protected override void DeInit()
    {
        SelneRa.AudioController.OnAudioClipSoundEvent -= OnAudioClipSoundEvent;

        base.DeInit();

        _CareerMap.gameObject.SetActive(false);
        _CareerMap.DeInit();
        fsm.OnStateChange -= HandleOnStateChange;
        HideUI();
    }

    public void HearCelebration(Stage celebrationStage)
    {
    }

    /// <summary>
    /// Chains the two tracks: when the intro's End event arrives, the loop is played with true
    /// where the intro was played with false.
    /// </summary>
    void OnAudioClipSoundEvent(AudioClip clip, SelneRa.SoundEvent inEvent)
    {
        if (inEvent == SelneRa.SoundEvent.End && clip == _MainMenuIntro)
        {
            AudioController.PlayMusic(_MainMenuLoop, "MainMenu", true, 1f);
        }
    }

    /// <summary>
    /// The match fields are set on every press. Nothing more happens when pShowPreLevelUI is false,
    /// or when a load is still pending.
    /// </summary>
    public void OnMatchButtonPressed(int id)
    {
        StageManager.currentMatch = id;
        StageManager.CurrentMatchType = MatchData.Type.Career;
        StageManager.shouldIntroduceStage = true;
        if (CareerMapPanel.pShowPreLevelUI && _PreLevelUI == null && !mIsLoadingPreLevelUI)
        {
            mIsLoadingPreLevelUI = true;
            ResourceManager.Load("prelevelpanel/Panel - PreLevelUI", OnPreLevelUILoaded, ResourceManager.ResourceType.Object);
        }
        else if (CareerMapPanel.pShowPreLevelUI && _PreLevelUI != null)
        {
            InitPreLevelPanel();
        }
    }

    void InitPreLevelPanel()
    {
        if (_PreLevelUI != null && !_PreLevelUI.isShown)
        {
            _PreLevelUI.Show(true);
        }
    }
    /// <summary>
    /// On COMPLETE, the prefab copy is parented under "[UI]/Anchor/StatePanels" with its local
    /// position and scale reset. Both panel events are then hooked before it is shown. Later
    /// presses take the non-null branch of OnMatchButtonPressed.
    /// </summary>
    void OnPreLevelUILoaded(SelneRa.ResourceEvent inEvent, string inUrl, System.Object inObj, System.Object inData)
    {
        if (inEvent.Equals(SelneRa.ResourceEvent.COMPLETE))
        {
            GameObject _prelevelUpanel = (GameObject)GameObject.Instantiate((GameObject)inObj);
            GameObject _statepanels = GameObject.Find("[UI]/Anchor/StatePanels");
            _prelevelUpanel.transform.parent = _statepanels.transform;
            _prelevelUpanel.transform.localPosition = Vector3.zero;
            _prelevelUpanel.transform.localScale = Vector3.one;
            _PreLevelUI = _prelevelUpanel.GetComponent<PreLevelPanel>();
            _PreLevelUI.OnPlayPressed += HandleOnPlayPressed;
            _PreLevelUI.OnTweenOutComplete += HandleOnTweenOutComplete;
            InitPreLevelPanel();
        }
        else if (inEvent.Equals(SelneRa.ResourceEvent.ERROR))
        {
            mIsLoadingPreLevelUI = false;
        }
    }


    void HandleMatchInfo(MatchInfo[] matches)
    {
        StageManager.CurrentStageMatchInfo = matches;
        careerMapPanel.Show(true);
    }

    void HandleMatchSocialInfo(MatchSocialInfo[] matchSocialInfoArray)
    {

    }

    void ShowErrorMessage()
    {



        GuiManager.Instance.popupPanel.ShowPanel(Localization.Get("webservice_failed"),
                                                 Localization.Get("ok"),
                                                 OnOkayClicked, string.Empty, null, false, false, true,
                                                 null, false, Localization.Get("error_title"));
    }

    void OnOkayClicked()
    {
        BullyFSM.pInstance.ChangeState("MainMenu");
    }

    /// <summary>
    /// Before hiding, activePanels is pruned in place of null entries, inactive objects and panels
    /// that are not shown.
    /// </summary>
    public void HideUI()
    {
        _CareerMapHud.Hide(true);
        CareerMap.HideMap();
        careerMapPanel.Hide(true);

        if (_PreLevelUI != null)
        {
            _PreLevelUI.Hide(true);
        }

        List<GuiPanel> activeObject = GuiPanel.activePanels;
        activeObject.RemoveAll(p => p == null || !p.gameObject.activeInHierarchy || !p.isShown);
        // A copy is walked because Hide takes the panel out of activePanels.
        new List<GuiPanel>(activeObject).ForEach(p =>
        {
            p.Hide(true);
        });
    }

}
