/*
 * Drives one card widget used for store packs, rotating deals, gacha bags, ball collection and
 * loadout, and daily-login rewards. Init picks a CardData layout preset by CardName, then
 * SetItemsInCard fills the card from the game catalog and the player inventory: it sets colours by
 * rarity, the price label by virtual-good tags, and ball stats, ability and "new" marker. Clicks
 * are routed by card kind, the current main screen and the static loadout flag, to detail popups,
 * gacha opening, in-app purchase, rewarded video, survey wall or the card's own info panel.
 * Purchase flows keep per-card state (chosen virtual good, purchase-in-progress flag, numeric
 * price) between the click and the asynchronous callbacks, which show popups and send analytics.
 * Static fields share the loadout mode, the last card with its info panel open and the rotating
 * deal list across all cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using JsonFx.Json;
using static BRADADEX.LocalPlayerData;
using BRADADEX.Survey;
using BRADADEX.WebService;
using TalmeVia.UI.BallLoadOuts;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UICard : MonoBehaviour
{
		/// <summary>
		/// Layout presets searched by Init; List.Find returns the first entry with a matching
		/// _Name, so a duplicate name leaves later entries unused.
		/// </summary>
		public List<CardData> _CardData;
		/// <summary>
		/// Rarity colour table; SetItemsInCard, SetBallNameData and SetStasBaseColor each take the
		/// first entry whose _Rarity matches.
		/// </summary>
		public List<CardColorData> _CardColorData;

		/// <summary>
		/// Raised only from the default branch of OnCardClicked, where the card opens its own info
		/// panel.
		/// </summary>
		public Action<UICard> OnCardClick;
		/// <summary>
		/// Static, so it is shared by every card; raised after a rotating deal purchase in
		/// OnDealSuccessfullyPurchased.
		/// </summary>
		public static Action OnDealPurchased = null;
		/// <summary>
		/// Raised only when the use button is pressed on a BALLCOLLECTION card, after loadout mode
		/// is switched on.
		/// </summary>
		public event Action<UICard> OnUseClick;

		/// <summary>
		/// Raised when a BALLLOADOUT card is clicked while the static loadout mode is on.
		/// </summary>
		public event Action<UICard> OnLoadoutItemSelected;
		public UILabel _LblBallName;
		public Animator _Animator;

		public UIWidget _ContainerDailyLogin;
		public UIWidget _ContainerTick;
	
		public UISprite _SpriteCurrentDayGlow;
		public UISprite _SpriteUpgradeGlow;
		//Card In
		public UILabel _LabelNoOfCards;
		public UISprite	_SpriteCoin;
		public UISprite _SpriteGold;
		public UIWidget _ContainerInfoUse;
		//Card Center
		public UITexture _TextureAssetImage;
		//Card Out
		public UISprite _SpriteLevelBadge;
		public UIProgressBar _SliderCardLevelProgress;
		public UISprite _SpriteUpgradeArrow;
		public UILabel _LabelCardLevel;
		public UILabel _LabelProgressValue;
		public UISprite _SpriteBaseTop;
		public UILabel _labelDailyLoginSet;
		public UIWidget _WidgetShine;
		public UITexture _SpriteInfoBase;
		public UISprite _ProgressColor;
		public Transform _CardCenter;

		public UIButton _ButtonPurchase;
		public UIButton _InfoButton;
		public UIButton _UseButton;
		public UIButton _CardClick;
		public UIWidget _WidgetBackground;

		public CGWidget _PurchaseButton;
		public UISprite _DisabledSprite;
		public UILabel _UnlockTierNumber;

		public GameObject _NewItemSprite;
		public UISprite _BallAbility;

		public CGWidget _DiscountBadge;
		public CGWidget _BagDiscountBadge;
		public CGWidget _BallDiscountBadge;

		//Ball Details
		public CGWidget _BallName;
		
		public UISprite _StatsBase;
		public UILabel _CurveDiff;
		public UILabel _SpeedDiff;
		public UILabel _AccuracyDiff;
		public GameObject _StasWidget;
		public UISprite _SwapBallAbility;

		public UISprite _CurveUpArrow;
		public UISprite _CurveDownArrow;

		public UISprite _SpeedUpArrow;
		public UISprite _SpeedDownArrow;

		public UISprite _AccuracyUpArrow;
		public UISprite _AccuracyDownArrow;
		public UITexture _CardTypeTexture;
		public UITable _PurchaseCoinTable;

		public GameObject _PurchaseOfferGameobject;
		public UITable _NoOfCoinTable;

		public Color _UpgradedProgressBarColor;
		public Color _DefaultProgressBarColor;

		public CGSpecialOffer _CGSpecialOffer;


		/// <summary>
		/// Set by Init from _CardData; SetItemsInCard and the click handlers dereference it, so
		/// Init must find a preset before either is used.
		/// </summary>
		private CardData mCurrentCardData;

		public UILabel _ActualPrice;
		public UILabel _DiscountedPrice;
		public UILabel _PriceBeforeDiscount;

		//Card attributes
		public CardName _CardName;
		public Rarity _Rarity;
		public bool _isInfoShown;
		/// <summary>
		/// Catalog key set by SetItemsInCard; read as a game item, virtual good, gacha or deal item
		/// key depending on the card kind.
		/// </summary>
		private  string mCardId;
		/// <summary>
		/// Shared by all cards so that opening the info panel on one card closes it on the card
		/// that had it open.
		/// </summary>
		private static UICard mPreviousCard;
		/// <summary>
		/// Set by SetPurchaseButton for gold-tagged goods and not cleared anywhere in this class;
		/// OnCardClicked needs it to open the currency detail popup.
		/// </summary>
		private bool mIsHardCurrency;
		/// <summary>
		/// Static: switched on by OnUseClicked and read by Init, OnCardClicked and the stats
		/// methods on every card.
		/// </summary>
		public static bool _IsLoadoutMode;
		/// <summary>
		/// Chosen in OnPurchaseClick and read by the later purchase callbacks
		/// (HandlePurchaseResult, OnItemPurchased, RecordAdjustEvents).
		/// </summary>
		private VirtualGood mVirtualGood;
		/// <summary>
		/// Item count passed to SetItemsInCard, 0 when it was null; the base for offer badge counts
		/// and analytics quantities.
		/// </summary>
		private int mTotalItemPurchased;
		/// <summary>
		/// Static rotating deal list searched by item id in SetPurchaseButton and OnPurchaseClick
		/// when the card is marked as a deal.
		/// </summary>
		public static List<GSRotatingDeal.RotatingDeal> mDeals;
		/// <summary>
		/// Read only when mCardId is not a catalog virtual good, to look the card up in mDeals
		/// instead.
		/// </summary>
		private bool mIsDeal;
		public CardData pCurrentCardData { get{ return mCurrentCardData; } }
		public string pCardId { get{ return mCardId; } }

		/// <summary>
		/// Chosen by OnPurchaseClick for video goods; OnAdsWatched passes it on to select the hard
		/// or soft currency reward.
		/// </summary>
		private bool mHardCurrency;
		/// <summary>
		/// True from the start of an in-app purchase until the purchased, cancelled or failed
		/// callback clears it.
		/// </summary>
		private bool isPurchaseing;

		/// <summary>
		/// Numeric price used by EnableDiscountedPriceUI; set by SetPurchaseButton and updated by
		/// the deal callbacks.
		/// </summary>
		private float actualCardPrice;
		public bool pIsDeal { set{ mIsDeal = value; }}
		// Use this for initialization
		void Start ()
		{				
			// Handlers run on click begin; the info, use and purchase buttons are dereferenced
			// directly, while _CardClick is optional.
			UIEventListener.Get(_InfoButton.gameObject).onClickBegin += this.OnInfoClick;	
			UIEventListener.Get(_UseButton.gameObject).onClickBegin += this.OnUseClicked;	
			UIEventListener.Get(_ButtonPurchase.gameObject).onClickBegin += this.OnPurchaseClick;	
			if(_CardClick != null)
			{
				UIEventListener.Get(_CardClick.gameObject).onClickBegin += this.OnCardClicked;
			}


			// A card inside a scroll view hands its drags to that view so the list still scrolls
			// when dragged over a card; the card must then carry a UIDragScrollView.
			UIScrollView sv = GetComponentInParent<UIScrollView>();

			// The info/use panel starts hidden; OnCardClicked opens it.
			_ContainerInfoUse.gameObject.SetActive(false);

			if(sv != null)
			{		
				GetComponent<UIDragScrollView>().scrollView = sv;				
			}

			// The first card to start seeds the shared mPreviousCard so OnCardClicked always has a
			// card to close.
			if(mPreviousCard == null)
				mPreviousCard = this;
		}

		public void Init(CardName name)
		{
			// With no matching preset the method returns at once, leaving the prefab layout and a
			// null mCurrentCardData.
			mCurrentCardData = _CardData.Find(x => x._Name == name);

			if(mCurrentCardData == null)
				return;

			_ContainerDailyLogin.gameObject.SetActive(mCurrentCardData._DailyLogin);
			_LabelNoOfCards.gameObject.SetActive(mCurrentCardData._NoOfCard);
			_SpriteLevelBadge.gameObject.SetActive(mCurrentCardData._CardLevelBadge);
			_SliderCardLevelProgress.gameObject.SetActive(mCurrentCardData._CardProgress);
			_SpriteCoin.gameObject.SetActive(mCurrentCardData._ShowCoinIcon);

			if(_ButtonPurchase != null)
				_ButtonPurchase.gameObject.SetActive(mCurrentCardData._ShowPurchaseButton);

			// Uniform scale from the preset, e.g. _ScaleValue 0.8 gives localScale (0.8, 0.8,
			// 0.8).
			transform.localScale = Vector3.one*mCurrentCardData._ScaleValue;
			_WidgetShine.gameObject.SetActive(mCurrentCardData._ShowShine); 

			// Info-only cards hide the use button, move the first background child up by _Offset
			// and shrink every other child's height by _Offset, e.g. 300 to 260 with an _Offset of
			// 40.
			if(mCurrentCardData._ShowOnlyInfo)
			{					
				_UseButton.gameObject.SetActive(false);

				for(int i=0; i <_WidgetBackground.transform.childCount;i++)
				{	
					if(i==0)
					{
						_WidgetBackground.transform.GetChild(i).transform.localPosition += Vector3.up*mCurrentCardData._Offset;
					}					
					else
					{
						UIWidget widget = _WidgetBackground.transform.GetChild(i).GetComponent<UIWidget>();
						Vector3 pos = widget.transform.localPosition;
						// SetRect can move the widget, so localPosition is saved beforehand and
						// restored after it, which leaves only the size changed.
						_WidgetBackground.transform.GetChild(i).GetComponent<UIWidget>().SetRect(widget.transform.position.x,widget.transform.position.y,widget.localSize.x,widget.localSize.y-mCurrentCardData._Offset);
						widget.transform.localPosition = pos;
					}
				}	

				_ContainerInfoUse.gameObject.SetActive(false);
			}
			else if(_IsLoadoutMode)
			{
				// In loadout mode every background child, the first included, grows by _Offset,
				// e.g. 300 to 340 with an _Offset of 40.
				_UseButton.gameObject.SetActive(true);
				for(int i=0; i <_WidgetBackground.transform.childCount;i++)
				{
					UIWidget widget = _WidgetBackground.transform.GetChild(i).GetComponent<UIWidget>();
					Vector3 pos = widget.transform.localPosition;
					_WidgetBackground.transform.GetChild(i).GetComponent<UIWidget>().SetRect(widget.transform.position.x,widget.transform.position.y,widget.localSize.x,widget.localSize.y+mCurrentCardData._Offset);
					widget.transform.localPosition = pos;
				}	
			}
		}



		/// <summary>
		/// Returns the rarity that picks the card colours. Through ref it may swap assetName for
		/// the catalog preview image id, so that SetItemsInCard loads the preview texture. Catalog
		/// game items come first. Currency and store-gacha cards map tags: gold or survey give
		/// Legendary, cash gives Common, gacha or energy give Rare, and no id or no matching tag
		/// gives Legendary. Anything else is Common. It reads mCardId, which is why SetItemsInCard
		/// assigns that field first.
		/// </summary>
		private Rarity GetRarityWIthAssetId(ref string assetName)
		{
			if(GSConfiguration.mCatalog.gameItems.ContainsKey(assetName))
			{
				GameItem gameItem = GSConfiguration.mCatalog.gameItems[assetName];
				assetName = gameItem.previewImgId;
				return gameItem.rarity;
			}
			else if(mCurrentCardData._Name == CardName.CURRENCY  || mCurrentCardData._Name == CardName.STOREGACHA )
			{
				if(mCardId != null)
				{
					VirtualGood data = GSConfiguration.mCatalog.virtualGoods[mCardId];
					if(data.tags.Contains(VirtualGood.VGoodTags.catGold) || data.tags.Contains(VirtualGood.VGoodTags.catSurvey))
					{
						return Rarity.Legendary;
					}
					else if(data.tags.Contains(VirtualGood.VGoodTags.catCash))
					{
						return Rarity.Common;
					}
					else 
					if(data.tags.Contains(VirtualGood.VGoodTags.gacha))
					{
						return Rarity.Rare;
					}else if(data.tags.Contains(VirtualGood.VGoodTags.catEnergy))
					{
						return Rarity.Rare;
					}
				}
				
				return Rarity.Legendary;
			}

			return Rarity.Common;
		}


		/// <summary>
		/// Main fill step, called after Init. Rarity, price and ball helpers all read mCardId, so
		/// it is stored before anything else.
		/// </summary>
		public void SetItemsInCard(string assetName, int? noOfItem, int? cardLevel, float? progressValue, string id = null, bool isTemplateClickable = true,string progressText ="",string unlockTierNumber = "") 
		{
			mCardId = id;
			Rarity rarity = GetRarityWIthAssetId(ref assetName);
			if(_UnlockTierNumber != null)
			{
				_UnlockTierNumber.text  = unlockTierNumber;
			}

			if(assetName != null)
			{
				// Loading is asynchronous; HandleOnTextureLoaded assigns the texture when the load
				// completes.
				ResourceManager.Load(assetName, HandleOnTextureLoaded, ResourceManager.ResourceType.Object);
			}

			// A non-clickable ball collection card gets its stat background and name now. It is
			// then renamed LOCKEDBALLS on the preset entry, so the ball checks further down skip
			// it and OnCardClicked opens the locked-ball popup.
			if( !isTemplateClickable)
			{
				if(mCurrentCardData._Name == CardName.BALLCOLLECTION) 
				{
					SetBallPrimaryType(mCardId);
					SetBallNameData(mCardId);
					mCurrentCardData._Name = CardName.LOCKEDBALLS;

				}

				if(_DisabledSprite != null)
					_DisabledSprite.gameObject.SetActive(true);

			}
			else
			if(_DisabledSprite != null)
				_DisabledSprite.gameObject.SetActive(false);

			// A progress value of 1 or more means an upgrade is ready and gets the glow and the
			// upgraded bar colour, e.g. 1.2 glows while 0.75 uses the default colour; a null value
			// shows an empty bar.
			if(mCurrentCardData._CardProgress && !string.IsNullOrEmpty(progressText))
			{
				if(progressValue.HasValue && progressValue >= 1)
				{
					_Animator.SetTrigger("UpgradeGlow");	
					_ProgressColor.color = _UpgradedProgressBarColor;
				}else
				{
					_Animator.SetTrigger("GlowOff");
					_ProgressColor.color = _DefaultProgressBarColor;
				}
				_SliderCardLevelProgress.value =progressValue.HasValue ? progressValue.Value : 0; 
				_LabelProgressValue.text = progressText;
				_LabelProgressValue.gameObject.SetActive(true);
			}else{
				_LabelProgressValue.gameObject.SetActive(false);
			}


			mTotalItemPurchased = noOfItem.HasValue ? noOfItem.Value : 0;
			if(noOfItem.HasValue && _LabelNoOfCards.gameObject.activeSelf)
			{
				// Deal and offer cards prefix "x". When an analytics offer has a CountFactor above
				// 1, the count becomes count plus CountFactor/100, e.g. 10 with a CountFactor of
				// 200 shows "x12". Other card kinds show the bare number.
				if(( mCurrentCardData._Name == CardName.STOREDEALS || mCurrentCardData._Name == CardName.OFFER ) && id != null)
				{
					Dictionary<string,CGSpecialOffer> cgSpecialOfferLst = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(id);
					
					if( cgSpecialOfferLst != null  && cgSpecialOfferLst.ContainsKey("CGGameOfWhales") )
					{
						var offerObj = cgSpecialOfferLst["CGGameOfWhales"];
						if(offerObj.CountFactor > 1)
						{
							_LabelNoOfCards.text = "x"+Mathf.FloorToInt( mTotalItemPurchased +( offerObj.CountFactor/100 ));
						}else
						{
							_LabelNoOfCards.text = "x"+noOfItem;
						}
					}else
					{
						_LabelNoOfCards.text = "x"+noOfItem;
					}
				}
				else
				{
					_LabelNoOfCards.text = noOfItem.ToString();
				}
			}
			// The table holding the count label and coin is laid out again after the text changes,
			// so the row fits the new width.
			_NoOfCoinTable.Reposition();
			if(cardLevel.HasValue && _LabelCardLevel.gameObject.activeSelf)
			{
				_LabelCardLevel.text = cardLevel.ToString();
			}
			if(cardLevel.HasValue && _labelDailyLoginSet.gameObject.activeSelf)
			{
				_labelDailyLoginSet.text = cardLevel.ToString();
			}

			// Runs after mCardId is set, because it looks the card up as a virtual good or deal.
			SetPurchaseButton();
			// If no colour entry exists for this rarity, the prefab colours stay as they are.
			var widgetData = _CardColorData.Find(x => x._Rarity == rarity);
			if(widgetData != null)
			{
				_SpriteBaseTop.gradientTop = widgetData._BaseGradientTop;
				_SpriteBaseTop.gradientBottom = widgetData._BaseGradientBottom;

				_SpriteLevelBadge.color = widgetData._BadgeColor;

				if(_SpriteInfoBase != null)
				{
					_SpriteInfoBase.color = widgetData._BaseGradientBottom;
				}
			}	

			if(mCurrentCardData._Name == CardName.BALLCOLLECTION || mCurrentCardData._Name == CardName.BALLLOADOUT
			       || mCurrentCardData._Name == CardName.STOREDEALS)
			{
				SetBallNameData(mCardId);
			}

			if(mCurrentCardData._DisableCollider)
			{
				_CardClick.GetComponent<BoxCollider>().enabled = false;
			}

			if(mCurrentCardData._Name == CardName.BALLCOLLECTION || mCurrentCardData._Name == CardName.BALLLOADOUT
			   || mCurrentCardData._Name == CardName.STOREDEALS)
			{
				
				// Stat background and ability icon for ball kinds; a locked card was already
				// renamed above and so skips this.
				SetBallPrimaryType(mCardId);
				SetBallAbility(mCardId);
			}

			if(mCurrentCardData._Name == CardName.BALLCOLLECTION || mCurrentCardData._Name == CardName.BALLLOADOUT)
			{
				// Ids stored under this key get the "new" marker; OnCardClicked hides it and
				// removes the id again.
				string[] purchasedIds =  StringArrayPlayerPrefs.GetStringArray("new_item_key");
				for(int i=0;i<purchasedIds.Length;i++)
				{
					if(purchasedIds[i] == id)
					{
						SetNewItemSprite(true);
						break;
					}
				}
			}
		}

		//Card Use 
		public void SetBallNameData(string cardId)
		{
			// Looks the id up as a game item and colours the name with its rarity's badge colour,
			// so the id must be a catalog game item with a colour entry.
			if(_BallName != null)
			{
				GameItem ballItem =  GSConfiguration.mCatalog.gameItems[cardId];
				var colorData = _CardColorData.Find(x => x._Rarity == ballItem.rarity);
				_BallName._Sprite.color = colorData._BadgeColor;
				_BallName.gameObject.SetActive(true);	
				_BallName.SetText(ballItem.displayName);
			}
		}

		/// <summary>
		/// The ability icon shows once the owned level reaches the unlock level, e.g. unlock 5 with
		/// owned level 4 stays hidden. A ball missing from the inventory leaves the icon unchanged.
		/// </summary>
		public void SetBallAbility(string item)
		{
			if(item == null)
				return;

			GameItem gameItem =GSConfiguration.mCatalog.gameItems[item];
			if(UserData.pPlayer.inventory.ContainsKey(gameItem._id))
			{
				var localData = UserData.pPlayer.inventory[gameItem._id];
				

				if(localData.level >= gameItem.unlockAbilityLevel)
				{
					_BallAbility.spriteName = BallTemplate._powerUpIcons[gameItem.abilityType];
					_BallAbility.gameObject.SetActive(true);
				}else
				{
					_BallAbility.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Same unlock rule as SetBallAbility, applied to the swap-ball icon shown in the stats
		/// view.
		/// </summary>
		public void SetLoadoutBallAbility(string item)
		{
			if(item == null)
				return;
			
			GameItem gameItem =GSConfiguration.mCatalog.gameItems[item];
			if(UserData.pPlayer.inventory.ContainsKey(gameItem._id))
			{
				var localData = UserData.pPlayer.inventory[gameItem._id];
				
				
				if(localData.level >= gameItem.unlockAbilityLevel)
				{
					_SwapBallAbility.spriteName = BallTemplate._powerUpIcons[gameItem.abilityType];
					_SwapBallAbility.gameObject.SetActive(true);
				}else
				{
					_SwapBallAbility.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Shows the named coin sprite and lays the table out again for its width.
		/// </summary>
		public void SetSpriteCoin(string coinName, bool isGold)
		{
			_SpriteCoin.gameObject.SetActive(true);
			_SpriteCoin.spriteName = coinName;
			_NoOfCoinTable.Reposition();
		}
		
		public void OnInfoClick(GameObject go)
		{	
			_Animator.SetTrigger("Click_Info");
			// Only ball cards with an id open the detail popup; _CardType tells the popup which
			// context it was opened from.
			if(mCurrentCardData._Name == CardName.BALLCOLLECTION ||  mCurrentCardData._Name == CardName.BALLLOADOUT)
			{
				if(!string.IsNullOrEmpty(mCardId))
				{
					UIBallDetailPopup._CardType = mCurrentCardData._Name;
					UIBallDetailPopup.ShowUi(this,0);
				}
			}
		}

		public void OnUseClicked(GameObject go)
		{
			if(_Animator != null)
				_Animator.SetTrigger("Click_Use");

			// Use on a collection card turns loadout mode on for every card, because the flag is
			// static, before subscribers react.
			if(mCurrentCardData._Name == CardName.BALLCOLLECTION)
			{
				if(_Animator != null)
					_Animator.SetTrigger("BallS_Use");

				_IsLoadoutMode = true;
				if(OnUseClick != null)
				{
					OnUseClick(this);
				}
			}
		}


		/// <summary>
		/// In loadout mode the card swaps its progress bar for a stat comparison against
		/// UIInventory's selected collection card. Otherwise it restores the progress glow, using
		/// the same 1.0 threshold as SetItemsInCard, and shows the ability icon if it is unlocked.
		/// mCardId must be in the player inventory.
		/// </summary>
		public void SetLoadoutStats()
		{
			if(_IsLoadoutMode)
			{
				_Animator.SetTrigger("GlowOff");
				_SliderCardLevelProgress.gameObject.SetActive(false);
				_BallAbility.gameObject.SetActive(false);
				SetStasBaseColor();
				_StasWidget.SetActive(true);
			
				SetAccuracyDifference(mCardId);
				SetCurveDifference(mCardId);
				SetSpeedDifference(mCardId);
				SetLoadoutBallAbility(mCardId);
			}
			else
			{
				if(_SliderCardLevelProgress.value >= 1)
				{
					_Animator.SetTrigger("UpgradeGlow");	
					_ProgressColor.color = _UpgradedProgressBarColor;
				}else
				{
					_Animator.SetTrigger("GlowOff");
					_ProgressColor.color = _DefaultProgressBarColor;
				}
				_SliderCardLevelProgress.gameObject.SetActive(true);
				_StasWidget.SetActive(false);
				if(GetPlayerItem(mCardId).level >= GetGameItem(mCardId).unlockAbilityLevel)
					_BallAbility.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Shows the selected collection card's own stats, not this card's, in yellow and without
		/// arrows, as the baseline for comparison.
		/// </summary>
		public void SetCardStats()
		{

			_Animator.SetTrigger("GlowOff");
			_SliderCardLevelProgress.gameObject.SetActive(false);
			_BallAbility.gameObject.SetActive(false);
			SetStasBaseColor();
			SetLoadoutBallAbility(mCardId);
			_StasWidget.SetActive(true);

			// Levels are 1-based and the levels array is 0-based, so level 3 reads levels[2];
			// level 0 would index -1.
			int globalSpeed = (int)GetGameItem(UIInventory.pSelectedCollectionCard.mCardId).levels[GetPlayerItem(UIInventory.pSelectedCollectionCard.mCardId).level - 1].speed;
			int globalCurve = (int)GetGameItem(UIInventory.pSelectedCollectionCard.mCardId).levels[GetPlayerItem(UIInventory.pSelectedCollectionCard.mCardId).level - 1].curve;
			int globalAccuracy = (int)GetGameItem(UIInventory.pSelectedCollectionCard.mCardId).levels[GetPlayerItem(UIInventory.pSelectedCollectionCard.mCardId).level - 1].accuracy;

			_AccuracyDiff.text = globalAccuracy.ToString();
			_AccuracyDiff.color = Color.yellow;
			_CurveDiff.text = globalCurve.ToString();
			_CurveDiff.color = Color.yellow;
			_SpeedDiff.text = globalSpeed.ToString();
			_SpeedDiff.color = Color.yellow;

			_SpeedDownArrow.gameObject.SetActive(false);
			_SpeedUpArrow.gameObject.SetActive(false);
			_CurveUpArrow.gameObject.SetActive(false);
			_CurveDownArrow.gameObject.SetActive(false);
			_AccuracyUpArrow.gameObject.SetActive(false);
			_AccuracyDownArrow.gameObject.SetActive(false);
		}

		private void SetStasBaseColor()
		{				
			// Uses the badge colour of this card's rarity; a missing colour entry leaves colorData
			// null.
			var colorData = _CardColorData.Find(x => (x._Rarity == GetGameItem(mCardId).rarity));
			_StatsBase.color = colorData._BadgeColor;
		}

		/// <summary>
		/// Picks one of three backgrounds by the ball's primary stat and loads it asynchronously; a
		/// null or empty id loads nothing.
		/// </summary>
		public void SetBallPrimaryType(string id)
		{
			if(_CardTypeTexture != null)
			{
				_CardTypeTexture.gameObject.SetActive(true);
			}

			string texturePath = string.Empty;
			if(GetGameItem(id)!= null)
			{
				if(GetGameItem(id).primaryStat == GameItem.Stats.Accuracy)
				{
					texturePath = "balltextures/Accuracy_BG";
				}else if(GetGameItem(id).primaryStat == GameItem.Stats.Curve)
				{
					texturePath = "balltextures/Curve_BG";
				}else if(GetGameItem(id).primaryStat == GameItem.Stats.Speed)
				{
					texturePath = "balltextures/Speed_BG";
				}
				ResourceManager.Load(texturePath, HandleOnPrimaryStatTextureLoaded, ResourceManager.ResourceType.Object);		
			}
		}

		private void HandleOnPrimaryStatTextureLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
		{
			// Only completed loads that yield a Texture are applied; anything else leaves the
			// current texture in place.
			if(inEvent == ResourceEvent.COMPLETE)
			{
				if(inObject is Texture)
				{
					Texture t = (Texture) inObject;
					if(t != null)					
						_CardTypeTexture.mainTexture = t;										
				}				
			}
		}

		/// <summary>
		/// Returns null for a null or empty id; otherwise it indexes the catalog directly.
		/// </summary>
		private GameItem GetGameItem(string id)
		{
			if(!string.IsNullOrEmpty(id))
			{
				GameItem itemData =  GSConfiguration.mCatalog.gameItems[id];
				return itemData;}
			return null;
		}


		/// <summary>
		/// Returns null for a null or empty id; otherwise it indexes the player inventory directly.
		/// </summary>
		private InventoryEntry GetPlayerItem(string id)
		{
			if(!string.IsNullOrEmpty(id))
			{
				var ballPowerData = UserData.pPlayer.inventory[id];

				return ballPowerData;}
			return null;
		}

		private void SetAccuracyDifference(string id)
		{

			// Both sides read their stat at the owner's current level. Example: the selected ball
			// at level 3 has accuracy 40 and this ball has 45, so the label shows 45 in green with
			// the up arrow; 40 against 40 shows white with no arrow.
			int globalAccuracy = (int)GetGameItem(UIInventory.pSelectedCollectionCard.mCardId).levels[GetPlayerItem(UIInventory.pSelectedCollectionCard.mCardId).level - 1].accuracy;
			int localAccuracy =(int)GetGameItem(id).levels[GetPlayerItem(id).level -1].accuracy;

			if(localAccuracy < globalAccuracy)
			{
				_AccuracyDiff.text = localAccuracy.ToString();
				_AccuracyDiff.color = Color.red;
				_AccuracyDownArrow.gameObject.SetActive(true);
				_AccuracyUpArrow.gameObject.SetActive(false);
			}else if(localAccuracy > globalAccuracy)
			{
				_AccuracyDiff.text = localAccuracy.ToString();
				_AccuracyDiff.color = Color.green;
				_AccuracyUpArrow.gameObject.SetActive(true);
				_AccuracyDownArrow.gameObject.SetActive(false);
			}else
			{
				_AccuracyDiff.text = localAccuracy.ToString();
				_AccuracyDiff.color = Color.white;
				_AccuracyDownArrow.gameObject.SetActive(false);
				_AccuracyUpArrow.gameObject.SetActive(false);
			}
		}

		private void SetCurveDifference(string id)
		{
			// Same comparison as accuracy: higher than the selected ball is green with an up
			// arrow, lower is red with a down arrow, and equal is white with neither.
			int globalCurve = (int)GetGameItem(UIInventory.pSelectedCollectionCard.mCardId).levels[GetPlayerItem(UIInventory.pSelectedCollectionCard.mCardId).level - 1].curve;
			int localCurve = (int)GetGameItem(id).levels[GetPlayerItem(id).level -1].curve;
			
			if(localCurve > globalCurve)
			{
				_CurveDiff.text = localCurve.ToString();
				_CurveDiff.color = Color.green;
				_CurveUpArrow.gameObject.SetActive(true);
				_CurveDownArrow.gameObject.SetActive(false);
			}else if(localCurve < globalCurve)
			{
				_CurveDiff.text = localCurve.ToString();
				_CurveDiff.color = Color.red;
				_CurveDownArrow.gameObject.SetActive(true);
				_CurveUpArrow.gameObject.SetActive(false);
			}else
			{
				_CurveDiff.text = localCurve.ToString();
				_CurveDiff.color = Color.white;
				_CurveDownArrow.gameObject.SetActive(false);
				_CurveUpArrow.gameObject.SetActive(false);
			}
		}

		private void SetSpeedDifference(string id)
		{
			// Same comparison again, applied to speed.
			int globalSpeed = (int)GetGameItem(UIInventory.pSelectedCollectionCard.mCardId).levels[GetPlayerItem(UIInventory.pSelectedCollectionCard.mCardId).level - 1].speed;
			int localSpeed = (int)GetGameItem(id).levels[GetPlayerItem(id).level -1].speed;
			
			if(localSpeed > globalSpeed)
			{
				_SpeedDiff.text = localSpeed.ToString();
				_SpeedDiff.color = Color.green;
				_SpeedUpArrow.gameObject.SetActive(true);
				_SpeedDownArrow.gameObject.SetActive(false);
			}else if(localSpeed < globalSpeed)
			{
				_SpeedDiff.text = localSpeed.ToString();
				_SpeedDiff.color = Color.red;
				_SpeedDownArrow.gameObject.SetActive(true);
				_SpeedUpArrow.gameObject.SetActive(false);
			}else
			{
				_SpeedDiff.text = localSpeed.ToString();
				_SpeedDiff.color = Color.white;
				_SpeedDownArrow.gameObject.SetActive(false);
				_SpeedUpArrow.gameObject.SetActive(false);
			}
		}

		public void SetSelectedItemStats()
		{
			if(_IsLoadoutMode)
			{
				_Animator.SetTrigger("GlowOff");
				_SliderCardLevelProgress.gameObject.SetActive(false);
				_BallAbility.gameObject.SetActive(false);
				SetStasBaseColor();
				_StasWidget.SetActive(true);
				// The icon is chosen here but the sprite stays hidden in loadout mode; it appears
				// once loadout mode ends.
				_BallAbility.spriteName = BallTemplate._powerUpIcons[GetGameItem(mCardId).abilityType];
			}else
			{
				_Animator.SetTrigger("UpgradeGlow");
				_SliderCardLevelProgress.gameObject.SetActive(true);
				_StasWidget.SetActive(false);
				_BallAbility.gameObject.SetActive(true);
			}
		}

		public void ShowTick(bool showTick)
		{
			// The trigger fires whether the tick is being shown or hidden.
			_ContainerTick.gameObject.SetActive(showTick);
			_Animator.SetTrigger("Tick");
		}

		//Daily Login
		public void ShowDailyLoginGlow(bool show, bool isPopulatedCard)
		{			
			// A card that is already populated hides both glows; show drives the animator's
			// IsDayReward state.
			_SpriteCurrentDayGlow.gameObject.SetActive(!isPopulatedCard);
			_SpriteUpgradeGlow.enabled = !isPopulatedCard;
			_Animator.SetBool("IsDayReward", show);
		}

		public void ShowCardClickGlow(bool show)
		{
			_SpriteUpgradeGlow.gameObject.SetActive(show);
			
			_Animator.SetTrigger("UpgradeGlow");
		}
				
		private void HandleOnTextureLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
		{
			if(inEvent == ResourceEvent.COMPLETE)
			{
				if(inObject is Texture)
				{
					Texture t = (Texture) inObject;
					if(t != null)					
						_TextureAssetImage.mainTexture = t;					
				}
			}
		
		}

		/// <summary>
		/// Routing order matters: loadout selection first, then the store screen, then locked
		/// balls, and finally the default info panel.
		/// </summary>
		public void OnCardClicked(GameObject go)
		{
			if(mCurrentCardData._Name == CardName.BALLLOADOUT && _IsLoadoutMode)
 			{
				if(OnLoadoutItemSelected != null)
					OnLoadoutItemSelected(this);

				SetLoadoutStats();
				

			}
			else
			if(GuiSingleton<UiMainMenu>.Instance.pEndScreenType == UiMainMenu.MainScreenType.STORE)
			{
				if(mCurrentCardData._Name == CardName.STOREDEALS)
				{
					UIBallDetailPopup._CardType = CardName.STOREDEALS;
					// The popup's static event keeps this handler until UnRegisterOnDealPurchase
					// is called; OnDealPurchasedFromPopup ignores slots that belong to other
					// cards.
					UIBallDetailPopup.OnDealPurchasedFromPopup += this.OnDealPurchasedFromPopup;
					UIBallDetailPopup.ShowUi(this,0);
				}else
				{				
					VirtualGood virtualGood =null;
					// The virtual good may be missing; the currency detail popup then does not
					// open.
					if(GSConfiguration.mCatalog.virtualGoods.ContainsKey(mCardId))
					{
						 virtualGood = GSConfiguration.mCatalog.virtualGoods[mCardId];
					}
					if(mCurrentCardData._Name == CardName.STOREGACHA)
					{
						OnStoreGachContentSelected();												
					}
					else
					if(mCurrentCardData._Name == CardName.CURRENCY && mIsHardCurrency && virtualGood != null
					   && !virtualGood.tags.Contains(VirtualGood.VGoodTags.catVideo)
					   && !virtualGood.tags.Contains(VirtualGood.VGoodTags.catSurvey))
					{
						UICurrrencyDetailPopup.ShowUi(mCardId);
					}
				}
			}
			else if(mCurrentCardData._Name == CardName.LOCKEDBALLS)
			{
				UIBallDetailPopup._CardType = CardName.LOCKEDBALLS;
				UIBallDetailPopup.ShowUi(this,0);
			}else
			{			
				// Closes the info panel on whichever card had it open before this one opens its
				// own.
				if( mPreviousCard != null && mPreviousCard._isInfoShown)
				{
					mPreviousCard._ContainerInfoUse.gameObject.SetActive(false);
					mPreviousCard._isInfoShown = false;
				}
				
				if(OnCardClick != null)
					OnCardClick(this);

				_ContainerInfoUse.gameObject.SetActive(true);
				
				// Rebind resets the animator so Info_In plays from its first frame even if the
				// card was mid-animation.
				_Animator.Rebind();
				_Animator.SetTrigger("Info_In");
				_isInfoShown = true;	
				mPreviousCard = this;

				SetNewItemSprite(false);

				// Removes the id from the stored new-item list so the marker does not return when
				// the card is rebuilt.
				UserData.pPreviousPlayerData.RemoveItemFromFromPref(mCardId);

			}
		}


		/// <summary>
		/// Builds a preview with the minimum epic and rare card counts for the player's arena tier
		/// and hands it to the gacha manager; mCardId must be a catalog gacha key.
		/// </summary>
		private void OnStoreGachContentSelected()
		{		
			Gacha gacha = GSConfiguration.mCatalog.gacha[mCardId];

			GSPVPResults.PVPRewards results = new GSPVPResults.PVPRewards()
			{
				gachaId = mCardId,
				numberOfEpicCards =	gacha.GetMinCardsBasedOnRarity(Rarity.Epic,UserData.pPlayer.arenaTier),
				numberOfRareCards = gacha.GetMinCardsBasedOnRarity(Rarity.Rare,UserData.pPlayer.arenaTier),

			};

			GachaManager.pInstance.HandleOnClickBag(new GachaContent(null,mCardId,false,0,results,null));
		}

		private void OnStoreGachaContentReceived(GSPVPResults.PVPRewards pvpRewards)
		{
		}

		private void OnDealPurchasedFromPopup(string slotId, int newAmount)
		{
			// Several cards can subscribe to the popup's event; only the card whose id matches the
			// slot updates its price.
			if(slotId != mCardId)
				return;
			
			_ActualPrice.text = newAmount.ToString();
			actualCardPrice = newAmount;
		}
		
		public void UnRegisterOnDealPurchase()
		{
			UIBallDetailPopup.OnDealPurchasedFromPopup -= this.OnDealPurchasedFromPopup;
		}

		private void SetPurchaseButton()
		{
			// Cards whose id is a catalog virtual good take their price from it; otherwise a deal
			// card takes it from mDeals.
			if(!string.IsNullOrEmpty(mCardId) && GSConfiguration.mCatalog.virtualGoods != null && GSConfiguration.mCatalog.virtualGoods.ContainsKey(mCardId)) 
			{
				VirtualGood vg = GSConfiguration.mCatalog.virtualGoods[mCardId];
				
				
				if(vg.tags.Contains(VirtualGood.VGoodTags.catGold))
				{
					mIsHardCurrency = true;
				}
				
				// The tag test reduces to "not video and not tagged both gold and cash". Example:
				// a gold-only pack with currency costs passes the second clause and shows its
				// first cost; a survey, IAP or video good falls through.
				if(vg.currencyCosts != null && !vg.tags.Contains(VirtualGood.VGoodTags.catSurvey) && !vg.IsIAPItem
				   && ((!vg.tags.Contains(VirtualGood.VGoodTags.catGold) && !vg.tags.Contains(VirtualGood.VGoodTags.catVideo))
				       || (!vg.tags.Contains(VirtualGood.VGoodTags.catCash) && !vg.tags.Contains(VirtualGood.VGoodTags.catVideo))))
				{
					// Takes whichever cost the dictionary yields first, so a good is expected to
					// carry a single cost.
					actualCardPrice = vg.currencyCosts.Values.First();
					_ActualPrice.text = actualCardPrice.ToString();
				}
				else if(vg.IsIAPItem)
				{
					
					// IAP goods hide the coin sprite and show the store's localized price string.
					// Without product metadata the label shows a fixed 1.99 prefixed with "$".
					_PurchaseButton._Sprite.gameObject.SetActive(false);
					Product product = GSPurchaseManager.GetItemsMetadata(vg.GetProductId());
					if(product != null)
					{
						_ActualPrice.text = product.metadata.localizedPriceString;
						actualCardPrice = (float)product.metadata.localizedPrice;
					}else
					{
						actualCardPrice = 1.99f;
						_ActualPrice.text = "$"+actualCardPrice;
					}
					
				}else
				{
					_PurchaseButton._Sprite.gameObject.SetActive(false);
					_ActualPrice.text = Localization.Get("free");
				}
			
				_PurchaseCoinTable.Reposition();
			}else if(mIsDeal)
			{
				// Stops at the first deal whose item matches this card.
				for(int i=0;i<mDeals.Count;i++)
				{				
					if(mCardId == mDeals[i].item)
					{
						actualCardPrice = mDeals[i].amount;
						_ActualPrice.text = mDeals[i].amount.ToString();
						break;
					}
				}
			}
		}
		
		private void VideoAdStateHandler(object inSender, AdState inState)
		{	
			
			// Background music resumes for every ad state, not only after a finished ad.
			AudioGameplayController.pInstance.PlayBackGroundMusic();
			if(inState == AdState.AdCloseFinish)
			{
				// The reward is requested only after the ad closes having finished; a max-limit
				// state gets a popup and any other state only clears the cursor.
				OnAdsWatched();
			}
			else if(inState == AdState.ReachedMaxLimit)
			{
				Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Max_limit_reached",Localization.Get("ok"),null,string.Empty,null,false,false,true,null,false,"Max_limit_title");
			}
			
			UiLoadingCursor.Show(false);
		}
		
		private void OnAdsWatched()
		{
			// The balance before this video, which the reward is told against: the top bar may still be
			// counting up an earlier reward, whose end alone refreshes it.
			UserData.pInstance.UpdatePreviousPlayerData();
			if(mHardCurrency)
			{
				// mHardCurrency was set in OnPurchaseClick before the ad was shown.
				GSAds.GetVideoRewards(true, OnWatchAds);
			}
			else
			{
				GSAds.GetVideoRewards(false, OnWatchAds);
			}
		}

		private void OnWatchAds(GSAds.AdsData reward,bool isHardCurrency,bool hasErrors)
		{
			int rewardGained = 0;
			if(!hasErrors)
			{
				if(isHardCurrency)
				{
					// Reward is the new balance minus the snapshot taken in OnAdsWatched, e.g. 100
					// before and 120 reported shows 20 gold.
					rewardGained = reward.hardCurrencyBalance - UserData.pPreviousPlayerData.hardCurrency;
					UserData.pPlayer.SetVideoRewardHCPerDay(reward.numberOfVideoHCPlayed);
					Singleton<GuiManager>.Instance.popupPanel.ShowPanel(string.Format( Localization.Get("video_ads_message_gold"),rewardGained),string.Empty,null,string.Empty,null,false,false,true,null,false,"info");					
				}else
				{
					rewardGained = reward.softCurrencyBalance - UserData.pPreviousPlayerData.softCurrency;
					UserData.pPlayer.SetVideoRewardHCPerDay(reward.numberOfVideoSCPlayed);

					Singleton<GuiManager>.Instance.popupPanel.ShowPanel(string.Format( Localization.Get("video_ads_message_cash"),rewardGained),string.Empty,null,string.Empty,null,false,false,true,null,false,"info");					
				}
				// OnPopupPanelDisabled removes itself on the first hide, so this subscription runs
				// once.
				Singleton<GuiManager>.Instance.popupPanel.OnHide += OnPopupPanelDisabled;
			}		else
			{
				Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Max limit reached",Localization.Get("ok"),null,string.Empty,null,false,false,true,null,false,"MAX LIMIT");					
				
			}
		}

		private void OnCollectingReward()
		{
			// Only acts when a top bar exists, marking it to refresh currency and starting the
			// animated currency update.
			if(GuiSingleton<UiTopBar>.HasInstance())
			{
				GuiSingleton<UiTopBar>.Instance.pUpdateCurrency = true;
				UserData.pInstance.UpdateCurrencyWithAnimation(1f);
			}
		}
		
		/// <summary>
		/// The "initiated" analytics event is sent at the end whichever branch runs, including ids
		/// that match nothing.
		/// </summary>
		public void OnPurchaseClick(GameObject go)
		{
			var analyticsEventData = CGAnalyticEventsData.pInstance;
			Dictionary<string,object>dicdata = new Dictionary<string, object>();
			dicdata.Add(analyticsEventData.PurchaseAction, "initiated");
			if(!string.IsNullOrEmpty(mCardId) && GSConfiguration.mCatalog.virtualGoods.ContainsKey(mCardId)) 
			{
				mVirtualGood = GSConfiguration.mCatalog.virtualGoods[mCardId];
				if(mVirtualGood.IsIAPItem )
				{
					// While an IAP is already pending and no transition panel is shown, a repeat
					// click only re-shows the cursor and returns.
					if(isPurchaseing && !Singleton<GuiManager>.Instance._TransitionPanel.isShown)
					{
						UiLoadingCursor.Show(true);
						return;
					}

					isPurchaseing = true;

					// Purchase events are subscribed before BuyItem, and every final callback
					// unsubscribes them again.
					SubscribeEvents();
					
					GSPurchaseManager.BuyItem(mVirtualGood.GetProductId());							
					UiLoadingCursor.Show(true);
				}else if(mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catVideo))
				{
					if(mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catGold))
					{
						UiLoadingCursor.Show(true);
						CGAnalyticsManager.SendCustomEvent(analyticsEventData.RewardedVideoGold,null);
						// Remembers which reward to claim after the ad, since the ad callback has
						// no link back to the good.
						mHardCurrency = true;
						RenbevikAdManager.ShowRewardAds(VideoRewardTypes.Coins, VideoAdStateHandler,"Store");
					}else
					{
						UiLoadingCursor.Show(true);
						CGAnalyticsManager.SendCustomEvent(analyticsEventData.RewardedVideoCash,null);
						mHardCurrency = false;
						RenbevikAdManager.ShowRewardAds(VideoRewardTypes.Cash, VideoAdStateHandler,"Store");
					}
				}else if(mVirtualGood.currencyCosts != null &&
				         UserData.pPlayer.hardCurrency >=  mVirtualGood.currencyCosts[Currencies.hardCurrency]		 &&
				         !mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catBags)&&
				         !mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catSurvey)
				         )
				{
					UiLoadingCursor.Show(true);
	
						// The result arrives in HandlePurchaseResult, which hides the cursor.
						GSPurchasing.BuyVirtualGoods(mVirtualGood._id,Currencies.hardCurrency,1,HandlePurchaseResult);												
				}
				else if(mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catBags))
				{
					OnStoreGachContentSelected();
				}else if(mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catSurvey))
				{
					Debug.LogError("Survey Reward Clicked");
					if(!CGSurveyManager.HasReachedLimit)
					{
						CGSurveyManager.OnSurveyFailed += this.HandleSurveyFailed;
						
						CGSurveyManager.ShowSurveyWall(typeof(CGTapResearch).ToString());
					}else{
						PopupData data = new PopupData(); 
						data.message = Localization.Get("max_survey_per_day_served");
						data.showOk =true;
						Singleton<GuiManager>.Instance.popupPanel.ShowPanel(data,true);						
					}
				}
				else
				{
					// Anything else, including a good the player cannot afford, opens the
					// hard-currency mini store.
					UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
				}
				
				Dictionary<string,long>dic = new Dictionary<string, long>();	

				dic.Add(mCardId,1);
				if(mVirtualGood.currencyCosts != null && mVirtualGood.currencyCosts.ContainsKey(Currencies.hardCurrency))
				{
					// The balance change is recorded as negative, e.g. a cost of 50 is logged as
					// -50.
					dic.Add(analyticsEventData.HardCurrencyBalance,-mVirtualGood.currencyCosts[Currencies.hardCurrency]);
				}
						CGAnalyticsManager.SendConvertingEvents(dic,"Store:CardPurchase");
			
			}else if(mIsDeal)
			{
				for(int i=0;i<mDeals.Count;i++)
				{
					// Every deal matching this card's id opens the deal popup.
					if(mCardId == mDeals[i].item)
					{
						UIBallDetailPopup._CardType = CardName.STOREDEALS;
						UIBallDetailPopup.OnDealPurchasedFromPopup += this.OnDealPurchasedFromPopup;
						UIBallDetailPopup.ShowUi(this,0);
					}
				}
			}

			CGAnalyticsManager.SendCustomEvent(analyticsEventData.ItemPurchase, dicdata);
		}

		/// <summary>
		/// One-shot: the handler removes itself after showing the survey-unavailable popup.
		/// </summary>
		private void HandleSurveyFailed()
		{
			PopupData data = new PopupData(); 
			data.message = Localization.Get("survey_not_available");
			data.showOk =true;
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(data,true);						
			CGSurveyManager.OnSurveyFailed  -= this.HandleSurveyFailed;
		}

		/// <summary>
		/// Adds the deal item, refreshes the currency display, and writes the new deal price both
		/// to the label and to the player's rotating deal slot.
		/// </summary>
		private void OnDealSuccessfullyPurchased(string slotId, int newAmount)
		{
			UiLoadingCursor.Show(false);
			if(OnDealPurchased != null)
				OnDealPurchased();
		
			AddItemToInventory(UserData.pPlayer.rotatingDeals[slotId].item);

			UserData.pInstance.UpdateCurrencyWithAnimation(1f);

			actualCardPrice = newAmount;
			_ActualPrice.text = newAmount.ToString();
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_successful",false);

			var analyticsEventData = CGAnalyticEventsData.pInstance;
			Dictionary<string,object>dic = new Dictionary<string, object>();
			dic.Add(analyticsEventData.PurchaseAction, "Successful");
			CGAnalyticsManager.SendCustomEvent(analyticsEventData.ItemPurchase, dic);
			
			
			UserData.pPlayer.rotatingDeals[slotId].amount = newAmount;
		}

		/// <summary>
		/// A new item enters the inventory with the arguments 1 and 1; an owned item instead gets
		/// SetItemOwned(1). The dictionary is then handed back to SetInventory.
		/// </summary>
		private void AddItemToInventory(string id)
		{
			var inventory = UserData.pPlayer.inventory;
			InventoryEntry entry = null;
			if(!inventory.ContainsKey(id))
			{
				entry = new InventoryEntry(id, 1,1, GSConfiguration.mCatalog.gameItems[id].type.ToString());
				inventory.Add(id, entry);
			}
			else
			{
				entry = inventory[id];
				entry.SetItemOwned(1);				
			}
			UserData.pPlayer.SetInventory(inventory); 
		}

		/// <summary>
		/// Handles soft- or hard-currency purchase results from GSPurchasing.
		/// </summary>
		private void HandlePurchaseResult(string productID, GSPurchasing.PurchaseResponse response)
		{
			UiLoadingCursor.Show(false);

			var analyticsEventData = CGAnalyticEventsData.pInstance;
			Dictionary<string,object>dic2 = new Dictionary<string, object>();
			if(string.IsNullOrEmpty(response.error))
			{
				Dictionary<string,long>dic = new Dictionary<string, long>();

				RecordAdjustEvents();
				dic2.Add(analyticsEventData.PurchaseAction,"Successful");
				
				// A successful store-gacha purchase opens the bag with the server's rewards and
				// returns early, which skips the analytics event and the offer refresh below.
				if(mCurrentCardData._Name == CardName.STOREGACHA)
				{
					GachaManager.pInstance.HandleOnClickBag(new GachaContent(null,mCardId,false,0,null,response.rewards));
					return;
				}else
				{
						// This indexer requires a hard-currency cost on the purchased good.
						dic2.Add(analyticsEventData.HardCurrencySunk,mVirtualGood.currencyCosts[Currencies.hardCurrency]);

						dic2.Add(analyticsEventData.Quantity,mTotalItemPurchased);
						
						string category = "Ball_Card";
						if(mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catGold) || mVirtualGood.tags.Contains(VirtualGood.VGoodTags.catCash))
						{
							
							category = "Currency_Pack";
							// Earned soft currency is the server's balance minus the local balance
							// at this point.
							dic.Add(analyticsEventData.SoftCurrencyEarned,(response.softCurrencyBalance-UserData.pPlayer.softCurrency));
						}
						else if(mVirtualGood.tags.Contains(VirtualGood.VGoodTags.gacha))
						{
							category = "Gacha";
						}
						
						dic2.Add(analyticsEventData.ItemCategory,category);
						
						dic2.Add("item_id",mCardId);

					Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_successful",false);
					Singleton<GuiManager>.Instance.popupPanel.OnHide += this.OnPopupPanelDisabled;

						dic.Add(mCardId,1);


						CGAnalyticsManager.SendConvertingEvents(dic,"Store:CardPurchase");
				}

			}else
			{

				dic2.Add(analyticsEventData.PurchaseAction,"Failed");
				Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("iap_purchase_fail"),false);
			}
			
			CGAnalyticsManager.SendCustomEvent(analyticsEventData.ItemPurchase, dic2);
			
			UpdateIfOfferExistsOrNot(productID);
		}

		/// <summary>
		/// Re-reads the analytics offers for the product and updates or clears the discount badge.
		/// </summary>
		private void UpdateIfOfferExistsOrNot(string productID)
		{
			var offerData = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(productID);
			
			// Unlike SetItemsInCard, this does not check offerData for null.
			if(offerData.ContainsKey("CGGameOfWhales"))
			{
				SetDiscountedOffer(offerData["CGGameOfWhales"]);
			}else
			{
				SetDiscountedOffer(null);
			}
		}

		/// <summary>
		/// The purchase manager events are static, so every final callback must unsubscribe to stop
		/// this card handling later purchases.
		/// </summary>
		private void SubscribeEvents()
		{
			GSPurchaseManager.OnItemPurchaseStarted += this.HandleOnItemPurchaseStarted;
			GSPurchaseManager.OnItemPurchased += this.OnItemPurchased;
			GSPurchaseManager.OnItemPurchaseCancel += this.OnItemPurchaseCancel;
			GSPurchaseManager.OnUnexpectedError += this.OnPurchaseFailed;			
		}

		private void UnSubscribeEvents()
		{
			GSPurchaseManager.OnItemPurchaseStarted -= this.HandleOnItemPurchaseStarted;
			GSPurchaseManager.OnItemPurchased -= this.OnItemPurchased;
			GSPurchaseManager.OnItemPurchaseCancel -= this.OnItemPurchaseCancel;
			GSPurchaseManager.OnUnexpectedError -= this.OnPurchaseFailed;
			
		}

		/// <summary>
		/// Clears the pending flag and re-enables the purchase button so the player can try again.
		/// </summary>
		private void OnPurchaseFailed(int obj)
		{
			UiLoadingCursor.Show(false);
			isPurchaseing = false;
			
			var analyticsEventData = CGAnalyticEventsData.pInstance;
			
			Dictionary<string,object>dic = new Dictionary<string, object>();
			dic.Add(analyticsEventData.PurchaseAction, "failure");
			CGAnalyticsManager.SendCustomEvent(analyticsEventData.ItemPurchase, dic);

			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_failed",false);
			
			_PurchaseButton.SetDisabled(false,true);

			UnSubscribeEvents();
		}
		
		private void OnItemPurchaseCancel(Product obj)
		{
			var analyticsEventData = CGAnalyticEventsData.pInstance;
			Dictionary<string,object>dic = new Dictionary<string, object>();
			dic.Add(analyticsEventData.PurchaseAction, "cancelled");
			CGAnalyticsManager.SendCustomEvent(analyticsEventData.ItemPurchase, dic);

			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_failed",false);
			
			UiLoadingCursor.Show(false);
			isPurchaseing = false;
			_PurchaseButton.SetDisabled(false,true);
			
			UnSubscribeEvents();
		}

		/// <summary>
		/// Counts the IAP, sends analytics and records revenue. The first IAP also saves a NoAds
		/// flag to the player data and, on success, turns ads off.
		/// </summary>
		private void OnItemPurchased(Product arg1, string arg2)
		{
			UserData.AddData(UIStore.InAppPurchasedKey,1);
			var analyticsEventData = CGAnalyticEventsData.pInstance;
			Dictionary<string,object>dic2 = new Dictionary<string, object>();
				
			dic2.Add(analyticsEventData.PurchaseAction, " Success");
			dic2.Add(analyticsEventData.IAPId,mVirtualGood._id);
				
			dic2.Add(analyticsEventData.IAPSource, "Store");
			
			
			dic2.Add(analyticsEventData.HardCurrencyEarned,mTotalItemPurchased);
			
			dic2.Add(analyticsEventData.IAPItems, mCardId);
			CGAnalyticsManager.SendCustomEvent(analyticsEventData.ItemPurchase, dic2);

			var itemMetaData = GSPurchaseManager.GetItemsMetadata(mVirtualGood.GetProductId());

			CGAnalyticsManager.RecordIAP(itemMetaData,CurrencyType.HardCurrency.ToString(),1);
			if(!UserData.pPlayer.publicData.ContainsKey("NoAds"))
			{
				GSUserData.SavePlayerData(new Dictionary<string, object>(){{"NoAds",true}},OnCurrencyPurchase,true);
			}
			
			RecordAdjustEvents();
			
			UiLoadingCursor.Show(false);
			isPurchaseing = false;
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("purchase_successful",false);
			Singleton<GuiManager>.Instance.popupPanel.OnHide += this.OnPopupPanelDisabled;
			
			UnSubscribeEvents();
		}

		/// <summary>
		/// Maps each known gold or cash pack id to its own analytics event; other ids send nothing.
		/// </summary>
		private void RecordAdjustEvents()
		{
			if(mVirtualGood._id == "goldPack001")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GoldMini,null);
			}
			else if(mVirtualGood._id == "goldPack002")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GoldStack,null);

			}
			else if(mVirtualGood._id == "goldPack003")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GoldWallet,null);
			}
			else if(mVirtualGood._id == "goldPack004")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GoldBox,null);
			}
			else if(mVirtualGood._id == "goldPack005")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GoldVault,null);
			}
			else if(mVirtualGood._id == "goldPack006")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GoldMoutain,null);
			}
			else if(mVirtualGood._id == "cashPack01")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.CashMini,null);

			}
			else if(mVirtualGood._id == "cashPack02")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.CashStack,null);

			}
			else if(mVirtualGood._id == "cashPack03")
			{
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.CashValut,null);

			}
		}

		private void OnCurrencyPurchase(bool sucess)
		{
			if(sucess)
				UserData.pPlayer.SetShowAds(false);	
		}

		/// <summary>
		/// One-shot hide handler: currency cards play the store's currency animation, and the
		/// handler then removes itself.
		/// </summary>
		private void OnPopupPanelDisabled()
		{
			if(mCurrentCardData._Name == CardName.CURRENCY)
			{
				GuiSingleton<UIStore>.Instance.ShowCurrencyAnimation(mCardId);
			}

			Singleton<GuiManager>.Instance.popupPanel.OnHide  -= OnPopupPanelDisabled;
		}

		private void HandleOnItemPurchaseStarted(Product obj)
		{
		}
		
		public void UpgradeDone ()
		{
			_Animator.SetTrigger("GlowOff");
		}

		/// <summary>
		/// A call with no arguments binds to this overload rather than the bool one, and schedules
		/// the named method after 0.1 seconds via Invoke.
		/// </summary>
		public void PlayInAnimation()
		{
			Invoke("PlayInAnimations",0.1f);	
		}

		/// <summary>
		/// The animator's InToTick bool is set before the CardIn trigger so the in animation can
		/// end on the tick.
		/// </summary>
		public void PlayInAnimation(bool isInToTick = false)
		{
			_ContainerTick.gameObject.SetActive(isInToTick);
			_Animator.SetBool("InToTick",isInToTick);
			_Animator.SetTrigger("CardIn");
		}
		
		public void PlayOutAnimation()
		{
			_Animator.SetTrigger("CardOut");
		}

		public void SetNewItemSprite(bool enable)
		{
			_NewItemSprite.SetActive(enable);
		}

		/// <summary>
		/// Shows the bonus count with "+". Example: 10 items with a CountFactor of 200 shows "+20".
		/// A count above 1 shows the badge, a positive price factor shows the discounted price,
		/// both can apply, and neither resets to the normal price. Nothing happens without
		/// _DiscountBadge.
		/// </summary>
		public void SetDiscountedOffer(CGSpecialOffer cgSpecialOffer)
		{
			if(_DiscountBadge != null)
			{
				if(cgSpecialOffer != null)
				{
					_CGSpecialOffer = cgSpecialOffer;
					int CardCount = Mathf.FloorToInt(mTotalItemPurchased * (cgSpecialOffer.CountFactor/100 ));

					float CardPriceFactor = cgSpecialOffer.PriceFactor;
					
					if(CardCount > 1 && CardPriceFactor > 0)
					{
						_DiscountBadge._Label.text = "+"+CardCount;
						_DiscountBadge.gameObject.SetActive(true);
						EnableDiscountedPriceUI(CardPriceFactor);
					}else if(CardCount > 1)
					{
						_DiscountBadge._Label.text = "+"+CardCount;
						_DiscountBadge.gameObject.SetActive(true);
					}else if(CardPriceFactor > 0)
					{
						EnableDiscountedPriceUI(CardPriceFactor);
					}else {
						_DiscountBadge.gameObject.SetActive(false);
						_PurchaseCoinTable.gameObject.SetActive(true);
						_PurchaseOfferGameobject.SetActive(false);
					}
					
				}
				else
				{
					_DiscountBadge.gameObject.SetActive(false);
					_PurchaseCoinTable.gameObject.SetActive(true);
					_PurchaseOfferGameobject.SetActive(false);
				}
			}
		}

		public void SetBallDiscountedOffer(CGSpecialOffer cgSpecialOffer)
		{
				if(cgSpecialOffer != null)
				{
					_CGSpecialOffer = cgSpecialOffer;

					// Total count including the bonus, e.g. 10 + 10 × (200/100) = 30 shows "x30"
					// and hides the plain count label.
					int CardCount = Mathf.FloorToInt(
						mTotalItemPurchased + 
						mTotalItemPurchased * (cgSpecialOffer.CountFactor/100 )
					);
					
					float CardPriceFactor = cgSpecialOffer.PriceFactor;
					
					if(CardCount > 1 && CardPriceFactor > 0)
					{
						_BallDiscountBadge._Label.text = "x"+CardCount;
						_BallDiscountBadge.gameObject.SetActive(true);
						_LabelNoOfCards.gameObject.SetActive(false);
						EnableDiscountedPriceUI(CardPriceFactor);
					}else if(CardCount > 1)
					{
						_BallDiscountBadge._Label.text = "x"+CardCount;
						_BallDiscountBadge.gameObject.SetActive(true);
						_LabelNoOfCards.gameObject.SetActive(false);
					}else if(CardPriceFactor > 0)
					{
						EnableDiscountedPriceUI(CardPriceFactor);
					}else {
						_BallDiscountBadge.gameObject.SetActive(false);
						_PurchaseCoinTable.gameObject.SetActive(true);
						_PurchaseOfferGameobject.SetActive(false);
						_LabelNoOfCards.gameObject.SetActive(true);
					}
					
				}
				else
				{
					_BallDiscountBadge.gameObject.SetActive(false);
					_PurchaseCoinTable.gameObject.SetActive(true);
					_PurchaseOfferGameobject.SetActive(false);
				}
	
		}
		/// <summary>
		/// Same rules as SetBallDiscountedOffer, with the total shown on the bag badge and the
		/// count label left as it is.
		/// </summary>
		public void SetBagDiscountedOffer(CGSpecialOffer cgSpecialOffer)
		{
			if(cgSpecialOffer != null)
			{
				_CGSpecialOffer = cgSpecialOffer;
				
				int CardCount = Mathf.FloorToInt(
					mTotalItemPurchased + 
					mTotalItemPurchased * (cgSpecialOffer.CountFactor/100 )
					);
				
				float CardPriceFactor = cgSpecialOffer.PriceFactor;
				
				if(CardCount > 1 && CardPriceFactor > 0)
				{
					_BagDiscountBadge._Label.text = "x"+CardCount;
					_BagDiscountBadge.gameObject.SetActive(true);
					EnableDiscountedPriceUI(CardPriceFactor);
				}else if(CardCount > 1)
				{
					_BagDiscountBadge._Label.text = "x"+CardCount;
					_BagDiscountBadge.gameObject.SetActive(true);
				}else if(CardPriceFactor > 0)
				{
					EnableDiscountedPriceUI(CardPriceFactor);
				}else {
					_BagDiscountBadge.gameObject.SetActive(false);
					_PurchaseCoinTable.gameObject.SetActive(true);
					_PurchaseOfferGameobject.SetActive(false);
				}
				
			}
			else
			{
				_BagDiscountBadge.gameObject.SetActive(false);
				_PurchaseCoinTable.gameObject.SetActive(true);
				_PurchaseOfferGameobject.SetActive(false);
			}
			
		}

		private void EnableDiscountedPriceUI(float discountedPriceFactor)
		{
			// Floors price × factor. Example: 50 × 0.8 shows 40 with 50 as the old price. A result
			// of 1 or less, such as 1.99 × 0.5, changes nothing.
			int CardPrice = Mathf.FloorToInt(actualCardPrice * discountedPriceFactor);
			
			if(CardPrice > 1)
			{
				_PurchaseCoinTable.gameObject.SetActive(false);
				_PurchaseOfferGameobject.SetActive(true);
				_DiscountedPrice.text = CardPrice.ToString();
				_PriceBeforeDiscount.text = actualCardPrice.ToString();
			}
		}

	/// <summary>
	/// Per-kind layout preset read by Init; the boolean fields switch parts of the card on or off.
	/// </summary>
	[System.Serializable]
	public class CardData
	{
		public CardName _Name;
		public bool		_DailyLogin;
		public bool 	_NoOfCard;
		public bool 	_ShowCoinIcon;
		public bool     _DisableCollider;
		public bool 	_ShowOnlyInfo;
		public bool		_CardLevelBadge;
		public bool 	_CardProgress;
		public bool 	_ShowShine;
		public bool 	_ShowPurchaseButton;
		public bool		_ShowCardName;
		public float	_ScaleValue;
		public float	_Offset;
	}
	
	/// <summary>
	/// Per-rarity colours for the base gradient, level badge, stats base and ball name.
	/// </summary>
	[System.Serializable]
	public class CardColorData
	{
		public Rarity _Rarity;
		public Color  _BaseGradientTop;
		public Color  _BaseGradientBottom;
		public Color  _BadgeColor;
		public Color  _Golw;
	}
	
		/// <summary>
		/// Unity serializes enum fields as their integer values, so reordering or inserting members
		/// changes what saved presets refer to.
		/// </summary>
		public enum CardName
		{
				DAILYLOGIN=0,
				TODAYSREWARD,
				
				SPINNER,
						GACHA,
						VIP,
						OFFER,
				CURRENCY,
				BALLCOLLECTION,
				TIERSPENDER,
				BALLLOADOUT,
				STOREGACHA,
				STOREDEALS,
				PLAYERPROFILE,
				LOCKEDBALLS,
				None
		};
}
