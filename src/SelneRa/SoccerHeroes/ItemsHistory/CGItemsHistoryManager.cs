/*
 * Keeps a running tally of items by type and id and stores it as JSON in PlayerPrefs. A single
 * MonoBehaviour instance registers itself in Awake and loads the saved history, and all static
 * methods then work on that instance's list. AddItem merges quantities by item id, the Get methods
 * sum or list entries, and the Remove methods delete them. Every change is written through Save at
 * once.
 */
using System;
using System.Collections.Generic;
using SelneRa;
using SelneRa.SoccerHeroes.ItemsHistory;
using Newtonsoft.Json;
using BRADADEX;
using UnityEngine;

#pragma warning disable 109, 414

namespace SelneRa.SoccerHeroes.ItemsHistory
{
    [Serializable]
    public class ItemHistory
    {
        [Serializable]
        public class ItemHistoryInfo
        {
            public string _TypeId;
            public string _Id;
            public int _Quantity;
            public ItemHistoryInfo()
            {
            }

            public ItemHistoryInfo(string inTypeId, string inItemId, int inQuantity)
            {
                _TypeId = inTypeId;
                _Id = inItemId;
                _Quantity = inQuantity;
            }
        }
        public List<ItemHistoryInfo> _History = new List<ItemHistoryInfo>();
    }

    public class CGItemsHistoryManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key under which the whole history is stored as one JSON string; the ID
        /// constants below are type ids for callers and are not used inside this class.
        /// </summary>
        public const string _ItemsHistoryKey = "IHK";

        public const string _BallsID = "IH_BallCards";
        public const string _AvatarItemsID = "IH_AvatarItems";
        public const string _BoostersID = "IH_Boosters";
        public const string _GoldID = "IH_Gold";
        public const string _CashID = "IH_Cash";
        public const string _EnergyID = "IH_Energy";


        [HideInInspector]
        public ItemHistory _ItemsHistory = new ItemHistory();

        /// <summary>
        /// Set in Awake; the static methods read it, so they depend on the component having woken
        /// first.
        /// </summary>
        private static CGItemsHistoryManager mInstance = null;

        /// <summary>
        /// Registration has to come before Init, which writes into mInstance.
        /// </summary>
        private void Awake()
        {
            mInstance = this;
            Init();
        }

        /// <summary>
        /// Replaces the history only when the key exists and holds a non-empty string, so a missing
        /// key keeps the empty history. Any exception is caught and ignored, and the history stays
        /// as it was.
        /// </summary>
        public static void Init()
        {
            try
            {
                if (PlayerPrefs.HasKey(_ItemsHistoryKey))
                {
                    var itemsHistory = PlayerPrefs.GetString(_ItemsHistoryKey);

                    if (!string.IsNullOrEmpty(itemsHistory))
                        mInstance._ItemsHistory = itemsHistory.FromJson<ItemHistory>();
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Serializes the whole list and flushes PlayerPrefs to disk on each call; any exception is
        /// caught and ignored.
        /// </summary>
        public static void Save()
        {
            try
            {
                PlayerPrefs.SetString(_ItemsHistoryKey, mInstance._ItemsHistory.ToJson());
                PlayerPrefs.Save();
            }
            catch (Exception e)
            {
            }
        }

        #region Add
        /// <summary>
        /// Empty type or item ids are ignored. Matching uses the item id alone, so an entry keeps
        /// its first type id: adding b1 with 2 and then with 3 leaves one entry with quantity 5.
        /// </summary>
        public static void AddItem(string inTypeID, string inItemId, int inQuantity)
        {
            if (!string.IsNullOrEmpty(inTypeID))
            {
                if (!string.IsNullOrEmpty(inItemId))
                {
                    var historyItem = mInstance._ItemsHistory._History.Find(item => item._Id == inItemId);

                    if (historyItem == null)
                    {
                        mInstance._ItemsHistory._History.Add(new ItemHistory.ItemHistoryInfo(inTypeID, inItemId, inQuantity));
                    }
                    else
                    {
                        historyItem._Quantity += inQuantity;
                    }

                    Save();
                }
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Returns 0 for an empty id, a missing manager or an unknown item.
        /// </summary>
        public static int GetCountForItem(string inItemId)
        {
            int count = 0;

            if (!string.IsNullOrEmpty(inItemId) && mInstance != null)
            {
                var historyItem = mInstance._ItemsHistory._History.Find(item => item._Id == inItemId);

                if (historyItem != null)
                    count = historyItem._Quantity;
            }

            return count;
        }
        /// <summary>
        /// Sums the quantities of every entry with this type id; entries holding 2 and 3 give 5.
        /// </summary>
        public static int GetCountForType(string inTypeId)
        {
            int count = 0;

            if (!string.IsNullOrEmpty(inTypeId) && mInstance != null)
            {
                var items = mInstance._ItemsHistory._History.FindAll(item => item._TypeId == inTypeId);
                if (items != null)
                {
                    items.ForEach(item =>
                    {
                        count += item._Quantity;
                    });
                }
            }

            return count;
        }
        /// <summary>
        /// Returns a new list, empty when nothing matches, but its entries are the stored objects,
        /// so editing one changes the saved tally.
        /// </summary>
        public static List<ItemHistory.ItemHistoryInfo> GetAllItemsForType(string inTypeId)
        {
            List<ItemHistory.ItemHistoryInfo> list = new List<ItemHistory.ItemHistoryInfo>();
            if (!string.IsNullOrEmpty(inTypeId) && mInstance != null && mInstance._ItemsHistory != null)
            {
                list = mInstance._ItemsHistory._History.FindAll(p => p._TypeId == inTypeId);
            }
            return list;
        }
        #endregion

        #region Remove
        /// <summary>
        /// Removes the first entry with this id and saves only when an entry was found.
        /// </summary>
        public static void RemoveItem(string inItemId)
        {
            if (!string.IsNullOrEmpty(inItemId) && mInstance != null)
            {

                var historyItem = mInstance._ItemsHistory._History.Find(item => item._Id == inItemId);
                if (historyItem != null)
                {
                    mInstance._ItemsHistory._History.Remove(historyItem);
                    Save();
                }
            }
        }

        /// <summary>
        /// Removes every entry of the type and saves even when none matched; exceptions are caught
        /// and ignored.
        /// </summary>
        public static void RemoveAllForType(string inTypeId)
        {
            if (!string.IsNullOrEmpty(inTypeId) && mInstance != null)
            {
                try
                {
                    mInstance._ItemsHistory._History.RemoveAll(item => item._TypeId == inTypeId);
                    Save();
                }
                catch (Exception e)
                {
                }
            }
        }
        #endregion
    }
}
