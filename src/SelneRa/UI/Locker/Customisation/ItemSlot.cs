using System;
using UnityEngine;

namespace SelneRa.UI.Locker.Customisation
{
    /// <summary>
    /// One entry of the locker room's item list: a single article or a whole outfit, with its
    /// icon, name, lock and equipped marks. ItemPanel fills it (SetItem / SetOutfit) and reports
    /// clicks; the locker logic reads what it holds and whether the player owns it.
    /// </summary>
    public class ItemSlot : MonoBehaviour
    {
        /// <summary>
        /// Raised whenever the player picks an unlocked slot, that is puts something on.
        /// </summary>
        public static event Action OnCustomization;

        public UILabel _NameLabel;
        public UILabel _RarityLabel;
        public UITexture _Icon;
        public GameObject _LockIcon;
        public GameObject _EquippedMark;
        public GameObject _SelectedMark;
        public UILabel _CostLabel;

        /// <summary>Position of the slot in the list, set by ItemPanel.</summary>
        public int optionID;

        /// <summary>Whether the icon of the current content has been loaded.</summary>
        public bool _TextureLoaded;

        AbstractArticle mArticle;
        OutfitData mOutfit;
        bool mIsOutfit;
        bool mLocked = true;
        bool mPurchasable;

        public AbstractArticle article
        {
            get { return mArticle; }
        }

        public OutfitData outfit
        {
            get { return mOutfit; }
        }

        public bool isOutfit
        {
            get { return mIsOutfit; }
        }

        /// <summary>
        /// Whether the player may not wear the content yet; set from ownership when the content
        /// is set, and cleared by the locker logic once it is bought.
        /// </summary>
        public bool Locked
        {
            get { return mLocked; }
            set
            {
                mLocked = value;
                UpdateUI();
            }
        }

        /// <summary>The ID of the article or of the outfit.</summary>
        public string keyID
        {
            get
            {
                if (mIsOutfit)
                {
                    return mOutfit != null ? mOutfit.ID : string.Empty;
                }
                return mArticle != null ? mArticle.ID : string.Empty;
            }
        }

        /// <summary>
        /// Whether the player owns the article (or every piece of the outfit).
        /// </summary>
        public bool IsOwned
        {
            get
            {
                if (mIsOutfit)
                {
                    return mOutfit != null && mOutfit.isOwned;
                }
                return mArticle != null && UserData.pInstance != null && UserData.pInstance.IsItemOwned(mArticle.ID);
            }
        }

        /// <summary>
        /// Whether the mannequin wears the article (or the whole outfit) right now.
        /// </summary>
        public bool IsEquipped
        {
            get
            {
                Mannequin mannequin = Singleton<Mannequin>.Instance;
                if (mannequin == null)
                {
                    return false;
                }
                if (mIsOutfit)
                {
                    return mOutfit != null && mOutfit.HasEquiptedOutfit(mannequin);
                }
                return mArticle != null && mannequin.IsEquippedItem(mArticle);
            }
        }

        /// <summary>
        /// Shows one article; it is locked unless the player owns it.
        /// </summary>
        public void SetItem(AbstractArticle inArticle)
        {
            mIsOutfit = false;
            mOutfit = null;
            mArticle = inArticle;
            _TextureLoaded = false;
            mLocked = !IsOwned;
            UpdateUI();
            LoadIcon();
        }

        /// <summary>
        /// Shows a whole outfit; its ownership is worked out again from the inventory, and it is
        /// locked unless every piece is owned.
        /// </summary>
        public void SetOutfit(OutfitData inOutfit, bool inPurchasable)
        {
            mIsOutfit = true;
            mArticle = null;
            mOutfit = inOutfit;
            mPurchasable = inPurchasable;
            _TextureLoaded = false;
            if (mOutfit != null)
            {
                mOutfit.Initialise();
            }
            mLocked = !IsOwned;
            UpdateUI();
        }

        public void OnSelected()
        {
            if (_SelectedMark != null)
            {
                _SelectedMark.SetActive(true);
            }
            if (!mLocked && OnCustomization != null)
            {
                OnCustomization();
            }
        }

        /// <summary>
        /// Clears the selection mark; the equipped mark follows the mannequin again.
        /// </summary>
        public void OnDeSelected(bool inNewSlotLocked)
        {
            if (_SelectedMark != null)
            {
                _SelectedMark.SetActive(false);
            }
            UpdateUI();
        }

        public void UpdateUI()
        {
            if (_NameLabel != null)
            {
                if (mIsOutfit)
                {
                    _NameLabel.text = mOutfit != null ? mOutfit.name : string.Empty;
                }
                else
                {
                    _NameLabel.text = mArticle != null ? mArticle.name : string.Empty;
                }
            }
            if (_RarityLabel != null)
            {
                _RarityLabel.text = (!mIsOutfit && mArticle != null) ? mArticle.rarity.ToUpper() : string.Empty;
            }
            if (_CostLabel != null)
            {
                bool showCost = mIsOutfit && mPurchasable && mLocked && mOutfit != null;
                _CostLabel.gameObject.SetActive(showCost);
                if (showCost)
                {
                    _CostLabel.text = mOutfit._Cost.ToString();
                }
            }
            if (_LockIcon != null)
            {
                _LockIcon.SetActive(mLocked);
            }
            if (_EquippedMark != null)
            {
                _EquippedMark.SetActive(IsEquipped);
            }
        }

        void LoadIcon()
        {
            if (mArticle == null || _Icon == null || string.IsNullOrEmpty(mArticle.previewImgId))
            {
                return;
            }
            string path = CatalogueManager.GetBundleNameByType(mArticle.slot, mArticle.previewImgId);
            ResourceManager.Load(path, OnIconLoaded, ResourceManager.ResourceType.Texture, mArticle);
        }

        void OnIconLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
        {
            // A slot that was given another article while loading ignores the old icon.
            if (inEvent != ResourceEvent.COMPLETE || inUserData != mArticle || _Icon == null)
            {
                return;
            }
            _Icon.mainTexture = inObject as Texture;
            _TextureLoaded = true;
        }
    }
}
