/*
 * Fills one store row for a virtual good and runs its purchase. Init stores the good, shows the
 * row and sets the button label: ordinary goods show a hard-currency price, and in-app items show
 * the store's localized price. Tapping buy does one of two things. It can start an in-app
 * purchase, listening to the purchase manager's static events until a success, cancel or error
 * arrives. Otherwise it spends hard currency through a server purchase, whose result shows a
 * success or failure popup.
 */
using UnityEngine;
using BRADADEX.WebService;

public class PurchaseTemplate : MonoBehaviour
{
	public UILabel _RewardAmount;
	public CGWidget _PurchaseButton;
	public UILabel _Description;

	private VirtualGood mVirtualGoods;

	public void Init(VirtualGood virtualGood)
	{
		mVirtualGoods = virtualGood;
		gameObject.SetActive(true);
		_RewardAmount.text = virtualGood.description;
		_Description.text = virtualGood.name;
		SetPurchaseButton();
	}

	void SetPurchaseButton()
	{
		if (!mVirtualGoods.IsIAPItem)
		{
			_PurchaseButton._Label.text = mVirtualGoods.hardCurrencyValue.ToString();
		}
		else
		{
			_PurchaseButton._Sprite.gameObject.SetActive(false);
			UnityEngine.Purchasing.Product product = SelneRa.GSPurchaseManager.GetItemsMetadata(mVirtualGoods.GetProductId());
			// If the store has no metadata for the product id, a fixed placeholder label is shown
			// instead.
			if (product != null)
				_PurchaseButton._Label.text = product.metadata.localizedPriceString;
			else
				_PurchaseButton._Label.text = "-$1.99";
		}
	}


	public void OnClickBuy()
	{
		if (mVirtualGoods.IsIAPItem)
		{
			// Handlers are attached right before each in-app purchase. The success, cancel and
			// error handlers each detach all four, so listeners do not pile up across purchases.
			SubscribeEvents();
			SelneRa.GSPurchaseManager.BuyItem(mVirtualGoods.GetProductId());
		}
		else
		{
			// If there is not enough hard currency for one unit, the mini store opens on its
			// hard-currency page and the server is not called.
			if (UserData.pPlayer.hardCurrency>=mVirtualGoods.currencyCosts[Currencies.hardCurrency])
			{
				GSPurchasing.BuyVirtualGoods(mVirtualGoods._id, Currencies.hardCurrency, 1, HandlePurchaseResult);
			}
			else
			{
                UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
            }
		}
	}

	void HandlePurchaseResult(string productID, GSPurchasing.PurchaseResponse response)
	{
		if (string.IsNullOrEmpty(response.error))
		{
			GuiManager.Instance.popupPanel.ShowPanel("purchase_successful");
		}
		else
		{
            GuiManager.Instance.popupPanel.ShowPanel("purchase_failed");
		}
	}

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
	private void OnPurchaseFailed(int obj)
	{
		GuiManager.Instance.popupPanel.ShowPanel("PurchaseFailed");
		UnSubscribeEvents();
	}

	// Call by GSManager
	private void OnItemPurchaseCancel(UnityEngine.Purchasing.Product obj)
	{
		GuiManager.Instance.popupPanel.ShowPanel("PurchaseFailed");
		UnSubscribeEvents();
	}

	// Call by GSManager
	void OnItemPurchased(UnityEngine.Purchasing.Product arg1, string arg2)
	{
		GuiManager.Instance.popupPanel.ShowPanel("Purchase Successful");
		UnSubscribeEvents();
	}

	// Call by GSManager
	void HandleOnItemPurchaseStarted(UnityEngine.Purchasing.Product obj)
	{
	}
}
