using SelneRa;
using UnityEngine;

public class PurchasePopUp : GuiPanel
{
	public UILabel _ItemName;
	public UITexture _IconTexture;

	public UISprite _RewardingIcon;
	public UILabel _Value;

	public UISprite _PurchaseIcon;
	public UILabel _Cost;


	public CGMarkeItem _MarketItem;

	public UiPurchaseItem.CurrencyItemReference[] _ItemReference;

	/// <summary>
	/// Fills the popup from _MarketItem; the icons stay unchanged when no entry in _ItemReference
	/// matches a currency type.
	/// </summary>
	public override void Show(bool animate = true)
	{
		base.Show(animate);
		_Cost.text = _MarketItem._Price.ToString();

		//Set Spending Currency
		foreach (var item in _ItemReference)
		{
			if (item._Type == _MarketItem._SpendingCurrencyType)
			{
				_PurchaseIcon.spriteName = item._IconName;
				break;
			}
		}

		_ItemName.text = Localization.Get(_MarketItem._Name);
		_Value.text = Utilities.GetNumInUSFormat(_MarketItem._RewardCount);

		//Set Rewarding Currency
		foreach (var item in _ItemReference)
		{
			if (item._Type == _MarketItem._RewardingCurrencyType)
			{
				_RewardingIcon.spriteName = item._IconName;
				break;
			}
		}
	}

	/// <summary>
	/// Tapped on Back Button
	/// </summary>
	public void OnBack()
	{
		Hide(true);
	}

	/// <summary>
	/// Call on Buy Button this will add the rewarding currency in the player record 
	/// and subtract the spending currency with respect to the shelf item.
	/// </summary>
	public void OnBuy()
	{
		CurrencyType gainType = _MarketItem._RewardingCurrencyType.GetUserDataCurrencyTypeFor();
		CurrencyType subtractType = _MarketItem._SpendingCurrencyType.GetUserDataCurrencyTypeFor();
		// The price is truncated to int, so a fractional price is compared and charged rounded
		// down.
		int amount = (int)_MarketItem._Price;
		// An unmapped currency type reads as -1, which fails this check for any price of zero or
		// more.
		if (GetCurrencyByType(subtractType) >= amount)
		{
			// Reward is granted before the cost is taken; both run only after the balance check
			// passes.
			UserData.pInstance.AddCurrency(gainType, _MarketItem._RewardCount);
			UserData.pInstance.SubtractCurrency(subtractType, amount);
		}
		else
		{
			// Not enough currency sends the player to the hard currency tab instead of buying.
			UiPurchase.ChangeSubTab(CurrencyType.HardCurrency, false);
		}
		Hide(true);
	}

	/// <summary>
	/// Returns -1 for types without a balance, so callers comparing against a price treat them as
	/// unaffordable.
	/// </summary>
	int GetCurrencyByType(CurrencyType type)
	{
		switch (type)
		{
			case CurrencyType.SoftCurrency:
				{
					return UserData.GetSoftcurrency();
				}

			case CurrencyType.HardCurrency:
				{
					return UserData.GetHardcurrency();
				}

			default:
				{
					return -1;
				}
		}
	}
}
