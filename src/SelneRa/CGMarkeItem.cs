using System;

namespace SelneRa
{
	/// <summary>
	/// An item of the in-game market: what is bought with what (the spending currency may be real
	/// money, ads or a gift), the price, and what and how much it gives.
	/// </summary>
	[Serializable]
	public class CGMarkeItem
	{
		public string _Name;
		public string _ProductId;
		public int _Price;
		public StorePurchaseCurrencyType _SpendingCurrencyType;
		public StorePurchaseCurrencyType _RewardingCurrencyType;
		public int _RewardCount;

		/// <summary>
		/// Shown in debug builds only.
		/// </summary>
		public bool _DebugItem;

		/// <summary>
		/// Shown on its own, outside the store's categories.
		/// </summary>
		public bool _IsIndependentItem;
	}
}
