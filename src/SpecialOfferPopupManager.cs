/*
 * Decides when to fetch and show a special offer popup. Main menu loads, match results, Facebook
 * linking, finishing Tutorial_Explore and returning to the app can each start GSOffers.StartOffer
 * with OnActiveOfferFetched as the callback. That callback picks an offer from the player's offer
 * dictionary, filters it through a per-day cap and an every-X-matches or every-X-launches rule,
 * then queues OnOfferStarted with the notification manager. OnOfferStarted loads a prefab chosen
 * by isStarterPack, and OnPopUpLoaded shows it and writes the show time and count to PlayerPrefs,
 * which MaxTimesReached reads on later checks. The flags finishedLastTutorial and matchPlayed
 * carry state between these calls and steer which rules apply.
 */
using SelneRa;
using GameSparks.Api.Requests;
using BRADADEX.WebService;
using TalmeVia.GamePlay;
using TalmeVia.GamePlay.TurnBased;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static BRADADEX.WebService.Offer;

public class SpecialOfferPopupManager : MonoBehaviour
{
    public Action<bool> OnActiveOffersFetched;
    public event Action<string> OnOfferTimeExpired;
    /// <summary>
    /// Holds the last time a popup was shown, as ServerTime text; MaxTimesReached parses it back.
    /// </summary>
    private const string TIME_KET = "SpecialOfferTimeKey";

    /// <summary>
    /// Number of popups shown in the current 24-hour window.
    /// </summary>
    private const string SHOW_COUNT_KEY = "SpecialOfferShowCountKey";
    /// <summary>
    /// Set when Tutorial_Explore finishes; lets a playerTimer offer skip the trigger rules until
    /// StartOffer queues an offer.
    /// </summary>
    private bool finishedLastTutorial;
    /// <summary>
    /// Chooses the afterXMatches rule over afterXLaunches; cleared after a fetch that returns
    /// offers.
    /// </summary>
    private bool matchPlayed;
    private bool isStarterPack;
    private Offer mActiveOffer;

    public static SpecialOfferPopupManager pInstance
    {
        get
        {
            return mInstance;
        }
    }

    private static SpecialOfferPopupManager mInstance = null;

