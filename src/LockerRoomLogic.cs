/*
 * Runs the locker-room state, where the player previews clothing articles and whole outfits on a
 * mannequin, equips them and then leaves. Init shows the locker panel and subscribes to panel,
 * menu, Facebook, audio and bag events, and DeInit reverses this: it saves data, destroys the
 * loaded stage and unloads both asset paths. A panel selection goes through
 * HandlePanelOnSelectOption either to HandleItemAddAndEquip or to UpdateMannequinItem. Those set
 * the mannequin's per-article dirty flags, save the choice with SavePlayerCustomizationByType and
 * swap the article on the mannequin. On leaving, HasChanged compares the applied articles with the
 * equipped items, and the equipment is saved when they differ. Every frame, Update also eases the
 * player's rotation back to a reference after a swipe, once a delay has passed.
 */
using System.Collections;
using UnityEngine;
using SelneRa;
using SelneRa.Facebook;
using SelneRa.UI.Locker.Customisation;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using SelneRa.SoccerHeroes.UI.Bag;

public class LockerRoomLogic : StateBase
{
    #region Constants
    /// <summary>
    /// DeInit unloads both paths. OnLockerRoomLoaded instantiates the stage object it receives once
    /// a load completes.
    /// </summary>
    public const string _AssetBundlePath = "lockerroom/Pf-PlatformWithLight";
    public const string _UiAssetPath     = "lockerpanel/Panel - LockerRoom";
	#endregion 
    public Mannequin mannequin;
    public LockerRoomCamera lockerRoomCamera;
    public SwipeRotator swipeRotator;
    public CareerMapLogic _CareerMapLogic;
    public AudioClip _MainMenuIntro = null;
    public AudioClip _MainMenuLoop = null;

    /// <summary>
    /// Reference angles that CheckForSwipeResetInLockerRoom compares the player's Euler angles
    /// against to decide whether a swipe left it turned.
    /// </summary>
    Vector3 mCurrentRotation = Vector3.zero;


    #region Privates
    /// <summary>
    /// Exit means Escape saves the jersey and OK leaves the locker. AllDone and Other mean OK only
    /// closes the open sub-panel and then resets this to Exit.
    /// </summary>
    BackButtonHandleType backButtonHandle = BackButtonHandleType.Exit;

    /// <summary>
    /// Null until a tab is selected. RefreshItemPanel does nothing while it is null, and the
    /// article lookups in UpdateMannequinItem read its Value.
    /// </summary>
    ArticleType? currentArticle;
    BRADADEX.WebService.GameItem.Subcategory?  currentSubType;

    LockerRoomPanel panel;
    public GameObject mLoadedStage;
    /// <summary>
    /// The last slot handled. A repeated selection of the same slot is ignored until
    /// RefreshItemPanel or HandleOnSelectOk clears this field.
    /// </summary>
    ItemSlot mCurrentSlot;
	#endregion

	#region Client Side Catalogue
	/// <summary>
	/// Static, so it is shared by every instance and outlives the state. It must be set before any
	/// article is selected, because the selection paths read its ReadOnlyCopy.
	/// </summary>
	static ArticleCatalogue mArticleCat = null;
	public static ArticleCatalogue articleCat
	{
		get{return mArticleCat;}
		set{mArticleCat = value;}
	}
	#endregion

    #region Target Transforms
    /// <summary>
    /// Target targetTransform of player when an item is previewed.
    /// </summary>
    public Transform _TargetHair;
    public Transform _TargetShirts;
    public Transform _TargetShorts;
    public Transform _TargetShoes;
    public Transform _TargetBall;
    public Transform _TargetSkin;
    public Transform _TargetSocks;
    #endregion

	#region Public Fields
	public Camera _UiCamera;
    /// <summary>
    /// Playback speed of the locker-room out clip while the gender changes. The clip's speed is set
    /// back to 1 afterwards only in the paths that move the player back in.
    /// </summary>
    public float _PlayerOutAnimSpeed = 1.5f;
    /// <summary>
    /// Seconds the player must sit rotated and undragged before the swipe reset starts easing them
    /// back.
    /// </summary>
    public float _ResetDelayForSwipe = 0.2f;
    /// <summary>
    /// Rate passed to LerpUnclamped per second. At 2 and 60 fps each frame covers about 3.3% of the
    /// remaining angle.
    /// </summary>
    public float _ResetSwipeSpeed = 2.0f;
	#endregion

