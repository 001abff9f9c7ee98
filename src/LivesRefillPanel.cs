/*
 * Runs the buy-lives panel. It shows the current energy, the hard-currency cost of a full refill,
 * localized prices for two unlimited-lives store products and a rewarded-video button limited by
 * day. ShowEnergyPanel loads the panel resource asynchronously and instantiates it. OnShown
 * subscribes to energy and store events and Hide removes them, so updates reach the panel only
 * while it is shown. Buttons spend hard currency, start a store purchase behind a progress popup,
 * or play a rewarded ad whose collection grants energy and records the watch date and count in
 * UserData.
 */
using SelneRa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;


public class LivesRefillPanel : GuiSingleton<LivesRefillPanel>
{
    public UILabel _FullLivesLabel, _RefillingTimerLabel;
    public UILabel _CurrentLivesLabel, _UnlimitedLivesLabel, _UnlimitedIILivesLabel;
    public UILabel _FullLivesCostLabel, _UnlimitedLivesCostLabel, _UnlimitedLivesIICostLabel;

    public UIButton _WatchAd;
    public GameObject _WatchAdShiner, _UnlimitedBtnShiner, _UnlimitedIIBtnShiner;

    public UILabel _UnlimitedTimeReamining, _UnlimitedTimeIIReamining;
    public UILabel _EnergyAvailable;

    public GameObject _UnlimitedSprite;

    public string _UnlimitedHeartsProductId = "hearts_unlimited";
    public string _DefaultRefillingTimerTxt = "refillsIn";

    public string _UnlimitedText = "unlimited";
    EnergyManager mEnergyManager;

    /// <summary>
    /// Names the unlimited product that the countdown text belongs to. Start fills it from recent
    /// purchase history and OnItemPurchased updates it.
    /// </summary>
    string mLastPurchasedUnlimitedProductId = "hearts_unlimited";

	/// <summary>
	/// UserData keys for the date string of the first rewarded refill of a day and for that day's
	/// watch count.
	/// </summary>
	private const string mLastVideoEnergyRefillTime = "LastVidEnergyRefill";
	private const string mVideoEnergyRefillCount = "VidEnergyRefillCount";

	/// <summary>
	/// Today's watch count, reloaded by CheckVideoAdButtonStatus. It stays 0 when the stored date
	/// is another day, so the next collection writes a new date and the count restarts at 1.
	/// </summary>
	private int mVideosWatchedCount = 0;
	/// <summary>
	/// Hard-currency price of a full refill, read from the catalog in OnShown.
	/// </summary>
	private int mFullRefillCost;

	public CGWidget _UnlimitedBuyBtn, _UnlimitedIIBuyBtn;
	public Anim3D _UnlimitedIIBuyBtnAnim;
	public CGWidget _FullLivesBtn;

	public string _CheckingStore = "connecting";
    public string _PurchaseStart = "purchase_inprogress";
    public string _PurchaseSucessful = "purchase_success";
	public string _PurchaseFailed = "purchase_failed";

    protected override void OnShown()
    {
        base.OnShown();
		// Runs first because it also fetches the EnergyManager when Start has not yet set it, and
		// the next line needs it.
		CheckVideoAdButtonStatus();
        mEnergyManager.OnEnergyUpdate += OnEnergyUpdate;
        // Called once directly so the labels are correct before the first energy event arrives.
        OnEnergyUpdate(mEnergyManager.EnergyCount, mEnergyManager.MaxEnergy);
        CGPurchaseManager.OnItemPurchaseStarted += HandleOnItemPurchaseStarted;
        CGPurchaseManager.OnItemPurchased += OnItemPurchased;
        CGPurchaseManager.OnItemPurchaseCancel += OnItemPurchaseCancel;
        CGPurchaseManager.OnUnexpectedError += OnPurchaseFailed;

        mFullRefillCost = BRADADEX.WebService.GSConfiguration.mCatalog.virtualGoods["energy_refill"].currencyCosts[BRADADEX.WebService.Currencies.hardCurrency];
        _FullLivesCostLabel.text = mFullRefillCost.ToString();
        // The full-refill label shows the maximum as max/max, for example "5/5".
        _FullLivesLabel.text = mEnergyManager.MaxEnergy.ToString() + "/" + mEnergyManager.MaxEnergy.ToString();

		CGMarkeItem[] items = CGPurchaseManager.GetMarketItems ();

        if (items != null)
        {
            foreach (CGMarkeItem item in items)
            {
                if (item._ProductId == _UnlimitedHeartsProductId)
                {
                    UnityEngine.Purchasing.Product product = CGPurchaseManager.GetItemsMetadata(item._ProductId);
                    if (product != null)
                    {
                       string priceLocalized = product.metadata.localizedPriceString;
						// Falls back to "$" plus the catalog price when the store gives no
						// localized price string.
						_UnlimitedLivesCostLabel.text = string.IsNullOrEmpty (priceLocalized) ? "$" + item._Price.ToString () : priceLocalized;
                    }
                }
                else if (item._ProductId == Get24HoursProductID())
                {
                    UnityEngine.Purchasing.Product product = CGPurchaseManager.GetItemsMetadata(item._ProductId);
                    if (product != null)
                    {
                        string priceLocalized = product.metadata.localizedPriceString;
                        _UnlimitedLivesIICostLabel.text = string.IsNullOrEmpty(priceLocalized) ? "$" + item._Price.ToString() : priceLocalized;
                    }
                }
            }
        }
    }

