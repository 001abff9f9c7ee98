/*
 * Builds and manages three card lists for the player's balls: the equipped loadout (bag), owned
 * balls outside the loadout (collection), and balls not owned yet (locked). Initialize shows the
 * panel and fills each list once; per-list flags block refills until ClearMenu resets them. A swap
 * starts in OnClickUse, which lifts a collection card into the select panel. Picking a bag card
 * runs OnRotatingAnimStart, and OnAnimDone then exchanges the two cards, edits mloadout and saves
 * it; OnLoadoutSaved, the save callback, writes the result to the player and refreshes stats.
 * Tutorial steps chain through StartInventoryTutorial and OnTutorialFinished, each aimed at the
 * first child of a grid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRADADEX;
using BRADADEX.WebService;
using SelneRa.SoccerHeroes.Gameplay.Ball;

/// <summary>
/// A single live instance is kept in mInstance, set in Start, so static members can reach it.
/// </summary>
public class UIInventory : GuiPanel
{
    #region declaration

    /// <summary>
    /// Cloned for every card by InstantiateCard, whatever the grid.
    /// </summary>
    public UICard _CardPrefab;

    /// <summary>
    /// Owned balls that are not in the loadout; filled by PopulateMyCollectionItems.
    /// </summary>
    public UIGrid _CollectionTable;
    /// <summary>
    /// Holds the grids; it is repositioned after every grid change so the stacked sections stay
    /// laid out.
    /// </summary>
    public UITable _ParentTable;

    /// <summary>
    /// After its first layout this grid component is disabled, so the manual 70 unit offset given
    /// to the last two loadout cards in PopulateMyBagItems stays in place.
    /// </summary>
    public UIGrid _BagTable;

    /// <summary>
    /// Balls the player does not own; its parent object is hidden when no card is created.
    /// </summary>
    public UIGrid _LockedGrid;

    /// <summary>
    /// Shown while a collection card waits for a loadout slot; hidden again once the swap or revert
    /// finishes.
    /// </summary>
    public UIPanel _CardSelectPanel;
    /// <summary>
    /// The chosen collection card sits here at local zero during selection; its leftover children
    /// are destroyed after the swap or a revert.
    /// </summary>
    public Transform _CardPosition;

    /// <summary>
    /// Disabled while choosing a slot and re-enabled on save or revert; also the object SpringPanel
    /// moves.
    /// </summary>
    public UIScrollView _Scrollview;

    /// <summary>
    /// StartSpringPanelEffect measures this transform against mInventoryLastPos to decide how far
    /// to scroll.
    /// </summary>
    public Transform _BagTransform;

    public Transform BottomPosMark;
    /// <summary>
    /// OnCardClicked scrolls up whenever a clicked card sits below this mark.
    /// </summary>
    public Transform _TopPosMark;

    
    /// <summary>
    /// Assigned in Start, so pSelectedCollectionCard needs Start to have run first.
    /// </summary>
    private static UIInventory mInstance = null;
    /// <summary>
    /// Each populate method checks its flag and returns early when it is set; ClearMenu and the
    /// leave/revert paths reset them.
    /// </summary>
    private bool mIsBagItemsPopulated = false;
    private bool mIsCollectionItemsPopulated = false;
    private bool mIsLockedItemsPopulated = false;
    #endregion declaration

    /// <summary>
    /// Working copy of the loadout ids: PopulateMyBagItems fills it, OnAnimDone replaces one id,
    /// and that list is what gets saved.
    /// </summary>
    private List<string> mloadout;
    /// <summary>
    /// Set by OnClickUse; cleared to null when leaving or reverting.
    /// </summary>
    private UICard mSelectedCollectionCard = null;
    /// <summary>
    /// Scroll target: the scroll view springs so that _BagTransform lands at this local position.
    /// </summary>
    public Vector3 mInventoryLastPos;
    /// <summary>
    /// Scroll position used when the equip_new_balls1 and upgrade_balls1 steps start.
    /// </summary>
    public Vector3 mTutorialPos;
    /// <summary>
    /// Bag card that the selected collection card will replace.
    /// </summary>
    private UICard mLoadoutReplaceCard;
    /// <summary>
    /// True while the swap coroutine runs; OnBallSwapRevert ignores requests during that time.
    /// </summary>
    private bool isLoadOutAnimating = false;

    /// <summary>
    /// Each flag makes StartInventoryTutorial start its step at most once per instance, even while
    /// the step is still incomplete.
    /// </summary>
    private bool mequip_new_balls1 = false;
    private bool mequip_new_balls2 = false;
    private bool mupgrade_balls1 = false;
    private bool mupgrade_balls2 = false;
    private bool mexit_inventory2 = false;

    public static UICard pSelectedCollectionCard
    {
        get
        {
            return mInstance.mSelectedCollectionCard;
        }
    }

    /// <summary>
    /// Subscribed to OnUseClick on collection cards. Enters slot selection by moving the card to
    /// _CardPosition and marking every bag card as a swap target.
    /// </summary>
    private void OnClickUse(UICard card)
    {
        if (card != null)
        {
            // Scrolling stays off until OnLoadoutSaved or the revert path turns it back on.
            _Scrollview.enabled = false;
            StartSpringPanelEffect(_BagTransform);
            mSelectedCollectionCard = card;
            mSelectedCollectionCard.gameObject.SetActive(false);
            _CardSelectPanel.gameObject.SetActive(true);
            _Animator.SetTrigger("BallBase_In");

            // The card is hidden, re-parented to _CardPosition at its origin and shown again
            // before its Click_Use and BallS_Load triggers fire.
            mSelectedCollectionCard.transform.parent = _CardPosition;
            mSelectedCollectionCard.transform.localPosition = Vector3.zero;
            mSelectedCollectionCard.gameObject.SetActive(true);
            mSelectedCollectionCard._Animator.SetTrigger("Click_Use");
            mSelectedCollectionCard._Animator.SetTrigger("BallS_Load");
            mSelectedCollectionCard.SetCardStats();

            // Every bag card gets the Swap_TagIdle trigger and refreshed stats; OnLoadoutSaved and
            // the revert later send Swap_TagIdleOff.
            for (int i = 0; i < _BagTable.transform.childCount; ++i)
            {
                _BagTable.transform.GetChild(i).transform.GetComponent<UICard>()._Animator.SetTrigger("Swap_TagIdle");
                _BagTable.transform.GetChild(i).transform.GetComponent<UICard>().SetLoadoutStats();
            }

            // At most one of the two tutorials starts here: the first one still incomplete. Both
            // point at the first bag card.
            if (!TutorialManager.Instance.IsTutorialComplete("equip_new_balls3"))
            {
                Tutorial tutorial = TutorialManager.Instance.GetTutorial("equip_new_balls3");
                tutorial.target = _BagTable.transform.GetChild(0).GetComponent<BoxCollider>();
                TutorialManager.Instance.StartTutorial("equip_new_balls3");
            }
            else if (!TutorialManager.Instance.IsTutorialComplete("equip_upgraded_ball1"))
            {
                Tutorial tutorial = TutorialManager.Instance.GetTutorial("equip_upgraded_ball1");
                tutorial.target = _BagTable.transform.GetChild(0).GetComponent<BoxCollider>();
                TutorialManager.Instance.StartTutorial("equip_upgraded_ball1");
            }
            _ParentTable.Reposition();
        }
    }

   

    /// <summary>
    /// Callback passed to GSEquipment.SaveLoadout in OnAnimDone. A null loadout skips all the work
    /// below.
    /// </summary>
    private void OnLoadoutSaved(List<string> loadout)
    {
        if (loadout != null)
        {
            UserData.pPlayer.SetLoadout(loadout);
            // OnRotatingAnimStart hid the card; it is shown here again with the Swap_Transition
            // trigger.
            mSelectedCollectionCard.gameObject.SetActive(true);

            mSelectedCollectionCard._Animator.SetTrigger("Swap_Transition");

            _Scrollview.enabled = true;
            // Leaves loadout mode, so ClearMenu and PopulateLockedItems go back to their normal
            // behaviour.
            UICard._IsLoadoutMode = false;

            for (int i = 0; i < _BagTable.transform.childCount; ++i)
            {
                _BagTable.transform.GetChild(i).transform.GetComponent<UICard>()._Animator.SetTrigger("Swap_TagIdleOff");
                _BagTable.transform.GetChild(i).transform.GetComponent<UICard>().SetLoadoutStats();
            }

            // Stats are refreshed on both grids, because the swapped cards moved between them.
            for (int i = 0; i < _CollectionTable.transform.childCount; ++i)
            {
                _CollectionTable.transform.GetChild(i).transform.GetComponent<UICard>().SetLoadoutStats();
            }
            _CollectionTable.Reposition();
            _ParentTable.Reposition();

            // The exit_inventory step follows the first completed swap.
            if (!TutorialManager.Instance.IsTutorialComplete("exit_inventory"))
            {
                TutorialManager.Instance.StartTutorial("exit_inventory");
            }

        }
    }    

    /// <summary>
    /// Creates one loadout card per entry of the player's loadout array, in array order, under
    /// _BagTable.
    /// </summary>
    private void PopulateMyBagItems()
    {
        if (!mIsBagItemsPopulated)
        {
            if (mloadout == null)
            {
                mloadout = new List<string>();
            }

            // Holds the last two loadout cards. With three entries, index 1 goes to loadCards[0]
            // and index 2 to loadCards[1].
            UICard[] loadCards = new UICard[2];

            // Until Tutorial_Explore is done, the player's array is reordered in place. For
            // example, [Vintage, Alien, X] becomes [Alien, Vintage, X] after the first swap and
            // [X, Vintage, Alien] after the second. This needs at least three entries.
            if (!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
            {
                if (GSConfiguration.mCatalog.gameItems[UserData.pPlayer.loadout[0]].displayName == "Vintage")
                {
                    string mTempString;
                    mTempString = UserData.pPlayer.loadout[0];
                    UserData.pPlayer.loadout[0] = UserData.pPlayer.loadout[1];
                    UserData.pPlayer.loadout[1] = mTempString;
                }

                if (GSConfiguration.mCatalog.gameItems[UserData.pPlayer.loadout[0]].displayName == "Alien")
                {
                    string mTempString;
                    mTempString = UserData.pPlayer.loadout[0];
                    UserData.pPlayer.loadout[0] = UserData.pPlayer.loadout[2];
                    UserData.pPlayer.loadout[2] = mTempString;
                }
            }

            for (int i = 0; i < UserData.pPlayer.loadout.Length; ++i)
            {
                mloadout.Add(UserData.pPlayer.loadout[i]);

                // Loadout cards are built with a count of 0, the ball's level, and its progress
                // fraction and text.
                UICard card = InstantiateCard(UserData.pPlayer.loadout[i], 0, GetBallLevel(mloadout[i]), GetBallProgressById(mloadout[i]), _BagTable, UICard.CardName.BALLLOADOUT, UserData.pPlayer.loadout[i], true, GetBallProgressText(mloadout[i]));

                // Each card is named by its slot index.
                card.name = i.ToString();

                if (i == UserData.pPlayer.loadout.Length - 2)
                {
                    loadCards[0] = card;
                }
                else if (i == UserData.pPlayer.loadout.Length - 1)
                {
                    loadCards[1] = card;
                }
            }
            mIsBagItemsPopulated = true;

            _BagTable.Reposition();
            _BagTable.enabled = false;
            _ParentTable.Reposition();
            // Applied after Reposition and after the grid is disabled, so the shift is not undone.
            for (int i = 0; i < loadCards.Length; ++i)
            {
                loadCards[i].transform.localPosition += Vector3.right * 70f;
            }
        }
    }

    private void OnStartReposition()
    {
        StartSpringPanelEffect(_BagTransform);
    }

    /// <summary>
    /// Builds cards for owned balls that are not equipped, with the rarest first.
    /// </summary>
    private void PopulateMyCollectionItems()
    {
        if (!mIsCollectionItemsPopulated)
        {
            List<GameItem> balls = BallSystemManager.pBalls;
            // OrderByDescending returns a new list, and balls of equal rarity keep their pBalls
            // order.
            balls = balls.OrderByDescending(p => (int)p.rarity).ToList();

            foreach (GameItem ball in balls)
            {
                // Array.Find returns null when no loadout id matches, so equipped balls are
                // skipped.
                if (System.Array.Find<string>(UserData.pPlayer.loadout, e => ball._id == e) == null)
                {
                    if (IsItemInInventory(ball._id))
                    {
                        InstantiateCard(ball._id, 1, GetBallLevel(ball._id), GetBallProgressById(ball._id), _CollectionTable, UICard.CardName.BALLCOLLECTION, ball._id, true, GetBallProgressText(ball._id));
                    }
                }
            }
            mIsCollectionItemsPopulated = true;

            _CollectionTable.Reposition();
            _ParentTable.Reposition();

            // Scrolls so the bag area sits at mInventoryLastPos after the layout change.
            OnStartReposition();
        }
    }

    /// <summary>
    /// Builds cards for balls the player does not own, sorted by ascending stadium tier.
    /// </summary>
    private void PopulateLockedItems()
    {
        if (!mIsLockedItemsPopulated)
        { 
            List<GameItem> balls = BallSystemManager.pBalls;
            // List.Sort reorders the list that pBalls returned in place, not a copy.
            balls.Sort((x, y) => (x.stadiumTierUnlock.CompareTo(y.stadiumTierUnlock)));


            foreach(GameItem ball in balls)
            {
                if (System.Array.Find<string>(UserData.pPlayer.loadout, e => (ball._id == e)) == null)
                {
                    if (!IsItemInInventory(ball._id))
                    {

                        // In loadout mode no locked card is made, but the flag below is still set,
                        // so nothing is built until ClearMenu resets it.
                        if (!UICard._IsLoadoutMode)
                        {
                            // Locked cards use count 1 and level 1, have no progress, cannot be
                            // clicked, and carry the unlock label.
                            InstantiateCard(ball._id, 1, 1,
                            null, _LockedGrid, UICard.CardName.BALLCOLLECTION, ball._id, false, "", GetUnlockLevelForBall(ball._id));
                        }
                    }
                }
            }


            mIsLockedItemsPopulated = true;

            if (_LockedGrid.transform.childCount == 0)
            {
                _LockedGrid.transform.parent.gameObject.SetActive(false);
            }

            _LockedGrid.Reposition();
            _ParentTable.Reposition();

            OnStartReposition();
        }
    }

    /// <summary>
    /// Returns the localized "arena" text, a space, and the tier number, for example tier 3 gives
    /// that text followed by " 3". A null or empty id gives an empty string.
    /// </summary>
    private string GetUnlockLevelForBall(string id)
    {
        string unlockLevel = string.Empty;
        if (!string.IsNullOrEmpty(id))
        {
            GameItem tempBall = GSConfiguration.mCatalog.gameItems[id];
            unlockLevel = Localization.Get("arena") + " " + tempBall.stadiumTierUnlock;
        }
        return unlockLevel;
    }

    /// <summary>
    /// Looks the ball up in the catalog and then in the player's inventory, so an id that is not
    /// owned cannot be used here. A null or empty id returns 0.
    /// </summary>
    private int GetBallLevel(string id)
    {
        int level = 0;
        if (!string.IsNullOrEmpty(id))
        {
            GameItem tempBall = GSConfiguration.mCatalog.gameItems[id];
            LocalPlayerData.InventoryEntry equipment = UserData.pPlayer.inventory[tempBall._id];
            level = equipment.level;
            return level;
        }
        return level;
    }

    private bool IsItemInInventory(string id)
    {
        if (UserData.pPlayer.inventory.ContainsKey(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fraction of copies owned against copies needed for the next upgrade. For example, 5 owned
    /// and 10 needed gives 0.5. The cast makes this a float division.
    /// </summary>
    private float GetBallProgressById(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            float temp = 0f;
            GameItem tempBall = GSConfiguration.mCatalog.gameItems[id];
            LocalPlayerData.InventoryEntry equipment = UserData.pPlayer.inventory[tempBall._id];

            temp = (float)equipment.owned / GSEquipment.GetReqQuantityToUpgrade(tempBall.upgradePath, equipment.level, GSConfiguration.mCatalog);
            return temp;
        }
        return 0f;
    }

    /// <summary>
    /// Same lookup as GetBallProgressById, as text, for example "5/10". There is no empty-id check.
    /// </summary>
    private string GetBallProgressText(string id)
    {
        string temp = string.Empty;

        GameItem tempBall = GSConfiguration.mCatalog.gameItems[id];
        LocalPlayerData.InventoryEntry equipment = UserData.pPlayer.inventory[tempBall._id];

        temp = equipment.owned + "/" + GSEquipment.GetReqQuantityToUpgrade(tempBall.upgradePath, equipment.level, GSConfiguration.mCatalog);
        return temp;
    }

    /// <summary>
    /// Collection cards get OnClickUse; every other type gets OnLoadoutItemSelected; all cards get
    /// OnCardClicked. Init runs before SetItemsInCard so the card type is set before it is filled.
    /// </summary>
    private UICard InstantiateCard(string assetId, int? noOfItem, int? cardLevel, float? progressValue, UIGrid TableName, UICard.CardName cardType, string itemId, bool templateClickable, string progessionText = "", string unlockTierNumber = "")
    {
        UICard localCard = Instantiate(_CardPrefab, TableName.transform);

        if (cardType == UICard.CardName.BALLCOLLECTION)
        {
            localCard.OnUseClick += OnClickUse;
        }
        else
        {
            localCard.OnLoadoutItemSelected += OnLoadoutItemSelected;
        }

        localCard.OnCardClick += OnCardClicked;
        localCard.Init(cardType);
        localCard.gameObject.SetActive(true);
        localCard.SetItemsInCard(assetId, noOfItem, cardLevel, progressValue, itemId, templateClickable, progessionText, unlockTierNumber);
        return localCard;
    }

    /// <summary>
    /// Only after exit_inventory2: the card is briefly re-parented to this panel, keeping its world
    /// position, so its local y can be compared with _TopPosMark. For example, mark y 200 and card
    /// y 150 give addOn 50, and the scroll springs 50 units up. The parent is then restored.
    /// </summary>
    private void OnCardClicked(UICard card)
    {
       if(TutorialManager.Instance.IsTutorialComplete("exit_inventory2"))
        {
            var parent = card.transform.parent;
            card.transform.parent = this.transform;
            float addOn = _TopPosMark.localPosition.y - card.transform.localPosition.y;
            if (addOn > 0)
            {
                SpringPanel.Begin(_Scrollview.gameObject, Vector3.up * (_Scrollview.transform.localPosition.y + addOn), 15);
            }
            card.transform.parent = parent;
        }        
    }

    /// <summary>
    /// Subscribed on loadout cards; it only starts the swap animation when a selected collection
    /// card with an id exists.
    /// </summary>
    private void OnLoadoutItemSelected(UICard card)
    {
        mLoadoutReplaceCard = card;
        if (string.IsNullOrEmpty(mSelectedCollectionCard.pCardId))
            return;
        StartCoroutine(OnRotatingAnimStart(0.5f));
    }
	
	/// <summary>
	/// Both cards move under this panel so their local positions share one space. Over animTime the
	/// selected card glides to the target and spins: with 0.5 s, speed is 2 and it makes two full
	/// turns. Lerp clamps t to 1, so the last frame lands exactly on endPos.
	/// </summary>
	System.Collections.IEnumerator OnRotatingAnimStart(float animTime)
    {
        Transform currentSelectedCardParent = mSelectedCollectionCard.transform.parent;
        Transform currentLoadoutSelectedCardParent = mLoadoutReplaceCard.transform.parent;
        mSelectedCollectionCard.transform.parent = this.transform;
        mLoadoutReplaceCard.transform.parent = this.transform;

        isLoadOutAnimating = true;

        Vector3 startPos = mSelectedCollectionCard.transform.localPosition;
        Vector3 endPos = mLoadoutReplaceCard.transform.localPosition;
        float time = 0f;
        float speed = 1f / animTime;
        while (time <= animTime)
        {
            time += Time.deltaTime;
            mSelectedCollectionCard.transform.localPosition = Vector3.Lerp(startPos, endPos, time * speed);
            mSelectedCollectionCard.transform.localEulerAngles = Vector3.up * Mathf.Lerp(0f, 720f, time * speed);
            yield return null;
        }
        // The original parents are restored before OnAnimDone moves the cards to their new grids.
        mSelectedCollectionCard.transform.parent = currentSelectedCardParent;
        mLoadoutReplaceCard.transform.parent = currentLoadoutSelectedCardParent;
        mSelectedCollectionCard.gameObject.SetActive(false);
        OnAnimDone();
    }

    /// <summary>
    /// Completes the swap. For example, loadout [A, B, C] with B replaced by D becomes [A, C, D]:
    /// the new id goes to the end, not into the old slot.
    /// </summary>
    private void OnAnimDone()
    {
        mLoadoutReplaceCard._Animator.SetTrigger("Swap_TagIdleOff");
        mLoadoutReplaceCard._StasWidget.SetActive(false);
        mLoadoutReplaceCard._Animator.SetTrigger("UpgradeGlow");
        mloadout.Remove(mLoadoutReplaceCard.pCardId);
        mloadout.Add(mSelectedCollectionCard.pCardId);
        // The save runs asynchronously; OnLoadoutSaved shows the card and refreshes stats once it
        // returns.
        GSEquipment.SaveLoadout(mloadout, OnLoadoutSaved);
        mSelectedCollectionCard.transform.position = mLoadoutReplaceCard.transform.position;

        mLoadoutReplaceCard.transform.parent = _CollectionTable.transform;
        // The selected card must leave _CardPosition before DestroyChildren runs below, or it
        // would be destroyed with the other children.
        mSelectedCollectionCard.transform.parent = _BagTable.transform;

        mSelectedCollectionCard.Init(UICard.CardName.BALLLOADOUT);
        // Removing and then adding the handler leaves the moved card with one
        // OnLoadoutItemSelected subscription, even if it already had one.
        mSelectedCollectionCard.OnLoadoutItemSelected -= OnLoadoutItemSelected;

        mLoadoutReplaceCard.Init(UICard.CardName.BALLCOLLECTION);
        mLoadoutReplaceCard.OnUseClick += OnClickUse;

        _CardSelectPanel.gameObject.SetActive(false);
        mSelectedCollectionCard.OnLoadoutItemSelected += OnLoadoutItemSelected;

        if (_CardPosition.transform.childCount > 0)
        {
            NGUITools.DestroyChildren(_CardPosition.transform);
        }

        isLoadOutAnimating = false;

        UICard._IsLoadoutMode = false;
    }

    /// <summary>
    /// Each populate call skips lists whose flag is still set, so calling this again rebuilds only
    /// the cleared lists.
    /// </summary>
    public void Initialize()
    {
        Show(true);
        PopulateMyBagItems();
        PopulateMyCollectionItems();
        PopulateLockedItems();
    }

    /// <summary>
    /// Hooks the tutorial-finished and upgrade events, and keeps the panel hidden until the
    /// Congrats tutorial is done.
    /// </summary>
    void Start()
    {
        TutorialManager.Instance.OnTutorialFinsihed += OnTutorialFinished;
        mInstance = this;
        UIBallDetailPopup.OnUpgradeClicked += OnUpGradeClicked;
        if (!TutorialManager.Instance.IsTutorialComplete("Congrats"))
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the first step in the chain that is neither complete nor already started by this
    /// instance. Targets are colliders on the first collection card or its buttons.
    /// </summary>
    public void StartInventoryTutorial()
    {
        if (!TutorialManager.Instance.IsTutorialComplete("equip_new_balls1") && !mequip_new_balls1)
        {
            mequip_new_balls1 = true;
            SpringPanel.Begin(_Scrollview.gameObject, mTutorialPos, 15);
            Tutorial tutorial = TutorialManager.Instance.GetTutorial("equip_new_balls1");
            if (tutorial != null && tutorial.target == null)
            {
                tutorial.target = _CollectionTable.transform.GetChild(0).GetComponent<BoxCollider>();
            }
            TutorialManager.Instance.StartTutorial("equip_new_balls1");
        }
        else if (!TutorialManager.Instance.IsTutorialComplete("equip_new_balls2") && !mequip_new_balls2)
        {
            mequip_new_balls2 = true;
            Tutorial tutorial = TutorialManager.Instance.GetTutorial("equip_new_balls2");
            tutorial.target = _CollectionTable.transform.GetChild(0).GetComponent<UICard>()._UseButton.GetComponent<BoxCollider>();
            TutorialManager.Instance.StartTutorial("equip_new_balls2");
        }
        else if (!TutorialManager.Instance.IsTutorialComplete("upgrade_balls1") && !mupgrade_balls1)
        {
            mupgrade_balls1 = true;
            SpringPanel.Begin(_Scrollview.gameObject, mTutorialPos, 15);
            Tutorial tutorial = TutorialManager.Instance.GetTutorial("upgrade_balls1");
            if (tutorial != null && tutorial.target == null)
            {
                tutorial.target = _CollectionTable.transform.GetChild(0).GetComponent<BoxCollider>();
            }
            TutorialManager.Instance.StartTutorial("upgrade_balls1");
        }
        else if (!TutorialManager.Instance.IsTutorialComplete("upgrade_balls2") && !mupgrade_balls2)
        {
            mupgrade_balls2 = true;
            Tutorial tutorial = TutorialManager.Instance.GetTutorial("upgrade_balls2");
            tutorial.target = _CollectionTable.transform.GetChild(0).GetComponent<UICard>()._InfoButton.GetComponent<BoxCollider>();
            TutorialManager.Instance.StartTutorial("upgrade_balls2");
        }
        else if (!TutorialManager.Instance.IsTutorialComplete("exit_inventory2") && !mexit_inventory2)
        {
            mexit_inventory2 = true;
            TutorialManager.Instance.StartTutorial("exit_inventory2");
        }
    }

    /// <summary>
    /// Advances the tutorials by simulating the clicks each finished step asked for. Some steps
    /// call StartInventoryTutorial to begin the next one.
    /// </summary>
    private void OnTutorialFinished(Tutorial tutorial)
    {
        if (tutorial.name == "equip_new_balls1")
        {
            _CollectionTable.transform.GetChild(0).GetComponent<UICard>().OnCardClicked(_CollectionTable.transform.GetChild(0).gameObject);
            StartInventoryTutorial();
        }
        else if(tutorial.name == "equip_new_balls2")
        {
            _CollectionTable.transform.GetChild(0).GetComponent<UICard>().OnUseClicked(_BagTable.transform.GetChild(0).gameObject);
        }
        else if(tutorial.name == "equip_new_balls3")
        {
            _BagTable.transform.GetChild(0).GetComponent<UICard>().OnCardClicked(_BagTable.transform.GetChild(0).gameObject);
        }
        else if (tutorial.name == "exit_inventory")
        {
            GuiSingleton<UiBottomBar>.Instance.OnShoeClick();
        }

        else if (tutorial.name == "upgrade_balls1")
        {
            _CollectionTable.transform.GetChild(0).GetComponent<UICard>().OnCardClicked(_CollectionTable.transform.GetChild(0).gameObject);
            StartInventoryTutorial();
        }
        else if (tutorial.name == "upgrade_balls2")
        {
            _CollectionTable.transform.GetChild(0).GetComponent<UICard>().OnInfoClick(_CollectionTable.transform.GetChild(0).gameObject);
        }
        else if (tutorial.name == "equip_upgraded_ball1")
        {
            _BagTable.transform.GetChild(0).GetComponent<UICard>().OnCardClicked(_BagTable.transform.GetChild(0).gameObject);
            StartInventoryTutorial();
        }
        else if (tutorial.name == "exit_inventory2")
        {
            GuiSingleton<UiBottomBar>.Instance.OnShoeClick();
        }
    }

    /// <summary>
    /// The transform is briefly moved under this panel so its local position can be compared with
    /// mInventoryLastPos. For example, a target y of 100, a transform y of 40 and a scroll y of -20
    /// give a spring target y of 40 with x at 0. Nothing moves when the y difference is zero.
    /// </summary>
    private void StartSpringPanelEffect(Transform _transform)
    {
        Transform parent = _transform.parent;
        _transform.parent = this.transform;
        Vector3 lastPos = Vector3.zero;
        lastPos = mInventoryLastPos - _transform.localPosition;
        if (lastPos.y != 0)
        {
            lastPos = lastPos + Vector3.up * _Scrollview.transform.localPosition.y;
            lastPos.x = 0;
            SpringPanel.Begin(_Scrollview.gameObject, lastPos, 15);
        }
        _transform.parent = parent;
    }

    /// <summary>
    /// Subscribed to UIBallDetailPopup.OnUpgradeClicked. Re-initializes the card as its current
    /// type and refills it with count 1 and fresh level and progress.
    /// </summary>
    private void OnUpGradeClicked(UICard card)
    {
        card.Init(card.pCurrentCardData._Name);
        card.SetItemsInCard(card.pCardId, 1, GetBallLevel(card.pCardId), 
            GetBallProgressById(card.pCardId), card.pCardId, true, GetBallProgressText(card.pCardId));
    }

    /// <summary>
    /// Always destroys the collection cards; bag and locked cards are destroyed only outside
    /// loadout mode. Children are destroyed from the last index down. The collection flag resets
    /// only when that grid had cards.
    /// </summary>
    public void ClearMenu()
    {
        if (_CollectionTable != null)
        {
            if (_CollectionTable.transform.childCount > 0)
            {
                for (int i = _CollectionTable.transform.childCount - 1; i >= 0; --i)
                {
                    Transform child = _CollectionTable.transform.GetChild(i);
                    Destroy(child.gameObject);
                }
                mIsCollectionItemsPopulated = false;
            }
        }

        if (_BagTable != null)
        {
            if (_BagTable.transform.childCount > 0 && !UICard._IsLoadoutMode)
            {
                for (int i = _BagTable.transform.childCount - 1; i >= 0; --i)
                {
                    Transform child = _BagTable.transform.GetChild(i);
                    Destroy(child.gameObject);
                }
                mIsBagItemsPopulated = false;
            }
        }

        if (_LockedGrid != null && _LockedGrid.transform.childCount > 0 && !UICard._IsLoadoutMode)
        {
            for (int i = _LockedGrid.transform.childCount - 1; i >= 0; --i)
            {
                Transform child = _LockedGrid.transform.GetChild(i);
                Destroy(child.gameObject);
            }
            mIsLockedItemsPopulated = false;
        }
        else if (!UICard._IsLoadoutMode)
        {
            mIsLockedItemsPopulated = false;
        }
    }

    public void OnLeaveInventory()
    {
        OnGameObjectDisable();
    }

    /// <summary>
    /// mloadout is emptied only when the bag was cleared as well, so the working copy keeps
    /// matching the bag cards that remain.
    /// </summary>
    void OnGameObjectDisable()
    {
        ClearMenu();
        mSelectedCollectionCard = null;
        mIsCollectionItemsPopulated = false;

        if (mloadout != null && !mIsBagItemsPopulated)
            mloadout.Clear();
        _Scrollview.enabled = true;
        _CardSelectPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Cancels a pending selection. It only acts in loadout mode and never while the swap animation
    /// runs.
    /// </summary>
    public void OnBallSwapRevert()
    {
        if (UICard._IsLoadoutMode && !isLoadOutAnimating)
        {
            ClearMenu();
            mSelectedCollectionCard = null;
            mIsCollectionItemsPopulated = false;
            _Scrollview.enabled = true;
            _CardSelectPanel.gameObject.SetActive(false);
            StartCoroutine(OnRevertChanges());
        }
    }

    /// <summary>
    /// The short wait lets the Destroy calls from ClearMenu finish, since Unity destroys objects at
    /// the end of the frame. Loadout mode is cleared before Initialize. Only the collection grid is
    /// rebuilt, because ClearMenu left the bag and locked flags set in loadout mode.
    /// </summary>
    System.Collections.IEnumerator OnRevertChanges()
    {
        yield return new WaitForSeconds(0.02f);
        UICard._IsLoadoutMode = false;
        Initialize();
        NGUITools.DestroyChildren(_CardPosition.transform);
        // The kept bag cards return from swap-target state to idle, with the stats widget hidden.
        for (int i = 0; i < _BagTable.transform.childCount; ++i)
        {
            _BagTable.transform.GetChild(i).transform.GetComponent<UICard>()._Animator.SetTrigger("Swap_TagIdleOff");
            _BagTable.transform.GetChild(i).transform.GetComponent<UICard>()._StasWidget.SetActive(false);
            _BagTable.transform.GetChild(i).transform.GetComponent<UICard>().SetLoadoutStats();
        }


    }
}
