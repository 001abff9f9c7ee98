/*
 * Runs the reveal sequence for an opened reward bag. A caller first passes the rewards and bag id
 * to UpdateRewardsListForBag, which grants the rewards at once. It then calls ShowBagScreen, which
 * lowers the music and loads the 3D bag; once loaded, the bag is placed and textured and the panel
 * is shown. Each tap moves mTapCount through mRewards and clones one reward card per reward, and
 * after the last reveal the cards are gathered into a summary grid. A final tap plays everything
 * out, and when the bag reports it is hidden, the panel and the bag are destroyed; the static
 * mAcceptTaps flag blocks input while animations run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SelneRa.Gameplay.Achievements;
using SelneRa.SoccerHeroes.Gameplay.Cards;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using static SelneRa.SoccerHeroes.XML.Bag.Rewards;

namespace SelneRa.SoccerHeroes.UI.Bag
{
    public class UiRewardsBagScreen : GuiSingleton<UiRewardsBagScreen>
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares it and other code can set it through pAcceptTaps.
        /// HandleOnBagTap ignores taps while it is false, and OnTemplateInAnimDone and
        /// HandleOnShowGrid set it back to true.
        /// </summary>
        private static bool mAcceptTaps                               = true;

        /// <summary>
        /// Played on the bag click handler and on each new reward card. The card listeners compare
        /// the finished clip's name against this value, so changing it changes which completion
        /// counts as a revealed reward.
        /// </summary>
        public string _FirstClickAnim                                 = "FirstClick";
        public string _FollowThroughClickAnim                         = "OtherClick";
        /// <summary>
        /// Loaded by ShowBagScreen; On3DBagLoaded instantiates the result as a UiBagBehaviour.
        /// </summary>
        public string _3DBagPrefabPath                                = "bag/Pf-Bag";

        /// <summary>
        /// Raised with the bag id once the 3D bag is loaded and the panel is shown.
        /// </summary>
        public static Action<string> OnOpenBagPanelShown;
        /// <summary>
        /// Raised with the bag id from the OnDidHide handler set in OnBagHidden, after the destroy
        /// calls.
        /// </summary>
        public static Action<string> OnOpenBagPanelClosed;
        public UILabel               _RemainingRewardsCount           = null;
        public UIBagRewardItem       _RewardItem                      = null;
        public UIGrid                _Grid                            = null;
        public Anim3D                _GridAnimation                   = null;

        public List<RewardItemsSizeInfo>     _RewardItemsSizeInfo     = null;
        public Anim3D                _BagClickEventsHandler           = null;
        public Anim3D                _TapOnBagAnim                    = null;
        
        // Bag mesh initial confuguration
        public Transform             _BagMarker                       = null;
        /// <summary>
        /// On3DBagLoaded passes whether mCurrentBag appears in this list to both ShowBag and
        /// SetBagTexture.
        /// </summary>
        public List<string>          _SlotBags                        = new List<string>() { "Common", "Rare", "Premium" };

        /// <summary>
        /// Applied as the music volume while the screen is open, unless music was muted;
        /// OnBagHidden sets it back to 0.
        /// </summary>
        [Range(-20f, 0f)]
        public float _MusicVolume                                     = 0f;

        #endregion Fields

        /// <summary>
        /// Starts empty so the count checks work before any rewards arrive. UpdateRewardsListForBag
        /// replaces it with the caller's list.
        /// </summary>
        private List<BagManager.Reward> mRewards                      = new List<BagManager.Reward> ();
        /// <summary>
        /// Counts rewards whose card entry animation has finished, and indexes mRewards for the
        /// next card. It reaches mRewards.Count after the last card and Count + 1 once the summary
        /// grid has shown, which OnClicking uses to start the exit.
        /// </summary>
        private int mTapCount                                         = 0;
        /// <summary>
        /// Set by UpdateRewardsListForBag and read when the bag finishes loading, so that call must
        /// come first.
        /// </summary>
        private string mCurrentBag                                    = string.Empty;
        /// <summary>
        /// Holds every card cloned so far, in reveal order; the last entry is the card currently on
        /// screen.
        /// </summary>
        private List<UIBagRewardItem> mTemplateRewards                = new List<UIBagRewardItem>();
        private UiBagBehaviour m3DBag                                 = null;
        /// <summary>
        /// Captured in ShowBagScreen so that volume is only changed, and later reset, when music
        /// was audible.
        /// </summary>
        private bool mWasMuted                                        = false;

        #region Properties
   
        public static bool pAcceptTaps
        {
            set
            {
                mAcceptTaps = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the shared flag, which a previous screen may have left false.
        /// </summary>
        private void Start()
        {
            mAcceptTaps = true;
            
            if(_GridAnimation != null)
                _GridAnimation.gameObject.SetActive(false);
        }

        /// <summary>
        /// HandleOnBagTap runs first. If the grid has already been shown (mTapCount above the
        /// reward count) and taps are allowed, the exit sequence starts once and further taps are
        /// blocked.
        /// </summary>
        public void OnClicking()
        {
            HandleOnBagTap(null);

            if(mTapCount > mRewards.Count && mAcceptTaps == true)
            {
                mAcceptTaps = false;
                OnLastClick();
            }
        }

        private void On3DBagLoaded(ResourceEvent inEvent, string inUrl, System.Object inObject, object inData)
        {
            if(inEvent == ResourceEvent.COMPLETE)
            {
                m3DBag                 = Utilities.Instantiate<UiBagBehaviour>(inObject, "Pf-Bag", null);
                bool isSlotBag         = _SlotBags.Contains(mCurrentBag);

                m3DBag.ShowBag (isSlotBag);
                m3DBag.OnHide          = OnBagHidden;
                // The first tap only starts the bag animation; the first reward card appears when
                // this event fires.
                m3DBag.OnBagAnimationDone += UpdateRewardOnClick;
                m3DBag.SetBagTexture  (mCurrentBag, isSlotBag);
                
                Place3DBagOnMarker     ();

                Show ( true );

                if ( OnOpenBagPanelShown != null ) { OnOpenBagPanelShown ( mCurrentBag ); }

                UiLoadingCursor.Show (false);
            }
            else if(inEvent == ResourceEvent.ERROR)
            {
                // On a load error only the cursor is hidden; the panel is never shown and no event
                // is raised.
                UiLoadingCursor.Show (false);
            }
        }
        
        /// <summary>
        /// Called when bag reward is received and bag is animated out of main menu's bottom bar
        /// </summary>
        private void OnBagHidden()
        {
            if(m3DBag != null)
                m3DBag.gameObject.SetActive (false);

            // Destruction waits until the panel has finished hiding. The handler then destroys
            // this panel and the bag and raises OnOpenBagPanelClosed.
            OnDidHide += (panel) =>
            {
                Destroy ( gameObject );
                Destroy ( m3DBag.gameObject );
        
                if ( OnOpenBagPanelClosed != null ) { OnOpenBagPanelClosed ( mCurrentBag ); }
            };

            // Resets the volume only when ShowBagScreen changed it.
            if (!mWasMuted)
                AudioController.MusicVolume = 0f;
        }
        
        /// <summary>
        /// Called after bag is opened to Update first reward
        /// </summary>
        private void UpdateRewardOnClick()
        {
            // Shows the first reward and unsubscribes, so later bag animations don't show it
            // again. With an empty list it stays subscribed and does nothing.
            if(mTapCount < mRewards.Count)
            {
                UpdateReward(mRewards[mTapCount]);
                m3DBag.OnBagAnimationDone -= UpdateRewardOnClick;
            }
        }

        public void HandleOnBagClick(GameObject go)
        {

        }

        private void UpdateReward(BagManager.Reward inReward)
        {
            ShowRewardItem(inReward);
        }

        /// <summary>
        /// When a card is already on screen, the reward argument is not used. The card's banner
        /// plays "Go", and OnTemplateAnimOut or OnBallTemplateAnimOut then builds
        /// mRewards[mTapCount] when "OtherClickOut" ends. Only the very first card is built
        /// directly here.
        /// </summary>
        private void ShowRewardItem(BagManager.Reward inReward)
        {
            if (mTemplateRewards.Count > 0)
            {
                if (mTemplateRewards[mTemplateRewards.Count - 1] is UiBagConsumableItem)
                {
                    UiBagConsumableItem item = (mTemplateRewards[mTemplateRewards.Count - 1] as UiBagConsumableItem);
                    if (item != null)
                        item._BannerAnim.Play("Go");
                }
                else
                {
                    UiBagBallsRewardItem item = (mTemplateRewards[mTemplateRewards.Count - 1] as UiBagBallsRewardItem);
                    if (item != null)
                        item._BannerAnim.Play("Go");
                }
            }
            else
            {
                ShowItem(inReward);
            }
        }

        /// <summary>
        /// Clones the consumable or ball-card template as a sibling of that template and fills it
        /// using the size info whose _Type matches the reward. It then plays the entry clip and
        /// appends the card to mTemplateRewards.
        /// </summary>
        private void ShowItem(BagManager.Reward inReward)
        {
            GameObject template = null;
            UIBagRewardItem uiTemplate = null;

            if (inReward.Type != Item.Type.BallCard)
            {
                template = NGUITools.AddChild(_RewardItem._ConsumableItems.transform.parent.gameObject, _RewardItem._ConsumableItems.gameObject);
                UiBagConsumableItem uiItem = template.GetComponent<UiBagConsumableItem>();
                uiTemplate = uiItem;

                if (_RewardItem != null)
                    _RewardItem.UpdateConsumableRewardItem(inReward, _RewardItemsSizeInfo.Find((p) => p._Type == inReward.Type)._SizeInfo, uiItem);
                template.SetActive(true);
                uiItem._TemplateAnim.Play(_FirstClickAnim);
                // Consumable cards count the reveal and reopen taps through OnTemplateInAnimDone
                // when the entry clip ends.
                uiItem._TemplateAnim._OnAnimationDone.AddListener(OnTemplateInAnimDone);
            }
            else
            {
                template = NGUITools.AddChild(_RewardItem._BallRewardItems.transform.parent.gameObject, _RewardItem._BallRewardItems.gameObject);
                UiBagBallsRewardItem uiItem = template.GetComponent<UiBagBallsRewardItem>();
                uiTemplate = uiItem;

                if (_RewardItem != null) {
                    // When a ball-card ID appears more than once, the first card of that ID
                    // receives the quantity of another entry with the same ID. Example: two
                    // entries with quantities 3 and 5, and the 3 shown first.
                    // duplicate_items_count is 1 and no card of that ID is displayed yet, so
                    // new_items_recieved is 5. The second card finds one displayed and passes 0.
                    List<BagManager.Reward> duplicate_items = mRewards.FindAll((p) => p.ID == inReward.ID);
                    int duplicate_items_count = duplicate_items.Count - 1;
                    int new_items_recieved = 0;
                    duplicate_items_count = duplicate_items_count > 0 ? duplicate_items_count : 0;

                    if (duplicate_items_count > 0) {
                        int displayed_duplicate_items_count = mTemplateRewards.FindAll(p => p is UiBagBallsRewardItem && (p as UiBagBallsRewardItem)._CurrentReward.ID == inReward.ID).Count;

                        if(displayed_duplicate_items_count == 0) {
                            new_items_recieved = duplicate_items.Find(p => p != inReward).Quantity;
                        }
                    }

                    _RewardItem.UpdateBallCardRewardItem (inReward, _RewardItemsSizeInfo.Find ((p) => p._Type == inReward.Type)._SizeInfo, uiItem, new_items_recieved);
                }
                
                template.SetActive (true);
                uiItem._TemplateAnim.Play (_FirstClickAnim);
                // When the entry clip ends, counts the reveal and refreshes the remaining-rewards
                // label; each new clone gets its own listener.
                uiItem._TemplateAnim._OnAnimationDone.AddListener((Anim3D inAnim , string inName) => {
                    if(inName == _FirstClickAnim)
                    {
                        mTapCount++;
                        HandleOnRemainingItemsAnimDone(null, string.Empty);
                    }
                });
            }
            mTemplateRewards.Add(uiTemplate);
        }
        
        /// <summary>
        /// Handles the exit clip of a consumable card. When "OtherClickOut" finishes and rewards
        /// remain, it builds the card for mRewards[mTapCount].
        /// </summary>
        public void OnTemplateAnimOut(Anim3D inAnim, string inName)
        {
            if(inName == "OtherClickOut" && mTapCount < mRewards.Count)
            {
                ShowItem(mRewards[mTapCount]);
            }
        }
        
        /// <summary>
        /// Same as OnTemplateAnimOut for ball cards, but first clears the unlocked status of the
        /// outgoing card. That card must be a ball card for the cast to succeed.
        /// </summary>
        public void OnBallTemplateAnimOut(Anim3D inAnim, string inName)
        {
            if(inName == "OtherClickOut")
            {
                (mTemplateRewards[mTemplateRewards.Count - 1] as UiBagBallsRewardItem).SetUnlockedItemStatus(false);
                if(mTapCount < mRewards.Count)
                {
                    ShowItem(mRewards[mTapCount]);
                }
            }
        }
        /// <summary>
        /// Counting the reveal here moves mTapCount to the next reward and reopens taps.
        /// </summary>
        private void OnTemplateInAnimDone(Anim3D inAnim, string inName)
        {
            if(inName == _FirstClickAnim)
            {
                mTapCount ++;
                mAcceptTaps = true;
                HandleOnRemainingItemsAnimDone(null, string.Empty);
            }
        }

        /// <summary>
        /// Reached on the tap where mTapCount equals the reward count, and needs at least one card
        /// in mTemplateRewards. Plays the last card's banner out and moves on to the summary when
        /// that card's "OtherClickOut" clip ends.
        /// </summary>
        private void HideLastTemplate()
        {
            if (mTemplateRewards[mTemplateRewards.Count - 1] is UiBagConsumableItem)
            {
                UiBagConsumableItem item = (mTemplateRewards[mTemplateRewards.Count - 1] as UiBagConsumableItem);
                item._BannerAnim.Play("Go");
                item._TemplateAnim._OnAnimationDone.AddListener((Anim3D inAnim, string inName) => {
                    if (inName == "OtherClickOut")
                    {
                        OnLastTemplateAnimOut();
                    }
                });
            }
            else
            {
                UiBagBallsRewardItem item = (mTemplateRewards[mTemplateRewards.Count - 1] as UiBagBallsRewardItem);
                item._BannerAnim.Play("Go");
                item._TemplateAnim._OnAnimationDone.AddListener((Anim3D inAnim, string inName) => {
                    if (inName == "OtherClickOut")
                    {
                        OnLastTemplateAnimOut();
                    }
                });
            }
        }

        /// <summary>
        /// Moves every card into the grid at its origin and hides all Use Now buttons. Ball cards
        /// are compared by ID with the most recently kept ball card; a repeat is hidden, and the
        /// kept card's bar and label show owned/required from CardManager. Consumables don't reset
        /// this comparison, so ball IDs A, A, B, A keep the first A, B and the last A.
        /// </summary>
        private void OnLastTemplateAnimOut()
        {
            UiBagBallsRewardItem duplicate_item = null;
            mTemplateRewards.ForEach((p) => {
                if(p is UiBagBallsRewardItem)
                {
                    UiBagBallsRewardItem item = (p as UiBagBallsRewardItem);

                    if(duplicate_item == null || duplicate_item._CurrentReward.ID != item._CurrentReward.ID) {
                        duplicate_item = item;
                    } else {
                        int required = CardManager.GetRequiredQuantityForItem(duplicate_item._CurrentReward.ID);
                        int owned = CardManager.GetOwnedForItem(duplicate_item._CurrentReward.ID);

                        duplicate_item._ProgressBar.Value = (float)owned / (float)required;
                        duplicate_item._ItemStatus.text = owned.ToString() + "/" + required.ToString();

                        item.gameObject.SetActive(false);
                    }

                    item._UseNowButton.gameObject.SetActive (false);
                }
                else
                {
                    (p as UiBagConsumableItem)._UseNowButton.gameObject.SetActive (false);
                }
                p.transform.parent = _Grid.transform;
                p.transform.localPosition = Vector3.zero;
            });
            // childCount includes cards just deactivated. A count one above a multiple of three
            // uses childCount / 2 per line: 4 gives 2, 7 gives 3 and 10 gives 5. Any other count,
            // including 1, uses 3.
            int childCount = _Grid.transform.childCount;
            if (childCount > 1 && (childCount - 1) % 3 == 0)
                _Grid.maxPerLine = (childCount / 2);
            else
                _Grid.maxPerLine = 3;
            
            _GridAnimation.gameObject.SetActive(true);
            _Grid.Reposition();
            // Once repositioned, each card hides its banner and plays "TableShow", and ball cards
            // also show their post-unlock effects. A voice line plays, the grid's "Show" clip
            // starts, and HandleOnShowGrid is attached to the grid animation's completion.
            _Grid.onReposition += () =>
            {
                for (int i = 0; i < mTemplateRewards.Count; i++)
                {
                    if(mTemplateRewards[i] is UiBagConsumableItem)
                    {
                        UiBagConsumableItem item = (mTemplateRewards[i] as UiBagConsumableItem);
                        item._BannerAnim.gameObject.SetActive(false);
                        item._TemplateAnim.Play("TableShow");
                    }
                    else
                    {
                        UiBagBallsRewardItem item = (mTemplateRewards[i] as UiBagBallsRewardItem);
                        item._BannerAnim.gameObject.SetActive(false);
                        item.ShowPostUnlockEffects();
                        item._ItemUnlocked.gameObject.SetActive(false);
                        item._TemplateAnim.Play("TableShow");
                    }
                }
                AudioController.PlayVO(new string[]{"VO_Fantastic_7", "VO_Beautiful_7", "VO_Impressive_1"}, false, "VO");
                _GridAnimation.Play("Show");
                _GridAnimation._OnAnimationDone.AddListener(HandleOnShowGrid);
            };
        }
        
        /// <summary>
        /// Raises mTapCount past the reward count, which OnClicking reads as the grid having been
        /// shown. It then reopens taps, updates each card's Use Now button, and removes itself from
        /// the listener.
        /// </summary>
        private void HandleOnShowGrid(Anim3D inAnim, string inName)
        {
            mTapCount++;
            mAcceptTaps = true;
        
            for(int i = 0; i < mTemplateRewards.Count; i++)
            {
                if(mTemplateRewards[i] is UiBagConsumableItem)
                {
                    UiBagConsumableItem item = (mTemplateRewards[i] as UiBagConsumableItem);
                    item.PostUpdateUseNowButtonStatus();
                }
                else
                {
                    UiBagBallsRewardItem item = (mTemplateRewards[i] as UiBagBallsRewardItem);
                    item.PostUpdateUseNowButtonStatus();
                }
            }
            _GridAnimation._OnAnimationDone.RemoveListener(HandleOnShowGrid);
        }
        /// <summary>
        /// Plays every card and the grid out, then puts the bag into its _Out animator state.
        /// </summary>
        private void OnLastClick()
        {
            for(int i = 0; i < mTemplateRewards.Count; i++)
            {
                if(mTemplateRewards[i] is UiBagConsumableItem)
                {
                    UiBagConsumableItem item = (mTemplateRewards[i] as UiBagConsumableItem);
                    item._BannerAnim.gameObject.SetActive(false);
                    item._TemplateAnim.Play("Go");
                }
                else
                {
                    UiBagBallsRewardItem item = (mTemplateRewards[i] as UiBagBallsRewardItem);
                    item._BannerAnim.gameObject.SetActive(false);
                    item.SetUnlockedItemStatus(false);
                    item._TemplateAnim.Play("Go");
                }
            }
            _GridAnimation.Play("Go");
            m3DBag.SetAnimatorState( m3DBag._Out );
        }
        
        private void Place3DBagOnMarker()
        {
            if(_BagMarker != null && m3DBag != null)
            {
                m3DBag.transform.position = _BagMarker.position;
                m3DBag.transform.rotation = _BagMarker.rotation;
            }
        }

        /// <summary>
        /// Call this after UpdateRewardsListForBag. It records the mute state, lowers the music and
        /// starts an asynchronous load; On3DBagLoaded does the rest.
        /// </summary>
        public void ShowBagScreen()
        {
            mWasMuted = AudioController.MusicMuted;
            if(!mWasMuted)
                AudioController.MusicVolume = _MusicVolume;

            ResourceManager.Load(_3DBagPrefabPath, On3DBagLoaded, ResourceManager.ResourceType.Object, null, true, false);
        }

        /// <summary>
        /// With a non-empty list, the rewards are shuffled unless the player is still early:
        /// TutorialPickBall incomplete and at most one match played. The list is then stored, every
        /// reward is granted and one collected bag is counted, all before any card is shown. A null
        /// or empty list keeps the previous mRewards; the bag id is stored in either case.
        /// </summary>
        public void UpdateRewardsListForBag(List<BagManager.Reward> rewards, string inBagId)
        {
            if (rewards != null && rewards.Count > 0)
            {
                if(Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialPickBall") || UserData.pInstance.GetPlayersTotalMatches() > 1)
                    Utilities.ShuffleList(rewards);
                mRewards = rewards;
                BagManager.AwardPlayersReward(rewards);
                CGAchievementManager.SetAchievement(AchievementType.CollectBags,  1);

                _RemainingRewardsCount.text = mRewards.Count.ToString();
                UiBottomBar.RefreshItemsHistoryCount();
            }

            mCurrentBag = inBagId;
        }
        
        /// <summary>
        /// While rewards remain, blocks taps and schedules the cash tutorial check. It then plays
        /// either the first bag click, after which the card comes from the bag's animation event,
        /// or a follow-through that swaps out the current card. At exactly the reward count it
        /// starts the summary and hides the counter; past that it does nothing.
        /// </summary>
        public void HandleOnBagTap(GameObject go)
        {
            if(!mAcceptTaps)
                return;

            if (mRewards != null)
            {
                if (mTapCount < mRewards.Count)
                {
                    // The delayed check reads mRewards[mTapCount] after 0.7 s. mTapCount may have
                    // reached Count by then, so the index is checked against the list first.
                    StartCoroutine(StartCashWonTut(0.7f));

                    mAcceptTaps = false;
                    if (mTapCount == 0)
                    {
                        _TapOnBagAnim.Play("Off");
                        _BagClickEventsHandler.Play(_FirstClickAnim);
                        m3DBag.SetAnimatorState (m3DBag._FirstClick);
                    }
                    else
                    {
                        _BagClickEventsHandler.Play(_FollowThroughClickAnim);
                        m3DBag.SetAnimatorState( m3DBag._ClickFollowThrough );
                        UpdateReward(mRewards[mTapCount]);
                    }
                }
                else if (mTapCount == mRewards.Count)
                {
                    mAcceptTaps = false;
                    HideLastTemplate();
                    _RemainingRewardsCount.transform.parent.gameObject.SetActive(false);
                }
            }
        }
        
        public void HandleOnRemainingItemsAnimDone(Anim3D inAnim3D, string inAnim)
        {
            if (_RemainingRewardsCount != null && mRewards != null)
            {
                // Example: 5 rewards with 2 revealed shows 3.
                int remainingRewards = mRewards.Count - mTapCount;
                _RemainingRewardsCount.text = (remainingRewards).ToString();
            }
        }

        /// <summary>
        /// After the delay, starts TutorialCashWon if it is not yet complete and the reward at the
        /// current index is Cash.
        /// </summary>
        private IEnumerator StartCashWonTut(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialCashWon") && mTapCount < mRewards.Count && mRewards[mTapCount].Type == Item.Type.Cash)
                Singleton<TutorialManager>.Instance.StartTutorial("TutorialCashWon");
        }

        #endregion Methods
    }
}