    string Get24HoursProductID()
    {
        // The 24-hour product id comes from configuration, defaulting to "unlimited_hearts_24".
        return SelneRa.GameDataConfig.GetString("Unlimited24Hours", "unlimited_hearts_24");
    }

	public override void Hide(bool animate = true)
	{
		base.Hide (animate);
        // Guarded because mEnergyManager is set lazily, and Hide can run before it is.
        if (mEnergyManager != null)
            mEnergyManager.OnEnergyUpdate -= OnEnergyUpdate;
        CGPurchaseManager.OnItemPurchaseStarted -= HandleOnItemPurchaseStarted;
        CGPurchaseManager.OnItemPurchased -= OnItemPurchased;
		CGPurchaseManager.OnItemPurchaseCancel -= OnItemPurchaseCancel;
		CGPurchaseManager.OnUnexpectedError -= OnPurchaseFailed;
    }

	private void CheckVideoAdButtonStatus()
	{
		bool canShowVideo = false;

		string lastTime = UserData.GetString (mLastVideoEnergyRefillTime, string.Empty);
		mVideosWatchedCount = 0;
		if (mEnergyManager == null)
		{
			mEnergyManager = EnergyManager.GetInstance ();
		}

		// At full energy the video button stays disabled.
		if (!mEnergyManager.pHasFullEnergy)
		{
			if (string.IsNullOrEmpty (lastTime))
			{
				canShowVideo = true;
			}
			else
			{
				// Parsing uses the current culture, the same culture ServerTime.ToString used when
				// the value was stored. An unparsable value is treated as an earlier day.
				DateTime time;
				if (!DateTime.TryParse (lastTime, out time))
				{
					time = DateTime.MinValue;
				}
				// Compares calendar dates only; a stored date of yesterday gives Days 1 and
				// enables the button.
				TimeSpan span = ServerTime.pCurrentTime.Date.Subtract (time.Date);
				if (span.Days == 0)
				{
					// On the same server day the button stays disabled; only the count is loaded,
					// so OnCollectRewards continues from it. A stored date after today also leaves
					// the button disabled.
					mVideosWatchedCount = UserData.GetInt(mVideoEnergyRefillCount, 0);
				}
				else if (span.Days > 0)
				{

					canShowVideo = true;
				}
			}
		}
		if (_WatchAd != null)
		{
			// The shiner follows the button's enabled state.
			_WatchAd.isEnabled = canShowVideo;
			if (_WatchAdShiner != null && !canShowVideo)
			{
				_WatchAdShiner.gameObject.SetActive (false);
			}
			else if (_WatchAdShiner != null)
			{
				_WatchAdShiner.gameObject.SetActive (true);
			}
		}
	}

    // Use this for initialization
    void Start()
    {
        mEnergyManager = EnergyManager.GetInstance();
        if (UserData.pInstance.PurchaseHistroy != null)
        {
            List<CGPurchaseHistoryData> purchaseData = UserData.pInstance.PurchaseHistroy.GetPurchasesWithinTheLast(1);
            if (purchaseData != null)
            {
                foreach (CGPurchaseHistoryData data in purchaseData)
                {
                    // The first matching purchase in the history window decides which
                    // remaining-time label the countdown writes to.
                    if (data._ProductId == _UnlimitedHeartsProductId || data._ProductId == Get24HoursProductID())
                    {
                        mLastPurchasedUnlimitedProductId = data._ProductId;
                        break;
                    }
                }
            }
        }
    }

