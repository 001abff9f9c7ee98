/*
 * Popup that presents the active sale offer and runs its purchase. ShowSalePromoPanel loads the
 * prefab and places it under the overlay panels. Start makes the panel exclusive, wires the back
 * and buy buttons and, for store offers, subscribes to purchase manager events. SetupItem then
 * fills prices, discount, timer and reward slots from SalePromoManager's current offer. A purchase
 * goes through the store after a short wait, or straight against hard currency; on success
 * RewardSale grants the rewards, the manager records the purchase and the panel hides.
 */
using System;
using SelneRa;
using SelneRa.SoccerHeroes.UI.Bag;
using SelneRa.Promotion.Sale;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using UnityEngine;

public class SalePromoPanel : GuiPanel
{
	public UIButton _BuyButton;
	public UILabel _Title;
	public UILabel _Timer;
	public UILabel _Discount;
	public UILabel _OriginalPrice;
	public UILabel _OriginalValue;
	public UILabel _DiscountedPrice;
	public GameObject _LoadingGearTemplate = null;
	public GameObject _GoldBar;

	public SalePromoItem _Template;

	public UITable _Table;

	public GameObject _1ItemSet;
	public GameObject _2ItemSet;
	public GameObject _3ItemSet;

	long mTimeRemaining = 0l;
	float mElapsedTime = 0f;

	string mOfferEendsText;

	protected override void Awake()
	{
		base.Awake();

		// Cached once with a trailing space so the timer text can be rebuilt every second.
		mOfferEendsText = Localization.Get("offer_ends_in") + " ";
	}

	public void Start()
	{
		CGUI.SetExclusive(this);

		if(_BackButton)
		{
			UIEventListener.Get(_BackButton.gameObject).onClickBegin += (go)=>
			{
				 OnClose();
			};
		}

		if(_BuyButton)
		{
			UIEventListener.Get(_BuyButton.gameObject).onClickBegin += (go)=>
			{
				 OnBuyItem();
			};
		}

		// Cleanup runs after the hide tween finishes, not when Hide is called.
		OnTweenOutComplete += OnHideUI;

		var salePromoItem = SalePromoManager.pSalePromoItem;

		if(salePromoItem != null)
		{
			SetupItem(salePromoItem);

			// Purchase events are hooked only for store offers; in-game purchases finish at once
			// in OnInGamePurchaseStarted.
			if (salePromoItem._PurchaseType == SalePromoItemData.PurchaseType.AppStore)
			{
				CGPurchaseManager.OnItemPurchaseStarted += HandleOnItemPurchaseStarted;
				CGPurchaseManager.OnItemPurchased += OnItemPurchased;
				CGPurchaseManager.OnItemPurchaseCancel += OnItemPurchaseCancel;
				CGPurchaseManager.OnUnexpectedError += OnPurchaseFailed;
			}
		}
	}

	void OnItemPurchaseCancel(UnityEngine.Purchasing.Product obj)
	{
		// A cancel shows the same failure popup as an error, passing code 0.
		OnPurchaseFailed(0);
	}

	void OnPurchaseFailed(int obj)
	{
		PopupData data = new PopupData();
		data.title = "purchase_failed";
		data.message = "unexpected_error";
		data.showOk = true;
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel(data, true);
	}

	void HandleOnItemPurchaseStarted(UnityEngine.Purchasing.Product obj)
	{
		// Changes only the info text of the connecting popup opened by OnBuyItem.
		if (ConnectivityMonitor.pIsInternetAvailable)
			Singleton<GuiManager>.Instance.popupPanel.lblInfo.text = Localization.Get("purchase_inprogress");
	}

	private void OnHideUI()
	{
		OnTweenOutComplete -= OnHideUI;

		CGUI.RemoveExclusive(this);

		pIsShowing = false;

		if(OnSalePromoClosed != null)
			OnSalePromoClosed();
	}

	private void OnClose()
	{
		// Undoes the subscriptions made in Start before hiding, so a closed panel gets no more
		// purchase events.
		CGPurchaseManager.OnItemPurchaseStarted -= HandleOnItemPurchaseStarted;
		CGPurchaseManager.OnItemPurchased -= OnItemPurchased;
		CGPurchaseManager.OnItemPurchaseCancel -= OnItemPurchaseCancel;
		CGPurchaseManager.OnUnexpectedError -= OnPurchaseFailed;
		Hide(true);
	}

