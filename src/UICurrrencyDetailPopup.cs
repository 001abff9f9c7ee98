/*
 * Shows a detail popup for one catalog virtual good and runs its purchase. ShowUi loads the prefab
 * asynchronously, passing the item id through the loader's user data. The loaded instance looks
 * the id up in the catalog, sets the button label, fills reward, VIP and special-offer amounts and
 * loads the icon. A purchase either goes through the in-app store, whose static events are heard
 * from Awake until OnDestroy, or spends hard currency via the server, which plays a particle burst
 * after the success popup closes.
 */
using SelneRa;
using BRADADEX.WebService;
using UnityEngine;
using System.Collections.Generic;
public class UICurrrencyDetailPopup : GuiPanel
{
	public CGWidget _PurchaseButton;
	public UITexture _CurrencyTexture;
	public UILabel _CurrencyName;
	public UILabel _RewardValue1;
	public UILabel _RewardValue2;
	public ParticleFlow _GoldPartilce;
	public ParticleFlow _CashParticle;
	public UILabel _TotalGold;
    public UILabel _LabelAds;

    string mItemId;
	VirtualGood mCurrencyItem;
	List<VIPSystemTiers> mVIPValues = new List<VIPSystemTiers>();

	protected override void Awake()
	{
		base.Awake();
		// Listens on the object carrying the button's BoxCollider, the same collider that
		// OnPurchaseClick disables during an in-app purchase.
		UIEventListener.Get(_PurchaseButton.GetComponent<BoxCollider>().gameObject).onClickBegin += OnPurchaseClick;
		// Subscribed in Awake and removed in OnDestroy, so the static purchase events stop
		// reaching the popup once it is destroyed.
		SubscribeEvents();
	}

	void Start()
	{
		// The ads label follows the player's ads flag whenever it changes; OnDestroy removes this
		// handler.
		UserData.pPlayer.OnAdsPurchased += OnCurrencyPurchased;
	}

	void OnCurrencyPurchased(bool showAds)
	{
		_LabelAds.gameObject.SetActive(showAds);
	}

	public static void ShowUi(string id)
	{
        UiLoadingCursor.Show();
		ResourceManager.Load("purchaseui/Panel-CurrencyDetail", OnPopUpLoaded, ResourceManager.ResourceType.Object, id);
	}

