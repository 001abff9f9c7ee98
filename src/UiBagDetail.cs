/*
 * Shows the detail panel for one loot bag, either a bag sitting in a slot or a bag sold in the
 * store, and drives its purchase or unlock flow. SetData reads the catalog entry for the bag's
 * gachaId, fills labels, colours and card previews, and subscribes to the bag's slot-state event.
 * SetPurchaseButton switches the action area between the unlock, open and pay-to-finish modes, and
 * Update keeps the timer and its hard-currency price current while the bag unlocks. The purchase,
 * unlock and ad-speedup callbacks update the shared GachaContent and GachaManager state. They then
 * play the out animation through WaitAndHide and HideObject, which hand the reward to the
 * UiBagOpen panel and unsubscribe from the event.
 */
using SelneRa;
using GameSparks.Api.Messages;
using BRADADEX.WebService;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class UiBagDetail : GuiPanel
{
    /// <summary>
    /// Per-rarity colour table; ChangeColorAccordingToRarity picks the entry whose _Rarity equals
    /// _CurrentRarity.
    /// </summary>
    public RarityColorData _BagColorData;

    public UICard _CardPrefab;
   
    public UITexture _TextureBag;

    public UISprite _SpriteFlareGreen;

    public UISprite _SpriteFlareBlue;

    public UISprite _SpriteGlowBagSmall;

    public UISprite _SpriteGlowBagBig;

    public UILabel _labelBagName;

    public UISprite _SpriteBottomGlow;
    
    public UISprite _SpriteBackground;

    public UISprite _SpriteGlowStrip;

    public UISprite _LineGlow;

    public UILabel _LabelBagName;

    public UILabel _labelCash;

    public UILabel _LabelCards;

    public UILabel _LabelGuranteeBall;

    public UISprite _SpriteGuranteeCardRare;

    public UILabel _LabelGuranteeCardRare;

    public UISprite _SpriteGuranteeCardEpic;

    public UILabel _LabelGuranteeCardEpic;

    public UILabel _LabelPurchase;

    public UILabel _LabelTimer;

    public UISprite _SpriteGoldPurchase;

    public UILabel _LabelPurchaseStaticText;

    public UILabel _LabelUnlock;

    public GameObject _PurchaseTableGo;

    public UILabel _LabelPurchaseText;

    public UILabel _PriceBeforeDiscount;

    public CGWidget _OfferQuantity;

    public UIGrid _GridFeaturedItem;

    public UIPanel _PanelFeaturedItem;

    public ProFlare _ProFlare;

    public UIButton _ButtonPurchase;

    public UITexture _GuranteeBallPrefab;

    public UIGrid _GridGurantee;

    public UITexture _Arena;

    public UILabel _LabelTier;

    /// <summary>
    /// Rewarded-video button that speeds up an unlocking bag; its visibility depends on tutorial
    /// state, slot info and the ads already watched.
    /// </summary>
    [SerializeField]
    CGWidget mAdButton;

    /// <summary>
    /// One arrow per bag slot, indexed by the number taken from the slot id in SetData; WaitAndHide
    /// turns all of them off again.
    /// </summary>
    [SerializeField]
    GameObject[] arrows;

    [SerializeField]
    UILabel labelVideoAd;

    [SerializeField]
    GameObject closeButton;

    /// <summary>
    /// Enabled only for slotted bags, while closeButton is shown only for bags without a slot id.
    /// </summary>
    [SerializeField]
    UIButton outerAreaClose;

    /// <summary>
    /// Set in SetData by parsing the catalog rarity string, then used to choose the colour set.
    /// </summary>
    public Rarity _CurrentRarity;

    public bool _Debug = false;

    bool mPurchase;

    /// <summary>
    /// Panel that plays the reveal after a pull; it is shown in WaitAndHide only when a reward
    /// exists, otherwise it may be destroyed.
    /// </summary>
    UiBagOpen mBagOpen;

    Gacha mCurrentGacha;

    GachaContent mCurrentGachaContent;

    public GameObject _ProFlareObj;

    /// <summary>
    /// Remaining time from before an ad speedup, in the same units as timeRemaining; Update shows
    /// it shrinking until it falls below the real value.
    /// </summary>
    double mFastTimeIllusion;

    /// <summary>
    /// Runs every frame for slotted bags only (store bags and an unset bag return early), hiding
    /// the timer once the bag is ready and refreshing the timer and price while it unlocks.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (mCurrentGachaContent == null)
        {
            return;
        }
        if (mCurrentGachaContent.IsStoreGacha)
        {
            return;
        }
        // Guarded by activeSelf so SetActive is not called again on every frame once the timer is
        // hidden.
        if (mCurrentGachaContent.bagSlotState == BagSlotState.ReadyToOpen && _LabelTimer.gameObject.activeSelf)
        {
            _LabelTimer.gameObject.SetActive(false);
        }
        if (mCurrentGachaContent.bagSlotState == BagSlotState.Unlocking)
        {
            if ((int)mCurrentGachaContent.timeRemaining > 0)
            {
                double time;
                // After a speedup the label keeps decaying from the old time instead of jumping;
                // for example an old 600 and a new 300 shows 600, 594, 588.06 and so on, about 69
                // frames until it drops below 300 and the real value takes over.
                if (mFastTimeIllusion > mCurrentGachaContent.timeRemaining)
                {
                    time = mFastTimeIllusion;
                    mFastTimeIllusion *= 0.99f;
                }
                else
                {
                    time = mCurrentGachaContent.timeRemaining;
                }

                _LabelTimer.text = TimeUtilities.GetTimerStringShort((int)time);
                _LabelTimer.gameObject.SetActive(true);
                // Price is minutes left rounded up after scaling by the catalog's per-minute rate;
                // for example 150 s at a rate of 2 gives 2.5 × 2 = 5, and 130 s at a rate of 1
                // gives 2.17, shown as 3.
                _LabelPurchase.text = Mathf.CeilToInt((float)(time / 60.0) * float.Parse(GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)).ToString();
            }
            else
            {
                _LabelTimer.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Slot-state event handler subscribed in SetData; Empty is ignored because the bag has just
    /// been pulled and the panel is on its way out.
    /// </summary>
    void OnBagSlotStateChanged(BagSlotState state)
    {
        if (state == BagSlotState.Empty)
        {
            return;
        }
        SetPurchaseButton();
        // The ad button is shown only while Unlocking, and only after the explore tutorial and
        // when slot info exists and the ad count is within maxAds.
        if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") && mCurrentGachaContent.slotContentInfo != null && mCurrentGachaContent.slotContentInfo.currentAdsCount <= mCurrentGacha.maxAds)
        {
            mAdButton.gameObject.SetActive(state == BagSlotState.Unlocking);
        }
    }

    /// <summary>
    /// Expects _BagColorData._ColorData to hold an entry for the current rarity, because every
    /// field of the found entry is read without a check.
    /// </summary>
    void ChangeColorAccordingToRarity()
    {
        Rarity rarity = _CurrentRarity;
        RareColorData colorData = _BagColorData._ColorData.Find(x => x._Rarity == rarity);

        _SpriteFlareGreen.color = colorData._ColorFlareGreen;
        _SpriteFlareBlue.color = colorData._ColorFlareBlue;
        _SpriteGlowBagBig.color = colorData._ColorBagBigGlow;
        _SpriteGlowBagSmall.color = colorData._ColorBagGlow;
        _LineGlow.color = colorData._ColorLineGlow;
        _SpriteBackground.gradientBottom = colorData._ColorBackgroundBottom;
        _SpriteBackground.gradientTop = colorData._ColorBackgroundTop;
        _ProFlare.GlobalTintColor = colorData._ColorProFlare;
        _SpriteBottomGlow.color = colorData._ColorBottomGlow;
    }

    /// <summary>
    /// Fills the panel for one bag and starts its in animation; it has to run before any click
    /// handler, since those read mCurrentGachaContent and mCurrentGacha without null checks.
    /// </summary>
    public void SetData(GachaContent gachaContent, UiBagOpen bagOpen)
    {
        // A gachaId missing from the catalog leaves the panel untouched, with no subscription and
        // no data.
        if (!GSConfiguration.mCatalog.gacha.ContainsKey(gachaContent.gachaId))
            return;

        mCurrentGachaContent = gachaContent;
        // This subscription is removed in OnClickStore and HideObject, the two ways the panel
        // closes.
        mCurrentGachaContent.OnBagSlotStateChange += OnBagSlotStateChanged;

        mCurrentGacha = GSConfiguration.mCatalog.gacha[gachaContent.gachaId];
        mBagOpen = bagOpen;

        if (!string.IsNullOrEmpty(gachaContent.slotId))
        {
            int bagNo = 0;
            // Takes the first run of digits in the slot id, so "slot2" lights arrows[2]; with no
            // digits TryParse fails, bagNo stays 0 and arrows[0] lights.
            int.TryParse(Regex.Match(gachaContent.slotId, @"\d+").Value, out bagNo);
            if (arrows != null && arrows.Length > bagNo)
            {
                arrows[bagNo].SetActive(true);
            }
        }

        closeButton.SetActive(string.IsNullOrEmpty(gachaContent.slotId));
        outerAreaClose.enabled = !string.IsNullOrEmpty(gachaContent.slotId);
        VirtualGood mVirtualGood = null;

        if (GSConfiguration.pVirtualGoods != null && GSConfiguration.pVirtualGoods.ContainsKey(mCurrentGacha._id))
        {
            mVirtualGood = GSConfiguration.pVirtualGoods[mCurrentGacha._id];
        }

        if (mCurrentGacha != null)
            ResourceManager.Load(mCurrentGacha.imageAssetId, HandleOnTextureLoaded);

        _LabelBagName.text = Localization.Get(mCurrentGacha._id);
        // Enum.Parse throws if the catalog rarity string matches no Rarity name.
        _CurrentRarity = (Rarity)System.Enum.Parse(typeof(Rarity), mCurrentGacha.rarity);
        ChangeColorAccordingToRarity();
        labelVideoAd.text = string.Format(Localization.Get("mins"), mCurrentGacha.cooldownTime);
        SetGurantees();
        // The ad button is hidden before the tutorial ends, without slot info, for a locked bag or
        // once currentAdsCount has reached maxAds.
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") ||
            mCurrentGachaContent.slotContentInfo == null || mCurrentGachaContent.isLocked ||
            (mCurrentGachaContent.slotContentInfo != null && mCurrentGachaContent.slotContentInfo.currentAdsCount >= mCurrentGacha.maxAds))
        {
            if (mAdButton != null)
                mAdButton.gameObject.SetActive(false);
        }

        if (mCurrentGachaContent.IsStoreGacha)
        {
            if (mAdButton != null)
                mAdButton.gameObject.SetActive(false);
        }

        int currentArena = 0;
        // arenaTier is one-based and Stage is zero-based; a tier of 0 or less clamps to 0, which
        // also zeroes the arena bonus below.
        currentArena = (UserData.pPlayer.arenaTier - 1);
        currentArena = currentArena >= 0 ? currentArena : 0;
        string name = ((Stage)currentArena).ToString();
        string iconPath = "stadiumtiericons/" + name;
        _LabelTier.text = Localization.Get(((Stage)currentArena).ToString());
        ResourceManager.Load(iconPath, OnArenaIconLoaded);

        // Rewards scale with arena index; for example softCurrency [100, 200], scMultiplier 10 and
        // arenaTier 3 give index 2 and "120 - 220", while equal bounds show a single number.
        if (mCurrentGacha.softCurrency[0] != mCurrentGacha.softCurrency[1])
            _labelCash.text = Mathf.FloorToInt(mCurrentGacha.softCurrency[0] + (currentArena * (float)mCurrentGacha.scMultiplier)).ToString() + " - " + Mathf.FloorToInt(mCurrentGacha.softCurrency[1] + (currentArena * (float)mCurrentGacha.scMultiplier)).ToString();
        else
            _labelCash.text = Mathf.FloorToInt(mCurrentGacha.softCurrency[0] + (currentArena * (float)mCurrentGacha.scMultiplier)).ToString();

        // Card count uses the same arena scaling; for example totalCards 10, cardMultiplier 1.5
        // and index 2 give floor(13) = 13.
        _LabelCards.text = Mathf.FloorToInt(mCurrentGacha.totalCards + (currentArena * (float)mCurrentGacha.cardMultiplier)).ToString();

        // The virtual good is passed only here, so the store price and any offer labels are set
        // once; later calls from the state event take the null default.
        SetPurchaseButton(mVirtualGood);
        if (mCurrentGacha.chaseItems != null)
        {
            int count = 0;
            foreach (var item in mCurrentGacha.chaseItems)
            {
                // Empty entries are skipped without advancing count, so the previews fill grid
                // children 0, 1, 2 in order.
                if (item == string.Empty)
                {
                    continue;
                }
                // The preview quantity is random from 1 to 4, because Random.Range with int bounds
                // excludes the upper one.
                InstantiateCard(item, Random.Range(1, 5), null, null, count);
                count++;
            }
        }

        Show(false);
        if (mCurrentGacha.chaseItems != null)
        {
            // A chase list holding only one empty entry selects the no-item animation; a null list
            // triggers none.
            if (mCurrentGacha.chaseItems.Count == 1 && string.IsNullOrEmpty(mCurrentGacha.chaseItems[0]))
            {
                _Animator.SetTrigger("InNoItem");
            }
            else
            {
                _Animator.SetTrigger("In");
            }
        }

        // The button stays disabled until WaitForInAnimation has waited out the animator state.
        _ButtonPurchase.isEnabled = false;
        StartCoroutine(WaitForInAnimation());

        // Keeps the flare 10000 units off to the side until WaitForProflare, called by name 0.1 s
        // later, brings it back; renaming that method breaks the Invoke string.
        _ProFlareObj.transform.localPosition = Vector3.right * 10000;
        Invoke("WaitForProflare", 0.1f);
    }

    /// <summary>
    /// Waits for the length of the animator state current on the frame the coroutine starts, then
    /// enables purchasing only if the explore tutorial is complete.
    /// </summary>
    IEnumerator WaitForInAnimation()
    {
        yield return new WaitForSeconds(_Animator.GetCurrentAnimatorStateInfo(0).length);
        if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
        {
            _ButtonPurchase.isEnabled = true;
        }
    }

    /// <summary>
    /// Puts the flare back at its local origin and reinitialises it, so it starts from the restored
    /// position.
    /// </summary>
    void WaitForProflare()
    {
        _ProFlareObj.transform.localPosition = Vector3.zero;
        _ProFlare.ReInitialise();
    }

    /// <summary>
    /// Assigns the loaded stadium tier icon; a failed load or a non-texture asset leaves the
    /// previous texture.
    /// </summary>
    void OnArenaIconLoaded(ResourceEvent resourceEvent, string assetPath, object asset, object userData)
    {
        switch (resourceEvent)
        {
            case ResourceEvent.COMPLETE:
                if (_Arena != null && asset is Texture)
                {
                    _Arena.mainTexture = (Texture)asset;
                }
                break;
            case ResourceEvent.FAIL:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the guaranteed epic and rare counts and one ball per guaranteed drop, counting every
    /// visible guarantee to decide whether the section shows and scrolls.
    /// </summary>
    void SetGurantees()
    {
        int count = 0;
        if (mCurrentGachaContent.slotContentInfo != null)
        {
            if (mCurrentGachaContent.slotContentInfo.numberOfEpicCards == 0)
                _SpriteGuranteeCardEpic.gameObject.SetActive(false);
            else
            {
                _LabelGuranteeCardEpic.text = mCurrentGachaContent.slotContentInfo.numberOfEpicCards.ToString();
                _SpriteGuranteeCardEpic.gameObject.SetActive(true);
                count++;
            }
            if (mCurrentGachaContent.slotContentInfo.numberOfRareCards == 0)
                _SpriteGuranteeCardRare.gameObject.SetActive(false);
            else
            {
                _LabelGuranteeCardRare.text = mCurrentGachaContent.slotContentInfo.numberOfRareCards.ToString();
                _SpriteGuranteeCardRare.gameObject.SetActive(true);
                count++;
            }
        }

        // A drop listed in the slot's ignoreItems or with quantity 0 gets no ball and does not add
        // to count.
        foreach (var item in mCurrentGacha.guarantees)
        {
            if (mCurrentGachaContent.slotContentInfo != null && mCurrentGachaContent.slotContentInfo.ignoreItems != null
                && mCurrentGachaContent.slotContentInfo.ignoreItems.Contains(item.drop))
            {
                continue;
            }
            if (item.quantity == 0)
            {
                continue;
            }
            count++;
            UITexture gurantee = Instantiate(_GuranteeBallPrefab, _GridGurantee.transform);
            gurantee.gameObject.SetActive(true);
            string textureString = null;
            if (GSConfiguration.mCatalog.gameItems.ContainsKey(item.drop))
            {
                textureString = GSConfiguration.mCatalog.gameItems[item.drop].previewImgId;
            }

            // Covers both a drop missing from gameItems and an entry whose previewImgId is null.
            if (textureString == null)
                textureString = "ballicons/ball_01_Rare_021";

            gurantee.GetComponentInChildren<UILabel>().text = item.quantity.ToString();
            // The new ball is passed as user data, so the shared callback knows which texture to
            // fill when loads finish out of order.
            ResourceManager.Load(textureString, HandleOnGuranteeTextureLoaded, gurantee);
        }
        // With no epic, rare or ball guarantees, the grid's parent container is hidden.
        if (count == 0)
        {
            _GridGurantee.transform.parent.gameObject.SetActive(false);
        }

        // Scrolling is enabled only for more than 3 guarantees; the grid is repositioned after the
        // new balls are added.
        _GridGurantee.GetComponent<UIScrollView>().enabled = count > 3;
        _GridGurantee.Reposition();
    }

    /// <summary>
    /// Matches the ball passed to ResourceManager.Load back through inUserData; it ignores failed
    /// or non-texture loads.
    /// </summary>
    void HandleOnGuranteeTextureLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE && inObject is Texture)
        {
            Texture igt = (Texture)inObject;
            if (igt != null)
            {
                ((UITexture)inUserData).mainTexture = igt;
            }
        }
    }
    /// <summary>
    /// Chooses the action area's mode from the bag's state; it is called with a virtual good once
    /// from SetData and without one on each slot-state change.
    /// </summary>
    void SetPurchaseButton(VirtualGood gachaVirtualGood = null)
    {
        if (mCurrentGachaContent == null)
            return;
        if (gachaVirtualGood != null && gachaVirtualGood.currencyCosts != null && gachaVirtualGood.currencyCosts.Count > 0)
        {
            // The first currency cost in the dictionary becomes the displayed price.
            int amount = gachaVirtualGood.currencyCosts.First().Value;

            var eventCodeName = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(mCurrentGacha._id);
            if (eventCodeName != null && eventCodeName.ContainsKey("CGGameOfWhales"))
            {
                // A positive PriceFactor shows the original price, struck through or not, and
                // scales the shown price; for example 50 × 0.8 gives 40.
                if (eventCodeName["CGGameOfWhales"].PriceFactor > 0)
                {
                    _PriceBeforeDiscount.gameObject.SetActive(true);
                    _PriceBeforeDiscount.text = amount.ToString();
                    amount = Mathf.FloorToInt(amount * eventCodeName["CGGameOfWhales"].PriceFactor);
                }
                // CountFactor acts as a bonus percentage; for example 150 gives 1 + floor(1.5) =
                // 2, shown as "x 2".
                if (eventCodeName["CGGameOfWhales"].CountFactor > 1)
                {
                    _OfferQuantity.gameObject.SetActive(true);
                    _OfferQuantity._Label.text = "x " + (1 + Mathf.FloorToInt(eventCodeName["CGGameOfWhales"].CountFactor / 100f));
                }
            }
            else
            {
                _PriceBeforeDiscount.gameObject.SetActive(false);
                _OfferQuantity.gameObject.SetActive(false);
            }
            _LabelPurchase.text = amount.ToString();
        }

        // Store bags end here, so the offer price set above stays on the label; slotted bags fall
        // through and overwrite _LabelPurchase with the time-based cost.
        if (mCurrentGachaContent.IsStoreGacha)
        {
            _LabelUnlock.gameObject.SetActive(false);
            _LabelTimer.gameObject.SetActive(false);
            return;
        }

        // Another bag holds the unlock, so this one can only be opened by paying for its full
        // remaining time.
        if (!mCurrentGachaContent.isThisBagUnLocking)
        {
            if (!_PurchaseTableGo.activeSelf)
            {
                _PurchaseTableGo.SetActive(true);
                _LabelPurchaseStaticText.gameObject.SetActive(true);
            }
            if (_LabelUnlock.gameObject.activeSelf)
            {
                _LabelUnlock.gameObject.SetActive(false);
            }
            _LabelTimer.text = "Another bag is being Unlocked";
            _LabelPurchase.text = Mathf.CeilToInt((float)(mCurrentGachaContent.timeRemaining / 60.0) * float.Parse(GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)).ToString();
        }
        else
        {
            // A locked bag shows the unlock label and its remaining time instead of a price.
            if (mCurrentGachaContent.isLocked)
            {
                if (!_LabelUnlock.gameObject.activeSelf)
                {
                    _LabelUnlock.gameObject.SetActive(true);
                }
                if (_PurchaseTableGo.activeSelf)
                {
                    _PurchaseTableGo.SetActive(false);
                    _LabelPurchaseStaticText.gameObject.SetActive(false);
                }
                _LabelUnlock.text = Localization.Get("unlock");
                if ((int)mCurrentGachaContent.timeRemaining > 0)
                {
                    _LabelTimer.gameObject.SetActive(true);
                    _LabelTimer.text = TimeUtilities.GetTimerStringShortSingle((int)mCurrentGachaContent.timeRemaining);
                }
                else
                {
                    _LabelTimer.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!_PurchaseTableGo.activeSelf)
                {
                    _PurchaseTableGo.SetActive(true);
                    _LabelPurchaseStaticText.gameObject.SetActive(true);
                }
                if (_LabelUnlock.gameObject.activeSelf)
                {
                    _LabelUnlock.gameObject.SetActive(false);
                }
                // The timer is only shown here; Update hides it once time runs out or the bag
                // becomes ReadyToOpen.
                if (mCurrentGachaContent.timeRemaining > 0)
                {
                    _LabelTimer.gameObject.SetActive(true);
                }

                if (!mCurrentGachaContent.IsStoreGacha)
                {
                    _LabelPurchase.text = Mathf.CeilToInt((float)(mCurrentGachaContent.timeRemaining / 60.0) * float.Parse(GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)).ToString();
                }

                // Ready bags replace the price with the open label; this check follows the price
                // update, so it wins for that state.
                if (mCurrentGachaContent.bagSlotState == BagSlotState.ReadyToOpen)
                {
                    if (_PurchaseTableGo.activeSelf)
                    {
                        _PurchaseTableGo.SetActive(false);
                        _LabelPurchaseStaticText.gameObject.SetActive(false);
                    }
                    _LabelUnlock.gameObject.SetActive(true);
                    _LabelTimer.gameObject.SetActive(false);
                    _LabelUnlock.text = Localization.Get("open");                                        
                }
                // During the explore tutorial, outside the second gacha tutorial, the price area
                // is forced off and only the unlock or open label shows.
                if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") && !GachaTutorial.pSecondGachaTutorial)
                {
                    _PurchaseTableGo.SetActive(false);
                    _LabelPurchaseStaticText.gameObject.SetActive(false);
                    _LabelUnlock.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Places a card under grid child indexNo; the grid needs at least that many prepared children,
    /// or GetChild throws.
    /// </summary>
    void InstantiateCard(string assetId,int? noOfItem,int? cardLevel,int? progressValue,int indexNo)
    {
        UICard card = Instantiate(_CardPrefab, _GridFeaturedItem.transform.GetChild(indexNo).transform);
        card.Init(UICard.CardName.OFFER);
        card.SetItemsInCard(assetId, noOfItem, cardLevel, progressValue, null, true);
    }

    /// <summary>
    /// Casts the loaded asset to the bag texture on success; failures leave the texture unchanged.
    /// </summary>
    void HandleOnTextureLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            _TextureBag.mainTexture = (Texture)inObject;
        }
    }

    /// <summary>
    /// Routes the button by bag kind and state: store bags are bought, and slotted bags are
    /// started, opened, or finished early with hard currency.
    /// </summary>
    public void OnClickPurchase()
    {
        if (mCurrentGachaContent.IsStoreGacha)
        {
            VirtualGood storeGacha = null;
            if (GSConfiguration.pVirtualGoods.ContainsKey(mCurrentGacha._id))
            {
                storeGacha = GSConfiguration.pVirtualGoods[mCurrentGacha._id];
            }

            var eventCodeName = CGAnalyticsManager.GetSpecialOffersFromAnalyticsEngine(mCurrentGacha._id);
            // With no offer the price factor stays 1 and the bag costs its catalog price.
            float priceDiscount = 1;
            float itemQuantityFactor = 0;
            if (eventCodeName != null && eventCodeName.ContainsKey("CGGameOfWhales"))
            {
                priceDiscount = eventCodeName["CGGameOfWhales"].PriceFactor;
                itemQuantityFactor = eventCodeName["CGGameOfWhales"].CountFactor;
            }
            // Cost is the hard-currency price scaled by the offer; for example 100 at 0.8 gives
            // 80.
            int hardCurrencyAmout = Mathf.FloorToInt(storeGacha.currencyCosts[Currencies.hardCurrency] * priceDiscount);

            // Not enough currency opens the mini store; OnClickStore then unsubscribes itself and
            // closes this panel.
            if (UserData.pPlayer.hardCurrency < hardCurrencyAmout)
            {
                UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
                UiMiniStore.OnClickStore += OnClickStore;
                return;
            }
            UiLoadingCursor.Show(true);
            CGAnalyticsManager.SendConvertingEvents(new Dictionary<string, long>()
            {
                {mCurrentGacha._id,1 },
                {CGAnalyticEventsData.pInstance.HardCurrencyBalance,-storeGacha.currencyCosts[Currencies.hardCurrency] }
            }, "Store:Gachapurchase");
            // The result arrives in OnPurchase, which does not change any slot state.
            GSPurchasing.BuyVirtualGoods(mCurrentGacha._id, Currencies.hardCurrency, 1, OnPurchase);
        }
        else
        {
            // Finishing now is paid for with the same minutes-times-rate cost shown on the label.
            if (!mCurrentGachaContent.isThisBagUnLocking)
            {
                if (UserData.pPlayer.hardCurrency < Mathf.CeilToInt((float)(mCurrentGachaContent.timeRemaining / 60.0) * float.Parse(GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)))
                {
                    UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
                    UiMiniStore.OnClickStore += OnClickStore;
                    return;
                }
                UiLoadingCursor.Show(true);
                GSGacha.UnlockGachaUsingCurrency(mCurrentGachaContent.gachaId, mCurrentGachaContent.slotId, OnGachaPurchased);
            }
            else
            {
                // A filled bag starts its timed unlock; OnGachaSlotUnlocked changes it to
                // Unlocking and closes the panel.
                if (mCurrentGachaContent.bagSlotState == BagSlotState.Filled)
                {
                    UiLoadingCursor.Show(true);
                    GSGacha.StartGachaUnlock(mCurrentGachaContent.gachaId, mCurrentGachaContent.slotId, OnGachaSlotUnlocked);
                }
                else if (mCurrentGachaContent.bagSlotState == BagSlotState.ReadyToOpen)
                {
                    UiLoadingCursor.Show(true);
                    // A ready bag is pulled with no currency spent; the reward arrives in
                    // OnGachaPurchased.
                    GSGacha.GachaPull(mCurrentGachaContent.gachaId, 0, mCurrentGachaContent.slotId, OnGachaPurchased);
                }
                else if (mCurrentGachaContent.bagSlotState == BagSlotState.Unlocking)
                {
                    // An unlocking bag can be finished early at the current minutes-times-rate
                    // cost.
                    if (UserData.pPlayer.hardCurrency < Mathf.CeilToInt((float)(mCurrentGachaContent.timeRemaining / 60.0) * float.Parse(GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)))
                    {
                        UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
                        UiMiniStore.OnClickStore += OnClickStore;
                        return;
                    }
                    UiLoadingCursor.Show(true);
                    GSGacha.UnlockGachaUsingCurrency(mCurrentGachaContent.gachaId, mCurrentGachaContent.slotId, OnGachaPurchased);
                }
            }
        }
    }

    /// <summary>
    /// Runs once when the mini store is used; it removes both subscriptions and then destroys the
    /// panels if _DestroyOnHide is set, otherwise it only deactivates this one.
    /// </summary>
    void OnClickStore()
    {
        UiMiniStore.OnClickStore -= OnClickStore;
        if (mCurrentGachaContent != null)
            mCurrentGachaContent.OnBagSlotStateChange -= OnBagSlotStateChanged;
        if (_DestroyOnHide)
        {
            Destroy(gameObject);
            if (mBagOpen != null)
            {
                Destroy(mBagOpen.gameObject);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// On success it moves the bag to Unlocking, which also fires OnBagSlotStateChanged, sends an
    /// analytics event tagged by source and closes the panel.
    /// </summary>
    void OnGachaSlotUnlocked(bool sucess)
    {
        UiLoadingCursor.Show(false);
        if (!sucess)
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response", false);
            return;
        }

        mCurrentGachaContent.ChangeBagSlotState(BagSlotState.Unlocking);
        Dictionary<string, object> customEventProperties = new Dictionary<string, object>();
        customEventProperties.Add(CGAnalyticEventsData.pInstance.GachaId, mCurrentGachaContent.gachaId);
        customEventProperties.Add(CGAnalyticEventsData.pInstance.GachaAction, "unlock_started");
        if (mCurrentGachaContent.IsStoreGacha)
        {
            customEventProperties.Add(CGAnalyticEventsData.pInstance.GachaSource, "Store");
        }
        else if (!string.IsNullOrEmpty(mCurrentGachaContent.slotId))
        {
            customEventProperties.Add(CGAnalyticEventsData.pInstance.GachaSource, "bag_unlock");
        }
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GachaEvent, customEventProperties);
        OnClickCloseButton();
    }

    /// <summary>
    /// Handles pulls and paid early unlocks; only when the response has no error and holds rewards
    /// does it empty the slot, store the reward and start the out sequence.
    /// </summary>
    public void OnGachaPurchased(string productID, GSPurchasing.PurchaseResponse result)
    {
        UiLoadingCursor.Show(false);
        if (!string.IsNullOrEmpty(result.error))
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response", false);
            return;
        }
        // A response with no error and no rewards returns with the panel still open and no state
        // changed.
        if (result.rewards == null)
        {
            return;
        }

        if (mCurrentGachaContent.IsStoreGacha)
        {
            RecordGachaEvent();
        }
        // The slot is emptied before the reward is stored and the manager rebuilds its list, so
        // the Empty event is ignored by OnBagSlotStateChanged.
        mCurrentGachaContent.ChangeBagSlotState(BagSlotState.Empty);
        mCurrentGachaContent.SetReward(result.rewards);
        GachaManager.pInstance.InitializeGachaContent();
        GachaManager.pInstance.OnGachaOpenedCallback();
        if (mCurrentGacha.chaseItems != null)
        {
            if (mCurrentGacha.chaseItems.Count == 1 && string.IsNullOrEmpty(mCurrentGacha.chaseItems[0]))
            {
                _Animator.SetTrigger("OutNoItem");
            }
            else
            {
                _Animator.SetTrigger("Out");
            }
            // The loading cursor is shown again while the out animation plays, and only when chase
            // items exist.
            UiLoadingCursor.Show(true);
        }
        StartCoroutine(WaitAndHide());
    }

    /// <summary>
    /// Sends a bag-specific analytics event for three known store gacha ids; any other id sends
    /// nothing.
    /// </summary>
    void RecordGachaEvent()
    {
        if (mCurrentGachaContent.gachaId == "diamondBagGacha")
        {
            CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.BagDiamond);
        }
        else if (mCurrentGachaContent.gachaId == "goldBagGacha")
        {
            CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.BagGold);
        }
        else if (mCurrentGachaContent.gachaId == "platinumBagGacha")
        {
            CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.BagPlatinum);
        }
    }

    /// <summary>
    /// Store-purchase callback; unlike OnGachaPurchased it leaves the slot state and the manager's
    /// list as they are.
    /// </summary>
    void OnPurchase(string productID, GSPurchasing.PurchaseResponse response)
    {
        UiLoadingCursor.Show(false);
        if (!string.IsNullOrEmpty(response.error))
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response", false);
            return;
        }
        mCurrentGachaContent.SetReward(response.rewards);
        GachaManager.pInstance.OnGachaOpenedCallback();
        if (mCurrentGacha.chaseItems != null)
        {
            if (mCurrentGacha.chaseItems.Count == 1 && string.IsNullOrEmpty(mCurrentGacha.chaseItems[0]))
            {
                _Animator.SetTrigger("OutNoItem");
            }
            else
            {
                _Animator.SetTrigger("Out");
            }
        }
        StartCoroutine(WaitAndHide());

    }

  
    /// <summary>
    /// Plays the out animation and sound, then hides through WaitAndHide; with no reward stored,
    /// WaitAndHide skips the reveal panel.
    /// </summary>
    public void OnClickCloseButton()
    {
        if (mCurrentGacha.chaseItems != null)
        {
            if (mCurrentGacha.chaseItems.Count == 1 && string.IsNullOrEmpty(mCurrentGacha.chaseItems[0]))
            {
                _Animator.SetTrigger("OutNoItem");
            }
            else
            {
                _Animator.SetTrigger("Out");
            }

            // The out sound plays only when the panel is shown and mute is not raised, as it is
            // during HideObject.
            if (!mute && isShown)
            {
                AudioController.PlaySFX(_OutSFX);
            }
        }

        StartCoroutine(WaitAndHide());
    }

    /// <summary>
    /// Waits out the out animation, then either starts the reveal panel with the stored reward or
    /// marks the bag-open panel for destruction and clears the arrows.
    /// </summary>
    IEnumerator WaitAndHide()
    {
        // Waiting one frame lets the animator enter the state just triggered, so its length is the
        // out animation's.
        yield return new WaitForEndOfFrame();
        float waitTime = _Animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(waitTime); bool destroyBagOpen = false;
        // The reveal runs only when both the panel and a reward exist; a closed panel with no pull
        // takes the destroy path.
        if (mBagOpen == null || mCurrentGachaContent.reward == null)
        {
            destroyBagOpen = true;
        }
        else
        {
            destroyBagOpen = false;
            mBagOpen.Initialize(mCurrentGachaContent.reward, mCurrentGachaContent);
            mBagOpen.Show();
        }
        if (destroyBagOpen)
        {
            UserNotifyManager.pInstance.DisableShowiningPopup();
        }
        if (arrows != null)
        {
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i].SetActive(false);
            }
        }
        // The panel itself is hidden 5 s later, after the reveal has had time to cover it.
        StartCoroutine(HideObject(destroyBagOpen, 5.0f));
    }

    /// <summary>
    /// Hides the panel, unsubscribes from slot-state changes and, on the destroy path, removes the
    /// bag-open panel when it is set to destroy on hide.
    /// </summary>
    IEnumerator HideObject(bool destroyBagOpen, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // mute is raised only around Hide, so sound gated on it stays silent during this hide and
        // is allowed again afterwards.
        mute = true;
        Hide(false);
        if(mCurrentGachaContent!=null)
            mCurrentGachaContent.OnBagSlotStateChange -= OnBagSlotStateChanged;
        mute = false;
        if (destroyBagOpen)
        {
            if (mBagOpen != null)
            {
                if (mBagOpen._DestroyOnHide)
                {
                    Destroy(mBagOpen.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Disables the ad button before the ad, and AdStateHandler re-enables it; at or above maxAds
    /// no ad is requested.
    /// </summary>
    public void OnVideoButtonClicked()
    {
        mAdButton.SetDisabled(true, true);
        // slotContentInfo is assumed to be non-null here.
        if (mCurrentGachaContent.slotContentInfo.currentAdsCount < mCurrentGacha.maxAds)
        {
            RenbevikAdManager.ShowRewardAds(VideoRewardTypes.TimerSpeedup, AdStateHandler,"Gacha");
        }
    }

    /// <summary>
    /// Restores music and re-enables the button for any ad state; only a finished ad grants the
    /// speedup, and a reached limit shows a popup instead.
    /// </summary>
    void AdStateHandler(object inSender, AdState inState)
    {
        AudioGameplayController.pInstance.PlayBackGroundMusic();
        mAdButton.SetDisabled(false, true);

        if (inState == AdState.AdCloseFinish)
        {
            OnAdsWatched();
        }
        else if (inState == AdState.ReachedMaxLimit)
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Max limit reached", Localization.Get("ok"), null, string.Empty, null, false, false, true, null, false, "MAX LIMIT");
        }
        UiLoadingCursor.Show(false);
    }
    /// <summary>
    /// Asks the server to shorten this slot's time; the new time and ad count arrive in
    /// OnTimerRecieved.
    /// </summary>
    void OnAdsWatched()
    {
        GSGacha.SpeedupCooldownTime(mCurrentGachaContent.gachaId, mCurrentGachaContent.slotId, OnTimerRecieved);
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.RewardedVideoBag);
    }

    /// <summary>
    /// Stores the server's ad count, hiding the button at maxAds, then updates the matching slot's
    /// time and moves any unlocking slot whose time has gone negative to ReadyToOpen.
    /// </summary>
    void OnTimerRecieved(long timer, int adsCount)
    {
        mCurrentGachaContent.slotContentInfo.currentAdsCount = adsCount;
        if (mCurrentGachaContent.slotContentInfo.currentAdsCount >= mCurrentGacha.maxAds)
        {
            mAdButton.gameObject.SetActive(false);
        }
        for (int i = 0; i < GachaManager.pInstance.pGachaContentList.Count; i++)
        {
            if (GachaManager.pInstance.pGachaContentList[i].slotId == mCurrentGachaContent.slotId)
            {
                // The old remaining time is saved for the decay in Update, and timer is multiplied
                // by 60 to match the unit that the cost formulas divide by 60.
                mFastTimeIllusion = GachaManager.pInstance.pGachaContentList[i].timeRemaining;
                GachaManager.pInstance.pGachaContentList[i].timeRemaining = timer * 60;
            }

            // The check covers every slot in the list, not only this one, and the state change
            // raises each slot's own event.
            if (GachaManager.pInstance.pGachaContentList[i].timeRemaining < 0 && (GachaManager.pInstance.pGachaContentList[i].bagSlotState == BagSlotState.Unlocking))
            {
                GachaManager.pInstance.pGachaContentList[i].ChangeBagSlotState(BagSlotState.ReadyToOpen);
            }
        }
    }


}
