/*
 * Runs the in-game store screen. LoadStoreWithType records which section to scroll to, shows the
 * object if it is inactive and calls Initialize, which refreshes the rotating deals, the offer
 * popups, and the bag, gold and cash cards from the catalog. Each card is created once per catalog
 * id and kept in mIdCardDictionary, so later populate passes only refresh its contents, and
 * mBoolRepositionRequired tells Reposition whether the grids changed. Update counts down the deals
 * timer and asks the server for new deals when it runs out. Offer purchase and expiry events
 * rebuild the offer popups, and tab changes spring-scroll the view to a section's anchor
 * transform.
 */
using SelneRa;
using BRADADEX.Survey;
using BRADADEX.WebService;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Store main class to handle all components of the store
/// </summary>
public class UIStore : GuiSingleton<UIStore>
{
    public static string InAppPurchasedKey = "InAppPurchased";

    #region Paramaters
    /// <summary>
    /// Pairs a currency type with its header object and caches the header's UIWidget; the
    /// constructor calls GetComponent on categoryHeader, so a null header throws.
    /// </summary>
    public class PurchaseCategory
    {
        public CurrencyType _Type;
        public GameObject _CategoryHeader;
        public UIWidget _Widget;

        public PurchaseCategory(CurrencyType type, GameObject categoryHeader)
        {
            _Type = type;
            _CategoryHeader = categoryHeader;
            _Widget = _CategoryHeader.GetComponent<UIWidget>();
        }
    }

    /// <summary>
    /// The card prefab
    /// </summary>
    public UICard _CardPrefab;
    /// <summary>
    /// The offer prefab
    /// </summary>
    public Offerpopup _SpecialOffer;
    /// <summary>
    /// Single fixed popup for the starter-pack offer, which is the active, unexpired playerTimer
    /// offer found by PopulateOffer; its parent object is toggled to show or hide the whole block.
    /// </summary>
    public Offerpopup _StarterPackOffer;

    /// <summary>
    /// Popups cloned from _SpecialOffer, one per index of mActiveOfferList, reused across populate
    /// passes and emptied by DisableSpecialOffer; Awake replaces any inspector-assigned list with
    /// an empty one.
    /// </summary>
    public List<Offerpopup> _SpecialOffers;
    /// <summary>
    /// The parent table
    /// </summary>
    public UITable _ParentTable;
    /// <summary>
    /// The gold table
    /// </summary>
    public UIGrid _GoldTable;
    /// <summary>
    /// The energy table
    /// </summary>
    public UIGrid _EnergyTable;
    /// <summary>
    /// The cash table
    /// </summary>
    public UIGrid _CashTable;
    /// <summary>
    /// The table for the subscribable offers
    /// </summary>
    public UIGrid _SubTable;
    /// <summary>
    /// The gacha table
    /// </summary>
    public UIGrid _GachaTable;
    /// <summary>
    /// The deals grid
    /// </summary>
    public UIGrid _DealsGrid;
    /// <summary>
    /// the deals table
    /// </summary>
    public UITable _DealsTable;
    /// <summary>
    /// The offer transform
    /// </summary>
    public Transform _TransformOffer;
    /// <summary>
    /// The timer text
    /// </summary>
    public UILabel _TimerText;
    /// <summary>
    /// reference of ads label game object
    /// </summary>
    public UILabel _LabelAds;
    /// <summary>
    /// The special offer transform for repositioning
    /// </summary>
    public Transform _SpecialOfferTransform;
    /// <summary>
    /// The gacha transform for repositioning
    /// </summary>
    public Transform _GachaTransform;
    /// <summary>
    /// The gold transform for repositioning
    /// </summary>
    public Transform _GoldTransform;
    /// <summary>
    /// The cash transform for repositioning
    /// </summary>
    public Transform _CashTransform;
    /// <summary>
    /// The energy transform for repositioning
    /// </summary> 
    public Transform _EnergyTransform;

    /// <summary>
    /// OnOfferPurchase reads this transform's position in the store's local space as the start
    /// point of the reward particles.
    /// </summary>
    public Transform _OfferButtonTransform;
    /// <summary>
    /// The deals transform for repositioning
    /// </summary>
    public Transform _RotatingDeals;
    /// <summary>
    /// The scroll view
    /// </summary>
    public UIScrollView _ScrollView;
    /// <summary>
    /// Reward particle effects; the gold effect's start lifetime also sets how long the currency
    /// counter animates and how long before a bought offer is removed.
    /// </summary>
    public ParticleFlow _CashParticle;
    public ParticleFlow _GoldPartilce;

    /// <summary>
    /// Local positions in the store's space that a section anchor is scrolled to; the second is
    /// used when MobileUtilities.IsIPhoneX returns true.
    /// </summary>
    public Vector3 mStoreLastPos;
    public Vector3 mStoreLastPosIphoneX;

    #endregion

    #region Private Variables
    /// <summary>
    /// The active offer list
    /// </summary>
    List<string> mActiveOfferList = new List<string>();
    
