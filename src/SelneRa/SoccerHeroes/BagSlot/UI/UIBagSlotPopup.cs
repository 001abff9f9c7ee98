using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa.SoccerHeroes.Gameplay.BagSlot;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using SelneRa.SoccerHeroes.UI;
using SelneRa.SoccerHeroes.UI.Bag;
using SelneRa.SoccerHeroes.XML.Bag;
using UnityEngine;
using System.Linq.Expressions;
using static SelneRa.SoccerHeroes.XML.Bag.Rewards;

namespace SelneRa.SoccerHeroes.BagSlot.UI
{
    using BagSlot = SelneRa.SoccerHeroes.Gameplay.BagSlot.BagSlots.BagSlot;
    using ItemType = SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule.Rule.TypeProbability.ItemType;

    public class UIBagSlotPopup : GuiSingleton<UIBagSlotPopup>
    {
        #region Public Members
        [Serializable]
        /**
             * @brief This class is used to set color for backgrounds of ball card and avatar item card
             */
        public class CardColors
        {
            public string _BagID;
            public Color _Color;
        }

        /**
            * @brief Raised after a bag from the slot has been opened
            */
        public static Action OnSuccessfullPurchase;

        /**
             * @brief Label holding the bag name
             */
        public UILabel _BagHeader;

        /**
             * @brief The bag texture holds current display image
             */
        public UITexture _BagTexture;

        /**
             * @brief This label will represent number of items
             */
        public UILabel _NumberOfItems;

        /**
             * @brief The slot cool down timer inside bag shown in seconds or hours
             */
        public UILabel _SlotCoolDownTimer;

        /**
             * @brief Uptp cost label is used to display max cash reward user can get from the bag
             */
        public UILabel _UptoCost;

        /**
             * @brief Card description label says: "High chance {bag_name} card", or the free premium description for premium bags
             */
        public UILabel _CardDescription;

        /**
             * @brief Ball Card background sprite
             */
        public UISprite _BallCardBGSprite;

        /**
             * @brief Avatar Item Card Background sprite
             */
        public UISprite _AvatarItemCardBGSprite;

        /**
             * @brief A List of bag_id and colors used to set the card background colors
             */
        public List<CardColors> _CardColors;

        /**
             * @brief  Holding table for special prizes 
             */
        public UITable _SpecialPrizesTable;

        /**
             * @brief List of sprites holding special prizes
             */
        public List<UISprite> _SpecialPrizesSprites;

        /**
             * @brief Timer Label inside button to activate timer
             */
        public UILabel _ButtonTimer;

        /**
             * @brief Duration counting down after activation of bag
             */
        public UILabel _TimerAfterActivation;

        /**
             * @brief The transform to component CGWidget inside cost of bag Hold info like cost and type of cost
             */
        public CGWidget _Cost;

        /**
             * @brief Ready to open hold the info of first part of Active : Cost disappears when bag is finally ready to open
             */
        public GameObject _ReadyToOpenGo;

        /**
             * @brief Hold animation so that it can be played to show bag is ready to open
             */
        public Anim3D _ReadyToOpenAnim;

        /**
             * @brief Activate Button to activate bag to open after a given period
             */
        public UIButton _ActivateButton;

        /**
             * @brief Container to hold information in below format: Open in 3h: 14M :45 sec
             */
        public GameObject _CoolDownDescriptionContainer;

        /**
             * @brief Container to hold information of progress below : Got free bag after 3 battles won / 16 battles lost
             */
        public GameObject _ContainerOtherBagProgress;
        #endregion Public Members

        #region Private Members
        private BagSlot mCurrentSlot;
        #endregion

        #region Public Methods
        /**
            * @brief Shows up the ui, loading the panel first when it does not exist yet
            * 
            * @param inBagSlot
            */
        public static void ShowPopup(BagSlot inBagSlot, bool isAccessable)
        {
            // When no instance exists the panel prefab loads first, with the slot and access flag
            // passed as user data that OnUiLoaded reads back by position.
            if (!UIBagSlotPopup.HasInstance() == true)
            {
                UiLoadingCursor.Show(true);
                ResourceManager.Load("uibagslotpopup/Panel-BagSlotPopup", OnUiLoaded, ResourceManager.ResourceType.Object, new object[] { inBagSlot, isAccessable }, true);
            }
            else
            {
                UIBagSlotPopup.Instance.Show(inBagSlot, isAccessable);
            }
        }

