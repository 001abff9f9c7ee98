/*
 * Holds offers deserialized from the sale promo XML: ID, time window as text, prices, store
 * product IDs, purchase type, rewards, and localized titles and banners. GetTitle and
 * GetBannerText return the entry whose Language equals the current localization language, or an
 * empty string.
 */
using System;
using System.Xml.Serialization;

namespace SelneRa.Promotion.Sale
{
	public class SalePromoRewards
	{
		public string Type;
		public int Count;
		public string IconPath;
		public string AssetPath;
		/// <summary>
		/// Defaults to End, the value after the last real reward type.
		/// </summary>
		public SalePromoItemData.SaleRewardType RewardType = SalePromoItemData.SaleRewardType.End;
	};

	[Serializable]
	public class SalePromoItemData {

		[XmlElement(ElementName = "SaleId")]
		public string _SaleId;
		
		[XmlElement(ElementName = "IconPath")]
		public string _IconPath;

		[XmlElement(ElementName = "LaunchSessionsToShowSalePromo")]
		public int LaunchSessionsToShowSalePromo = 1;
		
		[XmlElement(ElementName = "FocusSessionsToShowSalePromo")]
		public int FocusSessionsToShowSalePromo = 1;

		[XmlElement(ElementName = "TotalPopupsToShowPerDay")]
		public int TotalPopupsToShowPerDay = 5;

		/// <summary>
		/// Parsed elsewhere with the pattern "MM/dd/yyyy hh:mm tt" in the invariant culture.
		/// </summary>
		[XmlElement(ElementName = "StartTime")]
		public string _StartTime;
		
		[XmlElement(ElementName = "EndTime")]
		public string _EndTime;

		[XmlElement(ElementName = "OriginalPrice")]
		public float _OriginalPrice;

		[XmlElement(ElementName = "SalePrice")]
		public float _SalePrice;

		[XmlElement(ElementName = "Discount")]
		public float _Discount;
		
		[XmlElement("ProductIdInStore")]
		public string _ProductId;

		[XmlElement("ProductIdInStoreOriginal")]
		public string _ProductIdOriginal;
		
		/// <summary>
		/// Shown with a "$" prefix when the store has no localized price.
		/// </summary>
		[XmlElement("PriceInDollars")]
		public double _Price;

		[XmlElement("TargetUserType")]
		public TargetUserType _UserType;

		[XmlElement("PurchaseType")]
		public PurchaseType _PurchaseType;

		[XmlElement(ElementName = "PromoRewards")]
		public SalePromoRewards[] PromoRewards;

		public string SaleInfo;

		public enum TargetUserType
		{
			All = 0,
			FreeUser,
			PaidUser,

			End
		};

		public enum PurchaseType
		{
			AppStore = 0,
			InGame,
			End
		};

		/// <summary>
		/// Declaration order sets the numbers: HardCurrency is 0 and End is 6.
		/// </summary>
		public enum SaleRewardType
		{
			HardCurrency = 0,
            SoftCurrency,
			Energy,
			Ball, 
			AvatarItems,
            Bag,
			End
		};

		[XmlElement(ElementName = "Titles")]
		public Locale[] _Titles;

		public string GetTitle()
		{
			if (_Titles != null)
			{
				for (int index = 0; index < _Titles.Length; index++)
				{
					// The first title whose Language matches wins; with no match or no titles the
					// result is empty.
					if (Localization.language.Equals(_Titles[index].Language))
					{
						return _Titles[index].ID;
					}
				}
			}

			return string.Empty;
		}

		[XmlElement(ElementName = "Banner")]
		public Locale[] _Banners;

		public string GetBannerText()
		{
			if (_Banners != null)
			{
				for (int index = 0; index < _Banners.Length; index++)
				{
					if (Localization.language.Equals(_Banners[index].Language))
					{
						return _Banners[index].ID;
					}
				}
			}

			return string.Empty;
		}
	};
}