    /// <summary>
    /// Only the first instance is stored; later instances neither replace it nor get destroyed.
    /// </summary>
    private void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    private void Start()
    {
        UiMainMenu.AddListener(OnMainMenuLoaded);
        TurnbasedMatchManager.OnMachResultRecieved += OnResultRecieved;
        UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
        if (!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
        {
            // HandleTutorialFinished unsubscribes itself once Tutorial_Explore completes.
            TutorialManager.Instance.OnTutorialFinsihed += HandleTutorialFinished;
        }
    }

    void HandleTutorialFinished(Tutorial tutorial)
    {
        if (tutorial.name.Equals("Tutorial_Explore"))
        {
            finishedLastTutorial = true;
            GSOffers.StartOffer(OnActiveOfferFetched);
            TutorialManager.Instance.OnTutorialFinsihed -= HandleTutorialFinished;
        }
    }

    void OnFacebookLinkedWithGamesparks()
    {
        // Discards the locally held offers before fetching again for the linked account.
        UserData.pPlayer.offers = new Dictionary<string, BRADADEX.WebService.Offer>();
        GSOffers.StartOffer(OnActiveOfferFetched);
    }

    private void OnResultRecieved(Rewards arg1, bool arg2)
    {
        matchPlayed = true;
        GSOffers.StartOffer(OnActiveOfferFetched);
    }

    private void OnMainMenuLoaded()
    {
        // No fetch on menu load while finishedLastTutorial is set; it stays set until StartOffer
        // queues an offer.
        if (!finishedLastTutorial)
        {
            GSOffers.StartOffer(OnActiveOfferFetched);
        }

    }

    private void OnActiveOfferFetched(bool sucess)
    {
        // Listeners hear the result before the early returns, so they are told even on failure or
        // an empty list.
        OnActiveOffersFetched?.Invoke(sucess);
        if (!sucess)
            return;
        if (UserData.pPlayer.offers == null || UserData.pPlayer.offers.Count == 0)
            return;
        StartOffer();
        matchPlayed = false;
    }

    private void StartOffer()
    {
        // Takes offers that are active or instant; those with triggerData must pass
        // CanShowSpecialOffer. The last match wins, except that a playerTimer offer ends the loop
        // at once.
        foreach (var t in UserData.pPlayer.offers.Keys)
        {
            Offer offers = UserData.pPlayer.offers[t];
            if (offers.offerStatus.status == BRADADEX.WebService.Offer.Status.active || offers.type == BRADADEX.WebService.Offer.Types.instant)
            {
                if (offers.triggerData != null && !CanShowSpecialOffer(offers))
                    continue;
                mActiveOffer = offers;
                isStarterPack = mActiveOffer.type == BRADADEX.WebService.Offer.Types.playerTimer;
                if (isStarterPack)
                    break;
            }
        }

        if (mActiveOffer != null && CanShowSpecialOffer(mActiveOffer))
        {
            // Ends the tutorial bypass that CanShowSpecialOffer grants playerTimer offers.
            finishedLastTutorial = false;
            UserNotifyManager.pInstance.AddUserNotifyActionList(OnOfferStarted, (int)NotificationsUtility.NotificationCaller.SpecialOffer);
        }
    }

    /// <summary>
    /// A string is itself IEnumerable, so "ab" yields ["a", "b"] rather than ["ab"]; null yields an
    /// empty array.
    /// </summary>
    private string[] ToStringArray(object arg)
    {
        if (arg is System.Collections.IEnumerable ie)
        {
            return ie.Cast<object>().Select(x => x.ToString()).ToArray();
        }
        if (arg != null)
            return new string[] { arg.ToString() };
        return new string[0];
    }

    /// <summary>
    /// Called when a offer is start
    /// </summary>
    private void OnOfferStarted()
    {
        Offer startedOffer = mActiveOffer;
        if (startedOffer == null)
        {
            // Releases the notification slot so the queue is not left waiting on a popup.
            UserNotifyManager.pInstance.DisableShowiningPopup();
            return;
        }
        if (!string.IsNullOrEmpty(startedOffer._id))
        {
            LoadOfferPopup(startedOffer);
        }
    }

    /// <summary>
    /// Load the popup prefab that matches the active offer type
    /// </summary>
    /// <param name="offer"></param>
    public void LoadOfferPopup(Offer offer)
    {
        // playerTimer offers use their own prefab.
        if (!isStarterPack)
        {
            ResourceManager.Load("specialoffer/Panel - Special_Offer_1", OnPopUpLoaded, ResourceManager.ResourceType.Object, offer);
        }
        else
        {
            ResourceManager.Load("specialoffer/Panel-SpecialOffer", OnPopUpLoaded, ResourceManager.ResourceType.Object, offer);
        }
    }

    private void OnPopUpLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        // If the player left the main menu before loading finished, the popup is dropped and the
        // slot released.
        if (GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU)
        {
            UserNotifyManager.pInstance.DisableShowiningPopup();
            return;
        }
        if (inEvent == ResourceEvent.COMPLETE)
        {
            Offerpopup popUp = Utilities.Instantiate<Offerpopup>(inObject, "Offerpopup", GuiManager.Instance._StatePanels.transform);
            popUp.Init(inUserData as Offer);
            Offer offer = UserData.pPlayer.offers[(inUserData as Offer)._id];

            // Stamps this show so MaxTimesReached can count shows per day.
            PlayerPrefs.SetString(TIME_KET, ServerTime.pCurrentTime.ToString());
            UpdateShowCount();
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            UserNotifyManager.pInstance.DisableShowiningPopup();
        }
    }

