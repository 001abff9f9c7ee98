/*
 * A popup that confirms buying one bag. UpdateBagItem stores the bag, fills in its description and
 * cost, shows only the matching preview object and opens the popup. The buy button then spends
 * hard currency and opens the bag through UIBagController, or sends the player to the mini store.
 * UpdateBagItem must run before a buy click, because the click reads the stored bag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa.SoccerHeroes.UI.Bag
{
    using static SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule.Rule.Declaration;

    public class UiPurchaseBagConfirmationPopup : GuiPanel
    {
        public UILabel _BagDescription;

        public UISprite _BagCurrencyType;

        public UILabel _BagCost;

        public UIButton _BuyBagButton;

        public List<BagInfo> _Bags;

        Bag mCurrentBag;

        #region MonoBehaviour

        void Start()
        {
            if (_BuyBagButton != null)
            {
                UIEventListener.Get(_BuyBagButton.gameObject).onClick += this.HandleOnBuyBagClick;
            }

            if (_BackButton != null)
            {
                UIEventListener.Get(_BackButton.gameObject).onClick += delegate(GameObject go)
                {
                    this.Hide(true);
                };
            }
        }

        #endregion

        public void UpdateBagItem(Bag inBag)
        {
            mCurrentBag = inBag;

            Debug.LogError("cp1");

            // The localization key is the lowercased bag ID, e.g. "Gold" is looked up as "gold".
            _BagDescription.text = Localization.Get(inBag.ID.ToLower());

            for (int i = 0; i < _Bags.Count; i++)
            {
                // Every preview is toggled, so only the entries whose _ID equals the bag ID stay
                // visible.
                _Bags[i]._Bag.SetActive(_Bags[i]._ID == inBag.ID);
            }

            _BagCost.text = inBag.Cost.ToString();
            _BagCurrencyType.spriteName = "CoinIcon 1";

            Show(true);
        }

        void HandleOnBuyBagClick(GameObject go)
        {
            // The cost is taken only when the balance covers it, and the bag is then opened under
            // the "Normal" rule.
            if (UserData.pInstance.SubtractCurrency(CurrencyType.HardCurrency, mCurrentBag.Cost))
            {
                UIBagController.ShowBagFor("Normal", mCurrentBag.ID, "store", mCurrentBag.Cost);
                Hide(true);
            }
            else
            {
                UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
            }
        }

        [System.Serializable]
        public class BagInfo
        {
            public string _ID;

            public GameObject _Bag;
        }
    }
}