    /// <summary>
    /// Deals currently shown; set from the server reply or from the player data, set to null when a
    /// new fetch starts, and also assigned to UICard.mDeals.
    /// </summary>
    private List<BRADADEX.WebService.GSRotatingDeal.RotatingDeal> mRotatingDeals;
    /// <summary>
    /// The deal cards
    /// </summary>
    private List<UICard> mDealCards;
    /// <summary>
    /// The current store type
    /// </summary>
    private StoreType mCurrentStoreType = StoreType.NONE;
    /// <summary>
    /// The IIsD card dictionary
    /// </summary>
    private Dictionary<string, UICard> mIdCardDictionary = new Dictionary<string, UICard>();
    /// <summary>
    /// The current time
    /// </summary>
    private float mCurrentTime;
    /// <summary>
    /// The end time
    /// </summary>
    private float mEndTime;
    /// <summary>
    /// The deal is populated
    /// </summary>
    private bool mIsDealPopulated;
    /// <summary>
    /// The offer is disabled after purchased
    /// </summary>
    private bool mIsOfferDisabledAfterPurchased;
    /// <summary>
    /// The time remaining
    /// </summary>
    private float mTimeRemaining;
    /// <summary>
    /// Id of the bought offer that TableReposition removes once the particle delay has passed;
    /// RemoveOfferById resets it to empty.
    /// </summary>
    private string mRemoveOfferId = string.Empty;
    /// <summary>
    /// Key of the active starter-pack offer, or null when there is none; PopulateOffer rebuilds it
    /// on every pass.
    /// </summary>
    private string mActiveStarterPackOffer;
    /// <summary>
    /// For Card Offer purchase
    /// </summary>
    private bool mBoolRepositionRequired;

    #endregion

    #region Properties

    /// <summary>
    /// Returns the live list rather than a copy, so callers see every change made by PopulateOffer
    /// and RemoveOfferById.
    /// </summary>
    public List<string> pActiveOfferList
    {
        get
        {
            return mActiveOfferList;
        }
    }
    #endregion

