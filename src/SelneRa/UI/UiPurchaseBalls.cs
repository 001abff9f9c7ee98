/*
 * Shows a panel of ball menu items built from the player's inventory and keeps category toggles in
 * step with the list's scroll position. ShowBallsUi shows the panel, rebuilds the items and
 * subscribes to the state machine's state change, on which the panel hides itself. While the list
 * is dragged or coasting, a category header's toggle is switched on; when a toggle changes and no
 * drag is under way, the scroll view springs to that toggle's header. Once shown, a bag banner
 * appears after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRADADEX.WebService;

namespace SelneRa.UI
{
    public class UiPurchaseBalls : GuiPanel
    {
        // UI SubToggles and Category Header references
        public GameObject _BallMenuTemplate;
        public GameObject _TemplateTable;
        public UIGrid _SubToggleGrid;
        public UIScrollView _ScrollView;
        public GameObject _SubToggle;
        public GameObject _BannerTemplate;
        public GameObject _BagBanner;
        public GameObject _Blocker;

        public UITable _ParentTable;

        public float _BagBannerDelay = 1f;

        private int mTabIndex;

        public string[] ExcludeBags = { "Free", "FTUE", "National" };

        private ShopSalePromoItem mShopSalePromoItem;

        /// <summary>
        /// Ties one category's header in the list to its toggle button, along with a count label
        /// and a tooltip found under the toggle.
        /// </summary>
        public class BallGroup
        {
            public string _Type;
            public CGWidget _CategoryHeader;
            public UIToggle _ToggleButton;
            public UIWidget _Widget;
            public CGWidget _CGWidget;
            public UILabel _CountLabel;
            public CGWidget _ToolTip;
            public int _Count;

            /// <summary>
            /// The type string, lowercased, is the localization key for both the header text and
            /// the toggle label. The count label is the parent of the toggle's sprite, and the
            /// toggle must have a child named exactly as passed to Find, or the GetComponent call
            /// on its result fails.
            /// </summary>
            public BallGroup(string type, CGWidget categoryHeader, UIToggle toggle)
            {
                _Type = type;
                _ToggleButton = toggle;
                _CategoryHeader = categoryHeader;
                _Widget = _CategoryHeader.GetComponent<UIWidget>();

                categoryHeader.SetText(Localization.Get(_Type.ToString().ToLower()));
                _CGWidget = toggle.GetComponent<CGWidget>();
                _CGWidget._Label.text = Localization.Get(_Type.ToString().ToLower());
                _CountLabel = _CGWidget._Sprite.transform.parent.GetComponent<UILabel>();
                _ToolTip = _CGWidget.transform.Find("NewBall-notification - Disabled").GetComponent<CGWidget>();
            }

            /// <summary>
            /// The label shows only while the count is above zero: a count of 3 shows "3", a count
            /// of 0 hides it.
            /// </summary>
            public void SetActiveAndNotificationText()
            {
                if (_CountLabel != null)
                {
                    _CountLabel.gameObject.SetActive(_Count > 0);
                    _CountLabel.text = _Count.ToString();
                }
            }

            public void SetToolTip(bool active)
            {
                if (_ToolTip != null)
                {
                    _ToolTip.gameObject.SetActive(active);
                }
            }

            /// <summary>
            /// The count is zeroed only when a count label was found.
            /// </summary>
            public void Reset()
            {
                if (_CountLabel != null)
                {
                    _CountLabel.gameObject.SetActive(false);
                    _Count = 0;
                }
            }
        }

        /// <summary>
        /// List order matters: CheckToggleStatus picks from this list by position, and mTabIndex
        /// indexes into it.
        /// </summary>
        private List<BallGroup> mBallGroups = new List<BallGroup>();

        private List<UiBallsMenuItem> mBallItems = new List<UiBallsMenuItem>();

        /// <summary>
        /// The first spring to a header uses strength 80 and every later one 8.
        /// </summary>
        private bool mFirstSpring = true;

        public const string mBallCardsPath = "purchaseballs/Panel-PurchaseBalls";

        private void Start()
        {
            if (_BackButton != null)
            {
                // SetDirty flags the ball slot before the mannequin restores its old parts; both
                // happen only when a mannequin instance exists, while Hide runs either way.
                UIEventListener.Get(_BackButton.gameObject).onClick += delegate (GameObject go)
                {
                    if (Mannequin.Instance != null)
                    {
                        SetDirty(true, ArticleType.Ball);
                        Mannequin.Instance.RestoreOldParts();
                    }

                    Hide();
                };
            }

            _ScrollView.onMomentumMove += OnMomentumMove;
            _ScrollView.onStoppedMoving += OnStoppedMoving;
        }

        public void ShowBallsUi(string defaultTab = "")
        {
            Show();

            PopulateBallItems(defaultTab);

            // Each call adds one more subscription; OnStateChange hides the panel.
            BullyFSM.pInstance.OnStateChange += OnStateChange;
        }

        public override void Update()
        {
            base.Update();
            // Only a live drag is checked here; coasting after release is handled by
            // OnMomentumMove.
            if (_ScrollView.isDragging)
            {
                CheckToggleStatus();
            }
        }

        private void OnMomentumMove()
        {
            CheckToggleStatus();
            // The blocker stays on while the list coasts and is turned off in OnStoppedMoving.
            _Blocker.SetActive(true);
        }

        private void OnStoppedMoving()
        {
            _Blocker.SetActive(false);
        }

        /// <summary>
        /// The loop keeps overwriting, so the chosen group is the last one in list order whose
        /// header's world y is above zero. Its toggle is set only when it is off, so an already
        /// selected group is left alone.
        /// </summary>
        private void CheckToggleStatus()
        {
            BallGroup topCategory = null;
            for (int i = 0; i < mBallGroups.Count; i++)
            {
                if (mBallGroups[i]._CategoryHeader.transform.position.y > 0)
                {
                    topCategory = mBallGroups[i];
                }
            }
            if (topCategory != null)
            {
                if (!topCategory._ToggleButton.value)
                {
                    topCategory._ToggleButton.value = true;
                }
            }
        }

        protected override void OnShown()
        {
            base.OnShown();
            // The banner waits _BagBannerDelay seconds after the panel is shown.
            StartCoroutine(ShowBagBanner());
        }

        protected override void OnHidden()
        {
            base.OnHidden();
            UiBottomBar.RefreshItemsHistoryCount();
        }

        /// <summary>
        /// Instantiates a ball menu item for every ball in the player's inventory that is found in the catalog.
        /// </summary>
        private void PopulateBallItems(string defaultTab="")
        {
            // Old items are destroyed first so that repeated calls rebuild the list instead of
            // adding to it.
            foreach (UiBallsMenuItem item in mBallItems)
            {
                if (item != null)
                {
                    NGUITools.Destroy(item.gameObject);
                }
            }
            mBallItems.Clear();

            // Each inventory id is compared with every catalog entry of ball type, and each match
            // makes an item named after the catalog key; an id with no ball entry adds nothing.
            foreach (string id in UserData.pPlayer.inventory.Keys)
            {
                foreach (KeyValuePair<string, GameItem> go in GSConfiguration.mCatalog.gameItems)
                {
                    if (go.Value.type == GameItem.ItemType.Ball)
                    {
                        if (id == go.Value._id)
                        {
                            UiBallsMenuItem uiBall = Utilities.Instantiate<UiBallsMenuItem>(_BallMenuTemplate, go.Key, _ParentTable.transform);
                            uiBall.InitBallData(go.Value);
                            mBallItems.Add(uiBall);
                        }
                    }
                }
                // This runs once per inventory id, inside the outer loop.
                _SubToggleGrid.DelayedReposition();
            }
            _ParentTable.gameObject.SetActive(true);

            _ParentTable.DelayedReposition();
        }

        public void OnTabChange()
        {
            // Toggles switched by CheckToggleStatus during a drag are skipped here, so the list is
            // not sprung back while the user drags.
            if (!_ScrollView.isDragging)
            {
                for (int i = 0; i < mBallGroups.Count; i++)
                {
                    if (mBallGroups[i] != null && mBallGroups[i]._ToggleButton.value)
                    {
                        mTabIndex = i;

                        mBallGroups[i]._CGWidget._Sprite.GetComponent<Anim3D>().Play("Active");
                        // The header's local y, negated, less the header widget's height, becomes
                        // the target y: a header at y -500 with height 60 gives 500 - 60 = 440.
                        float xOffset = mBallGroups[i]._CategoryHeader.transform.localPosition.y * -1;
                        xOffset -= mBallGroups[i]._Widget.height;

                        Vector3 pos = new Vector3(_ScrollView.transform.localPosition.x, xOffset, 0);
                        mBallGroups[i]._CategoryHeader.GetComponent<Anim3D>().PlayDefaultAnim();
                        if (mFirstSpring)
                        {
                            SpringPanel.Begin(_ScrollView.gameObject, pos, 80f);
                            mFirstSpring = false;
                        }
                        else
                        {
                            SpringPanel.Begin(_ScrollView.gameObject, pos, 8f);
                        }
                    }
                    else
                    {
                        mBallGroups[i]._CGWidget._Sprite.GetComponent<Anim3D>().PlayDefaultAnim();
                    }
                }
            }
        }

        public void OnTabButtonClicked()
        {
            // Replays the header animation of the tab last recorded by OnTabChange, which starts
            // at index 0.
            mBallGroups[mTabIndex]._CategoryHeader.GetComponent<Anim3D>().PlayDefaultAnim();
        }
        
        public void OnBagIconClicked()
        {
        }

        /// <summary>
        /// Only the flag matching inType is set; a null or unmatched type changes nothing.
        /// </summary>
        private void SetDirty(bool inStatus, ArticleType? inType)
        {
            if (inType == ArticleType.Shirt )
            {
                Mannequin.Instance.pShirtDirty = inStatus;
            }
            else if (inType == ArticleType.Shoes)
            {
                Mannequin.Instance.pShoesDirty = inStatus;
            }
            else if (inType == ArticleType.Socks)
            {
                Mannequin.Instance.pSocksDirty = inStatus;
            }
            else if (inType == ArticleType.Hair)
            {
                Mannequin.Instance.pHairDirty = inStatus;
            }
            else if (inType == ArticleType.Skin)
            {
                Mannequin.Instance.pSkinDirty = inStatus;
            }
            else if (inType == ArticleType.Shorts)
            {
                Mannequin.Instance.pShortsDirty = inStatus;
            }
            else if (inType == ArticleType.Ball)
            {
                Mannequin.Instance.pBallDirty = inStatus;
            }
            else if (inType == ArticleType.Eyewear)
            {
                Mannequin.Instance.pEyewearDirty = inStatus;
            }
            else if (inType == ArticleType.Face)
            {
                Mannequin.Instance.pFaceDirty = inStatus;
            }
            else if (inType == ArticleType.FacialHair)
            {
                Mannequin.Instance.pFacialHairDirty = inStatus;
            }
        }

        private void OnStateChange()
        {
            // A destroyed Unity object compares equal to null, so a state change arriving after
            // destruction does not call Hide.
            if (this != null)
            {
                Hide();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The panel's bundle path is unloaded only when it is loaded.
            if (ResourceManager.IsAssetLoaded(mBallCardsPath))
            {
                ResourceManager.Unload(mBallCardsPath, false);
            }
        }

        private void OnGrandParentTableRepositioned()
        {
            // Returns the scroll view to its start once the table has been repositioned.
            _ScrollView.ResetPosition();
        }

        IEnumerator ShowBagBanner()
        {
            yield return new WaitForSeconds(_BagBannerDelay);

            _BagBanner.SetActive(true);

            // The banner is enabled before its animation plays.
            _BagBanner.GetComponent<Anim3D>().PlayDefaultAnim();
        }
    }
}
