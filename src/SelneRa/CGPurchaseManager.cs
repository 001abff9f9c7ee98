using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SelneRa
{
	/// <summary>
	/// The in-game market of real-money items. The market is the catalog's virtual goods that have a
	/// store product id, each giving the currency, energy or unlimited energy of its rewards. The
	/// store is set up with those products once the catalog is loaded. A purchase goes through the
	/// store; when the store takes the money it is recorded in the purchase history and
	/// OnItemPurchased lets the caller grant the item. A purchase the store refuses or the player
	/// cancels reaches OnItemPurchaseCancel, any other failure OnUnexpectedError (-1 when the store
	/// or the product is unknown, otherwise the store's failure reason).
	/// </summary>
	public static class CGPurchaseManager
	{
		public static event Action<Product> OnItemPurchaseStarted;
		public static event Action<Product> OnItemPurchaseCancel;
		public static event Action<Product, string> OnItemPurchased;
		public static event Action<int> OnUnexpectedError;

		private static IStoreController mController;
		private static StoreListener mListener;
		private static Catalog mMarketCatalog;
		private static CGMarkeItem[] mMarketItems;

		/// <summary>
		/// The market items; none before the catalog is loaded.
		/// </summary>
		public static CGMarkeItem[] GetMarketItems()
		{
			if (GSConfiguration.mCatalog == null || GSConfiguration.mCatalog.virtualGoods == null)
			{
				return new CGMarkeItem[0];
			}

			if (mMarketItems == null || mMarketCatalog != GSConfiguration.mCatalog)
			{
				List<CGMarkeItem> items = new List<CGMarkeItem>();
				foreach (VirtualGood good in GSConfiguration.mCatalog.virtualGoods.Values)
				{
					CGMarkeItem item = ToMarketItem(good);
					if (item != null)
					{
						items.Add(item);
					}
				}
				mMarketItems = items.ToArray();
				mMarketCatalog = GSConfiguration.mCatalog;
			}
			return mMarketItems;
		}

		/// <summary>
		/// The kinds of reward the market items give, in the order of StorePurchaseCurrencyType.
		/// </summary>
		public static StorePurchaseCurrencyType[] GetAllCurrecyTypes()
		{
			CGMarkeItem[] items = GetMarketItems();
			List<StorePurchaseCurrencyType> types = new List<StorePurchaseCurrencyType>();
			foreach (StorePurchaseCurrencyType type in Enum.GetValues(typeof(StorePurchaseCurrencyType)))
			{
				for (int i = 0; i < items.Length; i++)
				{
					if (items[i]._RewardingCurrencyType == type)
					{
						types.Add(type);
						break;
					}
				}
			}
			return types.ToArray();
		}

		/// <summary>
		/// The store's product for the id, or null when the store or the product is unknown.
		/// </summary>
		public static Product GetItemsMetadata(string inProductId)
		{
			Initialize();
			return mController != null ? mController.products.WithID(inProductId) : null;
		}

		/// <summary>
		/// True when the store knows the product and it can be bought.
		/// </summary>
		public static bool IsItemAvailable(string inProductId)
		{
			Product product = GetItemsMetadata(inProductId);
			return product != null && product.availableToPurchase;
		}

		/// <summary>
		/// Buys the product; inPayload comes back with OnItemPurchased.
		/// </summary>
		public static void BuyItem(string inProductId, string inPayload = "")
		{
			Initialize();

			Product product = mController != null ? mController.products.WithID(inProductId) : null;
			if (product == null || !product.availableToPurchase)
			{
				CGDebug.LogException("CGPurchaseManager::BuyItem product not available " + inProductId, CGDebug.Priority.High);
				if (OnUnexpectedError != null)
					OnUnexpectedError(-1);
				return;
			}

			if (OnItemPurchaseStarted != null)
				OnItemPurchaseStarted(product);

			mListener.pPayload = inPayload;
			mController.InitiatePurchase(product);
		}

		static CGMarkeItem ToMarketItem(VirtualGood inGood)
		{
			if (inGood == null || !inGood.IsIAPItem || inGood.rewards == null)
			{
				return null;
			}

			CGMarkeItem item = new CGMarkeItem();
			item._Name = inGood.name;
			item._ProductId = inGood.GetProductId();
			item._SpendingCurrencyType = StorePurchaseCurrencyType.RealMoney;

			Rewards rewards = inGood.rewards;
			if (rewards.currencies != null && rewards.currencies.ContainsKey(Currencies.hardCurrency))
			{
				item._RewardingCurrencyType = StorePurchaseCurrencyType.HardCurrency;
				item._RewardCount = rewards.currencies[Currencies.hardCurrency];
			}
			else if (rewards.currencies != null && rewards.currencies.ContainsKey(Currencies.softCurrency))
			{
				item._RewardingCurrencyType = StorePurchaseCurrencyType.SoftCurrency;
				item._RewardCount = rewards.currencies[Currencies.softCurrency];
			}
			else if (rewards.energy.HasValue)
			{
				item._RewardingCurrencyType = StorePurchaseCurrencyType.Energy;
				item._RewardCount = rewards.energy.Value;
			}
			else if (rewards.unboundedEnergy.HasValue)
			{
				item._RewardingCurrencyType = StorePurchaseCurrencyType.Energy;
				item._RewardCount = rewards.unboundedEnergy.Value;
				item._IsIndependentItem = true;
			}
			else
			{
				return null;
			}
			return item;
		}

		/// <summary>
		/// Sets the store up with the market's products once the catalog is loaded.
		/// </summary>
		static void Initialize()
		{
			if (mController != null || mListener != null)
			{
				return;
			}

			CGMarkeItem[] items = GetMarketItems();
			if (items.Length == 0)
			{
				return;
			}

			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			for (int i = 0; i < items.Length; i++)
			{
				builder.AddProduct(items[i]._ProductId, ProductType.Consumable);
			}

			mListener = new StoreListener();
			UnityPurchasing.Initialize(mListener, builder);
		}

		static CGMarkeItem FindMarketItem(string inProductId)
		{
			CGMarkeItem[] items = GetMarketItems();
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i]._ProductId == inProductId)
				{
					return items[i];
				}
			}
			return null;
		}

		class StoreListener : IStoreListener
		{
			public string pPayload = string.Empty;

			public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
			{
				mController = controller;
			}

			public void OnInitializeFailed(InitializationFailureReason error)
			{
				CGDebug.LogException("CGPurchaseManager store not available : " + error, CGDebug.Priority.High);
				mListener = null;
			}

			/// <summary>
			/// The store took the money: the purchase is recorded and the caller grants the item.
			/// </summary>
			public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
			{
				Product product = e.purchasedProduct;
				CGMarkeItem item = FindMarketItem(product.definition.id);
				if (item != null)
				{
					UserData.AddPurchaseToHistory(item);
				}

				if (OnItemPurchased != null)
					OnItemPurchased(product, pPayload);
				return PurchaseProcessingResult.Complete;
			}

			public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
			{
				Debug.Log("CGPurchaseManager purchase of " + (product != null ? product.definition.id : "?") + " failed : " + failureReason);
				if (failureReason == PurchaseFailureReason.UserCancelled || failureReason == PurchaseFailureReason.PaymentDeclined)
				{
					if (OnItemPurchaseCancel != null)
						OnItemPurchaseCancel(product);
				}
				else if (OnUnexpectedError != null)
				{
					OnUnexpectedError((int)failureReason);
				}
			}
		}
	}
}
