using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SelneRa
{
	/// <summary>
	/// Real-money purchases: the store is set up with every virtual good of the catalog that has
	/// a product id, a purchase goes through the store, and its receipt is verified by the server
	/// (GSPurchasing), which credits the goods. Listeners hear when a purchase starts, is
	/// cancelled or refused by the store, succeeds, or fails for another reason.
	/// </summary>
	public static class GSPurchaseManager
	{
		public static event Action<Product> OnItemPurchaseStarted;
		public static event Action<Product> OnItemPurchaseCancel;
		public static event Action<Product, string> OnItemPurchased;

		/// <summary>
		/// Told a code: -1 when the store is not available, otherwise the store's failure reason.
		/// </summary>
		public static event Action<int> OnUnexpectedError;

		private static IStoreController mController;
		private static StoreListener mListener;

		/// <summary>
		/// The store's product for the id, or null when the store or the product is unknown.
		/// </summary>
		public static Product GetItemsMetadata(string productId)
		{
			Initialize();
			return mController != null ? mController.products.WithID(productId) : null;
		}

		public static void BuyItem(string productId)
		{
			Initialize();

			Product product = mController != null ? mController.products.WithID(productId) : null;
			if (product == null)
			{
				CGDebug.LogException("GSPurchaseManager::BuyItem unknown product " + productId, CGDebug.Priority.High);
				if (OnUnexpectedError != null)
					OnUnexpectedError(-1);
				return;
			}

			if (OnItemPurchaseStarted != null)
				OnItemPurchaseStarted(product);

			mController.InitiatePurchase(product);
		}

		/// <summary>
		/// Sets the store up once the catalog is loaded; until then nothing can be bought.
		/// </summary>
		static void Initialize()
		{
			if (mController != null || mListener != null || GSConfiguration.mCatalog == null || GSConfiguration.pVirtualGoods == null)
			{
				return;
			}

			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (VirtualGood good in GSConfiguration.pVirtualGoods.Values)
			{
				if (good.IsIAPItem)
				{
					builder.AddProduct(good.GetProductId(), ProductType.Consumable);
				}
			}

			mListener = new StoreListener();
			UnityPurchasing.Initialize(mListener, builder);
		}

		class StoreListener : IStoreListener
		{
			public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
			{
				mController = controller;
			}

			public void OnInitializeFailed(InitializationFailureReason error)
			{
				CGDebug.LogException("GSPurchaseManager store not available : " + error, CGDebug.Priority.High);
				mListener = null;
			}

			/// <summary>
			/// The store took the money: the server verifies the receipt and credits the goods.
			/// </summary>
			public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
			{
				Product product = e.purchasedProduct;
				GSPurchasing.PurchaseVerify(product.definition.id, product.receipt, false, (productId, response) =>
				{
					if (response != null && string.IsNullOrEmpty(response.error))
					{
						if (OnItemPurchased != null)
							OnItemPurchased(product, productId);
					}
					else if (OnUnexpectedError != null)
					{
						OnUnexpectedError((int)PurchaseFailureReason.SignatureInvalid);
					}
				});
				return PurchaseProcessingResult.Complete;
			}

			public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
			{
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