        public override void Update()
        {
            base.Update();
            // While the countdown is visible, the label refreshes every frame. Once the slot is
            // ready, cost and countdown swap for the ready-to-open state.
            if (mCurrentSlot != null && _CoolDownDescriptionContainer.activeInHierarchy)
            {
                if (!mCurrentSlot.pIsLocked)
                {
                    // Whole TotalHours, as in Show, so 26h30m shows as 26h:30m. Seconds are
                    // passed but the format only prints hours and minutes.
                    TimeSpan time = TimeSpan.FromSeconds(mCurrentSlot.pRemainingTime.TotalSeconds);
                    float hours = Mathf.Floor((float)time.TotalHours);
                    string formatedString = string.Format("{0:00}h:{1:00}m", hours, time.Minutes, time.Seconds);

                    // Under one hour the format switches to minutes and seconds, e.g. 754 s shows
                    // as 12m:34s.
                    if (hours <= 0)
                    {
                        formatedString = string.Format("{0:00}m:{1:00}s", time.Minutes, time.Seconds);
                    }

                    this._TimerAfterActivation.text = formatedString;

                    if (mCurrentSlot.pIsReadyToOpen)
                    {
                        _Cost.gameObject.SetActive(false);
                        _ReadyToOpenGo.SetActive(true);
                        _ReadyToOpenAnim.Play("Active");
                        this._CoolDownDescriptionContainer.gameObject.SetActive(false);
                    }
                }
            }
        }

        /**
            * @brief OnClick Binded Through NGUI
            */
        public void OnActivateBagSlot()
        {
            if (mCurrentSlot != null)
            {
                // The manager is told first, then the slot starts its own countdown, and only then
                // does the popup swap the activate button for the countdown display.
                BagSlotsManager.ActivateCoolDownFor(mCurrentSlot);
                mCurrentSlot.ActivateCountDown();
                UpdateOnActivate();
            }
        }

        /**
            * @brief Binded with Open button inside ui bag slots
            */
        public void OnOpenBagSlot()
        {
            if (mCurrentSlot != null)
            {
                // A ready bag opens for free. Otherwise hard currency equal to the current cost is
                // taken first, and the bag only opens if that subtraction succeeds. If it fails,
                // the hard currency store opens instead.
                if (mCurrentSlot.pIsReadyToOpen == true)
                {
                    ProcessShowingBagOnOpenClick();
                }
                else
                {
                if (UserData.pInstance.SubtractCurrency(CurrencyType.HardCurrency, mCurrentSlot._CurrentCost))
                    ProcessShowingBagOnOpenClick();
                else
                    UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
            }
            }
        }

        /**
            * @brief Binded with close button
            */
        public void OnClose()
        {
            Hide(true);
        }
        #endregion

