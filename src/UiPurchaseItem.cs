/*
 * Drives one store entry, which holds either a market item or a virtual good. The buy button
 * routes by how the item is paid: Gift items open the gifts panel, Ads items play a rewarded video
 * or an offerwall, and free items need nothing here. When a rewarded video closes, a reward popup
 * appears. Collecting it credits soft or hard currency to UserData, or energy through
 * EnergyManager, using the value the ad manager reports for the mapped video reward type.
 */
using UnityEngine;
using BRADADEX.WebService;
using SelneRa;
using static PlayerIOManager;
using System;
using BRADADEX;

public class UiPurchaseItem : MonoBehaviour
{
	/// <summary>
	/// Set only by the VirtualGood form of SetupItem. It is invoked with mVirtualGood on every
	/// online buy click, before the market item routing.
	/// </summary>
	public event Action<VirtualGood> OnClickCallback;
	public UITexture _IconTexture;
	public UILabel _Price;
	public UILabel _Value;
	public UILabel _Name;
	public GameObject _ExtraOffer;
	public UILabel _OfferValue;
	public Anim3D _IconAnim;
	public Color _FreeItemColor = Color.green;

	public CurrencyItemReference[] _ItemReference;

	public PurchasePopUp _PurchasePopUp;

	public UISprite _BuyCurrency;
	public UITable _Table;
	public UIWidget[] _FreeItemsHighlighter;
	private CGMarkeItem mPurchaseInfo;
	private VirtualGood mVirtualGood;
	private bool mResetTable;

	/// <summary>
	/// Pairs a store currency type with an icon name.
	/// </summary>
	[Serializable]
	public class CurrencyItemReference
	{
		public SelneRa.StorePurchaseCurrencyType _Type;
		public string _IconName;
	}

	/// <summary>
	/// Stores the market item that OnClickingBuy and the ad handlers read its spending and reward
	/// types from.
	/// </summary>
	public void SetupItem(CGMarkeItem inPurchaseInfo, Action<CGMarkeItem> inClickCallback)
	{
		mPurchaseInfo = inPurchaseInfo;
	}

	/// <summary>
	/// Fills the labels for a virtual good: the price shows 0 and the value shows its hardCurrency
	/// entry from rewards.currencies.
	/// </summary>
	public void SetupItem(VirtualGood inPurchaseInfo, Action<VirtualGood> inClickCallback)
	{
		mVirtualGood = inPurchaseInfo;
		
		_Name.text = inPurchaseInfo.name;
		_Price.text = "0";
		_Value.text = inPurchaseInfo.rewards.currencies[Currencies.hardCurrency].ToString();

		OnClickCallback = inClickCallback;
	}

	/// <summary>
	/// Hands the market item and the current icon texture to the purchase popup and shows it;
	/// without a popup it does nothing.
	/// </summary>
	private void SetupPopUp()
	{
		if (_PurchasePopUp != null)
		{
			_PurchasePopUp._MarketItem = mPurchaseInfo;
			_PurchasePopUp._IconTexture.mainTexture = _IconTexture.mainTexture;
			_PurchasePopUp.Show(true);
		}
	}

	/// <summary>
	/// A resource load callback: a completed load sets the icon from the loaded object, and an
	/// error leaves the icon unchanged.
	/// </summary>
	void OnIconLoaded(SelneRa.ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if(inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			_IconTexture.mainTexture = inObject as Texture;
		}
		else if(inEvent == SelneRa.ResourceEvent.ERROR)
		{
		}
	}

