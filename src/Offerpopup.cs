/*
 * Shows one offer either as a standalone popup or as a panel inside the store, with one reward
 * card per granted currency, item and energy. The price comes from store metadata or from the
 * virtual good's currency cost. A coroutine counts the expiry down once per second, and on expiry
 * the offer is removed from the player's offers. Buying goes through the in-app purchase manager,
 * whose events are hooked only for that purchase, or through a hard-currency virtual goods
 * purchase. Hiding the success popup starts the follow-up: a reward effect and auto-close for
 * popups, or a callback and a disabled buy button for store panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using SelneRa.UI.Animations;
using UnityEngine;
using UnityEngine.UI;
using BRADADEX;
using BRADADEX.WebService;

public class Offerpopup : GuiPanel
{
	[UnityEngine.SerializeField]
	private UiAnim anim3D;

	[UnityEngine.SerializeField]
	private Transform outMarker;

	[UnityEngine.SerializeField]
	private Animator animator;

	/// <summary>
	/// Raised with the offer id and true after a successful purchase in a store panel, once the
	/// success popup is hidden; popups never raise it.
	/// </summary>
	public Action<string , bool> OnOfferPurchase;
	public UILabel _OfferName;
    public UILabel _OfferDescription;
	public UICard _CardPrefab;
	public UILabel _TimerText;
	public UIGrid _TableReward;
	public UITable _TableButtonReward;
	public UILabel _LabelHardCurrency;
	public UILabel _LabelDiscountHardCurrency;
	public UIWidget _ContainerPurchaseButtonWidget;
	public UIButton _ButtonClose;
	public UIPanel _OfferPanel;	
	public Transform _OfferButtonTransform;
	public ParticleFlow _GoldPartilce;
	public ParticleFlow _CashPartilce;
	public UISprite _SpriteCoin;
	public UILabel _LabelAds;
	public float _PurchaseAlpha;

	/// <summary>
	/// Seconds left on the current offer, set from its expiry minus server epoch time and
	/// decremented once per pass of the timer coroutine.
	/// </summary>
	long mRemainingTime;
	private List<UICard> mCardList = new List<UICard>();
	
	private Offer mCurrentOffer;
	private bool isOfferPurchased;
	/// <summary>
	/// True for a standalone popup and false for a panel in the store list; it chooses between the
	/// popup-only store hook and reward effect and the store-panel callback.
	/// </summary>
	bool isPopup;
	
	/// <summary>
	/// The running expiry-timer coroutine, kept so it can be stopped before a new one starts and
	/// only one timer writes the label.
	/// </summary>
	private IEnumerator mCurrentCouroutine;

	protected override void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		// A server elapsed-time update resyncs the remaining time, which otherwise only counts
		// down locally.
		ServerTimeManager.pInstance.OnServerUpdateElapsedTime += OnApplicationFocusGame;
		UserData.pPlayer.OnAdsPurchased += OnAdsPurchase;
	}

	/// <summary>
	/// Follows changes to the player's ads status; showAds true makes the ads label visible.
	/// </summary>
	void OnAdsPurchase(bool showAds){		
		_LabelAds.gameObject.SetActive(showAds);
	}

	private IEnumerator UpdateExpiryTimer(Offer offers)
	{
		// Instant and other types get no countdown. Example: expires 1000 and server epoch 940
		// give 60, so the label ticks through 60 one-second waits before the offer is removed.
		if (offers.type == Offer.Types.playerTimer || offers.type == Offer.Types.player)
		{
			mRemainingTime = offers.offerStatus.expires.Value - ServerTime.pEpochTime;
			while (mRemainingTime > 0)
			{
				mRemainingTime--;
				_TimerText.text = TimeUtilities.GetTimerString(mRemainingTime).ToString();
				yield return new WaitForSeconds(1);
			}

			// This is also reached at once when the offer had already expired and the loop never
			// ran; the offer is removed from the player's list and the popup manager is told.
			if (mRemainingTime <= 0)
			{
				if (UserData.pPlayer.offers.ContainsKey(offers._id))UserData.pPlayer.offers.Remove(offers._id);
				SpecialOfferPopupManager.pInstance.OnOfferTimeExpiredCalled(offers._id);
			}
		}
	}

	void OnApplicationFocusGame()
	{
		
		// Only player-timer offers resync here; the running coroutine picks up the new value on
		// its next check.
		if (mCurrentOffer != null && mCurrentOffer.type == Offer.Types.playerTimer)
		{			
			mRemainingTime = mCurrentOffer.offerStatus.expires.Value - ServerTime.pEpochTime;	
		}
	}

	void OnEnable()
	{
		// Unity stops coroutines when an object is deactivated, so the timer is restarted on each
		// enable; the store-click hook applies only to popups.
		if(isPopup)
		{
			UiMiniStore.OnClickStore += OnWentToStore;
		}
		UpdateAnimPosition();
		if(mCurrentOffer!=null)
		{
			if(mCurrentCouroutine!=null)StopCoroutine(mCurrentCouroutine);
			mCurrentCouroutine = UpdateExpiryTimer(mCurrentOffer);
			StartCoroutine(mCurrentCouroutine);
		}
	}

	public void Init(Offer offer, bool isPopup = true)
	{
		// A null offer leaves the panel and its previous offer untouched.
		if (offer == null) return;
		mCurrentOffer = offer;		
		// This is stored before Show, so if showing enables the object, OnEnable already knows
		// whether to hook the store click.
		this.isPopup = isPopup;
		if (!gameObject.activeSelf) Show(true);
		// The store reuses its offer panels by index, so the buy button that a purchase disabled is
		// live again for the next offer.
		if (!isPopup)
			_ContainerPurchaseButtonWidget.GetComponentInChildren<UIButton>(true).enabled = true;
		Initialize();
	}

	void OnWentToStore()
	{
		// Going to the store hides the panel by alpha rather than deactivating it, so its timer
		// coroutine keeps running.
		_OfferPanel.alpha = 0;
		StartCoroutine(ShowUIAfterPurchase());
	}

	private IEnumerator ShowUIAfterPurchase()
	{
		// Waits briefly, then checks every frame until the main menu reports its main screen
		// again, and only then makes the panel visible.
		yield return new WaitForSeconds(0.1f);
		while (GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU)
		{
			yield return null;
		}
		_OfferPanel.alpha = 1;
	}

	public Offer pCurrentOffer
	{
		get { return mCurrentOffer; }
	}

	void Initialize()
	{
		if (mCurrentOffer == null) return;
		
		// Old cards are removed back to front so RemoveAt does not shift entries not yet visited.
		// Destroy takes effect at frame end, so each card is also deactivated to hide it at once.
		for (var i = mCardList.Count - 1; i >= 0; --i)
        {
            Destroy(mCardList[i].gameObject);
            mCardList[i].gameObject.SetActive(false);
            mCardList.RemoveAt(i);
        }
        var j = 0;
        var reward = GSOffers.GetRewardForOffer(mCurrentOffer);
        // In-app items show the store's localized price and hide the discount label and coin icon;
        // without store metadata a fixed price string is shown.
        if (reward != null && reward.IsIAPItem)
        {
            var priceInfo = GSPurchaseManager.GetItemsMetadata(reward.GetProductId());
            _LabelDiscountHardCurrency.gameObject.SetActive(false);
            _SpriteCoin.gameObject.SetActive(false);
            if (priceInfo != null)
            {
			    _LabelHardCurrency.text = priceInfo.metadata.localizedPriceString;
            }
            else
            {
                _LabelHardCurrency.text = "$1.99";
            }
        }
        else
        {
            // Virtual goods show the reward's hard-currency value in the discount label and the
            // first of its currency costs as the price.
            if (_LabelDiscountHardCurrency != null && reward != null)
            {
                _LabelDiscountHardCurrency.text = reward.hardCurrencyValue.ToString();
            }
            if (reward != null && reward.currencyCosts != null && reward.currencyCosts.Count > 0)
            {   
			    _LabelHardCurrency.text = reward.currencyCosts.Values.First().ToString();
            }
        }

		_LabelAds.gameObject.SetActive(UserData.pPlayer._ShowAds);

		if (reward != null)
		{
			if (reward.rewards != null)
			{
				if (reward.rewards.currencies != null)
				{
					// One card per granted currency: hard currency uses the gold icon, while soft
					// currency and VIP points share the cash icon. A key matching none of these
					// gives a null resource name.
					foreach (var key in reward.rewards.currencies.Keys)
					{
						string resourceName = null;
						if (key == Currencies.hardCurrency)
						{
							resourceName = "storeicons/goldGroup01";
						}
						if (key == Currencies.softCurrency)
						{
							resourceName = "storeicons/cashGroup01";
						}
						if (key == Currencies.vipPoints)
						{
							resourceName = "storeicons/cashGroup01";
						}
						// Every reward card is built at level 5 with no progress value.
						InstantiateCard(resourceName, reward.rewards.currencies[key], 5, null);
						++j;
					}
				}
				if (reward.rewards.items != null)
				{
					for (int jj = 0; jj < reward.rewards.items.Length; ++jj)
					{
						var pItem = reward.rewards.items[jj];
						var card = InstantiateCard(pItem.id, pItem.qty, 5, null);
						// Item cards use the item id both as the asset id and for the name shown
						// on the card.
						card.SetBallNameData(pItem.id);
						++j;
					}
				}
				if (reward.rewards.energy != null)
				{
					var resourceName = "storeicons/10_Energies";
					InstantiateCard(resourceName, reward.rewards.energy, 5, null);
					++j;
				}
			}

			if(reward != null)
			{
				// Name and description come from localization keys built from the reward id, such
				// as the id followed by _name.
				_OfferName.text = Localization.Get(reward._id + "_name");
				_OfferDescription.text = Localization.Get(reward._id + "_description");
			}

	        // The reposition callback adjusts the grid's last row once the grid has laid out the
	        // cards.
	        _TableReward.onReposition += OnTableRewardReposition;
	        _TableReward.Reposition();
        }

		// Instant offers hide the timer. Any other type starts a fresh timer coroutine, which
		// counts down only for player and player-timer types.
		if (mCurrentOffer.type == Offer.Types.instant)
		{
			_TimerText.gameObject.SetActive(false);
		}
		else
		{
			_TimerText.gameObject.SetActive(true);
			if(mCurrentCouroutine!=null)StopCoroutine(mCurrentCouroutine);
			mCurrentCouroutine = UpdateExpiryTimer(mCurrentOffer);
			StartCoroutine(mCurrentCouroutine);
		}
	}

    void OnTableRewardReposition()
    {
        if(_TableButtonReward != null)
        _TableButtonReward.Reposition();
        // Invoking after one frame's duration lets the layout settle before the last row is moved.
        Invoke("DoTableRewardReposition", Time.deltaTime);
    }

    void DoTableRewardReposition()
    {
        // With four cards the fourth moves to x 0; with five, the fourth and fifth go to x -80 and
        // 80. Each keeps the y the grid gave it, and other counts keep the grid layout.
        int noOfItemInTable = _TableReward.transform.childCount;
        if (noOfItemInTable == 4)
        {
            var itemLast = _TableReward.transform.GetChild(3);
            itemLast.transform.localPosition = new Vector3(0, itemLast.transform.localPosition.y, 0);
        }
        else if (noOfItemInTable == 5)
        {
            var itemLast = _TableReward.transform.GetChild(3);
            itemLast.transform.localPosition = new Vector3(-80, itemLast.transform.localPosition.y, 0);
            var item2Last = _TableReward.transform.GetChild(4);
            item2Last.transform.localPosition = new Vector3(80, item2Last.transform.localPosition.y, 0);
        }
    }
	
    UICard InstantiateCard(string assetId, int? noOfItem, int? cardLevel, int? progressValue)
    {
        // The card is parented under the reward grid and tracked in mCardList so the next
        // Initialize destroys it; an int progress value becomes a nullable float.
        var go = Instantiate(_CardPrefab, _TableReward.transform);
        go.Init(UICard.CardName.OFFER);
        go.SetItemsInCard(assetId, noOfItem, cardLevel, progressValue.HasValue ? (float?)progressValue.Value : null, null, true, string.Empty, string.Empty);        
        mCardList.Add(go);
        return go;
    }

	void SubscribeEvents()
    {
        // These purchase events are hooked only while an in-app purchase from this panel is in
        // progress, and each result handler unhooks all of them.
        GSPurchaseManager.OnItemPurchaseStarted += HandleOnItemPurchaseStarted;
        GSPurchaseManager.OnItemPurchased += OnItemPurchased;
        GSPurchaseManager.OnItemPurchaseCancel += OnItemPurchaseCancel;
        GSPurchaseManager.OnUnexpectedError += OnPurchaseFailed;
    }

    /// <summary>
    /// A cancelled store purchase hides the loading cursor, logs a cancelled analytics event and
    /// shows the failure popup.
    /// </summary>
    void OnItemPurchaseCancel(UnityEngine.Purchasing.Product obj)
    {
        UiLoadingCursor.Show(false);
        Dictionary<string, object> eventVal = new Dictionary<string, object>();
        eventVal.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "cancelled");
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, eventVal);
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_failed", false);
        UnSubscribeEvents();
    }

    void OnItemPurchased(UnityEngine.Purchasing.Product arg1, string arg2)
    {
		UiLoadingCursor.Show(false);
		// The success flow runs first. Then analytics record the in-app purchase flag, send the
		// starter bundle event for player-timer offers and report any hard currency the reward
		// grants.
		OnOfferPurchasedSucess(true);
		VirtualGood reward = GSOffers.GetRewardForOffer(mCurrentOffer);
		UserData.AddData(key: UIStore.InAppPurchasedKey, value: 1);
		if (mCurrentOffer.type == Offer.Types.playerTimer) CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.BundleStarter, null);
		Dictionary<string, object> eventVal = new Dictionary<string, object>();
		eventVal.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "Success");
		if (reward != null) eventVal.Add(CGAnalyticEventsData.pInstance.IAPId, reward._id);
		eventVal.Add(CGAnalyticEventsData.pInstance.IAPSource, "Offer");
		var hardCurrencyEarned = 0;
		if (reward != null && reward.rewards != null && reward.rewards.currencies != null)
		{
			foreach (var cur in reward.rewards.currencies.Keys)
			{
				if (cur == Currencies.hardCurrency)
				{
					hardCurrencyEarned = reward.rewards.currencies[cur];
					eventVal.Add(CGAnalyticEventsData.pInstance.HardCurrencyEarned, hardCurrencyEarned);
				}
			}
		}

		CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, eventVal);
        // Also records the purchase through RecordIAP using the product's store metadata.
        UnityEngine.Purchasing.Product localPriceInfo = SelneRa.GSPurchaseManager.GetItemsMetadata(reward.GetProductId());
        SelneRa.CGAnalyticsManager.RecordIAP(localPriceInfo, CurrencyType.HardCurrency.ToString(), 1);

        UnSubscribeEvents();
    }

    void HandleOnItemPurchaseStarted(UnityEngine.Purchasing.Product obj)
    {
    }

    void UnSubscribeEvents()
    {
        GSPurchaseManager.OnItemPurchaseStarted -= HandleOnItemPurchaseStarted;
        GSPurchaseManager.OnItemPurchased -= OnItemPurchased;
        GSPurchaseManager.OnItemPurchaseCancel -= OnItemPurchaseCancel;
        GSPurchaseManager.OnUnexpectedError -= OnPurchaseFailed;
    }

    /// <summary>
    /// Any unexpected store error is handled like a failed purchase, and the events are then
    /// unhooked.
    /// </summary>
    void OnPurchaseFailed(int obj)
    {
        UiLoadingCursor.Show(false);
        Dictionary<string, object> eventVal = new Dictionary<string, object>();
        eventVal.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "failure");
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, eventVal);
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_failed", false);
        UnSubscribeEvents();
    }	

	public void OnClickBuy()
	{
		var reward = GSOffers.GetRewardForOffer(mCurrentOffer);
		if (reward != null)
		{
			// In-app items go to the store and report back through the hooked events; virtual
			// goods are paid in hard currency and report to OnOfferPurchased.
			if(reward.IsIAPItem)
			{
				UiLoadingCursor.Show(true);
				SubscribeEvents();
				GSPurchaseManager.BuyItem(reward.GetProductId());
				
			}
			else 
			{
				var offeredVirtualGood = mCurrentOffer.GetVirtualGood(GSConfiguration.mCatalog);
				// If hard currency is below the first listed cost, the hard-currency mini store
				// opens instead of buying.
				if (UserData.GetHardcurrency() < offeredVirtualGood.currencyCosts.Values.First())
				{
					UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
					return;
				}
				UiLoadingCursor.Show(true);
				GSPurchasing.BuyVirtualGoods(mCurrentOffer._id, Currencies.hardCurrency, 1, OnOfferPurchased);
			}
			
		}
	}

	void OnOfferPurchased(string productID, GSPurchasing.PurchaseResponse obj)
	{
		UiLoadingCursor.Show(false);
		// A null or empty error in the response counts as success.
		OnOfferPurchasedSucess(string.IsNullOrEmpty(obj.error));
	}

	void OnOfferPurchasedSucess(bool isSucess)
	{
		if (isSucess)
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Purchase Successful", false);
			// The offer leaves the player's offer list at once; the rest of the follow-up waits
			// for the success popup to be hidden.
			UserData.pPlayer.offers.Remove(mCurrentOffer._id);
			Singleton<GuiManager>.Instance.popupPanel.OnHide += OnPopupPanelDisabled;
			// A successful offer purchase also saves a NoAds flag if the player has none; when
			// that save succeeds, the bool overload of OnOfferPurchased turns ads off.
			if (!UserData.pPlayer.publicData.ContainsKey("NoAds"))
			{
				GSUserData.SavePlayerData(new Dictionary<string, object> { { "NoAds", true } }, OnOfferPurchased, true);
			}
		}
		else
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Purchase Failed", false);
		}
	}

	void OnOfferPurchased(bool sucess)
	{
		if (sucess)
		{
			UserData.pPlayer.SetShowAds(false);
		}
	}

	private void OnPopupPanelDisabled()
	{
		// One-shot handler: it unhooks itself so later popups do not run it again.
		Singleton<GuiManager>.Instance.popupPanel.OnHide -= OnPopupPanelDisabled;
		// Store panels notify their owner and disable the buy button, while popups play the reward
		// effect; the main menu is refreshed in both cases.
		if (OnOfferPurchase!=null && !isPopup)
		{
			OnOfferPurchase.Invoke(mCurrentOffer._id , true);
		}

		GuiSingleton<UiMainMenu>.Instance._MainMenu.RefreshScreen();
		if (isPopup)			
			ShowOfferRewardPurchaseEffect();
		else
			_ContainerPurchaseButtonWidget.GetComponentInChildren<UIButton>().enabled = false;
	}

	private void ShowOfferRewardPurchaseEffect()
	{
		UserData.pInstance.UpdateCurrencyWithAnimation(1);
		VirtualGood reward = GSOffers.GetRewardForOffer(mCurrentOffer);

		if (reward != null && reward.rewards.currencies != null)
		{			
			// Finds the offer button's position in this panel's space by briefly reparenting it
			// here, because setting parent keeps the world position, then restores its old parent.
			Vector3 ofrButtonPos = Vector3.zero;
			Transform oldParent = _OfferButtonTransform.parent;
			_OfferButtonTransform.parent = this.transform;
			ofrButtonPos = _OfferButtonTransform.localPosition;
			_OfferButtonTransform.parent = oldParent;
			// Gold particles play for hard currency and cash particles for soft currency, both
			// starting from the button position.
			foreach (var key in reward.rewards.currencies.Keys)
			{
				if (key == Currencies.hardCurrency)
				{
					if (_GoldPartilce != null)
					{
						_GoldPartilce.transform.localPosition = ofrButtonPos;
						_GoldPartilce.Play();
					}
				}
				else if (key == Currencies.softCurrency)
				{
					if (_CashPartilce != null)
					{
						_CashPartilce.transform.localPosition = ofrButtonPos;
						_CashPartilce.Play();
					}
				}
			}
		}
		// The gold particle lifetime sets both the currency animation timing and the delay before
		// the panel closes itself.
		float timeStep = _GoldPartilce.GetComponent<ParticleSystem>().main.startLifetime.constant;
		UserData.pInstance.UpdateCurrencyWithAnimation(timeStep);
        _ContainerPurchaseButtonWidget.alpha = _PurchaseAlpha;
        Debug.LogError("buutton closed");
		_ContainerPurchaseButtonWidget.GetComponentInChildren<UIButton>().enabled = false;		
		_ButtonClose.gameObject.SetActive(false);

		// Marked purchased so the auto-close skips the one-time-offer confirmation and OnDestroy
		// hides the main menu's special offer container.
		isOfferPurchased = true;
		// Example: a 2 second particle lifetime closes the panel 3 seconds after the effect
		// starts.
		Invoke("OnClickClose", 1 + timeStep);
	}
	
	public void OnClickClose()
	{
		UpdateAnimPosition();
		// Dismissing an unpurchased instant offer asks for confirmation; the animator is disabled
		// while that dialog shows, and only Okay hides the panel.
		if(mCurrentOffer.type == Offer.Types.instant&&!isOfferPurchased)
		{

			var popupData = new PopupData();
			popupData.title = "ONE TIME OFFER";
			popupData.cancelText = "Cancel";
			popupData.okayText = "Okay";
			popupData.message = "This is an one time Offer \nAre you sure you want to dismiss ?";
			popupData.showOk = true;
			popupData.showCancel = true;
			popupData.onOkayClicked += OnHidePanel;
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(popupData , true);
			animator.enabled = false;
		}
		else
			OnHidePanel();
			
	}

	private void OnHidePanel()
	{		
		Hide(true);
		if(isPopup)
		{
			UiMiniStore.OnClickStore -= OnWentToStore;
		}

		// Instant offers leave the player's offers once hidden; timed offers stay until they
		// expire or are bought.
		if ((mCurrentOffer.type==Offer.Types.instant)&&UserData.pPlayer.offers.ContainsKey(mCurrentOffer._id))UserData.pPlayer.offers.Remove (mCurrentOffer._id);
	}

	/// <summary>
	/// Points the end position of the default animation at outMarker so the exit animation ends there.
	/// </summary>
	private void UpdateAnimPosition()
	{
		// Called on enable and on close, so the exit animation targets outMarker's current
		// position; it expects an animation whose name matches _DefaultAnim.
		if(anim3D != null)
		{
			var nodeAnim = anim3D._Anims.Find(e=> e._Name.Equals(anim3D._DefaultAnim));
			nodeAnim._ToPosition = outMarker.localPosition;
		}
			
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UserData.pPlayer.OnAdsPurchased -= OnAdsPurchase;
		// After a purchase here the main menu's special offer container is hidden, and a popup
		// tells the notification manager it is no longer showing.
		if (isOfferPurchased)
		{
			GuiSingleton<UiMainMenu>.Instance._MainMenu.mSpecialOfferContainer.SetActive(false);
		}
		if (isPopup)
		{
			UserNotifyManager.pInstance.DisableShowiningPopup();
		}
	}
}
