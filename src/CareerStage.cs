/*
 * Builds one stage of the career map: map slots for a range of global match indexes, optional
 * reward bags on those levels, and a gate panel that blocks the stage until it is unlocked. Awake
 * creates the slots first because InitBagItems reads mNumLevels, which InitMatchSlots sets. Each
 * stage appends its slots to the shared CareerMap.MapSlots list, which is later read by global
 * match index. Stages must therefore initialise in order, starting from index 0. Pressing a slot
 * loads the pre-level panel through ResourceManager, and a static flag blocks a second load while
 * one is running, across all stages.
 */
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.UI;
using SelneRa.SoccerHeroes.UI.Bag;
using System;

[RequireComponent(typeof(UIMapAvatarController))]
public class CareerStage : MonoBehaviour 
{
    public Stage _Stage = Stage.National;
    public GameObject _MatchSlotPrefab;
    public GameObject _BagItemPrefab;	
    public Transform _MarkerParent;
    public Transform _GiftMarkerParent;
    public GameObject _CrownObject;
    public int _StartIndex = 0;
    public GameObject _LevelRequirementPrefab;
    public Transform _StartMarker;
    public Transform _EndMarker;
    public AudioClip _Music;

    /// <summary>
    /// Holds the exclusive end index in global match numbering, not the count of this stage's
    /// levels.
    /// </summary>
    private int mNumLevels;

    [Tooltip("Mesh Renderer of the ground, used to auto align all stages/worlds")]
    public MeshRenderer _GroundMeshRenderer;

    private List<MapClickableItem> mMapItems = new List<MapClickableItem>();
    private List<MapTileBagItem> mBagItems = new List<MapTileBagItem>();

    private List<Transform> mMatchSlots = new List<Transform>();

    private static bool mLoadingPrelevelPanel = false;

    private LevelRequirements mLevelRequirementPanel;

    public int pNumLevels
    {
        get { return mNumLevels; }
    }

    void Awake()
    {
        InitMatchSlots();
        InitBagItems();
    }

    void InitMatchSlots()
    {
        mMatchSlots = Utilities.GetChildList(_MarkerParent, true);
        // Markers are ordered by name with String.Compare, so "Marker10" sorts before "Marker2"
        // unless the names are zero-padded.
        mMatchSlots.Sort(delegate (Transform go1, Transform go2)
        {
            return String.Compare(go1.name, go2.name);
        });

        // With _StartIndex 20, 10 markers and 25 total quest matches, mNumLevels is 25. Slots 20
        // to 24 are then built on markers 0 to 4 and named MapSlot-021 to MapSlot-025.
        mNumLevels = Mathf.Min(mMatchSlots.Count + _StartIndex, QuestManager.Instance.GetTotalQuestMatches());
        for (int i = _StartIndex; i < mNumLevels; ++i)
        {
            MapSlot mapslot = Utilities.Instantiate<MapSlot>(_MatchSlotPrefab, "MapSlot-" + (i + 1).ToString("000"), mMatchSlots[(i - _StartIndex)].transform);
            mapslot.OnMatchSlotPressed += OnMatchButtonPressed;

            Transform nextMarker = null;
            // Every slot except the last is linked to the following marker; the last slot gets
            // none.
            if (i < mNumLevels - 1)
            {
                nextMarker = mMatchSlots[(i - _StartIndex + 1)].transform;
            }
            mapslot.Init(i, nextMarker);

            CareerMap.MapSlots.Add(mapslot);
            if (i == mNumLevels - 1)
            {
                if (_CrownObject != null)
                {

                    // The crown is parented to the last slot's marker, with its local position and
                    // rotation set to zero.
                    GameObject go = GameObject.Instantiate(_CrownObject, Vector3.zero, Quaternion.identity, mMatchSlots[i - _StartIndex].transform) as GameObject;

                    if (go != null)
                    {
                        go.transform.localEulerAngles = Vector3.zero;
                        go.transform.localPosition = Vector3.zero;
                    }
                }
            }

        }

        // Street never needs a gate; any other stage counts as unlocked only once its gate was
        // opened, else the previous stage stays current.
        Stage currentStage = StageManager.Instance.GetStageByIndex(StageManager.CurrentStageMatchInfo.Length);
        if (UserData.pInstance.pUnlockedGates.Contains(currentStage.ToString()) || currentStage == Stage.Street)
        {
            StageManager.pCurrentUnlockedStage = currentStage;
        }
        else
        {
            StageManager.pCurrentUnlockedStage = StageManager.GetPreviousStage(currentStage);
        }
    }