    public void OnOfferTimeExpiredCalled(string id)
    {
        if (UserData.pPlayer.offers.ContainsKey(id))
        {
            UserData.pPlayer.offers.Remove(id);
        }
        // The event is raised even when the id was not in the dictionary.
        OnOfferTimeExpired?.Invoke(id);
    }

    private bool CanShowSpecialOffer(Offer currentOffer)
    {
        // A playerTimer offer right after the tutorial skips the daily cap and interval rules.
        if (finishedLastTutorial && currentOffer != null && currentOffer.type == Offer.Types.playerTimer)
            return true;
        if (currentOffer.triggerData == null)
            return true;

        if (MaxTimesReached(currentOffer))
            return false;
        if (!EveryXTimesReached(currentOffer))
            return false;

       
        return true;
    }

    private bool MaxTimesReached(Offer currentOffer)
    {
        // Without a stored time, hours stays 0, so the count is treated as inside the current
        // window.
        DateTime resultTime = DateTime.MinValue;
        double hours = 0;
        if (PlayerPrefs.HasKey(TIME_KET))
        {
            DateTime.TryParse(PlayerPrefs.GetString(TIME_KET), out resultTime);
            hours = (ServerTime.pCurrentTime - resultTime).TotalHours;
        }

        if (PlayerPrefs.HasKey(SHOW_COUNT_KEY) && currentOffer.triggerData.ContainsKey("maxTimesPerDay"))
        {
            // With maxTimesPerDay 3 and count 3: shown 5 hours ago returns true; shown 30 hours
            // ago resets the count to 0 and returns false. At exactly 24 hours a full count still
            // returns true.
            if (hours <= 24 && PlayerPrefs.GetInt(SHOW_COUNT_KEY) >= int.Parse(currentOffer.triggerData["maxTimesPerDay"].ToString()))
                return true;
            else if (hours >= 24)
            {
                PlayerPrefs.SetInt(SHOW_COUNT_KEY, 0);
            }
            else
                return false;
        }
        else
            PlayerPrefs.SetInt(SHOW_COUNT_KEY, 0);

        return false;
    }

    private bool EveryXTimesReached(Offer currentOffer)
    {
        string type = string.Empty;
        int count = 0;
        if (matchPlayed)
        {
            type = "afterXMatches";
            count = UserData.pPlayer.totalMatches;
        }
        else
        {
            type = "afterXLaunches";
            if (UserData.pPlayer.publicData.ContainsKey("SessionCountKey"))
                count = (int)UserData.pPlayer.publicData["SessionCountKey"];
        }
        // With afterXMatches 5, totalMatches 10 gives 10 % 5 = 0 and passes, while 12 fails. A
        // count of 0 always passes, and an offer without the key passes.
        if (currentOffer.triggerData.ContainsKey(type) && count % int.Parse(currentOffer.triggerData[type].ToString()) != 0)
        {
            return false;
        }

        return true;
    }

    private void OnApplicationPause(bool pause)
    {
        // Fetches only on resume, and only when both the state machine and the main screen are on
        // the main menu.
        if (!pause)
        {
            if (BullyFSM.pInstance.current.name == "MainMenu" && GuiSingleton<UiMainMenu>.Instance.pEndScreenType == UiMainMenu.MainScreenType.MAINMENU)
                GSOffers.StartOffer(OnActiveOfferFetched);
        }
    }

    private void UpdateShowCount()
    {
        // The first show stores 1; each later show adds one.
        if (PlayerPrefs.HasKey(SHOW_COUNT_KEY))
        {
            int count = PlayerPrefs.GetInt(SHOW_COUNT_KEY);
            PlayerPrefs.SetInt(SHOW_COUNT_KEY, ++count);
        }
        else
        {
            PlayerPrefs.SetInt(SHOW_COUNT_KEY, 1);
        }
    }


}