    void OnEnergyUpdate(int inCurrentLives, int inMaxLives)
    {
        if (_CurrentLivesLabel != null)
        {
            if (_UnlimitedSprite != null)
            {
                _UnlimitedSprite.SetActive(mEnergyManager.pIsUnlimitedEnergyOn);
            }

            if (mEnergyManager.pIsUnlimitedEnergyOn)
            {
                _CurrentLivesLabel.text = Localization.Get(_UnlimitedText);
            }
            else
            {
                _CurrentLivesLabel.text = inCurrentLives.ToString();
            }
        }

        // Outside unlimited mode, the prices are shown and the remaining-time labels are hidden.
        if (!mEnergyManager.pIsUnlimitedEnergyOn)
        {
            if (_UnlimitedLivesCostLabel != null)
            {
                _UnlimitedLivesCostLabel.gameObject.SetActive(true);
            }

            if (_UnlimitedLivesIICostLabel != null)
            {
                _UnlimitedLivesIICostLabel.gameObject.SetActive(true);
            }

            if (_UnlimitedTimeReamining != null)
            {
                _UnlimitedTimeReamining.gameObject.SetActive(false);
            }

            if (_UnlimitedTimeIIReamining != null)
            {
                _UnlimitedTimeIIReamining.gameObject.SetActive(false);
            }
        }

        if (_RefillingTimerLabel != null)
        {
            bool isActive = false;
            if(mEnergyManager.pIsUnlimitedEnergyOn)
            {
                isActive = true;
            }
            else
            {
                // The refill timer shows in unlimited mode or below the maximum; 3 of 5 lives
                // shows it.
                isActive = (inCurrentLives < inMaxLives);
            }
            _RefillingTimerLabel.enabled = isActive;
        }

        if (_FullLivesBtn != null)
        {
            // The full-refill button is disabled once energy reaches the maximum.
            if (inCurrentLives >= inMaxLives)
            {
                _FullLivesBtn.SetDisabled(true, true);
            }
            else
            {
                _FullLivesBtn.SetDisabled(false, true);
            }
        }
		// Rechecked because an energy change can move between full and not full, which gates the
		// video button.
		CheckVideoAdButtonStatus ();
    }

    void HandleUnlimitedEnergyCountdown(double inCountdownTime)
    {
        // A negative countdown hides the label and is shown as zero.
        if (inCountdownTime < 0)
        {
            _RefillingTimerLabel.enabled = false;
            inCountdownTime = 0;
        }

        System.TimeSpan span = System.TimeSpan.FromSeconds(inCountdownTime);
        // Hours come from TotalHours, so periods over a day keep counting up; 90061 seconds shows
        // "25:01:01".
        _RefillingTimerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);

