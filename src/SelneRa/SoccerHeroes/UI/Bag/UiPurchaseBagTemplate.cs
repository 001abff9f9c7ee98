/*
 * A shop tile for one purchasable bag. UiBagInfo and UiBagVisuals are serialized groups of
 * widgets. UiPurchaseBagTemplate.UpdateBagInfo fills the UiBagInfo labels, texture and description
 * from a Bag, then passes the bag ID to UiBagVisuals.UpdateBagVisuals to tint the effects. The bag
 * texture comes from UIBagController, so that instance must already exist; a null bag leaves the
 * tile unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SelneRa.SoccerHeroes.UI.Bag
{
    using static SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule.Rule.Declaration;

    [Serializable]
    public class UiBagInfo
    {
        public UILabel _BagTypeLabel;
        public UITexture _BagTypeTexture;

        public UILabel _NumberOfItems;

        public UILabel _NumberOfItemsUnderDescription;

        /// <summary>
        /// Searched by bag ID in UpdateBagInfo.
        /// </summary>
        public List<Description> _DescriptionInfo;

        public UILabel _Amount;

        public GameObject _ComeingSoon;


        [Serializable]
        public class Description
        {
            public string _BagID;

            public GameObject _Description;
        }
    }

    public class UiPurchaseBagTemplate : MonoBehaviour
    {

        public UiBagInfo _BagInfo;
        public UiBagVisuals _BagVisuals;

        private static int mCurrentMinItemsForBag = 1;

        public void UpdateBagInfo(Bag inBag)
        {
            if (inBag != null)
            {
                _BagInfo._Amount.text = inBag.Cost.ToString();
                _BagInfo._BagTypeLabel.text = Localization.Get(inBag.ID.ToLower());
                // Falls back to an empty texture when UIBagController has none for this ID.
                _BagInfo._BagTypeTexture.mainTexture = UIBagController.GetBagTextureFor(inBag.ID);
                // Find returns null when no entry matches, and the member access then throws, so
                // every bag ID shown needs a description entry.
                _BagInfo._DescriptionInfo.Find(p => p._BagID == inBag.ID)._Description.SetActive(true);

                // A range uses the "min_max_items" format with both bounds; e.g. min 2 and max 4
                // give "2 OR 4 ITEMS" in the second label when the localized words are "or" and
                // "items".
                if (inBag.MinQuantity != inBag.MaxQuantity)
                {
                    _BagInfo._NumberOfItems.text = string.Format(Localization.Get("min_max_items"), inBag.MinQuantity, inBag.MaxQuantity);
                    _BagInfo._NumberOfItemsUnderDescription.text = inBag.MinQuantity + " " + Localization.Get("or").ToUpper() + " " + inBag.MaxQuantity + " " + Localization.Get("items").ToUpper();
                }
                else
                {
                    // Equal bounds use "fixed_items" with the single count, and the second label
                    // puts the bag's localized name between the count and the word for items.
                    _BagInfo._NumberOfItems.text = string.Format(Localization.Get("fixed_items"), inBag.MinQuantity);
                    _BagInfo._NumberOfItemsUnderDescription.text = inBag.MinQuantity + " " + Localization.Get(inBag.ID.ToLower()) + " " + Localization.Get("items").ToUpper();
                    mCurrentMinItemsForBag++;
                }

                // The coming-soon marker shows only for the bag with ID "National".
                _BagInfo._ComeingSoon.SetActive(inBag.ID == "National");

                _BagVisuals.UpdateBagVisuals(inBag.ID);
            }
        }

        void OnDestroy()
        {
            mCurrentMinItemsForBag = 1;
        }

    }

    [Serializable]
    public class UiBagVisuals
    {
        public UISprite[] _ShineEffects;
        public UISprite _GlowEffect;
        public UISprite _BackGround;
        public UISprite _BGShine;

        public List<UiBagColorEffects> _BagColorEffects;

        [Serializable]
        public class UiBagColorEffects
        {
            public string _BagID;

            public Color _ShineEffectsColor;
            public Color _GlowEffectsColor;
            public Color _BackGroundColor;
            public Color _BGShineColor;
        }

        public void UpdateBagVisuals(string inBagID)
        {
            // A missing list, or no entry for the ID, leaves all colors unchanged.
            UiBagColorEffects colorEffects = null;
            if (_BagColorEffects != null)
            {
                colorEffects = _BagColorEffects.Find(c => c._BagID == inBagID);
            }
            else
            {
                return;
            }

            if (colorEffects == null)
            {
                return;
            }

            // Each widget is tinted only if it is assigned, so any of them can be left empty.
            if (_ShineEffects != null)
            {
                for (int i = 0; i < _ShineEffects.Length; i++)
                {
                    _ShineEffects[i].color = colorEffects._ShineEffectsColor;
                }
            }

            if (_GlowEffect != null)
            {
                _GlowEffect.color = colorEffects._GlowEffectsColor;
            }

            if (_BackGround != null)
            {
                _BackGround.color = colorEffects._BackGroundColor;
            }

            if (_BGShine != null)
            {
                _BGShine.color = colorEffects._BGShineColor;
            }
        }
    }
}