	public void OnClickingBuy()
	{
		if (!ConnectivityMonitor.pIsInternetAvailable)
		{
			GuiManager.ShowNoInternetPopUp();
			return;
		}

		if(OnClickCallback != null)
		{
			OnClickCallback(mVirtualGood);
		}

		// Routing depends on the spending type. None needs no action, Gift opens the gifts panel
		// with ENERGY, and Ads depends on the reward type. Any other type, or no market item, does
		// nothing further.
		if(mPurchaseInfo != null && mPurchaseInfo._SpendingCurrencyType == SelneRa.StorePurchaseCurrencyType.None)
		{
			//Do Nothing, Process as a free item, no purchase required.
		}
		else if(mPurchaseInfo != null && mPurchaseInfo._SpendingCurrencyType == SelneRa.StorePurchaseCurrencyType.Gift)
		{
			GiftsPanel.ShowUI("ENERGY");
		}
		else if(mPurchaseInfo != null && mPurchaseInfo._SpendingCurrencyType == SelneRa.StorePurchaseCurrencyType.Ads)
		{
			if(mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.Energy)
			{
				EnergyManager manager = EnergyManager.GetInstance();
				// An energy video plays only if EnergyManager allows one and its ad limit is not
				// reached. Otherwise a popup says energy is full or names the reward type, in
				// lower case, as having hit its video limit.
				if(manager.CanShowVideoAd() && !manager.HasAdsLimitReached())
				{
					RenbevikAdManager.ShowRewardAds(SelneRa.VideoRewardTypes.Energy, VideoAdStateHandler, "UiShop");
				}
				else
				{
					if (manager.pIsUnlimitedEnergyOn || manager.pHasFullEnergy)
					{
						GuiManager.Instance.popupPanel.ShowPanel("energy_full", string.Empty, null, string.Empty, null, false, false, true, null, false, "tournament_title_info");
					}
					else
					{
						GuiManager.Instance.popupPanel.ShowPanel(string.Format(Localization.Get("video_limit_reached"), Localization.Get(mPurchaseInfo._RewardingCurrencyType.ToString().ToLower()).ToLower()), string.Empty, null, string.Empty, null, false, false, true, null, false, "tournament_title_info");
					}
				}
			}
			else if(mPurchaseInfo != null && mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.SoftCurrency)
			{
				SelneRa.VideoRewardTypes rewardType = SelneRa.VideoRewardTypes.Coins;
				RenbevikAdManager.ShowRewardAds(rewardType, VideoAdStateHandler, "UiShop");
			}
			else if(mPurchaseInfo != null && mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.HardCurrency)
			{
				// Hard currency uses the offerwall when it is enabled for the store placement;
				// otherwise a Cash video plays.
				if (SelneRa.CGAdManager.IsOfferwallEnabled("store"))
				{
					SelneRa.CGAdManager.ShowOfferwall(string.Empty, SelneRa.AdsProvider.Tapdaq, null, null);
				}
				else
				{
					SelneRa.VideoRewardTypes rewardType = SelneRa.VideoRewardTypes.Cash;
					RenbevikAdManager.ShowRewardAds(rewardType, VideoAdStateHandler, "UiShop");
				}
			}
		}
		else
		{
		}
	}

	protected void HandleOnConfirmation()
	{
	}

	/// <summary>
	/// Maps the reward type to a video reward: HardCurrency to Cash, SoftCurrency to Coins, and
	/// anything else to Energy.
	/// </summary>
	private SelneRa.VideoRewardTypes GetVideoRewardingType(SelneRa.StorePurchaseCurrencyType type)
	{
		SelneRa.VideoRewardTypes videoRewardingType = SelneRa.VideoRewardTypes.Cash;
		if(type == SelneRa.StorePurchaseCurrencyType.HardCurrency)
		{
			videoRewardingType = SelneRa.VideoRewardTypes.Cash;
		}
		else if(type == SelneRa.StorePurchaseCurrencyType.SoftCurrency)
		{
			videoRewardingType = SelneRa.VideoRewardTypes.Coins;
		}
		else
		{
			videoRewardingType = SelneRa.VideoRewardTypes.Energy;
		}

		return videoRewardingType;
	}

	/// <summary>
	/// Needs mPurchaseInfo set, since both handled states read its reward type. A finished ad shows
	/// the reward popup with OnCollectRewards as its collect action. Reaching the limit shows the
	/// limit popup for soft and hard currency only.
	/// </summary>
	private void VideoAdStateHandler(object inSender, SelneRa.AdState inState)
	{
		if(inState == SelneRa.AdState.AdCloseFinish)
		{
			SelneRa.VideoRewardTypes videoRewardingType = GetVideoRewardingType(mPurchaseInfo._RewardingCurrencyType);
			int rewardValue = (int)SelneRa.CGAdManager.GetRewardValueForType(videoRewardingType);
			GuiManager.Instance._VideoRewardPopupPanel.ShowRewardPopup(videoRewardingType, rewardValue, Localization.Get(SelneRa.CGAdManager.pVideoRewardsText), OnCollectRewards);
		}
		else if(inState == SelneRa.AdState.ReachedMaxLimit)
		{
			if(mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.SoftCurrency || mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.HardCurrency)
			{
				GuiManager.Instance.popupPanel.ShowPanel(string.Format(Localization.Get("video_limit_reached"), Localization.Get(mPurchaseInfo._RewardingCurrencyType.ToString().ToLower()).ToLower()), string.Empty, null, string.Empty, null, false, false, true, null, false, "tournament_title_info");
			}
		}
		else
		{
		}
	}

	void Update()
	{
		if (mResetTable)
		{
			mResetTable = false;
		}
	}

	private void OnCollectRewards()
	{
		// The reward value is looked up again at collect time, so it is whatever the ad manager
		// reports then.
		SelneRa.VideoRewardTypes videoRewardingType = GetVideoRewardingType(mPurchaseInfo._RewardingCurrencyType);
		int rewardValue = (int)SelneRa.CGAdManager.GetRewardValueForType(videoRewardingType);
		if(mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.SoftCurrency)
		{
			PlayerIOManager.UserData.AddCurrency(CurrencyType.SoftCurrency, rewardValue);
			UserData.Save();
		}
		else if(mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.HardCurrency)
		{
			PlayerIOManager.UserData.AddCurrency(CurrencyType.HardCurrency, rewardValue);
			UserData.Save();
		}
		else if(mPurchaseInfo._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.Energy)
		{
			// Energy goes through AddEnergyViaAd rather than UserData, and no save is called here.
			EnergyManager.GetInstance().AddEnergyViaAd(rewardValue);
		}
	}
}