	static void OnPopUpLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		// Hidden before checking the result, so the cursor clears on both success and error.
		UiLoadingCursor.Show(false);
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UICurrrencyDetailPopup popup = Utilities.Instantiate<UICurrrencyDetailPopup>(inObject, "CurrencyDetailPopup", GuiManager.Instance._Root.transform);
			// The id must be set before GetItemById, which reads it; the as-cast yields null if
			// the user data is not a string.
			popup.mItemId = inUserData as string;
			popup.GetItemById();
			popup.Show(true);
		}
		else if (inEvent == ResourceEvent.ERROR)
		{
			GuiManager.Instance.popupPanel.ShowPanel("fail_to_load");
		}
	}

	void SetCurrencyDetails()
	{
		_CurrencyName.text = Localization.Get(mCurrencyItem.name);
		int hcAmount = 0, vipGold=0;
		string basePath = null;
		// Only the reward dictionary drives the display. The hardCurrency key fills the first
		// reward label and the base gold amount, while the soft and VIP keys only pick the icon
		// path. Every matched key uses the same imgAssetId icon path.
		if (mCurrencyItem.rewards != null)
		{
			if (mCurrencyItem.rewards.currencies != null)
			{
				foreach (Currencies key in mCurrencyItem.rewards.currencies.Keys)
				{
					if (key == Currencies.hardCurrency)
					{
						basePath = "storeicons/" + mCurrencyItem.imgAssetId;
						_RewardValue1.text = mCurrencyItem.rewards.currencies[key].ToString();
						hcAmount = mCurrencyItem.rewards.currencies[key];
					}
					if (key == Currencies.softCurrency)
					{
						basePath = "storeicons/" + mCurrencyItem.imgAssetId;
					}


					// The loop stops at the VIP key, so keys enumerated after it are not examined.
					// At tier 1 or below the VIP bonus is zero; above that, the tier is used
					// directly as the index into mVIPValues.
					if (key == Currencies.vipPoints)
					{
						basePath = "storeicons/" + mCurrencyItem.imgAssetId;
						if (UserData.GetVipTier() > 1)
						{
							_RewardValue2.text = mVIPValues[UserData.GetVipTier() ].goldPer100VIP.ToString();
							vipGold = mVIPValues[UserData.GetVipTier()].goldPer100VIP;
						}
						else
						{
							vipGold = 0;
							_RewardValue2.text = "0";
						}
						break;
					}
				}
			}
            
            //Calculate Special Offer
            int specialGold = 0;
            Dictionary<string, CGSpecialOffer> SpecialOfferDict = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(mCurrencyItem._id);
            if (SpecialOfferDict.ContainsKey("CGGameOfWhales"))
            {
				// The offer adds a percentage of the base gold, rounded down: 500 gold with a
				// factor of 15 gives floor(500 * 15 / 100) = 75.
				specialGold = Mathf.FloorToInt(hcAmount * SpecialOfferDict["CGGameOfWhales"].CountFactor / 100f);
            }

			// The total is base gold plus VIP gold plus offer gold, e.g. 500 + 0 + 75 = 575; the
			// analytics events later read this text back.
			_TotalGold.text = (hcAmount + vipGold + specialGold).ToString();

			if (mCurrencyItem.rewards.unboundedEnergy!=null&& mCurrencyItem.rewards.unboundedEnergy>0)
			{
				basePath = "storeicons/10Energies";
			}

            _LabelAds.gameObject.SetActive(UserData.pPlayer._ShowAds);
			// The icon path stays null when no reward key matched and there is no positive energy
			// reward.
			ResourceManager.Load(basePath, HandleOnTextureLoaded);
			
		}
	}

	void HandleOnTextureLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			_CurrencyTexture.mainTexture = (Texture)inObject;
		}
	}



	/// <summary>
	/// For unknown ids the popup gets no button label, amounts or icon, because both setters run
	/// only after a catalog hit.
	/// </summary>
	void GetItemById()
	{
		if (GSConfiguration.mCatalog.virtualGoods.ContainsKey(mItemId))
		{
			mCurrencyItem = GSConfiguration.mCatalog.virtualGoods[mItemId];
			SetPurchaseButton();
			SetCurrencyDetails();
		}
	}

	void SetPurchaseButton()
	{
		if (!string.IsNullOrEmpty(mItemId))
		{
			if (GSConfiguration.mCatalog.virtualGoods.ContainsKey(mItemId))
			{
				// Ordinary goods show their hard-currency value. In-app items show the store's
				// localized price, or a fixed placeholder when the store has no metadata for the
				// product.
				if (!mCurrencyItem.IsIAPItem)
				{
					_PurchaseButton._Label.text = mCurrencyItem.hardCurrencyValue.ToString();
				}
				else
				{
					// To handle Transparent Button as it has sprite to use it as collider
					_PurchaseButton._Sprite.gameObject.SetActive(false);

					UnityEngine.Purchasing.Product product = SelneRa.GSPurchaseManager.GetItemsMetadata(mCurrencyItem.GetProductId());
					if (product != null)
						_PurchaseButton._Label.text = product.metadata.localizedPriceString;
					else
						_PurchaseButton._Label.text = "$1.99";
				}
			}
		}
	}

	public void OnClose()
	{
		Hide(true);
	}

	public void OnPurchaseClick(GameObject go)
	{
		// The initiated analytics event is sent for every tap, including when the player lacks
		// currency and is sent to the mini store.
		Dictionary<string, object> dataParam = new Dictionary<string, object>();
		dataParam.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "initiated");

		if (mCurrencyItem.IsIAPItem)
		{
			// The collider is turned off so further taps are ignored while the store handles the
			// purchase. The failure, cancel and success handlers turn it back on.
			_PurchaseButton.GetComponent<BoxCollider>().enabled = false;
			SelneRa.GSPurchaseManager.BuyItem(mCurrencyItem.GetProductId());
		}
		else
		{
			if (UserData.pPlayer.hardCurrency >= mCurrencyItem.currencyCosts[Currencies.hardCurrency])
			{
				UiLoadingCursor.Show(true);
				GSPurchasing.BuyVirtualGoods(mCurrencyItem._id, Currencies.hardCurrency, 1, HandlePurchaseResult);
			}
			else
			{
				UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
			}
		}

		CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, dataParam);
	}

	void HandlePurchaseResult(string productID, GSPurchasing.PurchaseResponse response)
	{
		UiLoadingCursor.Show(false);
		if (string.IsNullOrEmpty(response.error))
		{
			Dictionary<string, object> dataParam = new Dictionary<string, object>();
			dataParam.Add(CGAnalyticEventsData.pInstance.HardCurrencyEarned, mCurrencyItem.currencyCosts[Currencies.hardCurrency]);
			dataParam.Add(CGAnalyticEventsData.pInstance.Quantity, _TotalGold.text);
			dataParam.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "Successful");
			dataParam.Add(CGAnalyticEventsData.pInstance.ItemCategory, UICard.CardName.CURRENCY);
			CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, dataParam);

			GuiManager.Instance.popupPanel.ShowPanel("purchase_successful");
            // The particle effect waits until the success popup hides. OnPopupPanelDisabled then
            // detaches itself, so it runs once per purchase.
            GuiManager.Instance.popupPanel.OnHide += OnPopupPanelDisabled;
		}
		else
		{
			GuiManager.Instance.popupPanel.ShowPanel("purchase_failed");
		}
	}

	void OnPopupPanelDisabled()
	{
		// The button is moved under this panel for a moment so its localPosition is in this
		// panel's space, which the particle positions copy. The old parent is restored afterwards.
		Transform parent = _PurchaseButton.transform.parent;
		_PurchaseButton.transform.parent = transform;
		if(mCurrencyItem.tags.Contains(VirtualGood.VGoodTags.catGold))
		{
			_GoldPartilce.transform.localPosition = _PurchaseButton.transform.localPosition;
			_GoldPartilce.Play();
		}
		else if(mCurrencyItem.tags.Contains(VirtualGood.VGoodTags.catCash))
		{
			_CashParticle.transform.localPosition = _PurchaseButton.transform.localPosition;
			_CashParticle.Play();
		}
		_PurchaseButton.transform.parent = parent;

		// The gold particle's start lifetime is passed as the currency animation time, for cash
		// purchases too.
		UserData.pInstance.UpdateCurrencyWithAnimation(_GoldPartilce.GetComponent<ParticleSystem>().main.startLifetime.constant);
		GuiManager.Instance.popupPanel.OnHide -= OnPopupPanelDisabled;
	}

	#region Handling_Purchase_Event
	void SubscribeEvents ()
	{
		SelneRa.GSPurchaseManager.OnItemPurchaseStarted += HandleOnItemPurchaseStarted;
		SelneRa.GSPurchaseManager.OnItemPurchased += OnItemPurchased;
		SelneRa.GSPurchaseManager.OnItemPurchaseCancel += OnItemPurchaseCancel;
		SelneRa.GSPurchaseManager.OnUnexpectedError += OnPurchaseFailed;
	}

	void UnSubscribeEvents ()
	{
		SelneRa.GSPurchaseManager.OnItemPurchaseStarted -= HandleOnItemPurchaseStarted;
		SelneRa.GSPurchaseManager.OnItemPurchased -= OnItemPurchased;
		SelneRa.GSPurchaseManager.OnItemPurchaseCancel -= OnItemPurchaseCancel;
		SelneRa.GSPurchaseManager.OnUnexpectedError -= OnPurchaseFailed;
	}

	// Call by GSManager
	void OnPurchaseFailed(int obj)
	{
        Dictionary<string, object> dataParam = new Dictionary<string, object>();
        dataParam.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "failure");
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, dataParam);

        GuiManager.Instance.popupPanel.ShowPanel("PurchaseFailed");
        _PurchaseButton.GetComponent<BoxCollider>().enabled = true;
	}

	// Call by GSManager
	private void OnItemPurchaseCancel(UnityEngine.Purchasing.Product obj)
	{
        Dictionary<string, object> dataParam = new Dictionary<string, object>();
        dataParam.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "cancelled");
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, dataParam);

        GuiManager.Instance.popupPanel.ShowPanel("PurchaseFailed");
        _PurchaseButton.GetComponent<BoxCollider>().enabled = true;
	}

	// Call by GSManager
	void OnItemPurchased(UnityEngine.Purchasing.Product arg1, string arg2)
	{
		// The NoAds flag is saved only if missing; when saving succeeds, OnCurrencyPurchase turns
		// ads off for the player.
		if (!UserData.pPlayer.publicData.ContainsKey("NoAds"))
		{
			GSUserData.SavePlayerData(new Dictionary<string, object>() { { "NoAds", true } }, OnCurrencyPurchase, true);
		}
		UserData.AddData(UIStore.InAppPurchasedKey, 1);

        Dictionary<string, object> dataParam = new Dictionary<string, object>();
        dataParam.Add(CGAnalyticEventsData.pInstance.PurchaseAction, " Success");
        dataParam.Add(CGAnalyticEventsData.pInstance.IAPId, mCurrencyItem._id);
		dataParam.Add(CGAnalyticEventsData.pInstance.IAPSource, "Store");
        dataParam.Add(CGAnalyticEventsData.pInstance.HardCurrencyEarned, _TotalGold.text);
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, dataParam);


        // Store metadata is fetched again by product id so the in-app purchase can be recorded
        // with a quantity of one.
        UnityEngine.Purchasing.Product product = SelneRa.GSPurchaseManager.GetItemsMetadata(mCurrencyItem.GetProductId());
        CGAnalyticsManager.RecordIAP(product, CurrencyType.HardCurrency.ToString(), 1);

        _PurchaseButton.GetComponent<BoxCollider>().enabled = true;
		GuiManager.Instance.popupPanel.ShowPanel("Purchase Successful");
	}

	void OnCurrencyPurchase(bool sucess)
	{
		if (sucess)
		{
			UserData.pPlayer.SetShowAds(false);
		}
	}

	// Call by GSManager
	void HandleOnItemPurchaseStarted(UnityEngine.Purchasing.Product obj)
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UserData.pPlayer.OnAdsPurchased -= OnCurrencyPurchased;
		UnSubscribeEvents();
	}
	#endregion
}
