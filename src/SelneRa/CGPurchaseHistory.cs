/*
 * Records in-app purchases with a server timestamp and price, and totals those prices over all
 * time or over a recent day window. Whether the user counts as paying is read from stored user
 * data, not from this history.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace SelneRa
{
    public class CGPurchaseHistoryData
    {
        public DateTime _TimeOfPurchase;
        public string _ProductId;
        public double _Price;

        public CGPurchaseHistoryData() { }

        /// <summary>
        /// The timestamp comes from ServerTime when the record is built, so it marks when the
        /// purchase was added to history.
        /// </summary>
        public CGPurchaseHistoryData(CGMarkeItem item)
        {
            _ProductId = item._ProductId;
            _TimeOfPurchase = ServerTime.pCurrentTime;
            _Price = item._Price;
        }
    }

    [System.Serializable]
    public class CGPurchaseHistory
    {        
        public List<CGPurchaseHistoryData> _PurchaseHistory = new List<CGPurchaseHistoryData>();

        public float _TotalDollarsSpent
        {
            get
            {
                var list = GetPurchases();
                return GetExpenditureFor(list);
            }
        }

        public float _TotalDollarsSpentInLast30Days
        {
            get
            {
                var list = GetPurchasesWithinTheLast(30);
                return GetExpenditureFor(list);
            }
        }

        public float _TotalDollarsSpentInLast7Days
        {
            get
            {
                var list = GetPurchasesWithinTheLast(7);
                return GetExpenditureFor(list);
            }
        }

        public bool pIsPayingUser
        {
            get
            {
                return UserData.GetInt(UIStore.InAppPurchasedKey, 0) > 0 ; 
            } 
        }

        public List<CGPurchaseHistoryData> GetPurchases()
        {
            return GetPurchasesWithinTheLast(-1);
        }

        /// <summary>
        /// Passing -1 returns the live list itself, so callers that change the result change the
        /// history. Otherwise a purchase is kept when its age in days is below days + 1. With days
        /// 7, a purchase 7.5 days old is kept and one 8 days old is not.
        /// </summary>
        public List<CGPurchaseHistoryData> GetPurchasesWithinTheLast(int days = -1)
        {
            if (days == -1)
            {
                return _PurchaseHistory;
            }
            else
            {
                return _PurchaseHistory.FindAll(item => (ServerTime.pCurrentTime.Subtract(item._TimeOfPurchase).TotalDays < (days + 1) ));
            }
        }

        public void AddPurchaseToHistory(CGMarkeItem item)
        {
            var p = new CGPurchaseHistoryData(item);
            _PurchaseHistory.Add(p);
        }

        public float GetExpenditureFor(List<CGPurchaseHistoryData> items)
        {
            return (float)GetExpenditureInDouble(items);
        }

        public double GetExpenditureInDouble(List<CGPurchaseHistoryData> items)
        {
            // The prices are summed as a double and only narrowed to float by GetExpenditureFor.
            double sum = 0f;
            foreach (var item in items)
            {
                sum += item._Price;
            }
            return sum;
        }

    }
}