        // Only the label of the last purchased unlimited product receives the countdown.
        if (mLastPurchasedUnlimitedProductId == _UnlimitedHeartsProductId)
        {
            _UnlimitedTimeReamining.text = _RefillingTimerLabel.text;
        }
        else if(mLastPurchasedUnlimitedProductId == Get24HoursProductID())
        {
            _UnlimitedTimeIIReamining.text = _RefillingTimerLabel.text;
        }
    }

    void HandleOnRefillingEnergy(double inNextLiveCountdown)
    {
        if (inNextLiveCountdown < 0)
        {
            inNextLiveCountdown = 0;
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // Each frame while paused, this starts a coroutine that waits in half-second steps until
        // the pause ends.
        if (PauseManager.PauseCallCount != 0)
        {
            StartCoroutine(CountDownTimer());
        }
    }

    IEnumerator CountDownTimer()
    {
        while (PauseManager.PauseCallCount != 0)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void OnCloseButtonClick()
    {
        Hide(true);
    }

    protected override void OnHidden()
    {
        base.OnHidden();
        CGPurchaseManager.OnItemPurchased -= OnItemPurchased;
    }

    void OnTweenOutCompleteEvent()
    {
        // Destroys the panel, unloads its resource, then detaches this handler.
        Destroy(gameObject);
        ResourceManager.Unload("buylives/Panel - BuyLives", false);
        OnTweenOutComplete -= OnTweenOutCompleteEvent;
    }

    public void OnRefillFullLiveClick()
    {
        // Adds exactly the missing energy, so 2 of 5 adds 3; without enough currency, the
        // hard-currency shop opens.
        if (UserData.GetHardcurrency() >= mFullRefillCost)
        {
            PlayerIOManager.UserData.SubtractCurrency(CurrencyType.HardCurrency, mFullRefillCost);
            mEnergyManager.AddEnergy(mEnergyManager.MaxEnergy - mEnergyManager.EnergyCount, false, true);
        }
        else
        {
            PurchaseManager.Instance.ShowPurchaseUI(CurrencyType.HardCurrency);
        }
    }

    public void OnUnlimitedLivesClick()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            // Shows the connecting popup without an OK button, then starts the purchase; the
            // result comes back through the CGPurchaseManager events subscribed in OnShown.
            PopupData data = new PopupData();
            data.message = _CheckingStore;
			data.showOk = false;
			GuiManager.Instance.popupPanel.ShowPanel (data, true);
            CGPurchaseManager.BuyItem(_UnlimitedHeartsProductId);
        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
    }

    public void OnUnlimitedLivesIIClick()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            PopupData data = new PopupData();
            data.message = _CheckingStore;
            data.showOk = false;
            GuiManager.Instance.popupPanel.ShowPanel(data, true);
            CGPurchaseManager.BuyItem(Get24HoursProductID());
        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
    }

    public void OnFreeLiveClick()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
			// The ad's progress arrives in VideoAdStateHandler.
			RenbevikAdManager.ShowRewardAds (VideoRewardTypes.Energy, VideoAdStateHandler, "EnergyPanel");
        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
    }

	private void VideoAdStateHandler(object inSender, AdState inState)
	{
		// Only AdCloseFinish shows the reward popup; energy is granted when the player collects in
		// OnCollectRewards.
		if (inState == AdState.AdCloseFinish)
		{
			int rewardValue = CGAdManager.GetRewardValueForType (VideoRewardTypes.Energy);
            Singleton<GuiManager>.Instance._VideoRewardPopupPanel.ShowRewardPopup(VideoRewardTypes.Energy, 
            rewardValue, Localization.Get(CGAdManager.pVideoRewardsText), OnCollectRewards);
		}
	}

	private void OnCollectRewards()
	{
		int rewardValue = CGAdManager.GetRewardValueForType (VideoRewardTypes.Energy);
		mEnergyManager.AddEnergy (rewardValue, true, true);
		// The date is stored only for the first video of a day. The count is then raised and
		// saved, and the recheck sees the same day and disables the button.
		if (mVideosWatchedCount == 0)
		{
			UserData.AddData (mLastVideoEnergyRefillTime, ServerTime.pCurrentTime.ToString ());
		}
		mVideosWatchedCount++;
		UserData.AddData (mVideoEnergyRefillCount, mVideosWatchedCount);
		UserData.Save ();
		CheckVideoAdButtonStatus ();
	}

    public void OnAskFriendsClick()
    {
        if (!ConnectivityMonitor.pIsInternetAvailable)
        {
            GuiManager.ShowNoInternetPopUp();
        }
    }

    void HandleOnItemPurchaseStarted(UnityEngine.Purchasing.Product obj)
    {
        PopupData data = new PopupData();
        data.message = _PurchaseStart;
        data.showOk = false;
        GuiManager.Instance.popupPanel.ShowPanel(data, true);
    }

    void OnItemPurchased(Product inItem, string inText)
    {
        if (inItem.definition.id == _UnlimitedHeartsProductId)
        {
            mLastPurchasedUnlimitedProductId = _UnlimitedHeartsProductId;
            // The unlimited-hearts product also adds 200 energy; the 24-hour product only records
            // which product was bought.
            mEnergyManager.AddEnergy(200, false, true);
            Hide(true);
        }
        else if (inItem.definition.id == Get24HoursProductID())
        {
            mLastPurchasedUnlimitedProductId = Get24HoursProductID();
            Hide(true);
        }
        // The success popup shows for any purchased item, whether or not it matched either
        // product.
        GuiManager.Instance.popupPanel.ShowPanel(_PurchaseSucessful, false);
    }

    void OnItemPurchaseCancel(Product obj)
    {
        // A cancelled purchase shows the same failure popup as an error.
        OnPurchaseFailed(0);
    }

    void OnPurchaseFailed(int obj)
    {
		GuiManager.Instance.popupPanel.ShowPanel(_PurchaseFailed, false);
    }

    public static void ShowEnergyPanel()
    {
        // The loading cursor stays up until the load completes or fails.
        UiLoadingCursor.Show(true);
        ResourceManager.Load("buylives/Panel - BuyLives", OnBuyLivesLoaded);
    }

    static void OnBuyLivesLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
    {
        if (inEvent.Equals(ResourceEvent.COMPLETE))
        {
            // The panel is created under the GUI manager's state panels and shown with animation.
            LivesRefillPanel panel = Utilities.Instantiate<LivesRefillPanel>(inObject, 
                                                                             "BuyLives",
                                                                             Singleton<GuiManager>.Instance._StatePanels);
            panel.Show(true);
            UiLoadingCursor.Show(false);
        }
        else if (inEvent.Equals(ResourceEvent.ERROR))
        {
            UiLoadingCursor.Show(false);
        }
    }

    public static void HideEnergyPanel()
    {
        if (GuiSingleton<LivesRefillPanel>.Instance != null)
        {
            GuiSingleton<LivesRefillPanel>.Instance.Hide(true);
        }
    }

    public void OnBack()
    {
        Hide(true);

        if (PurchaseManager.Instance != null)
        {
            PurchaseManager.Instance._PurchasePanel.Hide(true);
        }

        // Hides the top bar's settings button while the career HUD is shown.
        if (UICareerHud.Instance != null && UICareerHud.Instance.isShown)
        {
            GuiSingleton<UiTopBar>.Instance._Settings.gameObject.SetActive(false);
        }
    }
}
