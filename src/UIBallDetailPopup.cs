/*
 * Shows a ball item's detail popup. It loads the panel prefab and fills in the rarity colours, the
 * name, the preview texture, the curve, speed and accuracy bars for each level, the card progress
 * and the ability info, then turns the main button into either an upgrade or a purchase action.
 * ShowUi passes either a UICard or an item id string, plus a level, through the loader's user
 * data. OnPopUpLoaded creates the panel, and GetballItemById chooses a fill path from that input
 * and from the static _CardType. Button handlers call the upgrade or rotating-deal services, and
 * their callbacks refresh the panel by running the fill methods again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelneRa;
using BRADADEX;
using BRADADEX.WebService;
using UnityEngine;
using System.Collections;

public class UIBallDetailPopup : GuiPanel

{
	/// <summary>
	/// Raised from HandlePanelHidden each time a shown popup is hidden.
	/// </summary>
	public static System.Action OnClosePopUp;
	/// <summary>
	/// Raised after a loaded popup has been filled, shown and had its tutorial check run.
	/// </summary>
	public static System.Action OnShowPopUp;
	public List<ParticleSystem> _Abilities;
	public RarityColorData _BagColorData;
	public UITexture _BallTexture;
	public UILabel _ProgressLabel;
	public UILabel _BallName;
	public UILabel _PurchaseText;
	public UISprite _ButtonDisable;
	public List<UICard.CardColorData> _CardColorData;
	public UISprite _Base;
	public UISprite _BadgeSprite;
	public UISprite _Glow;
	public CGWidget _AbilityUnlockWidget;
	public CGWidget _UnlockDescriptionWidget;

	/// <summary>
	/// Shows the localized name of the ball's ability type.
	/// </summary>
	[SerializeField]
	private UILabel abilityType;
	public UILabel _AbilityDescription;
	public UILabel _ItemLevel;
	public UILabel _CurveValue;
	public UILabel _UpdatedCurveValue;
	public UIProgressBar _CurrentCurve;
	public UIProgressBar _UpdatedCurveProgress;
	public UIProgressBar _MaxCurveStat;
	public UIProgressBar _MaxCurveBase;
	public UILabel _SpeedValue;
	public UILabel _UpdatedSpeedValue;
	public UIProgressBar _CurrentSpeed;
	public UIProgressBar _UpdatedSpeedProgress;
	public UIProgressBar _MaxSpeedStat;
	public UIProgressBar _MaxSpeedBase;
	public UILabel _AccuracyValue;
	public UILabel _UpdatedAccuracyValue;
	public UIProgressBar _CurrentAccuracy;
	public UIProgressBar _UpdatedAccuracyProgress;
	public UIProgressBar _MaxAccuracyStat;
	public UIProgressBar _MaxAccuracyBase;
	/// <summary>
	/// Holds the "increased stats" sentence that SetNextUpgradeInfo builds.
	/// </summary>
	[SerializeField]
	private UILabel nextUpgradeField;
	[SerializeField]
	private GameObject containerUpgradeText;

	public UIProgressBar _BallProgressBar;
	public UILabel _BallProgressText;
	/// <summary>
	/// Static, so every popup instance shares it. It decides which fill path GetballItemById takes,
	/// and whether the main button upgrades or purchases.
	/// </summary>
	public static UICard.CardName _CardType = UICard.CardName.BALLLOADOUT;
	public CGWidget _UpgradeButton;
	public UILabel _ActualPriceBeforeDiscount;
	public CGWidget _ContainerExtraBall;
	public GameObject _EquipButton;
	public UIGrid _Grid;
	public UISprite _ProgressColor;
	public Color _UpgradedProgressBarColor;
	public Color _DefaultProgressBarColor;
	public UISprite _BallAbilitySprite;
	public GameObject _ContainerNextUpgrade;
	public GameObject _LevelProgress;
	/// <summary>
	/// The catalog entry for the ball being shown. It is set in GetballItemById before any fill
	/// method reads it.
	/// </summary>
	private GameItem mBallItem;
	/// <summary>
	/// Divisor that turns raw stat values into progress-bar fractions. For example, a curve of 40
	/// gives a bar value of 40 / 100.
	/// </summary>
	private int mMaxStats = 100;
	/// <summary>
	/// Soft-currency cost of the next upgrade. OnClickUpgrade checks it against the player's
	/// balance, and RecordUpgradeEvent reports it.
	/// </summary>
	private int mUpgradeValue;
	private UICard mCurrentCard;
	/// <summary>
	/// Number of cards needed for the next upgrade. It is the denominator of the card progress bar.
	/// </summary>
	private int mReqCardValue;
	/// <summary>
	/// Snapshot of the player's rotating deals, taken in SetDealPurchaseValue. Its list index also
	/// forms the slot name sent on purchase.
	/// </summary>
	private List<GSRotatingDeal.RotatingDeal> mRotatingDeals;
	private LocalPlayerData.InventoryEntry mPlayerItem;
	/// <summary>
	/// True once the owned cards cover the upgrade requirement.
	/// </summary>
	private bool mIsItemUpgradable;
	public static event Action<UICard> OnUpgradeClicked;
	public static Action<string, int> OnDealPurchasedFromPopup;
	/// <summary>
	/// Item id looked up in the catalog. It comes from mCurrentCard when a card opened the popup;
	/// otherwise OnPopUpLoaded sets it directly.
	/// </summary>
	private string mCardId;

	/// <summary>
	/// Fills the panel for a ball the player owns. The player's level is 1-based, so levels[level -
	/// 1] holds the current stats and levels[level] holds the next level's stats. For example, with
	/// 5 catalog levels, a level 4 ball compares levels[3] with levels[4]. A level 5 ball has no
	/// next entry, so the upgrade text is hidden.
	/// </summary>
	public void SetBallPopupData()
	{
		SetBallPopupGenericDetail();
		// Highest valid index into levels. A player level at or below it still has a next level to
		// preview.
		var maxLevel = mBallItem.levels.Count - 1;
		// The inventory lookup assumes the player owns this item. SetDealDetails checks ownership
		// before calling here.
		mPlayerItem = UserData.pPlayer.inventory[mBallItem._id];
		if (mBallItem.levels.Count > 0)
		{
			// The quotient reaches 1 once the owned cards meet the requirement. For example, 10
			// owned against 10 required gives 1, and 7 against 10 stays below 1.
			mIsItemUpgradable = (mPlayerItem.owned / GSEquipment.GetReqQuantityToUpgrade(mBallItem.upgradePath, mPlayerItem.level, GSConfiguration.mCatalog)) >= 1;
			mReqCardValue = GSEquipment.GetReqQuantityToUpgrade(mBallItem.upgradePath, mPlayerItem.level, GSConfiguration.mCatalog);
			// Each stat shows three bars: the current level, the final catalog level as the
			// ceiling, and a full base bar.
			_CurrentCurve.value = mBallItem.levels[mPlayerItem.level - 1].curve / mMaxStats;
			_MaxCurveStat.value = mBallItem.levels[mBallItem.levels.Count - 1].curve / mMaxStats;
			_MaxCurveBase.value = mMaxStats;
			_CurveValue.text = mBallItem.levels[mPlayerItem.level - 1].curve.ToString();
			_CurrentSpeed.value = mBallItem.levels[mPlayerItem.level - 1].speed / mMaxStats;
			_MaxSpeedStat.value = mBallItem.levels[mBallItem.levels.Count - 1].speed / mMaxStats;
			_MaxSpeedBase.value = mMaxStats;
			_SpeedValue.text = mBallItem.levels[mPlayerItem.level - 1].speed.ToString();
			_CurrentAccuracy.value = mBallItem.levels[mPlayerItem.level - 1].accuracy / mMaxStats;
			_MaxAccuracyStat.value = mBallItem.levels[mBallItem.levels.Count - 1].accuracy / mMaxStats;
			_MaxAccuracyBase.value = mMaxStats;
			_AccuracyValue.text = mBallItem.levels[mPlayerItem.level - 1].accuracy.ToString();
		    // Only shows the upgrade cost and the stat gains when a next level exists, because
		    // levels[mPlayerItem.level] would be out of range otherwise.
		    if (mPlayerItem.level <= maxLevel)
		    {
		        mUpgradeValue =
		            GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(mBallItem.upgradePath,
		                mPlayerItem.level, GSConfiguration.mCatalog);
                _UpgradeButton.SetText(mUpgradeValue.ToString());
                // Gain per stat from the current level to the next. For example, an accuracy of 30
                // then 35 gives +5.
                var accuracy = mBallItem.levels[mPlayerItem.level].accuracy - mBallItem.levels[mPlayerItem.level - 1].accuracy;
                var speed = mBallItem.levels[mPlayerItem.level].speed - mBallItem.levels[mPlayerItem.level - 1].speed;
                var curve = mBallItem.levels[mPlayerItem.level].curve - mBallItem.levels[mPlayerItem.level - 1].curve;
                // Upgradable balls preview the next-level bar and the "+ n" label for each stat
                // that rises. Stats that do not rise keep those widgets hidden.
                if (mIsItemUpgradable)
                {
                    if (curve > 0)
                    {
                        _UpdatedCurveValue.gameObject.SetActive(true);
                        _UpdatedCurveProgress.gameObject.SetActive(true);
                        _UpdatedCurveProgress.value = mBallItem.levels[mPlayerItem.level].curve / mMaxStats;
                        _UpdatedCurveValue.text = "+ " + curve.ToString();
                    }
                    else
                    {
                        _UpdatedCurveValue.gameObject.SetActive(false);
                        _UpdatedCurveProgress.gameObject.SetActive(false);
                    }


                    if (speed > 0)
                    {
                        _UpdatedSpeedValue.gameObject.SetActive(true);
                        _UpdatedSpeedProgress.gameObject.SetActive(true);
                        _UpdatedSpeedProgress.value = mBallItem.levels[mPlayerItem.level].speed / mMaxStats;
                        _UpdatedSpeedValue.text = "+ " + speed.ToString();
                    }
                    else
                    {
                        _UpdatedSpeedValue.gameObject.SetActive(false);
                        _UpdatedSpeedProgress.gameObject.SetActive(false);
                    }
                    if (accuracy > 0)
                    {
                        _UpdatedAccuracyValue.gameObject.SetActive(true);
                        _UpdatedAccuracyProgress.gameObject.SetActive(true);
                        _UpdatedAccuracyProgress.value = mBallItem.levels[mPlayerItem.level].accuracy / mMaxStats;
                        _UpdatedAccuracyValue.text = "+ " + accuracy;
                    }
                    else
                    {
                        _UpdatedAccuracyValue.gameObject.SetActive(false);
                        _UpdatedAccuracyProgress.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // The ball is not upgradable, so all stat previews are hidden. The disable
                    // overlay is set again below from the same flag.
                    _ButtonDisable.gameObject.SetActive(true);
                    _UpdatedCurveValue.gameObject.SetActive(false);
                    _UpdatedCurveProgress.gameObject.SetActive(false);
                    _UpdatedSpeedValue.gameObject.SetActive(false);
                    _UpdatedSpeedProgress.gameObject.SetActive(false);
                    _UpdatedAccuracyValue.gameObject.SetActive(false);
                    _UpdatedAccuracyProgress.gameObject.SetActive(false);

                }

                // Lists which stats rise at the next level, whether or not the ball is upgradable
                // now.
                SetNextUpgradeInfo(accuracy, speed, curve);
            }
		    else
		    {
                containerUpgradeText.SetActive(false);
		    }

		    _ItemLevel.text = mPlayerItem.level.ToString();
            // Shows the disable overlay whenever the card requirement is not met. This overrides
            // the choice made in the branches above.
            _ButtonDisable.gameObject.SetActive(!mIsItemUpgradable);
            // Float division gives a fraction of the requirement. For example, 7 owned out of 10
            // gives 0.7 on the bar and the text "7/10".
            _BallProgressBar.value = (float)mPlayerItem.owned / (float)mReqCardValue;
			_BallProgressText.text = mPlayerItem.owned + "/" + mReqCardValue;
			// A full bar switches the animator to its upgrade-ready idle and hides the progress
			// colour sprite.
			if (_BallProgressBar.value >= 1){
				_Animator.SetTrigger("UpgradeIdle");
				_ProgressColor.gameObject.SetActive(false);
			}
			abilityType.text = Localization.Get(mBallItem.abilityType.ToString());
			_AbilityDescription.text = Localization.Get(mBallItem.description);

			// Below the unlock level, the ability is shown as locked, with the required level and
			// its icon. At or above it, the matching particle effect plays.
			if (mPlayerItem.level < mBallItem.unlockAbilityLevel)
			{
				_AbilityUnlockWidget.SetText(Localization.Get("unlock_ability") + " " + mBallItem.unlockAbilityLevel);
				_AbilityUnlockWidget.gameObject.SetActive(true);
				_BallAbilitySprite.spriteName = TalmeVia.UI.BallLoadOuts.BallTemplate._powerUpIcons[mBallItem.abilityType];
			}
			else
			{
				_AbilityUnlockWidget.gameObject.SetActive(false);
				EnableAbility();
			}
		}
		// Only the collection view keeps the equip button.
		if (_CardType != UICard.CardName.BALLCOLLECTION)
			_EquipButton.SetActive(false);

		// In the store-deals view, the upgrade button becomes a purchase button showing the deal
		// price, and it is never disabled.
		if (_CardType == UICard.CardName.STOREDEALS)
		{
			_UpgradeButton._Sprite.spriteName = "Gold_coinStack";
			SetDealPurchaseValue();
			_ButtonDisable.gameObject.SetActive(false);
		}
		else
			_PurchaseText.text = Localization.Get("upgrade");
	}

    /// <summary>
    /// Builds the increased-stats sentence by appending, in order, each stat whose gain is
    /// positive, separated by commas. For example, gains in accuracy and curve only give
    /// "&lt;increased text&gt; Accuracy, Curve". Each name is lower-cased and then title-cased with
    /// en-US rules.
    /// </summary>
    private void SetNextUpgradeInfo(float accuracy, float speed , float curve )
    {
        TextInfo myTI = new CultureInfo("en-US", false).TextInfo;

        nextUpgradeField.text = Localization.Get("increased_ball_stats");
        containerUpgradeText.SetActive(true);

        if (accuracy > 0)
        {
            nextUpgradeField.text = nextUpgradeField.text + " " +  myTI.ToTitleCase(Localization.Get("accuracy").ToLower());
        }

        if (speed > 0)
        {
            if (accuracy > 0)
            {

                nextUpgradeField.text += ",";
            }

            nextUpgradeField.text = nextUpgradeField.text + " " +  myTI.ToTitleCase(Localization.Get("speed").ToLower());
        }

        if (curve > 0)
        {
            if (accuracy > 0 || speed > 0)
            {
                nextUpgradeField.text += ",";
            }

            nextUpgradeField.text = nextUpgradeField.text + " " + myTI.ToTitleCase(Localization.Get("curve").ToLower());
        }
    }

    /// <summary>
    /// Sets the rarity colours, the name and the preview texture, which every fill path shares. If
    /// no colour entry matches the rarity, the base, badge and glow keep their current colours.
    /// </summary>
    private void SetBallPopupGenericDetail()
	{
		var rarity = GetRarityWIthAssetId(mBallItem._id);
		var cardColorData = _CardColorData.Find(x => x._Rarity == rarity);
		if (cardColorData != null)
		{
			_Base.gradientTop = cardColorData._BaseGradientTop;
			_Base.gradientBottom = cardColorData._BaseGradientBottom;
			_BadgeSprite.color = cardColorData._BadgeColor;
			_Glow.color = cardColorData._Golw;
		}

		_BallName.text = mBallItem.displayName;
		// The texture is loaded asynchronously, and HandleOnTextureLoaded assigns it only when
		// loading completes.
		ResourceManager.Load(mBallItem.previewImgId, HandleOnTextureLoaded);
	}

	private void HandleOnTextureLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
			_BallTexture.mainTexture = (Texture)inObject;
	}

	/// <summary>
	/// Repeats the full-progress check from SetBallPopupData once the panel is shown. It also
	/// subscribes the hide handler for this showing.
	/// </summary>
	protected override void OnShown()
	{
		base.OnShown();
		if (_BallProgressBar.value >= 1){
			_Animator.SetTrigger("UpgradeIdle");
			_ProgressColor.gameObject.SetActive(false);
		}

		OnDidHide += HandlePanelHidden;
	}

	/// <summary>
	/// Notifies listeners that the popup closed, then unsubscribes so the handler runs once for
	/// each showing.
	/// </summary>
	private void HandlePanelHidden(GuiPanel obj)
	{
		if (OnClosePopUp != null)
			OnClosePopUp();

		OnDidHide -= HandlePanelHidden;
	}

	/// <summary>
	/// Activates and plays every particle system whose object name equals the ability type's name.
	/// If none match, nothing plays.
	/// </summary>
	private void EnableAbility()
	{
		for (int i = 0; i < _Abilities.Count; i++)
		{
			if (_Abilities[i].name == mBallItem.abilityType.ToString())
			{
				_Abilities[i].gameObject.SetActive(true);
				_Abilities[i].Play();
			}
		}
	}

	/// <summary>
	/// Resolves the ball from the catalog and picks a fill path. Another player's ball gets the
	/// generic detail plus a fixed level. The collection and loadout views get the owned-ball fill.
	/// Any other card type gets the deal fill. An id missing from the catalog leaves the panel
	/// unfilled.
	/// </summary>
	void GetballItemById(bool isForOtherPlayer = false, int forBallLevel = 0)
	{
		if (mCurrentCard != null)
			mCardId = mCurrentCard.pCardId;

		if (GSConfiguration.mCatalog.gameItems.ContainsKey(mCardId))
		{
			mBallItem = GSConfiguration.mCatalog.gameItems[mCardId];
			if (!isForOtherPlayer)
			{
				if (_CardType == UICard.CardName.BALLCOLLECTION || _CardType == UICard.CardName.BALLLOADOUT)
				{
					SetBallPopupData();
				}
				else
				{
					SetDealDetails();
				}
			}
			else
			{
				SetBallPopupGenericDetail();
				SetBallDataForLevel(forBallLevel);
			}

		}
	}

	/// <summary>
	/// A deal can offer a ball the player does not own yet. Owned balls use the full owned fill,
	/// and unowned ones show level index 0.
	/// </summary>
	private void SetDealDetails()
	{
		SetBallPopupGenericDetail();
		if (UserData.pPlayer.inventory.ContainsKey(mBallItem._id))
		{
			SetBallPopupData();
		}
		else
		{
			SetBallDataForLevel(0);
		}
	}

	/// <summary>
	/// Fills the panel for a level given as a 0-based index into levels. Negative values are
	/// clamped to 0, and the label shows index + 1. For example, level 2 displays "3" with stats
	/// from levels[2], and requires the card count for level 3. Card progress always shows 0 of the
	/// requirement.
	/// </summary>
	void SetBallDataForLevel(int level)
	{
		if (level < 0)
			level = 0;

		_ItemLevel.text = (level + 1).ToString();
		mReqCardValue = GSEquipment.GetReqQuantityToUpgrade(mBallItem.upgradePath, level + 1, GSConfiguration.mCatalog);
		_CurrentCurve.value = mBallItem.levels[level].curve / mMaxStats;
		_MaxCurveStat.value = mBallItem.levels[mBallItem.levels.Count - 1].curve / mMaxStats;
		_MaxCurveBase.value = mMaxStats;
		_CurveValue.text = mBallItem.levels[level].curve.ToString();
		_CurrentSpeed.value = mBallItem.levels[level].speed / mMaxStats;
		_MaxSpeedStat.value = mBallItem.levels[mBallItem.levels.Count - 1].speed / mMaxStats;
		_MaxSpeedBase.value = mMaxStats;
		_SpeedValue.text = mBallItem.levels[level].speed.ToString();
		_CurrentAccuracy.value = mBallItem.levels[level].accuracy / mMaxStats;
		_MaxAccuracyStat.value = mBallItem.levels[mBallItem.levels.Count - 1].accuracy / mMaxStats;
		_MaxAccuracyBase.value = mMaxStats;
		_AccuracyValue.text = mBallItem.levels[level].accuracy.ToString();
		_BallProgressBar.value = 0 / mReqCardValue;
		_BallProgressText.text = 0 + "/" + mReqCardValue;

		_ContainerNextUpgrade.SetActive(false);
		_EquipButton.SetActive(false);
		SetDealPurchaseValue();

		// Sets the locked-ability display first. The unlock-level check below then keeps it or
		// replaces it with the playing effect.
		_AbilityUnlockWidget.SetText(Localization.Get("unlock_ability") + " " + mBallItem.unlockAbilityLevel);
		_AbilityUnlockWidget.gameObject.SetActive(true);
		_BallAbilitySprite.spriteName = TalmeVia.UI.BallLoadOuts.BallTemplate._powerUpIcons[mBallItem.abilityType];

		abilityType.text = Localization.Get(mBallItem.abilityType.ToString());
		_AbilityDescription.text = Localization.Get(mBallItem.description);

		// Locked balls show neither the upgrade button nor the equip button.
		if (_CardType == UICard.CardName.LOCKEDBALLS)
		{
			_UpgradeButton.gameObject.SetActive(false);
			_EquipButton.gameObject.SetActive(false);
		}

		// Compares the 1-based displayed level with the unlock level. For example, index 1 (level
		// 2) against unlock level 3 stays locked.
		if (level + 1 < mBallItem.unlockAbilityLevel)
		{
			_AbilityUnlockWidget.SetText(Localization.Get("unlock_ability") + " " + mBallItem.unlockAbilityLevel);
			_AbilityUnlockWidget.gameObject.SetActive(true);
			_BallAbilitySprite.spriteName = TalmeVia.UI.BallLoadOuts.BallTemplate._powerUpIcons[mBallItem.abilityType];
		}
		else
		{
			_AbilityUnlockWidget.gameObject.SetActive(false);
			EnableAbility();
		}
	}

	/// <summary>
	/// Returns true when any rotating deal offers the ball currently shown. mRotatingDeals must
	/// already be filled by SetDealPurchaseValue.
	/// </summary>
	private bool CanShowButtons(string id)
	{
		var rotatingItem = mRotatingDeals.Find(e => e.item == mBallItem._id);
		if (rotatingItem != null )
			return true;

		return false;
	}

	/// <summary>
	/// For popups opened from a card, this turns the main button into a purchase button showing the
	/// deal's price. When the card carries a special offer, the original price is shown separately.
	/// For example, an amount of 100 with a PriceFactor of 0.8 becomes 80. A CountFactor of 200
	/// shows "x 3", from 1 + floor(200 / 100).
	/// </summary>
	private void SetDealPurchaseValue()
	{
		if (mCurrentCard != null)
		{
			mRotatingDeals = UserData.pPlayer.rotatingDeals.Values.ToList();
			_PurchaseText.text = Localization.Get("purchase");
			_UpgradeButton._Sprite.spriteName = "Gold_coinStack";

			_ButtonDisable.gameObject.SetActive(false);
			for (int i = 0; i < mRotatingDeals.Count; i++)
			{
				if (mRotatingDeals[i].item == mBallItem._id)
				{
					if (mCurrentCard._CGSpecialOffer != null)
					{
						if (mCurrentCard._CGSpecialOffer.PriceFactor > 0)
						{
							_ActualPriceBeforeDiscount.gameObject.SetActive(true);
							_ActualPriceBeforeDiscount.text = mRotatingDeals[i].amount.ToString();
							var discountedPrice =
								Mathf.FloorToInt(mRotatingDeals[i].amount * (float)mCurrentCard._CGSpecialOffer.PriceFactor);
							// A floored result of 1 or less leaves the stored amount unchanged.
							if (discountedPrice > 1)
								mRotatingDeals[i].amount = discountedPrice;
						}
						if (mCurrentCard._CGSpecialOffer.CountFactor > 1)
						{
							_ContainerExtraBall.gameObject.SetActive(true);
							_ContainerExtraBall._Label.text = "x " +
															 (1 +
															  Mathf.FloorToInt(
																  (float)mCurrentCard._CGSpecialOffer.CountFactor /
																  100));
						}
					}
					else
					{
						_ActualPriceBeforeDiscount.gameObject.SetActive(false);
						_ContainerExtraBall.gameObject.SetActive(false);
					}


					_UpgradeButton.SetText(mRotatingDeals[i].amount.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Starts loading the panel prefab and shows the loading cursor until the load callback runs.
	/// The item, which is either a UICard or an item id string, travels with the level as user
	/// data.
	/// </summary>
	public static void ShowUi(object item, int forBallLevel = 0)
	{
		UiLoadingCursor.Show();
		ResourceManager.Load("purchaseballs/Panel - BallDetails", OnPopUpLoaded, ResourceManager.ResourceType.Object,
			new[] { item, forBallLevel });
	}

	private static void OnPopUpLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			// The popup is parented under the GUI manager's state panels.
			var popUp = Utilities.Instantiate<UIBallDetailPopup>(inObject, inURL,
				Singleton<GuiManager>.Instance._StatePanels.transform);
			object[] myObjects = inUserData as object[];

            // A card opens the full view. An id string opens a read-only view at the given level,
            // with the grid, the level progress and the next-upgrade info hidden.
            if (myObjects[0] is UICard)
			{
				popUp.mCurrentCard = (UICard)myObjects[0];
				popUp.GetballItemById();
			}
			else
			{
				popUp.mCardId = myObjects[0] as string;
				popUp._Grid.gameObject.SetActive(false);

				popUp.GetballItemById(true, (int)myObjects[1]);
				popUp._LevelProgress.SetActive(false);
				popUp._ContainerNextUpgrade.SetActive(false);
			}
			popUp._Grid.Reposition();
			popUp.Show();
			popUp.StartTutorial();
			if (OnShowPopUp != null)
				OnShowPopUp();
		}

		// Hides the loading cursor whether or not the load completed.
		UiLoadingCursor.Show(false);
	}

	public void OnClose()
	{
		Hide();
		if (mCurrentCard != null)
			mCurrentCard.UnRegisterOnDealPurchase();
	}

	/// <summary>
	/// In the loadout and collection views, this upgrades when enough cards are owned and the soft
	/// currency covers mUpgradeValue. If the currency is short, it opens the soft-currency store.
	/// If cards are short, it shows how many are missing, for example 10 required minus 7 owned
	/// gives 3. Other views buy the rotating deal matching the card, using hard currency.
	/// </summary>
	public void OnClickUpgrade()
	{
		if (_CardType == UICard.CardName.BALLLOADOUT || _CardType == UICard.CardName.BALLCOLLECTION)
		{
			if (mIsItemUpgradable)
			{
				if (UserData.pPlayer.softCurrency >= mUpgradeValue)
				{
					UiLoadingCursor.Show();
					GSEquipment.EquipmentUpgrade(mCurrentCard.pCardId, OnCardUpgraded);
				}
				else
				{
					UiMiniStore.ShowUi(StoreType.SOFTCURRENCY);
					Hide();
				}
			}
			else
			{
				var cardsNeeded = GSEquipment.GetReqQuantityToUpgrade(mBallItem.upgradePath, mPlayerItem.level, GSConfiguration.mCatalog) - mPlayerItem.owned;
				_UnlockDescriptionWidget.SetText(String.Format(Localization.Get("cards_req_to_upgrade"), cardsNeeded));
				_UnlockDescriptionWidget.gameObject.SetActive(true);
				_UnlockDescriptionWidget.GetComponent<Animator>().SetTrigger("In");
			}
		}
		else
		{
			for (int i = 0; i < mRotatingDeals.Count; i++)
			{
				if (mCurrentCard.pCardId == mRotatingDeals[i].item)
				{
					// The analytics engine may supply a special offer. Without one, the price
					// factor stays 1, and a null offer is passed to the purchase call.
					var countAndPriceOffers = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(mCurrentCard.pCardId);
					var priceFactor = 1f;
					var itemCount = 0f;
					CGSpecialOffer specialOffer = null;
					if (countAndPriceOffers != null && countAndPriceOffers.ContainsKey("CGGameOfWhales"))
					{
						specialOffer = countAndPriceOffers["CGGameOfWhales"];
						priceFactor = (float)countAndPriceOffers["CGGameOfWhales"].PriceFactor;
						itemCount = (float)countAndPriceOffers["CGGameOfWhales"].CountFactor;
					}
					
					// The affordability check uses the offer-adjusted price. For example, an
					// amount of 50 with a factor of 0.5 requires 25 hard currency.
					int modifiedPrice = Mathf.FloorToInt(mRotatingDeals[i].amount * priceFactor);
					if (UserData.pPlayer.hardCurrency >= modifiedPrice)
					{
						UiLoadingCursor.Show();
						// The slot name is built from the deal's index in mRotatingDeals, for
						// example "Slot2" for index 2.
						GSRotatingDeal.BuyRotatingItem(mRotatingDeals[i].item, "Slot" + i , specialOffer, OnDealSuccessfullyPurchased);
					}
					else
					{
						Hide();
						UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
					}
				}
			}
		}
	}

	/// <summary>
	/// On success, this notifies listeners, adds one copy to the inventory, refreshes the panel and
	/// reports analytics. The reported currency spent uses the deal's amount before it is replaced
	/// with newAmount. The purchase button is then refreshed with the new price. On failure, it
	/// shows only an error panel.
	/// </summary>
	private void OnDealSuccessfullyPurchased(bool wasPurchaseSuccessful, string slotId, int newAmount)
	{
		UiLoadingCursor.Show(false);
		if (wasPurchaseSuccessful)
		{
			if (OnDealPurchasedFromPopup != null)
				OnDealPurchasedFromPopup(mCurrentCard.pCardId, newAmount);

			AddItemToInventory(UserData.pPlayer.rotatingDeals[slotId].item);
			UserData.pInstance.UpdateCurrencyWithAnimation(1);
			GetballItemById();
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_successful");
			
			var analyticsData = new Dictionary<string, object>();
			analyticsData.Add(CGAnalyticEventsData.pInstance.PurchaseAction, "Successful");
			analyticsData.Add(CGAnalyticEventsData.pInstance.ItemPurchase, UserData.pPlayer.rotatingDeals[slotId].item);
			analyticsData.Add(CGAnalyticEventsData.pInstance.HardCurrencySunk, UserData.pPlayer.rotatingDeals[slotId].amount);

			CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemPurchase, analyticsData);
			CGAnalyticsManager.SendConvertingEvents(new Dictionary<string, long>()
			{
				{UserData.pPlayer.rotatingDeals[slotId].item, 1},
				{CGAnalyticEventsData.pInstance.HardCurrencyBalance, -(UserData.pPlayer.rotatingDeals[slotId].amount)}
			}, "Store:Rotating Deals");
			UserData.pPlayer.rotatingDeals[slotId].amount = newAmount;
			SetDealPurchaseValue();
			return;
		}

		Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
	}

	/// <summary>
	/// Increments an existing inventory entry through SetItemOwned. Otherwise it creates an entry
	/// typed from the catalog item, then writes the inventory back to the player.
	/// </summary>
	private void AddItemToInventory(string id)
	{
		var inventory = UserData.pPlayer.inventory;
		LocalPlayerData.InventoryEntry item = null;
		if (inventory.ContainsKey(id))
		{
			item = inventory[id];
			item.SetItemOwned(1);
		}
		else
		{
			var key = GSConfiguration.mCatalog.gameItems[id].type.ToString();
			item = new LocalPlayerData.InventoryEntry(id, 1, 1, key);
			inventory.Add(id, item);
		}
		UserData.pPlayer.SetInventory(inventory);
	}

	/// <summary>
	/// After a successful upgrade, this plays the upgrade animation and schedules a refresh. It
	/// also reports the event and starts the equip tutorial if that tutorial is not complete.
	/// </summary>
	void OnCardUpgraded(bool isUpgraded)
	{
		UiLoadingCursor.Show(false);
		if (!isUpgraded)
			return;
		UserData.pInstance.UpdateCurrencyWithAnimation(1);
		_Animator.SetTrigger("Upgrade");
		StartCoroutine(OnUpgradeAnimDone());
		if (OnUpgradeClicked != null)
			OnUpgradeClicked(mCurrentCard);

		RecordUpgradeEvent();

		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("equip_upgraded_ball"))
		{
			var tutorial = Singleton<TutorialManager>.Instance.GetTutorial("equip_upgraded_ball");
			tutorial.target = _EquipButton.GetComponentInChildren<BoxCollider>();

			Singleton<TutorialManager>.Instance.StartTutorial("equip_upgraded_ball");
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;
		}
	}

	/// <summary>
	/// Waits one second for the upgrade animation, then restores the progress colour and refills
	/// the panel from the updated inventory.
	/// </summary>
	private IEnumerator OnUpgradeAnimDone()
	{
		yield return new WaitForSeconds(1);
		_ProgressColor.gameObject.SetActive(true);
		SetBallPopupData();
	}

	/// <summary>
	/// An empty or null error string counts as success.
	/// </summary>
	private void HandlePurchaseResult(GSPurchasing.PurchaseResponse response)
	{
		if (string.IsNullOrEmpty(response.error))
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_successful");
		}
		else
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_failed");
		}
	}

	/// <summary>
	/// Only works for popups opened from a card, because it forwards to that card's use handler
	/// after hiding.
	/// </summary>
	public void OnClickEquip()
	{
		Hide();
		mCurrentCard.OnUseClicked(mCurrentCard.gameObject);
	}

	/// <summary>
	/// Looks the id up in the catalog and falls back to Common when it is missing.
	/// </summary>
	private Rarity GetRarityWIthAssetId(string previewImgId)
	{
		if (GSConfiguration.mCatalog.gameItems.ContainsKey(previewImgId))
		{
			var item = GSConfiguration.mCatalog.gameItems[previewImgId];
			return item.rarity;
		}
		return Rarity.Common;
	}

	/// <summary>
	/// Reports the upgrade with the new inventory level, the rarity, and the currency and card
	/// counts that were captured before the upgrade.
	/// </summary>
	private void RecordUpgradeEvent()
	{
		var inventoryEntry = UserData.pPlayer.inventory[mBallItem._id];
		var analyticsData = new Dictionary<string, object>();
		analyticsData.Add(CGAnalyticEventsData.pInstance.CardUpgraded, mBallItem._id);
		analyticsData.Add(CGAnalyticEventsData.pInstance.UpgradeAction, "Upgrade");
		analyticsData.Add(CGAnalyticEventsData.pInstance.NewLevel, inventoryEntry.level);
		analyticsData.Add(CGAnalyticEventsData.pInstance.ItemRarity, mBallItem.rarity);
		analyticsData.Add(CGAnalyticEventsData.pInstance.SoftCurrencySunk, mUpgradeValue);
		analyticsData.Add(CGAnalyticEventsData.pInstance.CardsSunk, mReqCardValue);
		CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ItemUpgrade, analyticsData);
	}

	/// <summary>
	/// Runs at most one tutorial, the upgrade one first. The equip tutorial only starts once the
	/// upgrade tutorial is complete.
	/// </summary>
	private void StartTutorial()
	{
		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("upgrade_balls4"))
		{
			var tutorial = Singleton<TutorialManager>.Instance.GetTutorial("upgrade_balls4");
			tutorial.target = _UpgradeButton.GetComponent<BoxCollider>();

			Singleton<TutorialManager>.Instance.StartTutorial("upgrade_balls4");
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;
		}
		else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("equip_upgraded_ball"))
		{
			var tutorial = Singleton<TutorialManager>.Instance.GetTutorial("equip_upgraded_ball");
			tutorial.target = _EquipButton.GetComponentInChildren<BoxCollider>();

			Singleton<TutorialManager>.Instance.StartTutorial("equip_upgraded_ball");
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;
		}
	}

	/// <summary>
	/// Finishing the upgrade tutorial performs the upgrade click, and finishing the equip tutorial
	/// performs the equip click. The handler then unsubscribes itself.
	/// </summary>
	private void OnTutorialFinished(Tutorial tutorial)
	{
		if (tutorial.name == "upgrade_balls4")
		{
			OnClickUpgrade();
		}
		else if (tutorial.name == "equip_upgraded_ball")
		{
			OnClickEquip();
		}

		Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinished;
	}
}