    void ShowLevelRequirements ()
    {
        // Only a stage whose name is not in the user's unlocked gates gets a requirements panel.
        // The panel is placed under the stage's first slot in the global slot list.
        if (_LevelRequirementPrefab != null && !UserData.pInstance.pUnlockedGates.Contains(_Stage.ToString()))
        {
            StageData sData = StageManager.Instance.Database.GetStageDataFromID(_Stage.ToString());
            if(sData != null)
            {
                if(CareerMap.MapSlots.Count>_StartIndex)
                {
                    GameObject levelReqPanel = Utilities.AddChild(CareerMap.MapSlots[_StartIndex].transform, _LevelRequirementPrefab);
                    if (levelReqPanel != null)
                    {
                        mLevelRequirementPanel = levelReqPanel.GetComponentInChildren<LevelRequirements>();
                        if (mLevelRequirementPanel != null)
                        {
                            mLevelRequirementPanel.OnSkip += HandleOnSkipClicked;
                            mLevelRequirementPanel.OnUnlockGate += HandleOnGameUnlocked;
                            if(sData!= null)
                            {
                            mLevelRequirementPanel.SetStageData(_Stage, sData);
                            }
                        }
                    }
                }
            }
            
        }
        
    }

    void HandleOnSkipClicked(bool inStatus)
    {
        // A false skip result leaves the gate locked.
        if(inStatus)
        HandleOnGameUnlocked();
    }

    void HandleOnGameUnlocked()
    {
        // The Contains check keeps the stage name from being added twice. Because the gate is
        // recorded before the first match is opened, OnMatchButtonPressed takes its unlocked-gate
        // branch.
        if (!UserData.pInstance.pUnlockedGates.Contains(_Stage.ToString()))
            UserData.pInstance.pUnlockedGates.Add(_Stage.ToString());

        DestroyLevelRequirements();
        OnMatchButtonPressed(_StartIndex);
    }


    void InitBagItems()
    {

        // Without a gift marker parent no bags are made. Gift markers are indexed relative to
        // _StartIndex, just like match markers.
        if (_GiftMarkerParent == null)
        {
            return;
        }

        if (_BagItemPrefab != null)
        {
            for (int i = _StartIndex; i < mNumLevels; ++i)
            {
                if (CanShowBagItem(i))
                {
                    int idx = i - _StartIndex;
                    MapTileBagItem item =
                        Utilities.Instantiate<MapTileBagItem>(_BagItemPrefab, "BagItem-" + i.ToString("000"),
                                                              _GiftMarkerParent.GetChild(idx).transform);
                    item._LevelIdx = i;
                    item.UpdateBag(BagManager.GetSagaBagFor(i + 1));
                    item.OnClickAnimDone += HandleOnBagSlotClick;
                    mBagItems.Add(item);
                    item.gameObject.SetActive(true);
                }
            }
        }
    }

    void HandleOnBagSlotClick(MapClickableItem inItem)
    {
        MapTileBagItem item = (inItem as MapTileBagItem);
        // Clicks on locked levels are ignored. An unlocked bag is marked as awarded in the career
        // progress and its bag screen opens. The handler is then removed, so later clicks do
        // nothing.
        if (!IsBagItemLocked(item._LevelIdx))
        {
            MatchInfo match = UserData.pInstance.pCareerProgress.Find(m => m.index == item._LevelIdx);
            if (match != null)
                match.bagAwarded = true;
            UIBagController.ShowSagaBagForLeve(item._LevelIdx+1);
            item.OnClickAnimDone -= HandleOnBagSlotClick;
        }
    }

    void HandleOnBagAnimOut(MapTileBagItem inItem)
    {
        inItem.OnBagAnimOut -= HandleOnBagAnimOut;
        // CareerMap.MapSlots is read here by the bag's global level index.
        CareerMap.MapSlots[inItem._LevelIdx]._Ball.SetActive(true);
    }

    bool CanShowBagItem(int inLvl)
    {
        MatchInfo match = UserData.pInstance.pCareerProgress.Find(m => m.index == inLvl);
        // A level shows a bag when it has a bag id that has not been awarded. A level with no
        // progress record shows any bag it has.
        bool retVal = !string.IsNullOrEmpty(BagManager.GetSagaBagFor(inLvl + 1));
        if(match!=null)
            retVal &= !match.bagAwarded;
        return retVal;
    }

    bool IsBagItemLocked(int inLvl)
    {
        // A level is unlocked once the completed-match count is greater than its index. With 5
        // completed, levels 0 to 4 are open and level 5 is locked.
        return StageManager.CurrentStageMatchInfo.Length <= inLvl;
    }

    
    void OnEnable ()
    {
        // Enabling or disabling any stage clears the shared loading flag for every stage.
        mLoadingPrelevelPanel = false;

        ShowLevelRequirements();
    }

    void DestroyLevelRequirements ()
    {
        if (mLevelRequirementPanel != null)
        {
            Destroy(mLevelRequirementPanel.gameObject);
            mLevelRequirementPanel = null;
        }
        
    }

    void OnDisable ()
    {
        mLoadingPrelevelPanel = false;
        // The requirements panel is destroyed on disable and rebuilt by ShowLevelRequirements on
        // the next enable.
        DestroyLevelRequirements();
    }
	
	public void ClearGiftBoxes()
	{
		if(mMapItems != null && mMapItems.Count > 0)
		{
			for(int i = 0; i < mMapItems.Count; ++i)
			{
				// Detaching first removes the item from its parent at once, because Destroy only
				// takes effect at the end of the frame.
				mMapItems[i].gameObject.transform.parent = null;
				Destroy(mMapItems[i].gameObject);
			}
			mMapItems.Clear();
		}
	}