    /// <summary>
    /// Countdown for the swipe reset. It is refilled from _ResetDelayForSwipe on each FSM state
    /// change, on leaving, and whenever no reset is needed.
    /// </summary>
    float mResetDelayForSwipe = 0.2f;
    #region Base Overrides
    /// <summary>
    /// The camera stays hidden until OnLockerRoomReady turns it on. The state-change hook restarts
    /// the swipe delay, so a new state never begins with the easing already under way.
    /// </summary>
    protected override void OnAwake()
    {
        lockerRoomCamera.gameObject.SetActive(false);
        BullyFSM.pInstance.OnStateChange += OnChangingState;
    }

    void Update()
    {
        // Escape saves the jersey only while this state runs, no tutorial is active, the back
        // button is in Exit mode and no exclusive GUI panel is open. The swipe check below runs on
        // every frame regardless.
        if (isRunning && Input.GetKeyDown(KeyCode.Escape) && !TutorialManager.Instance.IsTutorialActive && backButtonHandle == BackButtonHandleType.Exit && (GuiPanel._ExclusiveCount == 0))
        {
            JerseyManager.Instance.SaveToDatabase();            
        }
        CheckForSwipeResetInLockerRoom();
    }

    /// <summary>
    /// LoadLockerPanel must run before SubscribeEvents, because SubscribeEvents hooks the panel's
    /// events only when panel is already set.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        FriendManager.pCanShowNotification = true;
        LoadLockerPanel();
		SelneRa.Facebook.FacebookManager.Instance.OnLogin += OnFbLogin;        
        SubscribeEvents();

        // Fields left empty in the inspector fall back to the mannequin singleton and to the
        // current avatar's SwipeRotator.
        if (mannequin == null)
        {
            this.mannequin = Mannequin.Instance;
        }

        if (swipeRotator == null)
        {
            swipeRotator = AvatarManager.pCurrentPlayer.GetComponent<SwipeRotator>();
        }

		if(PlayerModelAligner.HasInstance())
		{
            PlayerModelAligner.Instance.SetSwipingOnPlayer(true);
		}

        AudioController.OnAudioClipSoundEvent += OnAudioClipSoundEvent;

