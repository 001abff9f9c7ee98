/*
 * Kinds of purchasable item: regular store item, promotion or one-time purchase.
 */
namespace SelneRa
{
    public enum CGPurchasableItemType
    {
        StoreItem,
        Promo,
        OneTimePurchase
    }
}
