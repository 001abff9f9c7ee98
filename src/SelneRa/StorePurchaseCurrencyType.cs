/*
 * Ways a store item can be paid for, from RealMoney (0) to None (6).
 */
namespace SelneRa
{
    public enum StorePurchaseCurrencyType
    {
        RealMoney,
        SoftCurrency,
        HardCurrency,
        Energy,
        Ads,
        Gift,
        None
    }
}
