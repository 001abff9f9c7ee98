/*
 * A shop panel listing the bags that can be bought. When shown, it takes all "Normal" bags, drops
 * those whose IDs are in ExcludeBags and clones the hidden template once for each remaining bag
 * under the grid. It wires each clone's click to either the mini store or the confirmation popup,
 * which then handles the purchase. Destroying the panel unloads its own resource if it is loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneRa.SoccerHeroes.UI.Bag
{
    using static SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule.Rule.Declaration;

    public class UiPurchaseBags : GuiPanel
    {
        public UILabel _Title;

        public UIGrid _Grid;
        public UiPurchaseBagTemplate _BagTemplate;

        /// <summary>
        /// Bag IDs left out of the listing, matched exactly against Bag.ID.
        /// </summary>
        public string[] ExcludeBags = new string[] { "Free" ,"FTUE","National" };

        public UiPurchaseBagConfirmationPopup _ConfirmationPopup;

        public UITable _GrandParentTable;
        public UIScrollView _ScrollView;

        ShopSalePromoItem mShopSalePromoItem;

        /// <summary>
        /// Resource path of this panel, used to unload it in OnDestroy.
        /// </summary>
        public const string mPurchaseUIBags = "purchaseui/Panel - PurchaseBags";

        #region MonoBehaviour
        void Start()
        {
            if (_BagTemplate != null)
            {
                // The template is only a source for clones and stays hidden.
                _BagTemplate.gameObject.SetActive(false);
            }

            if (_ConfirmationPopup != null)
            {
                _ConfirmationPopup.Hide(true);
            }
        }

        #endregion

        protected override void OnShown()
        {
            base.OnShown();
            PopulateBagItems(ExcludeBags);
        }


        void PopulateBagItems(string[] excludeBags)
        {
            List<Bag> allBags = SelneRa.SoccerHeroes.Gameplay.Bag.BagManager.GetAllBags("Normal");
            // Holds the bags whose IDs are not in excludeBags.
            List<Bag> excludedBags = allBags.FindAll(p => !excludeBags.Contains(p.ID));

            if (excludedBags != null && excludedBags.Count > 0)
            {
                // Walking backwards adds the last bag first.
                for (int i = excludedBags.Count -1; i >= 0 ; i--)
                {
                    if (excludedBags[i] != null)
                    {
                        AddPurchasableBag(excludedBags[i]);
                    }
                }
            }
            if (_Grid != null)
            {
                // Repositions the grid after the new children are added.
                _Grid.DelayedReposition();
            }

            // Scrolling is switched off here, so _ScrollView must be assigned.
            _ScrollView.enabled = false;
        }

        void AddPurchasableBag(Bag inBag)
        {
            GameObject newBag = NGUITools.AddChild(_Grid.gameObject, _BagTemplate.gameObject);

            newBag.transform.localScale = _BagTemplate.transform.localScale;
            newBag.transform.localPosition = Vector3.zero;

            UiPurchaseBagTemplate bagTemplateInfo = newBag.GetComponent<UiPurchaseBagTemplate>();

            // Clears any existing handler, so a click runs only the one below.
            UIEventListener.Get(newBag).onClick = null;
            UIEventListener.Get(newBag).onClick += delegate(GameObject go)
            {
                // Each delegate captures its own inBag; a cost equal to the balance counts as
                // affordable, and the popup checks the balance again when it subtracts.
                if (inBag.Cost > UserData.GetHardcurrency())
                {
                    UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
                }
                else
                {
                    if (_ConfirmationPopup != null)
                    {
                        _ConfirmationPopup.UpdateBagItem(inBag);
                    }
                }

            };

            bagTemplateInfo.UpdateBagInfo(inBag);

            newBag.SetActive(true);
        }

        #region Protected Methods
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(ResourceManager.IsAssetLoaded(mPurchaseUIBags))
            {
                ResourceManager.Unload(mPurchaseUIBags, false, true);
            }
        }

        #endregion
    }
}