    /// <summary>
    /// Use this for initialization
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Starts empty so that PopulateOfferTemplates clones popups only as offers need them.
        _SpecialOffers = new List<Offerpopup>();
    }

    private void Start()
    {
        // Until the tutorial step "Congrats" is complete the store object stays inactive;
        // LoadStoreWithType shows it again when asked to open.
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
        {
            gameObject.SetActive(false);
        }

        UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;

		// Expiry and ads events are hooked here; an expired offer triggers a rebuild of the offer
		// popups through OnOfferExpired.
		SpecialOfferPopupManager.pInstance.OnOfferTimeExpired += OnOfferExpired;
        UserData.pPlayer.OnAdsPurchased += OnAdsPurchase;
    }

    /// <summary>
    /// Check if any offer avilable for specialPacks
    /// </summary>
    private void CheckIfAnyOfferForSpecialPacks()
    {
        // Checks every catalog good tagged as an offer. When the analytics engine returns an entry
        // under the fixed key, that entry is sent to the server; the reply goes to
        // OnSpecialOfferUpdated.
        foreach (VirtualGood vGood in GSConfiguration.mCatalog.virtualGoods.Values)
        {
            if (vGood.tags.Contains(VirtualGood.VGoodTags.catOffers))
            {
                Dictionary<string, CGSpecialOffer> cgSpecialOfferList = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(vGood._id);
                if (cgSpecialOfferList != null && cgSpecialOfferList.ContainsKey("CGGameOfWhales"))
                {
                    //Update the offer is any found.
                    Debug.LogError("specialPack1 active" + cgSpecialOfferList);
                    GSSpecialOffer.UpdateSpecialOffer(cgSpecialOfferList["CGGameOfWhales"], OnSpecialOfferUpdated);
                }
            }
        }
    }

    /// <summary>
    /// Sets the discount of the special offer on the card.
    /// </summary>
    /// <param name="cgSpecialOffer">CG special offer.</param>
    /// <param name="card">Card.</param>
    public void SetOfferDiscount(CGSpecialOffer cgSpecialOffer, UICard card)
    {
        // A null card is ignored. Otherwise the discount display is picked by card kind: bag
        // cards, deal cards, and every other card through SetDiscountedOffer.
        if (card != null)
        {
            if (card.pCurrentCardData._Name == UICard.CardName.STOREGACHA)
            {
                card.SetBagDiscountedOffer(cgSpecialOffer);
            }
            else if (card.pCurrentCardData._Name == UICard.CardName.STOREDEALS)
            {
                card.SetBallDiscountedOffer(cgSpecialOffer);
            }
            else
            {
                card.SetDiscountedOffer(cgSpecialOffer);
            }
        }
    }

    private void OnAdsPurchase(bool showAds)
    {
        // The ads label is visible only while the event reports true.
        _LabelAds.gameObject.SetActive(showAds);
    }

    private void OnOfferExpired(string id)
    {
        //If we remove the buy offer button here too then the callback for the success faliure to server wont work because the button is removed.
        PopulateOffer();
        // After the rebuild the grids must be laid out again. Only the timed-offer list is checked
        // before scrolling to bags; a starter pack does not count here.
        mBoolRepositionRequired = true;
        if (mActiveOfferList != null && mActiveOfferList.Count <= 0)
        {
            OnTabChange(StoreType.GACHA);
        }
    }

    /// <summary>
    /// Called when [facebook linked with gamesparks].
    /// unpopulate the cards if the facebook added in new device
    /// </summary>
    void OnFacebookLinkedWithGamesparks()
    {
        // Resets the deals so that the next populate pass builds new cards. Walking backwards
        // destroys each deal card and drops its id from the dictionary, so InstantiateCard makes a
        // fresh card for that id. Setting mTimeRemaining to zero makes the next Update call
        // SetTime, which requests new deals. The handler then unsubscribes itself, so it runs at
        // most once per subscription.
        mIsDealPopulated = false;
        if (mDealCards != null)
        {
            for (int i = mDealCards.Count - 1; i >= 0; i--)
            {
                UICard card = mDealCards[i];
                card.gameObject.SetActive(false);
                Destroy(card.gameObject);
                if (mIdCardDictionary != null && mIdCardDictionary.ContainsKey(card.pCardId))
                {
                    mIdCardDictionary.Remove(card.pCardId);
                }
            }
        }
        mBoolRepositionRequired = true;
        mDealCards = null;
        mTimeRemaining = 0.0f;
        UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
    }


    /// <summary>
    /// Populates the hard currency.
    /// </summary>
    private void PopulateHardCurrency()
    {
        // The ads label follows the player's saved flag whenever gold cards are built;
        // GetCardCount may overwrite vipPoint through its ref parameter.
        _LabelAds.gameObject.SetActive(UserData.pPlayer._ShowAds);
        int vipPoint = -1;
        // Three cases are tested in order: gold plus video, gold without survey, and survey. A
        // gold item tagged both video and survey matches the first case only.
        foreach (KeyValuePair<string, VirtualGood> currency in GSConfiguration.mCatalog.virtualGoods)
        {
            //Find the tags and spwan the prefab in correct table Gold or cash boxes
            if (currency.Value.tags.Contains(VirtualGood.VGoodTags.catGold) && currency.Value.tags.Contains(VirtualGood.VGoodTags.catVideo))
            {
                int count = GetCardCount(currency.Value, ref vipPoint);
                UICard card = InstantiateCard(currency.Value.imgAssetId, count, null, null, this._GoldTable, UICard.CardName.CURRENCY, currency.Value._id);
                card.SetSpriteCoin("Gold_coinStack", true);
            }
            else if (currency.Value.tags.Contains(VirtualGood.VGoodTags.catGold) && !currency.Value.tags.Contains(VirtualGood.VGoodTags.catSurvey))
            {
                int count = GetCardCount(currency.Value, ref vipPoint);
                // Store cards load their icon from the "storeicons/" folder, and the two cheat ids
                // are mapped to the bag icon; flagText is passed as the card's discount text.
                string assetId = "storeicons/" + currency.Value.imgAssetId;
                if (currency.Value.imgAssetId == "cheatHardCurrency")
                {
                    assetId = "storeicons/StoreBag";
                }
                if (currency.Value.imgAssetId == "cheatVipPoints")
                {
                    assetId = "storeicons/StoreBag";
                }
                UICard card = InstantiateCard(assetId, count, null, null, this._GoldTable, UICard.CardName.CURRENCY, currency.Value._id, false, currency.Value.flagText);
                card.SetSpriteCoin("Gold_coinStack", true);
            }
            else if (currency.Value.tags.Contains(VirtualGood.VGoodTags.catSurvey))
            {
                int count = GetCardCount(currency.Value, ref vipPoint);
                // Survey cards pass no item count, so no amount is set on them.
                UICard card = InstantiateCard(currency.Value.imgAssetId, null, null, null, this._GoldTable, UICard.CardName.CURRENCY, currency.Value._id);
                card.SetSpriteCoin("Gold_coinStack", true);
            }
        }
        // Does nothing unless a card was newly created since the last layout.
        Reposition();

    }
    /// <summary>
    /// Populates the soft currency.
    /// </summary>
    private void PopulateSoftCurrency()
    {
        int vipPoint = -1;
        // Same pass as the gold cards, for cash: video cash cards use the raw asset id, and other
        // cash cards use the store icon folder, with the cheat id mapped to the cash-pile icon.
        foreach (KeyValuePair<string, VirtualGood> currency in GSConfiguration.mCatalog.virtualGoods)
        {
            //Find the tags and spwan the prefab in correct table Gold or cash boxes
            if (currency.Value.tags.Contains(VirtualGood.VGoodTags.catCash) && currency.Value.tags.Contains(VirtualGood.VGoodTags.catVideo))
            {
                int count = GetCardCount(currency.Value, ref vipPoint);
                UICard card = InstantiateCard(currency.Value.imgAssetId, count, null, null, this._CashTable, UICard.CardName.CURRENCY, currency.Value._id);
                card.SetSpriteCoin("Cash_Single", false);
            }
            else if (currency.Value.tags.Contains(VirtualGood.VGoodTags.catCash))
            {
                int count = GetCardCount(currency.Value, ref vipPoint);
                string assetId = "storeicons/" + currency.Value.imgAssetId;
                if (currency.Value.imgAssetId == "cheatSoftCurrency")
                {
                    assetId = "storeicons/Pile-of-Cash";
                }
                UICard card = InstantiateCard(assetId, count, null, null, this._CashTable, UICard.CardName.CURRENCY, currency.Value._id, false, currency.Value.flagText);
                card.SetSpriteCoin("Cash_Single", false);
            }
        }

        Reposition();

    }
    /// <summary>
    /// Populates the deals.
    /// </summary>
    public void PopuplateDeals()
    {
        //If Spawning in Deals then do only if not already spawned before
        if (!mIsDealPopulated)
        {
            //Populate the cards
            UICard.mDeals = mRotatingDeals;
            // Only deals with a non-empty item get a card, and the item string doubles as the card
            // id, so two deals with the same item map to one card.
            for (int i = 0; i < mRotatingDeals.Count; i++)
            {
                if (!string.IsNullOrEmpty(mRotatingDeals[i].item))
                    InstantiateCard(mRotatingDeals[i].item,1, null, null, this._DealsGrid, UICard.CardName.STOREDEALS, mRotatingDeals[i].item, true);
            }
            // At this point the deals are populated
            mIsDealPopulated = true;
            Reposition();
        }
    }

    /// <summary>
    /// Lays out the inner grids and tables before the parent table, so the parent measures its
    /// children after they are arranged, then clears the flag.
    /// </summary>
    private void Reposition()
    {
        if (mBoolRepositionRequired)
        {
            _DealsGrid.Reposition();
            _DealsTable.Reposition();
            _GoldTable.Reposition();
            _CashTable.Reposition();
            _ParentTable.Reposition();
            mBoolRepositionRequired = false;
        }
    }

    /// <summary>
    /// Populates the offer.
    /// </summary>
    private void PopulateOffer()
    {
        // With no offer data at all, every offer popup and the starter-pack block are hidden and
        // the table is laid out again.
        if (UserData.pPlayer.offers == null)
        {
            DisableSpecialOffer();
            _StarterPackOffer.transform.parent.gameObject.SetActive(false);
            _ParentTable.Reposition();
            return;
        }
        // The list is rebuilt from scratch on every pass, so offers that are gone or expired drop
        // out.
        mActiveOfferList.Clear();
        mActiveStarterPackOffer = null;
        foreach (string keyValue in UserData.pPlayer.offers.Keys)
        {
            Offer offer = UserData.pPlayer.offers[keyValue];
            if (offer.offerStatus.expires != null)
            {
                // Seconds left, measured against the server epoch. For example, expires 1000 with
                // server time 1200 gives -200, and the offer is skipped.
                long expiry = (long)offer.offerStatus.expires - ServerTime.pEpochTime;
                // Only active offers that are not instant are shown.
                if (offer.offerStatus.status == Offer.Status.active && offer.type != Offer.Types.instant)
                {
                    if (expiry <= 0)
                    {
                        continue;
                    }
                    // Every active playerTimer offer takes the starter-pack slot instead of the
                    // list; if there are several, the last one enumerated wins.
                    if (!mActiveOfferList.Contains(keyValue) && offer.type != Offer.Types.playerTimer)
                    {
                        mActiveOfferList.Add(keyValue);
                    }
                    else
                    {
                        mActiveStarterPackOffer = keyValue;
                    }
                }
            }
        }

        // Popups are built when there is at least one timed offer or a starter pack; otherwise
        // everything is hidden.
        if (mActiveOfferList.Count > 0 || !string.IsNullOrEmpty(mActiveStarterPackOffer))
        {
            PopulateOfferTemplates();
        }
        else
        {
            DisableSpecialOffer();
            _StarterPackOffer.transform.parent.gameObject.SetActive(false);
            _ParentTable.Reposition();
        }
     
    }

    /// <summary>
    /// Ignores failed purchases. On success it plays a particle burst for each currency the offer
    /// grants, starting at the offer button, then removes the offer after the particles' lifetime.
    /// </summary>
    private void OnOfferPurchase(string id, bool isPurchased)
    {
        if (!isPurchased)
        {
            return;
        }
        UserData.pInstance.UpdateCurrencyWithAnimation(1);
        VirtualGood vGood = GSConfiguration.mCatalog.virtualGoods[id];
        if (vGood.rewards.currencies != null)
        {
            Vector3 localPos = Vector3.zero;

            Transform parent = _OfferButtonTransform.parent;
            // Setting Transform.parent keeps the world position, so after the move localPosition
            // is the button's position in the store's space; the original parent is restored at
            // once.
            _OfferButtonTransform.parent = transform;
            localPos = _OfferButtonTransform.localPosition;
            _OfferButtonTransform.parent = parent;

            foreach (Currencies type in vGood.rewards.currencies.Keys)
            {
                if (type == Currencies.hardCurrency)
                {
                    _GoldPartilce.transform.localPosition = localPos;
                    _GoldPartilce.Play();
                }
                else if (type == Currencies.softCurrency)
                {
                    _CashParticle.transform.localPosition = localPos;
                    _CashParticle.Play();
                }
            }
        }

        mRemoveOfferId = id;
        // The gold effect's lifetime is used as the delay even when only cash particles play.
        float delay = _GoldPartilce.GetComponent<ParticleSystem>().main.startLifetime.constant;
        UserData.pInstance.UpdateCurrencyWithAnimation(delay);
        // Invoke looks the method up by name, so renaming TableReposition would stop it from
        // running without any compile error.
        Invoke("TableReposition", delay);

    }

    /// <summary>
    /// Removes the bought popup and rebuilds the offers. It also sets a flag so that the next
    /// Initialize opens on gold. If no offers are left at all, it scrolls to the deals when there
    /// are any, otherwise to the bags.
    /// </summary>
    private void TableReposition()
    {
        RemoveOfferById(mRemoveOfferId);

        PopulateOffer();
        mIsOfferDisabledAfterPurchased = true;
        if (mActiveOfferList.Count <= 0 && string.IsNullOrEmpty(mActiveStarterPackOffer))
        {
            if (mRotatingDeals != null && mRotatingDeals.Count > 0)
            {
                OnTabChange(StoreType.ROTATINGDEALS);
            }
            else
            {
                OnTabChange(StoreType.GACHA);
            }
        }
    }

    /// <summary>
    /// Instantiates the card.
    /// </summary>
    /// <returns>The card.</returns>
    /// <param name="assetId">Asset identifier.</param>
    /// <param name="noOfItem">No of item.</param>
    /// <param name="cardLevel">Card level.</param>
    /// <param name="progressValue">Progress value.</param>
    /// <param name="TableName">Table name.</param>
    /// <param name="type">Type.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="isRotatingItem">If set to <c>true</c> is rotating item.</param>
    UICard InstantiateCard(string assetId, int? noOfItem, int? cardLevel, int? progressValue, UIGrid TableName, UICard.CardName type, string id, bool isRotatingItem = false, string discount="")
    {
            // At most one card exists per id: the first call clones the prefab into the given
            // grid, and later calls reuse the stored card, so the grid is only used on creation.
            UICard card = null;
            if (!mIdCardDictionary.ContainsKey(id))
            {
                card = Instantiate<UICard>(_CardPrefab, TableName.transform);
                card.Init(type);
                mIdCardDictionary.Add(id, card);
                // Deal cards are also kept in mDealCards, in creation order, so that
                // SetCardDetails can refresh them and OnFacebookLinkedWithGamesparks can destroy
                // them.
                card.pIsDeal = isRotatingItem;
                if (isRotatingItem)
                {
                    if (mDealCards == null)
                    {
                        mDealCards = new List<UICard>();
                    }
                    mDealCards.Add(card);
                }
                // A new card changes the grid contents, so the next Reposition call must run.
                mBoolRepositionRequired = true;
            }
            else
            {
                card = (UICard)mIdCardDictionary[id];
            }

        // Contents are refreshed on every call, so a reused card shows the latest asset and count.
        card.SetItemsInCard(assetId, noOfItem, cardLevel, progressValue, id, true); 

        // If anything found , Update Discount & deduce Discounted Price
        Dictionary<string, CGSpecialOffer> cgSpecialOfferList = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(id);
        // A discount is applied only when the analytics engine returns an entry under the fixed
        // key for this id.
        if (cgSpecialOfferList.ContainsKey("CGGameOfWhales"))
        {
            SetOfferDiscount(cgSpecialOfferList["CGGameOfWhales"], card);
        }
        return card;
    }

    /// <summary>
    /// Reply handler for UpdateSpecialOffer; the result is not acted on.
    /// </summary>
    private void OnSpecialOfferUpdated(bool success)
    {

    }

    /// <summary>
    /// Sets the gacha.
    /// </summary>
    private void PopulateGacha()
    {
        // Gathers every catalog good tagged as a bag, sorts them, and builds one card each; the
        // ball name comes from the gacha table under the same id, which must exist there.
        List< VirtualGood> list = new List<VirtualGood>();
        foreach (string key in GSConfiguration.mCatalog.virtualGoods.Keys)
        {
                VirtualGood gachaItem = GSConfiguration.mCatalog.virtualGoods[key];
                if (gachaItem.tags.Contains(VirtualGood.VGoodTags.catBags))
                {
                    list.Add(gachaItem);
                }
        }
        list.Sort(new GachaVirtualGoodComparer());

        foreach(VirtualGood gachaItem in list)
        {
            UICard card = InstantiateCard(gachaItem.imgAssetId, 1, null, null, this._GachaTable, UICard.CardName.STOREGACHA, gachaItem._id);
            // Bag cards hide the item count and show the ball name instead.
            card._LabelNoOfCards.gameObject.SetActive(false);
            card._LblBallName.gameObject.SetActive(true);
            card._LblBallName.text = GSConfiguration.mCatalog.gacha[gachaItem._id].name;
        }
        _GachaTable.Reposition();
        _ParentTable.Reposition();
    }

    public class GachaVirtualGoodComparer : IComparer<VirtualGood>
    {
        public GachaVirtualGoodComparer()
        {
                
        }

        /// <summary>
        /// When both goods are not in-app purchases, they are ordered by their first currency cost,
        /// so costs 50 and 100 give -1. Equal costs, and any pair with an in-app item, give 1.
        /// </summary>
        public int Compare(VirtualGood v1, VirtualGood v2)
        {
            if (v1.IsIAPItem == false && v2.IsIAPItem == false)
            {
                if (v1.currencyCosts.Values.First() < v2.currencyCosts.Values.First())
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            return 1;
        }

    }

    private void Initialize()
    {
        // SetTime either starts a server fetch, when no time is left, or works out the time left
        // from the stored start time.
        SetTime();
        
        if (mTimeRemaining > 0)
        {
            // With time left, the deals are rebuilt from the player's saved data; new cards are
            // made only on the first pass, otherwise the existing cards are refreshed.
            mRotatingDeals = UserData.pPlayer.rotatingDeals.Values.ToList();
            UICard.mDeals = mRotatingDeals;
            if (!mIsDealPopulated)
            {
                PopuplateDeals();
            }
            else
            {
                SetCardDetails();
            }
        }

        PopulateOffer();

        if(GSConfiguration.mCatalog.virtualGoods!= null)
        {
            PopulateGacha();
            //Populate the currency data
            PopulateHardCurrency();
            PopulateSoftCurrency();
        }
        // After a purchase emptied the offers, this open of the store goes to the gold section.
        if (mIsOfferDisabledAfterPurchased)
        {
            mIsOfferDisabledAfterPurchased = false;
            mCurrentStoreType = StoreType.HARDCURRENCY;
        }
        // One-shot handler: OnTableReposition scrolls to the chosen section after this layout and
        // then detaches itself.
        _ParentTable.onReposition = OnTableReposition;
        _ParentTable.Reposition();
        if (mCurrentStoreType == StoreType.NONE)
        {
            // With no section requested, the store opens on the starter pack if its popup is
            // active, otherwise on cash.
            mCurrentStoreType = _StarterPackOffer.gameObject.activeSelf ? StoreType.SPECIALOFFER : StoreType.SOFTCURRENCY;
        }
        CheckIfAnyOfferForSpecialPacks();
    }


    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update()
    {
        base.Update();
        mCurrentTime += Time.deltaTime;

        // Roughly once per second, the count drops by one plus the current frame time. For
        // example, 60 becomes about 58.98 at 60 frames per second.
        if (mCurrentTime > 1.0f)
        {
            mCurrentTime = 0;
            mTimeRemaining -= Time.deltaTime;
            mTimeRemaining--;
        }
        // At zero or below, SetTime runs in place of the label update.
        if (mTimeRemaining <= 0)
        {
            SetTime();
        }
        else
        {
            _TimerText.text = TimeUtilities.GetTimerStringShort((int)mTimeRemaining);
        }
    }

    private void LateUpdate()
    {
        // While the main menu's start or end screen is the store, the deals and parent tables are
        // laid out every frame.
        if(GuiSingleton<UiMainMenu>.Instance.pEndScreenType == UiMainMenu.MainScreenType.STORE || GuiSingleton<UiMainMenu>.Instance.pStartScreenType == UiMainMenu.MainScreenType.STORE)
        {
            _DealsGrid.Reposition();
            _DealsTable.Reposition();
            _ParentTable.Reposition();
        }
    }

    /// <summary>
    /// Called when [deals recieved].
    /// </summary>
    /// <param name="time">Time.</param>
    /// <param name="deals">Deals.</param>
    void OnDealsRecieved(long time, List<BRADADEX.WebService.GSRotatingDeal.RotatingDeal> deals)
    {
        // A null reply is ignored. Otherwise the start time is saved and the timer is reset to the
        // full period; with a refresh value of 30 minutes that is 1800 seconds.
        if (deals != null)
        {
            mRotatingDeals = deals;
            UserData.pPlayer.currentRotatingDealStartTime = time;
            mTimeRemaining = (int)(mEndTime*60);
            if (!mIsDealPopulated)
            {
                PopuplateDeals();
            }
            else
            {
                SetCardDetails();
            }
        }
    }

    /// <summary>
    /// Sets the card details.(New DEALS)
    /// </summary>
    private void SetCardDetails()
    {
        // Pairs card i with deal i in creation order and refreshes each card's contents without
        // creating new ones.
        for (int i = 0; i < mDealCards.Count; i++)
        {
            mDealCards[i].SetItemsInCard(mRotatingDeals[i].item, 1, null, null, mRotatingDeals[i].item, true);
        }
        Reposition();
    }

    /// <summary>
    /// Sets the time.
    /// </summary>
    private void SetTime()
    {
        // The refresh period is in minutes; float.Parse throws if the catalog value is not a
        // number.
        mEndTime = float.Parse(GSConfiguration.mCatalog.common["rotatingDealsRefresh"].attribute);

        if (mTimeRemaining <= 0)
        {
            if (mRotatingDeals != null)
            {
                mRotatingDeals = null;
            }
            // Drops the old deals and asks the server for new ones; OnDealsRecieved fills them in.
            BRADADEX.WebService.GSRotatingDeal.GetDeals(OnDealsRecieved);
        }
        else
        {
            // The start time is stored in milliseconds, so it is divided by 1000. Time left is the
            // period minus the time elapsed: a 30 minute period with 600 seconds gone gives 1200.
            DateTime time = TimeUtilities.GetEpoch2DateTime(UserData.pPlayer.currentRotatingDealStartTime/1000);
            mTimeRemaining = (int)(mEndTime *60 - (ServerTime.pCurrentTime - time).TotalSeconds);
        }
    }

    void OnTableReposition()
    {
        // Scrolls to the chosen section, then resets the table's x and z to zero, keeping y.
        OnTabChange(this.mCurrentStoreType);
        _ParentTable.transform.localPosition = new Vector3(0, _ParentTable.transform.localPosition.y, 0);
        _ParentTable.onReposition = null;
    }

    /// <summary>
    /// Ons the tab change.
    /// </summary>
    /// <param name="storeType">Store type.</param>
    void OnTabChange(StoreType storeType)
    {
        // No scroll is started while the user is dragging; store types with no anchor are ignored.
        if (!_ScrollView.isDragging)
        {
            if (storeType == StoreType.SPECIALOFFER)
            {
                StartSpringPanelEffect(_SpecialOfferTransform);
            }
            else if (storeType == StoreType.ROTATINGDEALS)
            {
                StartSpringPanelEffect(_RotatingDeals);
            }
            else if (storeType == StoreType.GACHA)
            {
                StartSpringPanelEffect(_GachaTransform);
            }
            else if (storeType == StoreType.HARDCURRENCY)
            {
                StartSpringPanelEffect(_GoldTransform);
            }
            else if (storeType == StoreType.SOFTCURRENCY)
            {
                StartSpringPanelEffect(_CashTransform);
            }
            else if(storeType == StoreType.ENERGY)
            {
                StartSpringPanelEffect(_EnergyTransform);
            }
        }
    }

    private void StartSpringPanelEffect(Transform _transform)
    {
        // Computes the scroll needed to bring the anchor to the target position, working in the
        // store's space by briefly reparenting the anchor there.
        Transform parent;
        parent = _transform.parent;

        _transform.parent = transform;
        Vector3 localPos = Vector3.zero;
        // For example, a target y of 200, an anchor y of -300 and a scroll view y of 50 give an
        // offset of 500, then 550 once the scroll view's y is added below.
        localPos = (MobileUtilities.IsIPhoneX()) ? mStoreLastPosIphoneX - _transform.localPosition : mStoreLastPos - _transform.localPosition;

        // If the anchor is already at the target height, no spring starts; x is zeroed so that the
        // view only scrolls vertically.
        if (localPos.y != 0)
        {
            localPos += Vector3.up * _ScrollView.transform.localPosition.y;
            localPos.x = 0;

            SpringPanel.Begin(_ScrollView.gameObject, localPos, 15.0f);
        }

        _transform.parent = parent;
    }

    #region Interface

    /// <summary>
    /// Loads the store with type, called from UIshop which need to show a particular store window
    /// </summary>
    /// <param name="storeType">Store type.</param>
    public void LoadStoreWithType(StoreType storeType)
    {
        // Makes sure the deal card list exists before Initialize refreshes the deals.
        if (mDealCards == null)
        {
            mDealCards = new List<UICard>();
        }
        mCurrentStoreType = storeType;
        if (!gameObject.activeSelf)
        {
           // The store object is made active again if Start or a caller turned it off.
           Show(true);
        }
        CGSurveyManager.InitializePlacement(typeof(CGTapResearch).ToString());
        Initialize();
    }

    /// <summary>
    /// Gets the card count.
    /// </summary>
    /// <returns>The card count.</returns>
    /// <param name="items">Items.</param>
    /// <param name="vipPoint">Vip point.</param>
    private int GetCardCount(VirtualGood items, ref int vipPoint)
    {
        // Returns 1 when the good has no rewards. Otherwise the shown amount comes from hard or
        // soft currency, then unbounded energy, then energy, with each later one overriding the
        // last. It returns -1 if none is set, and VIP points go out through vipPoint.
        if (items == null || items.rewards == null)
        {
            return 1;
        }
        var dict = items.rewards.currencies;
        int soft = -1;
        int hard = -1;
        int deducedHardCurrency = -1;
       
        
        if (dict != null)
        {
            foreach (var currency in dict.Keys)
            {
                if (currency == Currencies.hardCurrency)
                {
                    hard = dict[currency];
                    deducedHardCurrency = hard;
                }
                else if (currency == Currencies.softCurrency)
                {
                    soft = dict[currency];
                    // If a good grants both hard and soft currency, the amount is whichever the
                    // dictionary yields last.
                    deducedHardCurrency = soft;
                }
                else if (currency == Currencies.vipPoints)
                {
                    vipPoint = dict[currency];
                }
            }
        }

        // This condtion will chck for unbounded energy, if it has a value that wll get assigned to value
        if (items.rewards.unboundedEnergy != null)
        {
            deducedHardCurrency = (int)items.rewards.unboundedEnergy;
        }
        // This condtion will check for energy if it has value, it will get retrived.

        if (items.rewards.energy != null)
        {
            // Energy takes priority, so rewards of 100 hard currency and 5 energy give 5.
            deducedHardCurrency = (int)items.rewards.energy;
        }

        return deducedHardCurrency;
    }

    /// <summary>
    /// Shows the currency animation.
    /// </summary>
    /// <param name="cardId">Card identifier.</param>
    public void ShowCurrencyAnimation(string cardId)
    {
        // Both lookups throw if the id is missing from the catalog or has no card.
        VirtualGood vGood = GSConfiguration.mCatalog.virtualGoods[cardId];
        UICard card = mIdCardDictionary[cardId];
        
        Transform parent = card.transform.parent;
        card.transform.parent = transform;

        if (vGood.tags.Contains(VirtualGood.VGoodTags.catGold))
        {
            // The particles start 85 units below the card's centre, measured in the store's space
            // while the card is briefly reparented.
            _GoldPartilce.transform.localPosition = card.transform.localPosition - Vector3.up * 85;
            _GoldPartilce.Play();
        }
        else if (vGood.tags.Contains(VirtualGood.VGoodTags.catCash))
        {
            _CashParticle.transform.localPosition = card.transform.localPosition - Vector3.up * 85;
            _CashParticle.Play();
        }
        card.transform.parent = parent;
        // The counter animates for the gold effect's lifetime whichever effect played.
        UserData.pInstance.UpdateCurrencyWithAnimation(_GoldPartilce.GetComponent<ParticleSystem>().main.startLifetime.constant);
    }

    /// <summary>
    /// Temparorily disable the existing offer let go of it 
    /// </summary>
    private void DisableSpecialOffer()
    {
        // Hides and unsubscribes every popup. The cloned popups stay in the scene, inactive, and
        // new ones are cloned on the next build.
        _StarterPackOffer.transform.parent.gameObject.SetActive(false);

        _StarterPackOffer.OnOfferPurchase -= OnOfferPurchase;
        for (int i = 0; i < _SpecialOffers.Count; i++)
        {
            _SpecialOffers[i].gameObject.SetActive(false);
            _SpecialOffers[i].OnOfferPurchase -= OnOfferPurchase;
        }
        _SpecialOffers.Clear();
    }

    /// <summary>
    /// Remove the offer and set it inactive.
    /// </summary>
    /// <param name="id">Identifier.</param>
    private void RemoveOfferById(string id)
    {
        // The starter pack is matched first; otherwise each special popup whose current offer has
        // this id is hidden, unsubscribed and removed from the list.
        if (id.Equals(mActiveStarterPackOffer))
        {
            _StarterPackOffer.gameObject.SetActive(false);
            mActiveStarterPackOffer = null;
        } else
        {
            for (int i = 0; i < _SpecialOffers.Count; i++)
            {
                if (_SpecialOffers[i].pCurrentOffer._id.Equals(id))
                {
                    _SpecialOffers[i].gameObject.SetActive(false);
                    mActiveOfferList.Remove(id);
                    _SpecialOffers[i].OnOfferPurchase -= OnOfferPurchase;
                }
            }
        }
        mRemoveOfferId = string.Empty;
    }

    /// <summary>
    /// Populates the offer templates.
    /// </summary>
    private void PopulateOfferTemplates()
    {
        //Initilize another offers
        if (!string.IsNullOrEmpty(mActiveStarterPackOffer) && _StarterPackOffer != null)
        {
            // The starter pack is set up from the player's offer data and shown, and the
            // special-offer anchor is moved under it.
            _StarterPackOffer.Init(UserData.pPlayer.offers[mActiveStarterPackOffer], false);
            _StarterPackOffer.transform.parent.gameObject.SetActive(true);

            //Add the offer as child to spring panel so based on animation it will move the table to the dragpanel's offset
            UpdateOfferSpringPos(_StarterPackOffer.transform);

            // Subscribed here each time the starter pack is set up.
            _StarterPackOffer.OnOfferPurchase += OnOfferPurchase;
        }

        if (mActiveOfferList.Count > 0)
        {
           
            for (int i = 0; i < mActiveOfferList.Count; i++)
            {
                Offerpopup offer;
                // A new popup is cloned only when the index passes the popups already made. The
                // first clone takes the spring anchor when there is no starter pack.
                if (_SpecialOffers.Count <= i)
                {
                    offer = Utilities.Instantiate<Offerpopup>(_SpecialOffer.gameObject, "SpecialOffer" + i, _ParentTable.transform);
                    _SpecialOffers.Add(offer);
                    if (string.IsNullOrEmpty(mActiveStarterPackOffer) && i == 0)
                    {
                        UpdateOfferSpringPos(offer.transform);
                    }
                }
                else
                {
                    offer = _SpecialOffers[i];
                }
                offer.Init(UserData.pPlayer.offers[mActiveOfferList[i]], false);
                // Removing the handler before adding it keeps one subscription per popup, even
                // though popups are reused across passes.
                offer.OnOfferPurchase -= OnOfferPurchase;
                offer.OnOfferPurchase += OnOfferPurchase;
                offer.gameObject.SetActive(true);
                // Places the popups after the table's first child, in list order.
                offer.transform.SetSiblingIndex(1 + i);
            }
        }
        // Popups past the end of a shorter list would still show the offers they held.
        for (int i = mActiveOfferList.Count; i < _SpecialOffers.Count; i++)
        {
            // Hidden rather than destroyed, so a later, longer list can reuse them.
            _SpecialOffers[i].gameObject.SetActive(false);
        }

        // Deferred layout, so that popups activated in this pass are measured.
        _ParentTable.DelayedReposition(null);
    }
    /// <summary>
    /// Updates the offer spring position.
    /// </summary>
    /// <param name="parent">Parent.</param>
    private void UpdateOfferSpringPos(Transform parent)
    {
        // Moves the special-offer anchor under the given popup while keeping its local offset, so
        // that scrolling to the special-offer section follows that popup.
        Vector3 localPos = _SpecialOfferTransform.localPosition;
        _SpecialOfferTransform.SetParent(parent);
        _SpecialOfferTransform.localPosition = localPos;
    }
    #endregion
}