        #region Private callbacks
        private static void OnUiLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                UIBagSlotPopup select = Utilities.Instantiate<UIBagSlotPopup>(inObject, "Panel-BagSlotPopup", Singleton<GuiManager>.Instance._Root.transform);
                object[] userData = (object[])inUserData;
                // userData order is fixed by ShowPopup: index 0 is the slot, index 1 is the access
                // flag.
                select.Show((userData[0] as BagSlot), (bool)userData[1]);
                // Subscribed only for the instance created here and removed again in
                // OnPanelHidden, so the handler runs once per load.
                select.OnDidHide += select.OnPanelHidden;
                UiLoadingCursor.Show(false);
            }
        }

        void OnPanelHidden(GuiPanel inPanel)
        {
            inPanel.OnDidHide -= OnPanelHidden;
            GuiSingleton<UiBagSlots>.Instance.RefreshSlots();

            // The timer tutorial only continues when the bag's cooldown equals the configured
            // SecondBagTimer value, default 20, which picks out the tutorial bag.
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightBagSlot3") && mCurrentSlot._CoolDownSeconds == GameDataConfig.GetFloat("SecondBagTimer", 20))
            {
                GuiSingleton<UiBagSlots>.Instance.CheckForTutorials();
            }
        }
        #endregion

        #region Private Methods
        /**
            * @brief Shows up the popup
            *
            * @param inBagSlot
            */
        private void Show(BagSlot inBagSlot, bool isAccessable)
        {
            mCurrentSlot = null;
            mCurrentSlot = inBagSlot;
            bool _IsReadyToOpen = mCurrentSlot.pIsReadyToOpen;
            this._Cost.gameObject.SetActive(!_IsReadyToOpen);
            _ReadyToOpenGo.SetActive(_IsReadyToOpen);
            if (_IsReadyToOpen == true)
            {
                _ReadyToOpenAnim.Play("Active");
            }
            _Cost._Label.text = inBagSlot._CurrentCost.ToString();

            bool _IsLocked = mCurrentSlot.pIsLocked;
            if (this._SlotCoolDownTimer != null)
            {
                _SlotCoolDownTimer.gameObject.SetActive(!_IsLocked);
            }
            // The activate button shows only for a locked slot that the player may access. When
            // the slot is not accessible, the bag progress container shows instead.
            _ActivateButton.gameObject.SetActive(_IsLocked && isAccessable);
            _CoolDownDescriptionContainer.SetActive(!_IsLocked);
            TimeSpan _Time = TimeSpan.FromSeconds(mCurrentSlot._CoolDownSeconds);
            float _Hours = Mathf.Floor((float)_Time.TotalHours);
            // TotalHours is floored so whole days fold into hours, e.g. 93784 s reads 26h:03m:04s.
            string _FormatedString = string.Format("{0:00}h:{1:00}m:{2:00}s", _Hours, _Time.Minutes, _Time.Seconds); ;

            if (_Hours <= 0)
            {
                _FormatedString = string.Format("{0:00}m:{1:00}s", _Time.Minutes, _Time.Seconds);
            }
            this._ButtonTimer.text = _FormatedString;

            _ContainerOtherBagProgress.SetActive(!isAccessable);

            // The "FTUE" bag id is shown as the bag the tutorial flow rewards against the bot, so
            // texture, name and rewards all come from that id.
            string bag_id = inBagSlot._BagID == "FTUE" ? Singleton<SHBasicsTutorialFlowManager>.Instance._RewardBagIdvsBot : inBagSlot._BagID;

            this._BagTexture.mainTexture = UIBagController.GetBagTextureFor(bag_id);
            this._BagHeader.text = Localization.Get(bag_id.ToLower()) + " " + Localization.Get("bag");
            // Rewards with id "ENERGY" are left out until the player has enough medals to unlock
            // Career mode.
            string[] _IgnoreIds = UserData.pInstance.TotalMedals >= MedalSystemManager.GetRequiredQuantityToUnlockGameMode("Career") ? new string[] { } : new string[] { "ENERGY" };
            List<BagManager.Reward> _RewardsForCommon = BagManager.GetRewardsFor("Normal", bag_id, _IgnoreIds);
            List<ItemType> _ItemTypes = BagManager.GetItemTypes("Normal", bag_id);
            _NumberOfItems.text = _RewardsForCommon.Count.ToString();
            ItemType _ItemType = _ItemTypes.Find(p => p._Type == Item.Type.Cash);
            if (_ItemType != null)
            {
                // The "{x}" placeholder is filled with the largest quantity any cash entry can
                // give. Without a cash item type the text keeps its placeholder.
                _UptoCost.text = Localization.Get("get_upto").Replace("{x}", _ItemType._QuantityProbability.Max(p => p.Quantity).ToString());
            }
            else
            {
                _UptoCost.text = Localization.Get("get_upto");
            }

            if("Premium" != bag_id)
                _CardDescription.text = Localization.Get("high_chance_reward").Replace("{x}", Localization.Get(bag_id.ToLower()));
            else
                _CardDescription.text = Localization.Get("free_premium_desc");

            // Only Common, Rare and Premium change the special prize sprites. Any other id keeps
            // the visibility left from the last bag shown.
            if (bag_id == "Common")
            {
                this._SpecialPrizesSprites[0].gameObject.SetActive(true);
                this._SpecialPrizesSprites[1].gameObject.SetActive(true);
                this._SpecialPrizesSprites[2].gameObject.SetActive(false);
            }
            else if (bag_id == "Rare" || bag_id == "Premium")
            {
                this._SpecialPrizesSprites[0].gameObject.SetActive(true);
                this._SpecialPrizesSprites[1].gameObject.SetActive(true);
                this._SpecialPrizesSprites[2].gameObject.SetActive(true);
            }

            _SpecialPrizesTable.enabled = true;

            CardColors color = this._CardColors.Find(p => p._BagID == bag_id);
            // A bag id missing from _CardColors gets black card backgrounds.
            Color color_code = (color == null) ? Color.black : color._Color;
            this._BallCardBGSprite.color = color_code;
            this._AvatarItemCardBGSprite.color = color_code;
            this.Show(true);
        }

        private void UpdateOnActivate()
        {

            _ActivateButton.gameObject.SetActive(false);
            _CoolDownDescriptionContainer.SetActive(true);
        }

        /**
         * @brief Show the ui to open bag depending upon data loaded for slot
         */
        private void ProcessShowingBagOnOpenClick()
        {
            // The slot is read after Hide, so mCurrentSlot must still hold the bag. The price
            // passed on is 0 for a ready bag and the paid cost otherwise.
            Hide(true);
            UIBagController.ShowBagFor("Normal", mCurrentSlot._BagID, "BagSlotPopup", mCurrentSlot.pIsReadyToOpen ? 0 : mCurrentSlot._CurrentCost);

            BagSlotsManager.RemoveBagSlot(mCurrentSlot);
            GuiSingleton<UiBagSlots>.Instance.RefreshSlots();

            // Removed again in OnBagClosed, so the push permission prompt shows once for each
            // opened bag.
            UiRewardsBagScreen.OnOpenBagPanelClosed += OnBagClosed;

            if(OnSuccessfullPurchase != null)
            {
                OnSuccessfullPurchase();
            }
        }

        private void ProcessShowingTutorialBag()
        {
            string[] _IgnoreIds = UserData.pInstance.TotalMedals >= MedalSystemManager.GetRequiredQuantityToUnlockGameMode("Career") ? new string[] { } : new string[] { "ENERGY" };
            List<BagManager.Reward> _RewardsForCommon = BagManager.GetRewardsFor("Normal", "FTUE", _IgnoreIds);
            string fake_id = Singleton<SHBasicsTutorialFlowManager>.Instance._RewardBagIdvsBot;
            // FTUE rewards are shown under the tutorial reward bag's id. The ball card is moved to
            // the front so it is revealed first.
            _RewardsForCommon.ForEach(p => p.BagID = fake_id);
            int index_of_ball = _RewardsForCommon.IndexOf(_RewardsForCommon.Find(p => p.Type == SelneRa.SoccerHeroes.XML.Bag.Rewards.Item.Type.BallCard));
            // If no ball card exists, IndexOf returns -1 and indexing with it throws.
            if (index_of_ball != 0)
            {
                BagManager.Reward r = _RewardsForCommon[0];
                _RewardsForCommon[0] = _RewardsForCommon[index_of_ball];
                _RewardsForCommon[index_of_ball] = r;
            }
            Hide(true);
            UIBagController.LoadAndShowBagForRewards("Normal", fake_id, _RewardsForCommon);
            BagSlotsManager.RemoveBagSlot(mCurrentSlot);
            GuiSingleton<UiBagSlots>.Instance.RefreshSlots();

            if (OnSuccessfullPurchase != null)
            {
                OnSuccessfullPurchase();
            }
        }

        private IEnumerator StartTutorial(string inName)
        {
            // A 0.1 s delay lets the panel finish showing before the tutorial starts and looks for
            // its target.
            yield return new WaitForSeconds(0.1f);
            Singleton<TutorialManager>.Instance.StartTutorial(inName);
        }

        private void OnTutorialFinsihed(Tutorial inTutorial)
        {
            if (inTutorial.name == "TutorialHighlightBagSlotOpenNow")
            {
                Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinsihed;
                ProcessShowingTutorialBag();
                GuiSingleton<UiBagSlots>.Instance.HidePanelWithDelay(0.1f);
            }
            else if (inTutorial.name == "TutorialHighlightBagSlotActivateTimer")
            {
                Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinsihed;
                // Simulates a tap so the button's own NGUI OnClick bindings run, as if the player
                // had pressed it.
                _ActivateButton.SendMessage("OnClick");

            }
        }

        void OnBagClosed(string inBag)
        {
            UiRewardsBagScreen.OnOpenBagPanelClosed -= OnBagClosed;
            PushNotificationPermissionPopup.ShowPushNotificationPermission();
        }
        #endregion

        #region Protected Methods
        protected override void OnShown()
        {
            base.OnShown();

            // The open-now tutorial runs once the slot highlight tutorial is complete. It forces
            // the ready-to-open state whatever the bag's real timer says, so the tutorial target
            // is visible.
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightBagSlotOpenNow") && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightBagSlot"))
            {
                Tutorial _Tutorial = Singleton<TutorialManager>.Instance.GetTutorial("TutorialHighlightBagSlotOpenNow");

                if (_Tutorial.target == null)
                {
                    // A missing tutorial target defaults to the collider on the ready-to-open
                    // group's parent, which receives the open tap.
                    _Tutorial.target = _ReadyToOpenGo.transform.parent.GetComponent<BoxCollider>();
                }

                _ReadyToOpenGo.SetActive(true);
                _ReadyToOpenAnim.Play("Active");
                _Cost.gameObject.SetActive(false);
                StartCoroutine(StartTutorial("TutorialHighlightBagSlotOpenNow"));
                Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinsihed;
            }
            else if (
                Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightBagSlot2") &&
                !Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightBagSlotActivateTimer") &&
                mCurrentSlot._CoolDownSeconds == GameDataConfig.GetFloat("SecondBagTimer", 20))
            {
                Tutorial _Tutorial = Singleton<TutorialManager>.Instance.GetTutorial("TutorialHighlightBagSlotActivateTimer");

                if (_Tutorial.target == null)
                {
                    _Tutorial.target = _ActivateButton.GetComponent<BoxCollider>();
                }
                StartCoroutine(StartTutorial("TutorialHighlightBagSlotActivateTimer"));
                Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinsihed;
            }
        }
        #endregion
    }
}