        // Removing before adding keeps a re-entered state from stacking a second bag-closed
        // handler.
        UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleBagClosed;
        UiRewardsBagScreen.OnOpenBagPanelClosed += HandleBagClosed;


    }

    /// <summary>
    /// The panel comes from the main menu. It is bound to this logic only if it has no logic yet,
    /// so an existing binding is kept.
    /// </summary>
    void LoadLockerPanel()
    {
        if (panel == null)
        {
            panel = UiMainMenu.Instance._LockerRoomPanel;
        }
        if (panel._LockerLogic == null)
        {
            panel._LockerLogic = this;
        }
        panel.Show(true);
    }

    void SubscribeEvents()
    {
        UiMainMenu.Instance.OnScreenChanged += HandleScreenChange;
		if(panel != null)
		{
            panel.OnOutfitSelect += HandlePanelOnSelectOption;
            panel.OnSelectingArticleTab += HandleOnArticleTabSelected;
            panel.OnArticleSelect += HandlePanelOnSelectOption;
            panel.OnSelectOk += HandleOnSelectOk;
            panel.OnGenderChange += HandleOnGenderChange;
            panel.customJerseyPanel.OnCustomJerseyToggle += HandleOnCustomJerseyToggle;
		}
    }
    void OnLockerRoomReady()
    {
        // Restores the stage's lightmaps and resets back-button handling before the camera is
        // turned on and initialised.
        LightMapUtilities.RestoreAll(mLoadedStage);
        backButtonHandle = BackButtonHandleType.Exit;
        lockerRoomCamera.gameObject.SetActive(true);
        lockerRoomCamera.Init();
		if(PlayerModelAligner.HasInstance())
		{
            PlayerModelAligner.Instance.SetSwipingOnPlayer(true);
		}
    }
    void OnLockerRoomLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        // Events other than COMPLETE are ignored, so a failed load leaves mLoadedStage null and
        // the camera off.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            mLoadedStage = GameObject.Instantiate(inObject as GameObject) as GameObject;
            OnLockerRoomReady();
        }
    }
    void UnsubscribeEvents()
    {
        UiMainMenu.Instance.OnScreenChanged -= HandleScreenChange;
		if(panel != null)
		{
            panel.OnOutfitSelect -= HandlePanelOnSelectOption;
            panel.OnSelectingArticleTab -= HandleOnArticleTabSelected;
            panel.OnArticleSelect -= HandlePanelOnSelectOption;
            panel.OnSelectOk -= HandleOnSelectOk;
            panel.OnGenderChange -= HandleOnGenderChange;
            panel.customJerseyPanel.OnCustomJerseyToggle -= HandleOnCustomJerseyToggle;
		}
    }

    protected override void DeInit()
    {
        AudioController.OnAudioClipSoundEvent -= OnAudioClipSoundEvent;

        UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleBagClosed;

        // Cancels any open purchase confirmation so it cannot complete after the locker has gone.
        if (GuiManager.HasInstance())
        {
            GuiManager.Instance.CancelPurchaseConfirmation();
        }

        base.DeInit();
		if(FacebookManager.Instance != null)
		{
           FacebookManager.Instance.OnLogin -= OnFbLogin;
		}
		if(mLoadedStage != null)
		{
            GameObject.Destroy(mLoadedStage);
		}
        StopAllCoroutines();
        // Going home changes the state before the menu reports the new screen, so the change is sent here.
        HandleScreenChange(UiMainMenu.Instance.pEndScreenType);
        // Runs after the forced HandleScreenChange above, which still reads the mannequin and
        // equipped items before the panel handlers are removed.
        UnsubscribeEvents();
		if (Data.HasInstance()) {
			Data.Instance.Save ();
		}
		if(lockerRoomCamera != null)
		{
            lockerRoomCamera.gameObject.SetActive(false);
            lockerRoomCamera.DeInit();
		}
        if (swipeRotator != null)
        {
            swipeRotator.DeInit();
        }
        // Both bundles and then any unused assets are released after the stage instance has been
        // destroyed.
        ResourceManager.Unload(_AssetBundlePath, false, true);
        ResourceManager.Unload(_UiAssetPath, false, true);
        Resources.UnloadUnusedAssets();
    }
    #endregion

    /// <summary>
    /// plays sounds when clothing changess
    /// </summary>
    void PlayAudioOnClothingChange(ArticleType? type, SelneRa.UI.Locker.Customisation.ItemSlot slot)
    {
        // Shoes play "Footwear", and each other listed type plays the generic clothing clip. A
        // null type or an unlisted type such as Ball plays no article clip.
        if (type == ArticleType.Face)
        {
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
        }
        else if(type == ArticleType.Shoes)
        {
			AudioController.PlaySFX("Footwear", false, "SFX", 1.0f, 1.0f, 0.0f);
        }
        else if (type == ArticleType.Socks)
        {
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
        }
        else if(type == ArticleType.Shirt)
        {
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
        }
		else if(type == ArticleType.Shorts)
		{
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
		}
		else if(type == ArticleType.Skin)
		{
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
		}
		else if(type == ArticleType.FacialHair)
		{
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
		}
		else if(type == ArticleType.Hair)
		{
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
		}
		else if(type == ArticleType.Eyewear)
		{
			AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
		}
        // Whatever the type, even null, there is a 30% chance of an extra random line from
        // Sounds.LookingGood.
        if(UnityEngine.Random.value <= 0.3f) {
            AudioController.PlaySFX(Sounds.LookingGood[UnityEngine.Random.Range(0, Sounds.LookingGood.Length)], false, "SFX", 1.0f, 1.0f, 0.0f);
        }
    } // end PlayAudioOnClothingChange method


    /// <summary>
    /// Plays audio on camera zoom
    /// </summary>
    /// <param name="zoomIn">the vlaue if true then the zoomin is success. </param>
    void PlayAudioOnCameraZoom(bool zoomIn)
    {
        bool zoomInSuccess = true;
        if (!zoomIn)
        {
        }
        else if (zoomIn == zoomInSuccess)
        {
        }
    } // end PlayAudioOnCameraZoom method

    /// <summary>
    /// Sets the dirty flag in mannequin
    /// True : We need to restore it back to original state
    /// False : Normal state
    /// </summary>
    void SetDirtyFlag(bool inStatus)
    {
        // Covers eight flags. Eyewear and FacialHair have none here, so a locked outfit marks
        // neither of them.
        mannequin.pShirtDirty = inStatus;
        mannequin.pShoesDirty = inStatus;
        mannequin.pSocksDirty = inStatus;
        mannequin.pHairDirty = inStatus;
        mannequin.pSkinDirty = inStatus;
        mannequin.pShortsDirty = inStatus;
        mannequin.pBallDirty = inStatus;
        mannequin.pFaceDirty = inStatus;
    }

    void SetDirty(bool inStatus, ArticleType? inType)
    {
        // A null type, or a type without a flag here such as Eyewear or FacialHair, changes
        // nothing.
        if (inType == ArticleType.Shirt)
        {
            mannequin.pShirtDirty = inStatus;
        }
        else if (inType == ArticleType.Shoes)
        {
            mannequin.pShoesDirty = inStatus;
        }
        else if (inType == ArticleType.Socks)
        {
            mannequin.pSocksDirty = inStatus;
        }
        else if (inType == ArticleType.Hair)
        {
            mannequin.pHairDirty = inStatus;
        }
        else if (inType == ArticleType.Skin)
        {
            mannequin.pSkinDirty = inStatus;
        }
        else if (inType == ArticleType.Shorts)
        {
            mannequin.pShortsDirty = inStatus;
        }
        else if (inType == ArticleType.Ball)
        {
            mannequin.pBallDirty = inStatus;
        }
        else if (inType == ArticleType.Face)
        {
            mannequin.pFaceDirty = inStatus;
        }
    }

	void UpdateMannequinItem (ItemSlot slot) 
	{
		// A locked outfit marks every part dirty and plays the locked sound, but it is still worn
		// as a preview. An unlocked outfit clears the flags.
		if(slot.isOutfit)
		{
			if(slot.Locked)
			{
                SetDirtyFlag(true);                
				AudioController.PlaySFX("Stage_Locked", false, "SFX", 1.0f, 1.0f, 0.0f);
			}
			else
			{
                SetDirtyFlag(false);
			}
            slot.outfit.WearOutfit(mannequin, true);
            SelneRa.Gameplay.Achievements.CGAchievementManager.SetAchievement(SelneRa.Gameplay.Achievements.AchievementType.CustomizeAvatar, 1);
            PlayAudioOnClothingChange(this.currentArticle, slot);
        }
        else
        {
            // Face articles skip the lock check and go through OnSelectingFaceArticleType.
            if (slot.article.slot != ArticleType.Face)
            {
                // A locked article is applied only when the "items_unlocked" PlayerPrefs key
                // exists. Otherwise it is only marked dirty and the mannequin keeps its current
                // article.
                if (!slot.Locked || PlayerPrefs.HasKey("items_unlocked"))
                {                    
                    AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
                    if (UnityEngine.Random.value <= 0.3f)
                    {
                        AudioController.PlaySFX(Sounds.LookingGood[UnityEngine.Random.Range(0, Sounds.LookingGood.Length)], false, "SFX", 1.0f, 1.0f, 0.0f);
                    }                    
                    // The equipped choice is saved before the mannequin changes. Ball picks are
                    // saved but do not count toward the CustomizeAvatar achievement.
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.article.slot, slot.keyID, true);
                    if (slot.article.slot != ArticleType.Ball)
                    {
                        SelneRa.Gameplay.Achievements.CGAchievementManager.SetAchievement(SelneRa.Gameplay.Achievements.AchievementType.CustomizeAvatar, 1);
                    }
                    SetDirty(false, currentArticle);
                    // The article is fetched by the current tab's type rather than
                    // slot.article.slot, so currentArticle must be set and must match the slot's
                    // tab.
                    this.mannequin[this.currentArticle.Value] = articleCat.ReadOnlyCopy.GetArticle(this.currentArticle.Value, slot.keyID);
                    // Hair and eyewear both change the face's blend shapes so the head mesh fits
                    // the new item. This is skipped when the mannequin has no face.
                    if (currentArticle.Value == ArticleType.Hair)
                    {
                        if (mannequin.face != null)
                        {
                            mannequin.face.UpdateHeadGearBlendShape(Mannequin.Instance.hairRenderer, Mannequin.Instance.hair.ID);
                        }
                    }
                    else if (currentArticle.Value == ArticleType.Eyewear)
                    {
                        if (mannequin.face != null)
                        {
                            mannequin.face.UpdateEyewearBlendShape(Mannequin.Instance.eyewearRenderer, Mannequin.Instance.eyewear.ID);
                        }
                    }
                }                
                else
                {
                    AudioController.PlaySFX("Stage_Locked", false, "SFX", 1.0f, 1.0f, 0.0f);
                    SetDirty(true, currentArticle);
                }
                // Unlocked articles also pass through PlayAudioOnClothingChange, which can add
                // another clip and another 30% voice chance on top of the ones above.
                if (!slot.Locked)
                {
                    PlayAudioOnClothingChange(this.currentArticle, slot);
                }
                // Runs while TutorialLeaveLocker is incomplete and the stored "PMSAFB" integer is
                // above 0. It marks TutorialEquipShirt complete and then queues the leave
                // tutorial.
                if (!TutorialManager.Instance.IsTutorialComplete("TutorialLeaveLocker") && UserData.GetInt("PMSAFB", -1) > 0)
                {
                    Data.Persistent.MarkTutorialComplete("TutorialEquipShirt", false);
                    Tutorial tutorial = TutorialManager.Instance.GetTutorial("TutorialLeaveLocker");
                    if (tutorial != null)
                    {
                        // Gives the tutorial the home button's collider as its target if it has
                        // none yet.
                        if (tutorial.target == null && panel.btnHome.GetComponent<BoxCollider>() != null)
                        {
                            tutorial.target = panel.btnHome.GetComponent<BoxCollider>();
                        }
                    }
                    StartCoroutine(StartTutorial("TutorialLeaveLocker"));
                }
            }
            else
            {
                OnSelectingFaceArticleType(slot);
            }
        }
    }
	
    void HandleBagClosed(string bag)
    {
        RefreshItemPanel();
    }

    IEnumerator StartTutorial(string inTutorial)
    {
        // Two end-of-frame waits, so the tutorial does not start in the same frame as the
        // selection that triggered it.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.StartTutorial(inTutorial);
    }
    int GetDifference(int cost)
    {
        // Cost minus the current soft currency. For example, 500 against a balance of 320 gives
        // 180, and the result is zero or negative when the player can afford it.
        return cost - UserData.GetSoftcurrency();
    }
    string GetDifferenceMessage(int cost)
    {
        string message = "You need " + GetDifference(cost) + " [crown].\n\tWould you like to purchase them?";
        return message;
    }
    void HandlePanelOnSelectOption(ItemSlot slot)
    {
		// Repositions the button grid before any selection logic runs.
		if(panel._ButtonGrid != null)
		{
            panel._ButtonGrid.Reposition();
		}
		
		if (mCurrentSlot != slot)
		{
			// An owned outfit is saved part by part through HandleItemAddAndEquip. Every other
			// pick only goes through the preview path.
			if(slot.IsOwned && slot.isOutfit)
			{
                HandleItemAddAndEquip(true, slot);
			}
			else
			{
                UpdateMannequinItem(slot);
			}
            mCurrentSlot = slot;
		}
    }


    void HandleOnGenderChange(bool isMale)
    {
        // Runs as a coroutine because the swap waits for the out animation to finish.
        StartCoroutine(ChangeGender(isMale));
    }

    void HandleOnAllDoneClicked()
    {
            panel.HidePanelContents(true);
    }

    void HandleItemAddAndEquip(bool success, ItemSlot slot)
    {
        // A false success does nothing, and the slot stays locked.
        if (success)
        {
            slot.Locked = false;
            if (slot.isOutfit)
            {
                SelneRa.Gameplay.Achievements.CGAchievementManager.SetAchievement(SelneRa.Gameplay.Achievements.AchievementType.CustomizeAvatar, 1);
                // Each non-empty outfit part is saved as equipped. Socks, hair, skin, eyewear,
                // ball and face are also added to the owned items when they are not owned yet,
                // while shirt, shoes and shorts are only saved.
                if (!string.IsNullOrEmpty(slot.outfit.shirt.ID))
                {
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.shirt.slot, slot.outfit.shirt.ID, true);
                    
                }
                if (!string.IsNullOrEmpty(slot.outfit.socks.ID))
                {
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.socks.slot, slot.outfit.socks.ID, true);
					if(!UserData.pInstance.IsItemOwned(slot.outfit.socks.ID))
					{
                        PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.socks.ID, 1, true);
					}
                }
                if (!string.IsNullOrEmpty(slot.outfit.hair.ID))
                {
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.hair.slot, slot.outfit.hair.ID, true);
					if(!UserData.pInstance.IsItemOwned(slot.outfit.hair.ID))
					{
                        PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.hair.ID, 1, true);
					}
                }
                if (!string.IsNullOrEmpty(slot.outfit.shoes.ID))
                {
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.shoes.slot, slot.outfit.shoes.ID, true);
                }
                if (!string.IsNullOrEmpty(slot.outfit.skin.ID))
                {
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.skin.slot, slot.outfit.skin.ID, true);
                    if (!UserData.pInstance.IsItemOwned(slot.outfit.skin.ID))
                    {
                        PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.skin.ID, 1, true);
                    }
                }
                if (!string.IsNullOrEmpty(slot.outfit.shorts.ID))
                {
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.shorts.slot, slot.outfit.shorts.ID, true);
                }
				if(!string.IsNullOrEmpty(slot.outfit.eyewear.ID))
				{
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.eyewear.slot, slot.outfit.eyewear.ID, true);
						if(!UserData.pInstance.IsItemOwned(slot.outfit.eyewear.ID))
						{
                            PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.eyewear.ID, 1, true);
						}
				}
				if(!string.IsNullOrEmpty(slot.outfit.Ball.ID))
				{
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.Ball.slot, slot.outfit.Ball.ID, true);
						if(!UserData.pInstance.IsItemOwned(slot.outfit.Ball.ID))
						{
                            PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.Ball.ID, 1, true);
						}
				}
				if(!string.IsNullOrEmpty(slot.outfit.Face.ID))
				{
                    PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.outfit.Face.slot, slot.outfit.Face.ID, true);
						if(!UserData.pInstance.IsItemOwned(slot.outfit.Face.ID))
						{
                            PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.Face.ID, 1, true);
						}
				}
            }
            else
            {
                PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.article.slot, slot.keyID, true);
                PlayerIOManager.UserData.AddToOwnedItems(slot.outfit.Ball.ID, 1, true);
            }
            // The slot was unlocked above, so UpdateMannequinItem then takes its unlocked branch.
            slot.UpdateUI();
            panel.itemPanel.UpdatePreviousItemEquippedStatus(slot);
            UpdateMannequinItem(slot);
        }
    }


    void HandleScreenChange(UiMainMenu.MainScreenType type)
    {
        // Equipment is saved only when leaving for another screen with a difference from the
        // equipped items. The updatePic flag is also set then.
        if (type != UiMainMenu.MainScreenType.LOCKERROOM && HasChanged())
        {
			BRADADEX.WebService.GSEquipment.SaveEquipped(UserData.pPlayer.equippedItems, null);
			UiMainMenu.Instance.updatePic = true;
        }
    }

    void HandleOnArticleTabSelected(ArticleType defaultType, BRADADEX.WebService.GameItem.Subcategory defaultSubCategory)
    {
        // When the tab switches, the old tab's article is marked dirty before currentArticle
        // changes, so the restore targets the previous type.
        if ((currentArticle != defaultType) && mannequin != null)
        {
            RestoreParts();
        }
        this.currentArticle = defaultType;
        currentSubType = defaultSubCategory;        
        RefreshItemPanel();
    }

    void RefreshItemPanel()
    {
        if (currentArticle != null)
        {
            // Clearing the slot lets the player pick the same slot again after the panel rebuilds
            // its options.
            mCurrentSlot = null;
            panel.SetOptionMode(currentArticle.Value, currentSubType.Value);
        }
    }

    void OnSelectingFaceArticleType(ItemSlot slot)
    {
        // Face picks play the generic clip with the 30% voice chance and are saved and applied
        // without any lock check.
        AudioController.PlaySFX("SFX-GUI-ClothingChange", false, "SFX", 1.0f, 1.0f, 0.0f);
        if(UnityEngine.Random.value <= 0.3f) {
            AudioController.PlaySFX(Sounds.LookingGood[UnityEngine.Random.Range(0, Sounds.LookingGood.Length)], false, "SFX", 1.0f, 1.0f, 0.0f);
        }
        SetDirty(false, currentArticle);
        PlayerIOManager.UserData.SavePlayerCustomizationByType(slot.article.slot, slot.keyID, true);
        this.mannequin[this.currentArticle.Value] = articleCat.ReadOnlyCopy.GetArticle(this.currentArticle.Value, slot.keyID);
    }

    IEnumerator ApplyFace(AbstractArticle inFace)
    {
        // Turns the player, plays the out clip and waits. The countdown subtracts twice the frame
        // time, so a 1.2-second clip waits about 0.6 seconds, whatever _PlayerOutAnimSpeed is.
        swipeRotator.transform.localRotation = Quaternion.Euler(new Vector3(0, -90f, 0));
        float length = PlayerModelAligner.Instance.GetClipLengthFor(PlayerModelAligner.Instance._LockerRoomOutClipName);
        PlayerModelAligner.Instance.PlayLockerRoomOutAnimation();
        PlayerModelAligner.Instance.SetAnimationSpeed(PlayerModelAligner.Instance._LockerRoomOutClipName, _PlayerOutAnimSpeed);
        while (length > 0)
        {
            length -= Time.deltaTime * 2f;
            yield return null;
        }

        if (length <= 0)
        {
            PlayerIOManager.UserData.SavePlayerCustomizationByType(inFace.slot, inFace.ID, true);

            SetDirty(false, currentArticle);
            this.mannequin[this.currentArticle.Value] = articleCat.ReadOnlyCopy.GetArticle(this.currentArticle.Value, inFace.ID);

            yield return new WaitForEndOfFrame();
            // Brings the player back in at normal clip speed and leaves the panel's dummy state
            // one second later.
            PlayerModelAligner.Instance.PlayerInFromLeftSide();
            PlayerModelAligner.Instance.SetAnimationSpeed(PlayerModelAligner.Instance._LockerRoomOutClipName, 1);

            yield return new WaitForSeconds(1f);
            panel.SetDummyState(false);
        }
    }

    void OnFbLogin(bool inSuccess)
    {
        if (inSuccess && panel != null)
        {
            // On the first successful login the handler unhooks itself and refreshes the gender
            // tabs and item list.
            FacebookManager.Instance.OnLogin -= OnFbLogin;
            panel.RefreshGenderTabStatus();
            RefreshItemPanel();
        }
    }

    IEnumerator ChangeGender(bool isMale)
    {
        // The panel stays in its dummy state until OnLoadingComplete. The wait loop below works as
        // it does in ApplyFace.
        panel.SetDummyState(true);
        PrototypePlayer current_player = AvatarManager.pCurrentPlayer;
        swipeRotator.transform.localRotation = Quaternion.Euler(new Vector3(0, -90f, 0));

        float length = PlayerModelAligner.Instance.GetClipLengthFor(PlayerModelAligner.Instance._LockerRoomOutClipName);
        PlayerModelAligner.Instance.PlayLockerRoomOutAnimation();
        PlayerModelAligner.Instance.SetAnimationSpeed(PlayerModelAligner.Instance._LockerRoomOutClipName, _PlayerOutAnimSpeed);
        while (length > 0)
        {
            length -= Time.deltaTime * 2f;
            yield return null;
        }

        if (length <= 0)
        {
            // The old outfit is unloaded before the avatar swaps. The new player is parked at
            // (100,100,100), and its customization is saved.
            Mannequin.Instance.UnloadCurrentOutFit();
            AvatarManager.Instance.PickPlayerWithGender(isMale);
            AvatarManager.pCurrentPlayer.transform.position = new Vector3(100, 100, 100);
            this.mannequin = Mannequin.Instance;
            mannequin.SavePlayerCustomization();
            // The new avatar's rotator is rebound and only initialised one frame later. The queued
            // outfit load then calls OnLoadingComplete.
            swipeRotator = AvatarManager.pCurrentPlayer.GetComponent<SwipeRotator>();
            yield return new WaitForEndOfFrame();
            swipeRotator.Init();
            Mannequin.Instance.LoadQueuedOutfit(mannequin.GetOutfitData(), OnLoadingComplete);
        }
    }

    void OnLoadingComplete()
    {
        panel.SetDummyState(false);
        RefreshItemPanel();
    }

    IEnumerator MoveChangedPlayerIn()
    {
        PlayerModelAligner.Instance.PlayerInFromLeftSide();
        PlayerModelAligner.Instance.SetAnimationSpeed(PlayerModelAligner.Instance._LockerRoomOutClipName,1);
        // Waits until the Idle1 clip is playing before the panel leaves its dummy state and
        // refreshes.
        yield return new WaitUntil(() => PlayerModelAligner.Instance.pAnimation.IsPlaying("Idle1") == true);

        panel.SetDummyState(false);
        RefreshItemPanel();
    }

    void HandleOnCustomJerseyToggle(bool isOpen)
    {
        // Closing the jersey panel restores the article, clears the subtype and returns the back
        // button to Exit. Opening it switches to AllDone and takes the panel's type, and each case
        // sets its own rotation.
        if (!isOpen)
        {
            RestoreParts();
            currentSubType = null;
            backButtonHandle = BackButtonHandleType.Exit;
            if (swipeRotator != null)
            {
                swipeRotator.transform.localRotation = Quaternion.Euler(new Vector3(0, 160, 0));
            }
        }
        else
        {
            backButtonHandle = BackButtonHandleType.AllDone;
            if (swipeRotator != null)
            {
                swipeRotator.transform.localRotation = Quaternion.Euler(new Vector3(0, -50, 0));
            }
            this.currentArticle = panel._CurrentArticleType;
            currentSubType = panel._CurrentArticleSubType;
        }        
    }

    void RestoreParts()
    {
        // Only the current article is marked dirty. A null article changes nothing.
        SetDirty(true, currentArticle);
    }

    void HandleCameraZoomOutComplete()
    {
        panel.SetDummyState(false);
    }

    public void OnAcceptingChallenge()
    {
        // When a sub-panel is open, the first call closes it and resets the handling to Exit, so
        // the second call takes the leave path.
        if (backButtonHandle != BackButtonHandleType.Exit)
        {
            HandleOnSelectOk();
        }
        HandleOnSelectOk();
    }

    void HandleOnSelectOk()
    {
        mCurrentSlot = null;
        // Other is handled the same way as AllDone here.
        if (backButtonHandle == BackButtonHandleType.AllDone || backButtonHandle == BackButtonHandleType.Other)
        {
            this.currentArticle = panel._CurrentArticleType;
            currentSubType = panel._CurrentArticleSubType;
            HandleOnAllDoneClicked();
            // sets the article notification to false
            panel.DisableArticleNotification(panel._CurrentArticleType);

            panel.customJerseyPanel.SetCustomJerseyPanelOpen(false, false);
            PlayAudioOnCameraZoom(false);
            backButtonHandle = BackButtonHandleType.Exit;
        }
        else
        {
            // HasChanged runs before RestoreParts, so the comparison sees the articles as they are
            // currently applied.
            bool updated = HasChanged();
            if (updated)
            {
				BRADADEX.WebService.GSEquipment.SaveEquipped(UserData.pPlayer.equippedItems, null);
            }
            RestoreParts();
            StartCoroutine(MovePlayerOut(updated));
            // The handler unhooks itself after an OK that leaves. It is subscribed again only
            // through SubscribeEvents in Init.
            panel.OnSelectOk -= HandleOnSelectOk;
        }
    }

    public bool HasChanged()
    {
        AbstractArticle[] data = mannequin.GetAppliedData();
        bool updated = false;
        // Returns true if any non-null, non-ball applied article passes FilterEquippedItems. An
        // empty array returns false.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] != null)
            {
                if (data[i].slot != ArticleType.Ball && CatalogueManager.Instance.FilterEquippedItems(UserData.pPlayer.equippedItems, data[i]))
                {
                    if (!updated)
                    {
                        updated = true;
                    }
                }
            }
        }
        return updated;
    }

    IEnumerator MovePlayerOut(bool outfitUpdated)
    {
        // Resets the rotation and the swipe delay. Only an updated outfit waits for a fresh player
        // picture, and otherwise the completion runs at once.
        swipeRotator.transform.localRotation = Quaternion.Euler(new Vector3(0, 160, 0));
        mResetDelayForSwipe = _ResetDelayForSwipe;
        if (outfitUpdated)
        {
            UserData.OnPlayerPicIsUpdated += HandleOnPlayerPicDone;
            StartCoroutine(UserData.TakePlayerPic());
        }
        else
        {
            HandleOnPlayerPicDone(null);
        }        
        yield return null;
    }

    void HandleOnPlayerPicDone(Texture inTexture = null)
    {
        PlayerModelAligner.Instance.PlayIdleAnimation();
        // Unhooks itself so a later picture update does not replay the idle animation.
        UserData.OnPlayerPicIsUpdated -= HandleOnPlayerPicDone;
        HandleOnTweenInComplete();
    }

    void HandleOnTweenInComplete()
    {
        UiLoadingCursor.Show(false);
    }

    void HandleCameraZoomInComplete()
    {
        panel.SetDummyState(false);
    }

    /// <summary>
    /// Occurs on audio clip sound event.
    /// </summary>
    void OnAudioClipSoundEvent(AudioClip clip, SelneRa.SoundEvent inEvent)
    {
        // When the intro clip ends, the main-menu loop starts in its place.
        if (inEvent == SelneRa.SoundEvent.End && clip == _MainMenuIntro)
        {
            AudioController.PlayMusic(_MainMenuLoop, "MainMenu", true, 1);
        }
    } 

    void OnChangingState()
    {
        mResetDelayForSwipe = _ResetDelayForSwipe;
    }

    void CheckForSwipeResetInLockerRoom()
    {
        // Acts only in the FSM state named "Locker Room", with a panel present and the jersey
        // panel closed.
        if (BullyFSM.pInstance.current.name == "Locker Room" && panel && !panel.customJerseyPanel._isOpen)
        {
            // While the player is not dragging and the rotation is more than 0.05 from the
            // reference, the delay counts down first and then the rotation eases toward the
            // aligner's locker-room reference. For example, at 60 fps a 0.2-second delay lasts
            // about 12 frames.
            if (!UserInput.IsDrag && (Mannequin.Instance.player.transform.rotation.eulerAngles - mCurrentRotation).magnitude > 0.05f)
            {
                if (mResetDelayForSwipe > 0)
                {
                    mResetDelayForSwipe -= Time.deltaTime;
                }
                else
                {
                    Mannequin.Instance.player.transform.rotation = Quaternion.LerpUnclamped(Mannequin.Instance.player.transform.rotation, PlayerModelAligner.Instance.playerModelPosRefLockerRoom.rotation, _ResetSwipeSpeed * Time.deltaTime);
                }
            }
            else
            {
                // Dragging, or being back within tolerance, refills the delay, so each new rest
                // starts the full countdown again.
                mResetDelayForSwipe = _ResetDelayForSwipe;
            }
        }
    }

    /// <summary>
    /// Other and AllDone both make OK close the sub-panel, and Exit makes OK and Escape act on the
    /// locker itself.
    /// </summary>
    private enum BackButtonHandleType
    {
        Other,
        AllDone,
        Exit
    }
}