	void SetupItem(SalePromoItemData salePromoItem)
	{
		try
		{
			if (salePromoItem != null)
			{
				var endDateTime = DateTime.ParseExact(salePromoItem._EndTime.Trim(), "MM/dd/yyyy hh:mm tt",
				                                      CultureInfo.InvariantCulture, DateTimeStyles.None);

				// Clamped to zero so an ended offer shows a zero timer and Update never counts
				// down.
				mTimeRemaining = (long)(endDateTime - ServerTime.pCurrentTime).TotalSeconds;
				if (mTimeRemaining < 0)
				{
					mTimeRemaining = 0;
				}

				_Timer.text = mOfferEendsText + TimeUtilities.GetTimerString(mTimeRemaining);
				
				_Title.text = salePromoItem.GetTitle();

				string price = string.Empty;
				_OriginalPrice.text = Localization.Get("original_value");

				if(salePromoItem._PurchaseType == SalePromoItemData.PurchaseType.AppStore)
				{
					_GoldBar.SetActive(false);
					
					// The original price is looked up under a separate store product ID from the
					// discounted one.
					var item = CGPurchaseManager.GetItemsMetadata(salePromoItem._ProductIdOriginal);
					if(item != null)
					{
						price = item.metadata.localizedPriceString;
					}

					Debug.Log("Original Item Price : " +  price);

					// Falls back to the dollar price from the XML, so a _Price of 4.99 with no
					// store price shows "$4.99".
					_OriginalValue.text = string.IsNullOrEmpty(price) ? "$" +salePromoItem._Price.ToString() : price;
					item = CGPurchaseManager.GetItemsMetadata(salePromoItem._ProductId);					 

					if(item != null)
					{
						price = item.metadata.localizedPriceString;
					}
					 
					_DiscountedPrice.text = string.IsNullOrEmpty(price) ? "$" +salePromoItem._Price.ToString() : price;
				}
				else if(salePromoItem._PurchaseType == SalePromoItemData.PurchaseType.InGame)
				{
					_GoldBar.SetActive(true);

					// In-game prices are plain numbers shown with _GoldBar enabled.
					_OriginalValue.text = salePromoItem._OriginalPrice.ToString();
					_DiscountedPrice.text = salePromoItem._SalePrice.ToString();
				}

				Debug.Log("Discounted Item Price : " +  price);
				
				// A Discount of 40 reads "40%".
				_Discount.text = salePromoItem._Discount + "%";

				if(salePromoItem.PromoRewards != null)
				{
					// The slot layout follows the reward count: 2 or 3 rewards use their own set,
					// and any other count uses the one-item set.
					var itemSet = _1ItemSet;
					if (salePromoItem.PromoRewards.Length == 2)
					{
						itemSet = _2ItemSet;
					}
					else if (salePromoItem.PromoRewards.Length == 3)
					{
						itemSet = _3ItemSet;
					}

					itemSet.SetActive(true);

					for(int i = 0; i < salePromoItem.PromoRewards.Length; i++)
					{
						var reward = salePromoItem.PromoRewards[i];
						if (reward != null)
						{
							var itemMappings = itemSet.GetComponentsInChildren<SaleItemMappings>();
							if (itemMappings != null)
							{
								// Each slot is found by its _Index matching the reward's position;
								// the child object for the reward type is then enabled.
								var itemMapping = Array.Find(itemMappings, z => z._Index == i);
								
								var item = itemMapping.GetObjectByRewardType(reward.RewardType);
								if(item != null)
								{
									item.gameObject.SetActive(true);
									var promoItem = item.GetComponent<SalePromoItem>();
									// The plus sign is hidden only for the last reward.
									promoItem.Init(reward, i == salePromoItem.PromoRewards.Length - 1, _LoadingGearTemplate);
								}
							}
						}
					}

					// Reposition runs after 0.1 seconds instead of at once, so the items just
					// enabled are in place before the table lays them out.
					_Table.Invoke("Reposition", 0.1f); 
				}

				UiLoadingCursor.Show(false);
			}
			else
			{
				UiLoadingCursor.Show(false);
			}
		}
		catch (System.Exception)
		{
			UiLoadingCursor.Show(false);

            // Any exception while filling the panel shows a failure popup whose callback hides the
            // panel.
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("webservice_failed"), HideAndAnimate, false);
		}
	}

	private void RewardSale()
	{
		List<QueueOfBags> queue = null;
		for (int j = 0; j < SalePromoManager.pSalePromoItem.PromoRewards.Length; ++j)
		{
			var rewards = SalePromoManager.pSalePromoItem.PromoRewards[j];
			if (rewards != null)
			{
				// Currencies are added directly and Energy is skipped here; a Bag reward queues
				// Count bag openings.
				if (rewards.RewardType == SalePromoItemData.SaleRewardType.SoftCurrency)
				{
					PlayerIOManager.UserData.AddSoftCurrency(rewards.Count);
				}
				else if (rewards.RewardType == SalePromoItemData.SaleRewardType.HardCurrency)
				{
					PlayerIOManager.UserData.AddHardCurrency(rewards.Count);
				}
				else if (rewards.RewardType == SalePromoItemData.SaleRewardType.Energy)
				{
					continue;
				}
				else if (rewards.RewardType == SalePromoItemData.SaleRewardType.Bag)
				{
                    if (queue == null)
                    {
                        queue = new List<QueueOfBags>();
                    }

                    for (int i = 0; i < rewards.Count; i++)
					{
						// The bag tier is the first name found in AssetPath, checked in this
						// order, else Common; "bags/ProRare" matches Rare before Pro.
						string bagKey = "Common";
						if (rewards.AssetPath.Contains("Rare"))
						{
							bagKey = "Rare";
						}
						else if (rewards.AssetPath.Contains("Premium"))
						{
							bagKey ="Premium";
						}
						else if (rewards.AssetPath.Contains("Pro"))
						{
							bagKey = "Pro";
						}
						else if (rewards.AssetPath.Contains("Champion"))
						{
							bagKey = "Champion";
						}
						else if (rewards.AssetPath.Contains("Legend"))
						{
							bagKey = "Legend";
						}

						var clipKey = new QueueOfBags("Normal", bagKey);
						queue.Add(clipKey);
					}
                }
			}
		}

		if (queue != null && queue.Count > 0)
		{
			// All queued bags are shown together once every reward has been handled.
			UIBagController.ShowBags(queue, "Sale" );
		}
    }

	private void OnItemPurchased(UnityEngine.Purchasing.Product inItem, string inText)
	{
		// Saved once before granting rewards and again after the purchase is recorded.
		UserData.Save();

		if (SalePromoManager.pSalePromoItem.PromoRewards != null)
		{
			RewardSale();

			// Recording the purchase clears the manager's current offer, so it must come after
			// RewardSale, which reads that offer.
			SalePromoManager.SalePromoPurchased(SalePromoManager.pSalePromoItem._SaleId);

			UserData.Save();
		}

		Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_success", false);

		OnClose();
	}

	private void OnInGamePurchaseStarted()
	{
		var cost = (int)SalePromoManager.pSalePromoItem._SalePrice;
		// With too little hard currency nothing happens and the panel stays open.
		if (UserData.GetHardcurrency() >= cost)
		{
			PlayerIOManager.UserData.SubtractHardCurrency(cost);
			RewardSale();

			SalePromoManager.SalePromoPurchased(SalePromoManager.pSalePromoItem._SaleId);

			UserData.Save();
			Hide(true);
		}
	}

	private void OnBuyItem()
	{
		if (SalePromoManager.pSalePromoItem._PurchaseType == SalePromoItemData.PurchaseType.AppStore)
		{
			PopupData data = new PopupData();
			data.title = "iap_purchase_title";
			data.message = "connecting";
			data.showOk = false;
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(data, true);

			// The half-second wait lets the connecting popup show before the store purchase
			// starts.
			StartCoroutine(WaitForPurchasePopup());
		}
		else
		{
			OnInGamePurchaseStarted();
		}
	}

	IEnumerator WaitForPurchasePopup()
	{
		yield return new WaitForSeconds(0.5F);

		CGPurchaseManager.BuyItem(SalePromoManager.pSalePromoItem._ProductId, string.Empty);

		if (GuiSingleton<UiInbox>.Instance != null)
		{
			GuiSingleton<UiInbox>.Instance.UpdateMessagesCount(0);
		}
	}

	public static void ShowSalePromoPanel(bool bypassExclusive = false)
	{
		// Opens only when no other exclusive UI is active, unless bypassExclusive is set.
		if((CGUI.pCurrentExclusiveUI == null) || bypassExclusive)
		{
			// Set before loading, so callers see the panel as showing while the prefab loads.
			pIsShowing = true;
			UiLoadingCursor.Show(true);
            ResourceManager.Load("salepromo/Panel - SalePromo", OnSalePromoLoaded, ResourceManager.ResourceType.Object, null, true, false);
		}
	}

	private static void OnSalePromoLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			var panel = Utilities.Instantiate<SalePromoPanel>(inObject, "Panel - SalePromo", Singleton<GuiManager>.Instance._OverlayPanels);
			panel.Show(true);
		}
		else if (inEvent == ResourceEvent.FAILED)
		{
			UiLoadingCursor.Show(false);
		}
	}

	public override void Update()
	{
		base.Update();

		mElapsedTime += Time.deltaTime;
		// Same one-second tick as the manager's countdown, but this one also refreshes the label.
		if (mTimeRemaining > 0 && mElapsedTime >= 1.0f)
		{
			mTimeRemaining--;
			mElapsedTime = 0.0f;
			_Timer.text = mOfferEendsText + TimeUtilities.GetTimerString(mTimeRemaining);
		}
	}
	/// <summary>
	/// Raised from OnHideUI once the panel has finished hiding.
	/// </summary>
	public static bool pIsShowing = false;
	public static event System.Action OnSalePromoClosed = null;
}