    public void ReInitMatchSlots()
    {
        for (int i = 0; i < mBagItems.Count; ++i)
        {
            if (mBagItems[i] != null)
            { 
                // Refreshes each bag's contents from BagManager, using its one-based level.
                mBagItems[i].UpdateBag(BagManager.GetSagaBagFor(mBagItems[i]._LevelIdx + 1));
            }
        }
    }


    public void SetCurrentStandingLevelForBag()
    {
        // Whatever the list's name, it holds the bags on unlocked levels, and each of them is
        // marked as the current standing level.
        List<MapTileBagItem> lockedBags = mBagItems.FindAll(p => !IsBagItemLocked(p._LevelIdx));
        if (lockedBags.Count > 0)
        {
            for (int i = 0; i < lockedBags.Count; ++i)
            {
                lockedBags[i].SetCurrentStandingLevel();
            }
        }
    }

    public bool CheckForBagReward()
    {
        bool retVal = false;
        if (StageManager.CurrentStageMatchInfo != null && StageManager.CurrentStageMatchInfo.Length > 0)
        {
            // Looks for a bag on the most recently completed level; with 5 completed, that is
            // level 4, which IsBagItemLocked always treats as unlocked. The method returns true
            // only when such a bag is found and opened.
            MapTileBagItem bag = mBagItems.Find(p => p._LevelIdx == (StageManager.CurrentStageMatchInfo.Length - 1));
            if (bag != null)
            {
                if (!IsBagItemLocked(bag._LevelIdx))
                {
                    retVal = true;
                    HandleOnBagSlotClick(bag);
                    bag.RegisterForBagScreenCloseEvent();
                }
            }
        }

        return retVal;
    }

    void OnMatchButtonPressed(int id)
    {
        // With all matches unlocked or on Street, the gate check is skipped.
        if (StageManager.Instance.UnlockAllMatches || _Stage == Stage.Street )
        {
            // A load already in progress from any stage makes the press do nothing. Otherwise the
            // current match, match type and intro flag are set before the panel is requested.
            if (mLoadingPrelevelPanel) return;

            mLoadingPrelevelPanel = true;
            StageManager.currentMatch = id;
            StageManager.CurrentMatchType = MatchData.Type.Career;
            StageManager.shouldIntroduceStage = true;
            // When pShowPreLevelUI is false, the match is only selected and no panel is loaded.
            if(CareerMapPanel.pShowPreLevelUI)
            {
            UiLoadingCursor.Show(true);
            ResourceManager.Load("prelevelpanel/Panel - PreLevelUI", OnPreLevelUILoaded);
            }
        }
        else if (UserData.pInstance.pUnlockedGates.Contains(_Stage.ToString()))
        {
            if (mLoadingPrelevelPanel) return;

            mLoadingPrelevelPanel = true;
            StageManager.currentMatch = id;
            StageManager.CurrentMatchType = MatchData.Type.Career;
            StageManager.shouldIntroduceStage = true;
            if(CareerMapPanel.pShowPreLevelUI)
            {
            UiLoadingCursor.Show(true);
            ResourceManager.Load("prelevelpanel/Panel - PreLevelUI", OnPreLevelUILoaded);
            }
        }
        else if(mLevelRequirementPanel!= null)
        {
            // A locked gate opens the requirements panel when one exists; otherwise the press is
            // ignored.
            mLevelRequirementPanel.ShowLevelRequirementsPanel();            
        }
    }


    void OnPreLevelUILoaded (ResourceEvent inEvent, string inUrl, object inObj, object inData)
    {
        if (inEvent.Equals(ResourceEvent.COMPLETE))
        {
            GameObject go = GameObject.Instantiate((GameObject)inObj) as GameObject;
            GameObject statePanelNode = GameObject.Find("[UI]/Anchor/StatePanels");
            // The panel is placed under the UI state panels node with zero local position and unit
            // scale.
            go.transform.parent = statePanelNode.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            PreLevelPanel panel = go.GetComponent<PreLevelPanel>();

            panel.OnPlayPressed += HandleOnPlayPressed;
			panel.Show();
            panel.OnTweenOutComplete += ()=>
            {
                // The loading flag is released only when the panel finishes tweening out, so no
                // other pre-level panel can load while this one is open.
                mLoadingPrelevelPanel = false;
            };

            UiLoadingCursor.Show(false);

        }
        else if(inEvent.Equals(ResourceEvent.ERROR))
        {
            // On a load error the flag is released, so the player can press again.
            mLoadingPrelevelPanel = false;
            UiLoadingCursor.Show(false);
        }
    }

    void HandleOnPlayPressed ()
    {
		GuiSingleton<UICareerHud>.Instance.Hide(true);
        // Hides the career HUD, switches the game state machine to "Single Player", turns off
        // friend notifications, and shows the loading transition when a GuiManager exists.
        BullyFSM.pInstance.ChangeState("Single Player");
		FriendManager.pCanShowNotification = false;
        if (Singleton<GuiManager>.Instance != null)
        {
            GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
        }
	}
}
