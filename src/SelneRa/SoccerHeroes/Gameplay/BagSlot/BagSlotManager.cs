/*
 * Keeps a fixed set of four bag slots in the saved user data, which game code fills, clears, reads
 * and starts timers on through static calls. BagSlotsManager forwards every call to the instance
 * set in Awake and to UserData.pInstance._BagSlots, creating four empty slots there when none
 * exist. Each change is written back through UserData.Save. A BagSlot is empty while it has no bag
 * ID; once filled, it stays locked until ActivateCountDown stamps a server-time start, and its
 * remaining time counts down from there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa.SoccerHeroes.Gameplay.BagSlot
{
    public class BagSlotsManager : MonoBehaviour
    {
        public const int _TotalBagSlots = 4;

        #region instance

        private static BagSlotsManager mInstance = null;

        public static BagSlotsManager pInstance
        {
            get
            {
                if (mInstance == null)
                    LogError("ERROR !! BagSlotsManager instance isn't ready yet.");

                return mInstance;
            }
        }

        #endregion instance

        #region public functions

        public static bool pIsReady
        {
            get
            {
                // Ready once an instance exists and the slot list has at least one slot.
                return pInstance != null && pInstance.pBagSlots.pIsReady;
            }
        }

        public static void RemoveBagSlotAt(int index)
        {
            List<BagSlots.BagSlot> lSlots = pInstance.pBagSlots._Slots;
            if (pInstance.pBagSlots._Slots.Count > index && index >= 0)
            {
                // The slot is replaced rather than removed, so the list keeps its length and the
                // other slots keep their positions.
                lSlots.RemoveAt(index);
                lSlots.Insert(index, new BagSlots.BagSlot());
                Save();
                Log("Removed slot at index "+index);
            }
            else
            {
                LogError("Cant remove slot at " + index + ", argument out of range for index ");
            }
        }

        public static void RemoveBagSlot(BagSlots.BagSlot inSlot)
        {
            // Relies on the slot's stored _Index; a slot with index -1 fails the range check.
            RemoveBagSlotAt(inSlot._Index);          
        }

        public static void SetBagSlot(BagSlots.BagSlot inSlot, bool save=true)
        {
            // Fills the first empty slot in list order. Example: with slot 0 filled and slot 1
            // empty, the bag goes to slot 1 and _Index becomes 1.
            if (!AreSlotsFull())
            {
                BagSlots.BagSlot lSlot     = pInstance.pBagSlots._Slots.Find((BagSlots.BagSlot p) => {return p.pIsEmpty;});
                lSlot._Index               = pInstance.pBagSlots._Slots.IndexOf(lSlot);
                lSlot._BagID               = inSlot._BagID;
                lSlot._CoolDownSeconds     = inSlot._CoolDownSeconds;
                // Speed-up cost and current cost both start from the incoming slot's current cost.
                lSlot._CurrentCost         = lSlot._SpeedUpCost = inSlot._CurrentCost;
                lSlot._CostDropPerHour     = inSlot._CostDropPerHour;
                // Passing save as false lets a caller fill several slots and save once afterwards.
                if(save) Save();
            }
            else
            {
                LogError("Slots overflow!!, cant add no more slots");
            }
        }

        public static void SetCostDropFor(BagSlots.BagSlot inSlot, int inCostDrop)
        {
            // Matched by stored index; empty slots keep -1 and are never matched.
            BagSlots.BagSlot lSlot = pInstance.pBagSlots._Slots.Find((BagSlots.BagSlot p) => { return p._Index >= 0 && p._Index == inSlot._Index; });
            if (lSlot != null)
            {
                lSlot._CurrentCost = inCostDrop;
                Log("Setting cost drop to " + inCostDrop + " for bag at index " + inSlot._Index);

                Save();
            }
            else
            {
                LogError("Failed to set cost drop for slot at index " + inSlot._Index);
            }
        }

        public static BagSlots GetBagSlots()
        {
            return pInstance.pBagSlots;
        }

        public static BagSlots.BagSlot GetBagSlotAt(int index)
        {
            List<BagSlots.BagSlot> lSlots = pInstance.pBagSlots._Slots;

            // Returns a member-wise copy, so assigning fields on it does not change the saved
            // slot. Out-of-range indexes give a new empty slot.
            if (lSlots.Count > index && index >= 0)
                return lSlots[index].Clone() as BagSlots.BagSlot;

            LogError("Cant fetch slot at index " + index);

            return new BagSlots.BagSlot();
        }

        public static bool AreSlotsFull()
        {
            return pInstance.pBagSlots.IsFull();
        }
        public static void Save()
        {
            UserData.Save();
        }

        public static void ActivateCoolDownFor(BagSlots.BagSlot inSlot)
        {
            BagSlots.BagSlot lSlot = pInstance.pBagSlots._Slots.Find((BagSlots.BagSlot p) => { return p._Index >= 0 && p._Index == inSlot._Index; });
            if(lSlot != null)
            {
                lSlot.ActivateCountDown();

                Save();
            }
            else
            {
                LogError("Failed to activate cool down for slot at index "+inSlot._Index);
            }
        }
        #endregion public functions

        
        #region private functions

        private BagSlots pBagSlots
        {
            get
            {
                // Recreates the default slots whenever the saved data has none.
                if (UserData.pInstance._BagSlots == null)
                    Init();

                return UserData.pInstance._BagSlots;
            }
        }

        void Awake()
        {
            // The instance is set before Init so the static calls find it.
            mInstance = this;
            Init();
        }

        private void Init()
        {
            if (UserData.pInstance._BagSlots == null)
            {
                UserData.pInstance._BagSlots = new BagSlots( _TotalBagSlots);
                Save();
            }
        }

        #endregion private functions

        #region util

        static void Log(string inMessage)
        {
        }

        static void LogError(string inMessage)
        {
        }

        #endregion util

    }



    [System.Serializable]
    public class BagSlots
    {
        public List<BagSlot> _Slots;

        /// <summary>
        /// Leaves _Slots unset; the count constructor builds that many empty slots.
        /// </summary>
        public BagSlots() { }

        public BagSlots(int count)
        {
            _Slots = new List<BagSlot>();

            for (int i = 0; i < count; i++)
                _Slots.Add(new BagSlot());
        }

        public bool pIsReady
        {
            get
            {
                return _Slots.Count > 0;
            }
        }


        public bool IsFull()
        {
            // TrueForAll returns true for an empty list, so zero slots count as full.
            return _Slots.TrueForAll((BagSlot p)=> {return !p.pIsEmpty;});
        }

        [System.Serializable]
        public class BagSlot : System.ICloneable
        {
            public int _Index;
            public int _CurrentCost;
            public int _SpeedUpCost;
            public int _CostDropPerHour;
            public float _CoolDownSeconds;
            public string _BagID;
            /// <summary>
            /// Activation time is kept as text and parsed back on each read; the text of
            /// DateTime.MinValue means not activated.
            /// </summary>
            string mActivatedAt;
           

            public BagSlot()
            {
                // -1 marks a slot that has no position yet; SetBagSlot assigns the real index.
                _Index = -1;
                mActivatedAt = DateTime.MinValue.ToString();
                _Index = -1;
            }

            public BagSlot(string inBagID, float inCoolDownSeconds, int inCost, int inCostDropPerHour)
            {
                _Index = -1;
                mActivatedAt = DateTime.MinValue.ToString();
                _BagID = inBagID;
                _CoolDownSeconds = inCoolDownSeconds;
                _CurrentCost = inCost;
                _SpeedUpCost = inCost;
                _CostDropPerHour = inCostDropPerHour;
            }

            public bool pIsLocked
            {
                get
                {
                    // A slot is locked until ActivateCountDown is called. A stored time that fails
                    // to parse also reads as MinValue, and so as locked.
                    return pActivated == DateTime.MinValue;
                }
            }

            public bool pIsReadyToOpen
            {
                get
                {
                    // Example: a 3600 s cooldown activated at 10:00 server time reads 15 minutes
                    // left at 10:45 and is ready from 11:00. A locked slot is ready only when its
                    // cooldown is zero or less.
                    return pRemainingTime.TotalSeconds <= 0;
                }
            }


            public bool pIsEmpty
            {
                get
                {
                    return string.IsNullOrEmpty(_BagID);
                }
            }

            public TimeSpan pRemainingTime
            {
                get
                {
                    // Locked slots report the full cooldown, not a countdown.
                    if (!pIsLocked)
                        return pActivated.AddSeconds(_CoolDownSeconds).Subtract(ServerTime.pCurrentTime);
                    else
                        return TimeSpan.FromSeconds(_CoolDownSeconds);
                }
            }

           

            public DateTime pActivated
            {
                get
                {
                    return ParseDateTime(mActivatedAt);
                }
                private set
                {
                    mActivatedAt = value.ToString();
                }
            }

            public object Clone()
            {
                // All fields are values or strings, so the shallow copy shares nothing that can be
                // changed in place.
                return this.MemberwiseClone();
            }

            public void ActivateCountDown()
            {
                pActivated = ServerTime.pCurrentTime;
            }

            DateTime ParseDateTime(string inDateTime)
            {
                DateTime lTime = DateTime.MinValue;

                // On failure TryParse leaves lTime at DateTime.MinValue, which pIsLocked treats as
                // not activated.
                if(!DateTime.TryParse(inDateTime, out lTime))
                {

                }

                return lTime;
            }

            public override string ToString()
            {
                return pIsEmpty ? "Empty" : string.Format("ID: {0} pIsLocked: {1} IsReadyToOpen: {2} pRemainingTime: {3} ActivatedTime: {4} UTC (CoolDownSec: {5} sec)", _BagID, pIsLocked, pIsReadyToOpen, pRemainingTime, pActivated, _CoolDownSeconds);
            }
        }
    }
}
