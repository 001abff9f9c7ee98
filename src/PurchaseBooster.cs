/*
 * Confirmation popup for buying a booster, which pauses the game while shown and reports the
 * outcome through an event. BuyBooster shows it and stores the price and currency, and a later Buy
 * click spends them.
 */
using UnityEngine;
using SelneRa;

public class PurchaseBooster : GuiPanel
{
    public CGWidget _CloseBtn;
    public CGWidget _BuyBtn;
    public CGWidget _TitleWidget;
    public CGWidget _DescriptionWidget;
    public CGWidget _CashWidget;

    public string   _TitleText = "PURCHASE BOOSTER";
    
    private int             mPrice;
    private CurrencyType    mCurrencyType;

    public event System.Action<bool, bool> OnBoosterPurchased;

    protected override void Awake()
    {
        base.Awake();

        if (_CloseBtn != null)
        {
            // Both buttons share one handler, which tells them apart by the clicked object.
            UIEventListener.Get(_CloseBtn.gameObject).onClick += OnClick;
        }

        if (_BuyBtn != null)
        {
            UIEventListener.Get(_BuyBtn.gameObject).onClick += OnClick;
        }

        if (_TitleWidget != null)
        {
            _TitleWidget.SetText(_TitleText, true);
        }
    }

    private void OnClick(GameObject inObj)
    {
        if (inObj == _CloseBtn.gameObject)
        {
            Hide(true);

        }
        else if (inObj == _BuyBtn.gameObject)
        {
            // The panel is hidden before listeners are told. The first flag is whether
            // SubtractCurrency succeeded, and the second is always false here.
            Hide(true);

            if (OnBoosterPurchased != null)
            {
                OnBoosterPurchased(PlayerIOManager.UserData.SubtractCurrency(mCurrencyType, mPrice), false);
            }
        }
    }

    protected override void OnShown()
    {
        base.OnShown();

        PauseManager.Pause();
    }

    protected override void OnHidden()
    {
        base.OnHidden();

        PauseManager.Unpause();
    }

    public void BuyBooster(CurrencyType inType, int inPrice, string inDescription)
    {
        Show(true);

        if (_DescriptionWidget != null)
        {
            _DescriptionWidget.SetText(inDescription, true);
        }

        if (_CashWidget != null)
        {
            _CashWidget.SetText(inPrice.ToString(), true);
        }

        // Price and currency are kept for the later Buy click, and calling this again overwrites
        // them.
        mPrice = inPrice;
        mCurrencyType = inType;
    }
}
