/*
 * Drives the startup and login state. On wake it registers listeners and subscribes to Firebase
 * messaging once the dependencies are available, trying a repair first if they are not. Start logs
 * in with Facebook user data when logged in and online, or straight from local public data
 * otherwise. Both paths go through Init(dict) and LogIn to OnLoginComplete, which sets
 * crash-report keys and either runs the avatar chain (player init, then outfit, then picture) or
 * goes directly to CheckForFirstLaunch. That method goes to "MainMenu" or starts the tutorial
 * match, and marks the WaitList ready. Update waits until the user is logged in and "mainscene" is
 * ready, then resets the ad counters.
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

public class HomeLogic : StateBase
{
    public GenericGuiPanel _LoginUI;

    public Mannequin mannequin;
    public AudioClip _MainMenuIntro;
    public AudioClip _MainMenuLoop;

    private bool mLevelReady = false;
    /// <summary>
    /// UserData key for the first-launch record, written once in CheckForFirstLaunch.
    /// </summary>
    private string mFirstLaunch = "FirstLaunch";

    /// <summary>
    /// Holds UnavailableOther until CheckDependencies is run in OnAwake.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    /// <summary>
    /// Raised near the end of OnLoginComplete, after the user is marked logged in and the data is
    /// saved.
    /// </summary>
    public static event Action OnUserLoggedOn;

    /********************************
     *    Unity Callback Functions    
     ********************************/

    protected override void OnAwake()
    {
        PlayerPrefs.SetInt("UserCreated", 1);

        UiMainMenu.AddListener(OnMainMenuShown);
        Debug.Log("HomeLogic Created : " + Time.realtimeSinceStartup);
		LevelInit.OnLevelReady += HandleOnLevelReady;
        
        SupportManager.Init<SHSupport>();
        SelneRa.Gameplay.Achievements.CGAchievementManager.Init();

        Debug.LogError("Fire base initializing");

        // If the dependencies are not available, FixDependenciesAsync runs and the status is
        // checked again in its continuation. The token and message handlers are attached only once
        // the status is Available, so a failed repair leaves push messaging unsubscribed.
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        Debug.LogError("dependencyStatus : " + dependencyStatus.ToString());
        if (dependencyStatus != Firebase.DependencyStatus.Available) {
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    Debug.LogError("subscribing firebase if : " + dependencyStatus.ToString());
                    FirebaseMessaging.TokenReceived += OnTokenReceived;
                    FirebaseMessaging.MessageReceived += OnMessageReceived;
                }
                else {
                    Debug.LogError(
                        "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else {
            Debug.LogError("subscribing firebase else : " + dependencyStatus.ToString());
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
        }
    }
    
    /// <summary>
    /// Passes the token to GameOfWhales when an instance exists, and registers it with the backend
    /// through a PushRegistrationRequest with device OS "fcm". The response is ignored.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.LogError("OnTokenReceived : " + (token == null));
        Debug.LogError("Token : " + (string.IsNullOrEmpty(token.Token) ? "empty" : "received"));
        if (GameOfWhales.Instance != null)
        {
            GameOfWhales.Instance.UpdateToken(token.Token, "fcm");
        }
        new PushRegistrationRequest().SetDeviceOS("fcm").SetPushId(token.Token).Send((response) => {
        });
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
    }


    /// <summary>
    /// Player data reaches the achievement manager before LogIn. When the data has no
    /// "LEAGUE_RANK_KEY", UpdatePreviousLeagueRank runs after login.
    /// </summary>
    void Init(Dictionary<string, object> inDict)
    {        
        SelneRa.Gameplay.Achievements.CGAchievementManager.pInstance.OnGetPlayerData(inDict);
        LogIn();
        if (!inDict.ContainsKey("LEAGUE_RANK_KEY")) UserData.pPlayer.UpdatePreviousLeagueRank();
    }

    void LogIn()
    {
        UserData.pInstance.RefreshData();
        OnLoginComplete(true);
    }

    /// <summary>
    /// Both branches end in Init with UserData.pPlayer.publicData. The Facebook branch first waits
    /// for the user data request.
    /// </summary>
    void Start()
    {
        if (SelneRa.Facebook.FacebookManager.pIsLoggedIn && ConnectivityMonitor.pIsInternetAvailable)
        {
            HandleOnFacebookPressed();
        }
        else
        {
            Init(UserData.pPlayer.publicData);
        }
    }

    /// <summary>
    /// If the "Congrats" tutorial or all tutorials are complete, the map loads after 0.1 s. That
    /// branch does not call MarkReady itself; OnMainMenuShown, registered in OnAwake, does.
    /// Otherwise the first-launch and connect timestamp keys are written once, and UserData is
    /// saved only if one was added. With a TutorialMatchManager, readiness waits for
    /// OnTutorialStart; without one, the main menu loads at once and the state is marked ready.
    /// </summary>
    void CheckForFirstLaunch()
    {
        if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats") || TutorialManager._TutorialsComplete)
        {
            EndPreviousTutorials();
            StartCoroutine(HandleOnLoadMap(0.1f));
        }
        else
        {
            bool change = false;
            if (!UserData.HasKey(mFirstLaunch))
            {
                UserData.AddData(mFirstLaunch, 133);
                change = true;
            }
            if (!UserData.HasKey("FBConnectTimeStamp"))
            {
                UserData.AddData("FBConnectTimeStamp", ServerTime.pCurrentTimeString);
                change = true;
            }

            if (change)
                UserData.Save();

            if (TutorialMatchManager.Instance != null)
            {
                TutorialMatchManager.Instance.OnTutorialStart += OnTutorialStageLoaded;
                CGAnalyticsManager.SendFunnelEvent(CGAnalyticEventsData.pInstance.GameProgressFunnel, "initiating_tutorials");
                TutorialMatchManager.Instance.PrepareMatch();
            }
            else
            {
                StartCoroutine(HandleOnLoadMap(0f));
                MarkReady(true);
            }
        }
    }

    void EndPreviousTutorials()
    {
        // Adds "PMSAFB" as -1 only when missing, so later launches leave any existing value alone.
        if(!UserData.HasKey("PMSAFB"))
        {
            UserData.AddData("PMSAFB", -1);
            UserData.Save();
        }
    }

    void OnTutorialStageLoaded()
    {
        TutorialMatchManager.Instance.OnTutorialStart -= OnTutorialStageLoaded;
        MarkReady(true);
    }

    IEnumerator HandleOnLoadMap(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        if (fsm != null)
        {
            fsm.ChangeState("MainMenu");
        }

    }

    IEnumerator HandleOnTweenInComplete(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        if (fsm != null)
        {
            fsm.ChangeState("Single Player");
        }
    }

    /// <summary>
    /// Polls every frame. OnReady clears mLevelReady, so it runs once for each "mainscene" ready
    /// event that comes after login.
    /// </summary>
    void Update()
    {
        if (UserData.pLoggedIn && mLevelReady) OnReady();
    }

    void HandleBackQuitConfirm()
    {
        Application.Quit();
    }

    void OnAudioClipSoundEvent(AudioClip clip, SelneRa.SoundEvent inEvent)
    {
    }



    void OnLoadingComplete()
    {
    }

    /// <summary>
    /// Sound events are subscribed before base.Init. The loading-screen completion hook is added
    /// only when the user is not logged in to Facebook.
    /// </summary>
    protected override void Init()
    {
        SelneRa.AudioController.OnAudioClipSoundEvent += OnAudioClipSoundEvent;
        base.Init();
        PlayerIOManager.Instance.SetDatabase();
        GuiManager.HideTransitionPanel();
        UiLoadingCursor.Show(false);

        if (!SelneRa.Facebook.FacebookManager.pIsLoggedIn)
        {
            ResourceManager.pUiLoadingScreen._OnLoadingComplete += OnLoadingComplete;
        }
    }

    protected override void DeInit()
    {
        SelneRa.AudioController.OnAudioClipSoundEvent -= OnAudioClipSoundEvent;
        base.DeInit();
        _LoginUI.Hide(true);
    }

    /// <summary>
    /// Checks connectivity again because it can be called apart from Start. When offline it shows
    /// the no-internet popup and no login follows.
    /// </summary>
    void HandleOnFacebookPressed()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            UiLoadingCursor.Show(true);
            SelneRa.Facebook.FacebookManager.Instance.GetUserData(OnGettingFBUserData);
        }
        else
        {
            GuiManager.ShowNoInternetPopUp(null, true, true);
        }
    }

    /// <summary>
    /// Continues with the same local public data as the offline path once the Facebook data request
    /// calls back.
    /// </summary>
    void OnGettingFBUserData(SelneRa.Facebook.User user)
    {
        Init(UserData.pPlayer.publicData);
    }

   
    /// <summary>
    /// The whole body is in a try block, and exceptions are logged at high priority. If one is
    /// thrown before UserData.pLoggedIn is set, this method does not set it, and Update does not
    /// proceed to OnReady.
    /// </summary>
    void OnLoginComplete(bool result)
    {
        try
        {
            DateTime lastConnectTime = DateTime.MinValue;
            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(Utilities.GetUUID());
            Fabric.Crashlytics.Crashlytics.SetUserName(UserData.GetName());
            Fabric.Crashlytics.Crashlytics.SetKeyValue("Environment", PlatformUtilities.GetBuildServerType());
            Fabric.Crashlytics.Crashlytics.SetKeyValue("Build", ProductSettings.pInstance._BuildNumber);

            if (SelneRa.Facebook.FacebookManager.pIsLoggedIn)
            {
                Fabric.Crashlytics.Crashlytics.SetKeyValue("FB ID : ", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            }

            // A failed parse leaves DateTime.MinValue, so the gap is huge and the counter resets.
            // For example, a stamp 23 hours old keeps FBConnectShown, while one 24 hours old
            // resets it to 0.
            DateTime.TryParse(UserData.pInstance.GetCustomData<string>("FBConnectTimeStamp"), out lastConnectTime);
            if ((ServerTime.pCurrentTime - lastConnectTime).TotalHours >= 24)
            {
                UserData.pInstance.FBConnectShown = 0;
            }

            UserData.AddData("BuildInfo", ProductSettings.GetProductVersion() + "(" + ProductSettings.pInstance._BuildNumber + ")");

            // LogIn always passes true, so for the shown caller this early return is not taken.
            if (SelneRa.Facebook.FacebookManager.Instance != null && SelneRa.Facebook.FacebookManager.Instance.pLoginCancelled && !result)
            {
                UiLoadingCursor.Show(false);
                return;
            }
            if (SelneRa.Facebook.FacebookManager.pIsLoggedIn)
            {
                GuiManager.ShowConnectedToFBMessage();
            }
            UiLoadingCursor.Show(false);

            PlayerIOManager.Instance.SetDatabase();
            // With an AvatarManager, CheckForFirstLaunch is delayed until the player, outfit and
            // picture callbacks have run in turn.
            if (Singleton<SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager>.HasInstance())
            {
                UiLoadingCursor.Show(true);
                SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager.OnPlayerInitialized += OnPlayerInitialized;
                SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager.Instance.Init();
            }
            else
            {
                CheckForFirstLaunch();
            }
            // Set after the avatar chain or first-launch check starts. Update needs this flag
            // before OnReady can run.
            UserData.pLoggedIn = true;
            SelneRa.Networking.CGMultiplayerManager.Init(true, OnNetworkEvent);
            UserData.Save();

            if (OnUserLoggedOn != null)
                OnUserLoggedOn();
            Debug.Log("Guest login complete : " + Time.realtimeSinceStartup);
        }
        catch (Exception e)
        {
            CGDebug.LogException(e, CGDebug.Priority.High);
        }
    }

    /// <summary>
    /// Each link in the avatar chain unsubscribes itself first, so each runs once per login.
    /// </summary>
    void OnPlayerInitialized()
    {
        SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager.OnPlayerInitialized -= OnPlayerInitialized;
        Mannequin.Instance.LoadQueuedOutfit(Mannequin.Instance.GetOutfitData(), OnMannequinOutfitLoaded);
    }

    void OnMannequinOutfitLoaded()
    {
        UserData.OnPlayerPicIsUpdated += OnPlayerPicLoaded;
        StartCoroutine(UserData.TakePlayerPic());
        UiLoadingCursor.Show(false);
    }

    void OnPlayerPicLoaded(Texture pic)
    {
        UserData.OnPlayerPicIsUpdated -= OnPlayerPicLoaded;
        CheckForFirstLaunch();
    }

    /// <summary>
    /// Sets _IsReady on a WaitList on the same GameObject, if one is present.
    /// </summary>
    void MarkReady(bool inStatus)
    {
        Debug.Log("Home Logic Ready : " + Time.realtimeSinceStartup);
        WaitList ll = GetComponent<WaitList>();
        if (ll != null) ll._IsReady = inStatus;
    }

    void OnMainMenuShown()
    {
        UiMainMenu.RemoveListener(OnMainMenuShown);
        MarkReady(true);
    }

    /// <summary>
    /// Resets the session ad count and saves it to PlayerPrefs. The daily count is kept only when
    /// the last interstitial date falls on the same calendar day as server time. For example, a
    /// date from the previous day gives span.Days 1, and the count is reset.
    /// </summary>
    void OnReady()
    {
        mLevelReady = false;
		CGAdManager.pAdsWatchedInSession = 0;
        PlayerPrefs.SetInt("AdsCountInSession", CGAdManager.pAdsWatchedInSession);
        string lastIntDate = PlayerPrefs.GetString("LastInterstialsTime", string.Empty);
        if (string.IsNullOrEmpty(lastIntDate))
            CGAdManager.pAdsWatchedInDay = 0;
        else
        {
            DateTime date = DateTime.Parse(lastIntDate);
            TimeSpan span = ServerTime.pCurrentTime.Date.Subtract(date.Date);
            if (span.Days > 0)
                CGAdManager.pAdsWatchedInDay = 0;
            else
                CGAdManager.pAdsWatchedInDay = PlayerPrefs.GetInt("AdsCountInDay", 0);
        }
    }

    void HandleOnLevelReady(string inLevelName)
    {
        if (inLevelName == "mainscene")
        {
            mLevelReady = true;
        }
    }

    void OnNetworkEvent(SelneRa.Networking.CGNetworkEventCode inEventCode, object[] eventObjects)
    {
    }

  
}
