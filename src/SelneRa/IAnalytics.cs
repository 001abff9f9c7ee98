/*
 * Contract for an analytics backend: initialised with string arguments, then records purchases of
 * Unity IAP products, virtual-item purchases with total and per-item cost, and custom events keyed
 * by name with a value map.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace SelneRa
{
    public interface IAnalytics
    {
        void Init(params string[] args);
        void RecordIAP(Product inItem, string virtualCurrencyRecieved, int quantity);
        void RecordVirtualItemPurchase(double inTotalCost, string inCurrencyType, string inVirtualItemName, double inCostPerItem, int inQuantity);
        void SendCustomEvent(string inKey, Dictionary<string, object> inValues);
        bool RequiresUserProperty { get; }
    }
}
