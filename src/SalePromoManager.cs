/*
 * Keeps the shared sale state: the offer list parsed from sale_promo_items.xml, the active offer
 * and a countdown to its end. Start registers LoadXML with UpdateManager. The loaded text is
 * deserialized, and IsSalePromoAvailable picks an offer that is unpurchased, available in the
 * purchase manager and inside its time window. SetupItem then derives the seconds left, and
 * listeners added through AddListener learn whether a sale is on. Update counts the seconds down
 * and sends false when they run out.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using SelneRa;
using SelneRa.Promotion.Sale;
using UnityEngine;
using SelneRa.SoccerHeroes.UI.Bag;

public class SalePromoManager : MonoBehaviour 
{
	/// <summary>
	/// Static, so listeners are kept across manager instances; each receives true when an offer is
	/// active.
	/// </summary>
	static Action<bool> OnSaleEvent = null;

	long mTimeRemaining = 0l;
	float mElapsedTime = 0f;

	static SalePromoData mSalePromoItems;
	static SalePromoItemData mCurrentSalePromo;

	public static  SalePromoManager pInstance => mInstance;
	static SalePromoManager mInstance;
	public static SalePromoData pSalePromoItems => mSalePromoItems;
	public static SalePromoItemData pSalePromoItem => mCurrentSalePromo;

	public static void AddListener(Action<bool> inCallback)
    {
        if(inCallback != null)
        {
            OnSaleEvent += inCallback;

            // A new listener is called at once with the current state, so it need not wait for the
            // next load or purchase.
            inCallback(IsSalePromoAvailable());
        }
	}

	public static void RemoveListener(Action<bool> inCallback)
	{
		OnSaleEvent -= inCallback;
	}

	public long pTimeRemaining
	{
		get
		{
			// Zero means either not yet computed or run out; either way the end time is parsed
			// again from the current offer.
			if(mTimeRemaining == 0)
			{
				SetupItem(mCurrentSalePromo);
			}

			return mTimeRemaining;
		}
	}

	#region MonoBehaviour

	void Awake()
	{
		// Only the first instance is kept; any later copy destroys its whole GameObject.
		if( mInstance == null )
			mInstance = this;
		else
			Destroy(gameObject);
	}

	void OnDestroy()
	{
		if( mInstance == this )
		{
			UpdateManager.RemoveUpdateListener("sale_promo_items.xml", LoadXML);
		}
	}

	void Start()
	{
		UpdateManager.AddUpdateListener("sale_promo_items.xml", LoadXML);
	}

	#endregion
	
	static bool IsSalePromoPurchased(string itemID)
	{
		// Purchases are kept per sale ID as a UserData key, so ID "spring" becomes
		// "SalePromoPurchased-spring".
		return UserData.HasKey("SalePromoPurchased-" + itemID);
	}

	public static void SalePromoPurchased(string itemID)
	{
		UserData.AddData("SalePromoPurchased-" + itemID, 1);
		// Cleared so the availability scan below can choose again.
		mCurrentSalePromo = null;

		if(OnSaleEvent != null)
            OnSaleEvent(IsSalePromoAvailable());
    }

	public static bool IsSalePromoAvailable()
	{
		if (mSalePromoItems != null && mSalePromoItems.Items != null)
		{	
			for (int i = 0; i < mSalePromoItems.Items.Length; ++i)
			{
				if (IsSalePromoPurchased(mSalePromoItems.Items[i]._SaleId))
					continue;

				if (!CGPurchaseManager.IsItemAvailable(mSalePromoItems.Items[i]._ProductId))
					continue;

				for ( int j= 0; j < mSalePromoItems.Items[i].PromoRewards.Length; ++j)
				{
					if (!IsEligibleToBuyReward(mSalePromoItems.Items[i].PromoRewards[j]))
						continue;
				}
				// Times must match the pattern exactly: month first, a 12-hour clock and an AM/PM
				// marker. Any other shape throws FormatException.
				var startDateTime = DateTime.ParseExact(mSalePromoItems.Items[i]._StartTime.Trim(), "MM/dd/yyyy hh:mm tt",
				                                   CultureInfo.InvariantCulture, DateTimeStyles.None);

				var endDateTime = DateTime.ParseExact(mSalePromoItems.Items[i]._EndTime.Trim(), "MM/dd/yyyy hh:mm tt",
				                                   CultureInfo.InvariantCulture, DateTimeStyles.None);

				// The window includes its start and excludes its end; the first item inside its
				// window wins and ends the scan.
				if (ServerTime.pCurrentTime >= startDateTime &&
				    ServerTime.pCurrentTime < endDateTime)
				{
					mCurrentSalePromo = mSalePromoItems.Items[i];
					break;
				}
				else
				{
					mCurrentSalePromo = null;
				}
			}
		}
		return !(mCurrentSalePromo == null);
	}

	private static bool IsEligibleToBuyReward(SalePromoRewards reward)
	{
		string bundleID = reward.AssetPath.ToLower();

		if (reward.RewardType == SalePromoItemData.SaleRewardType.Ball)
		{
			for (int i = 0; i < LockerRoomLogic.articleCat.balls.Count; i++)
			{
				BallData data = LockerRoomLogic.articleCat.balls[i] as BallData;

				if (bundleID.EndsWith(data.ID.ToLower()))
				{
					return true;
				}
			}
		}
		return true;
	}

	void SetupItem(SalePromoItemData salePromoItem)
	{
		try
		{
			if (salePromoItem != null)
			{
				var endDateTime = DateTime.ParseExact(salePromoItem._EndTime.Trim(), "MM/dd/yyyy hh:mm tt",
				                                      CultureInfo.InvariantCulture, DateTimeStyles.None);

				// Whole seconds between the end time and server time, cut toward zero. An end of
				// 10:00 PM at server time 9:58:30 PM gives 90.
				mTimeRemaining = (long)(endDateTime - ServerTime.pCurrentTime).TotalSeconds;
			}
			else
			{
				UiLoadingCursor.Show(false);
			}
		}
		catch (Exception e)
		{
			CGDebug.LogException("PromoSalePanel::SetupItem-> "+e.Message, CGDebug.Priority.High);
		}
	}

	void Update()
	{
		mElapsedTime += Time.deltaTime;
		// Ticks once per collected second of frame time; a frame longer than a second still
		// removes just one second.
		if (mTimeRemaining > 0 && mElapsedTime >= 1.0f)
		{
			mTimeRemaining--;
			if(mTimeRemaining <= 0)
			{
				if(OnSaleEvent != null)
					OnSaleEvent(false);
			}
			mElapsedTime = 0.0f;
		}
	}

	void LoadXML(string assetName)
	{
		// The loaded text arrives in StoreXMLLoadEvents.
		ResourceManager.Load(assetName, StoreXMLLoadEvents, ResourceManager.ResourceType.Text, null, true, false);
	}

	void StoreXMLLoadEvents(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserdata)
	{
		if (inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			try
			{
				var inString = inObject as string;
				if (!string.IsNullOrEmpty(inString))
				{
					// Replaces the whole offer list; the active offer is then chosen again from it
					// and its countdown reset.
					mSalePromoItems = Utilities.DeserializeFromXml<SalePromoData>(inString, inURL, true);

					var saleAvailable = IsSalePromoAvailable();

					if(mCurrentSalePromo != null)
					{
						SetupItem(mCurrentSalePromo);
					}

					if(OnSaleEvent != null)
                        OnSaleEvent(saleAvailable);
				}
			}
			catch (Exception)
			{
			}

			// The text asset is unloaded after every completed load, whether parsing worked or
			// not.
			ResourceManager.Unload(inURL, false, true);
		}
	}
}
