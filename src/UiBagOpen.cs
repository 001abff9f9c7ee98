/*
 * Runs the bag-opening screen. Initialize counts the rewards, loads the bag's material and sends
 * an analytics event. Each bag click reveals one reward on a large card and adds a hidden small
 * copy to a summary table; the first click fires automatically after the panel shows. mGachaPull
 * counts down the clicks that are left: at zero the table is laid out and its cards animate in, at
 * -1 they animate out, and DestroySelf closes the panel only once the count is zero or below.
 * mCurrentRewardNo tracks which reward comes next, in the order currencies, energy, items.
 */
using SelneRa;
using BRADADEX;
using BRADADEX.WebService;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Time = UnityEngine.Time;

public class UiBagOpen : GuiPanel
{

    #region Inspector properties

    public Transform _CurrentRewardCardTransform;
    public UITable _TableRewardsItem;
    public UICard _CardPrefab;
    public UILabel _LabelNoOfCard;
    public SkinnedMeshRenderer _Bag;
    public MeshRenderer[] _BagOther;
    public UIProgressBar _CardProgressBar;
    public UILabel _CardName;
    public UILabel _CardRarity;
    public UILabel _CardAmount;
    public UIButton _BagButton;
    public UILabel _LabelNewItem;
    public string _ProgressBarSound;
    [Range(0, 1)]
    public float _ProgressBarSoundVolume;
    public UILabel _LabelFinalReward;
    public GameObject _ProFlareObj;

    #endregion

    #region Private properties

    /// <summary>
    /// Large card showing the reward just opened; each summary card created also copies its
    /// contents here.
    /// </summary>
    private UICard _CurrentRewardItem;
    /// <summary>
    /// mIsCash and mIsCoin record whether soft or hard currency was shown, and choose the top bar
    /// coin animations when the panel closes.
    /// </summary>
    private bool mIsCash;
    private bool mIsCoin;
    /// <summary>
    /// Clicks left: starts at the reward count, drops by one per click and goes negative once the
    /// summary and out steps have passed.
    /// </summary>
    private int mGachaPull;
    private Rewards mCurrentReward;
    /// <summary>
    /// Index of the next reward to reveal, counted across currencies, then energy, then items.
    /// </summary>
    private int mCurrentRewardNo;
    /// <summary>
    /// Total reward count, fixed after Initialize; it sets the summary grid layout and the card
    /// scale.
    /// </summary>
    private int mNoOfGachaPull;
    private IEnumerator mProgressValueCouroutine;
    private List<UICard> mRewardedItemsList;
    private GachaContent mGachaContent;
    /// <summary>
    /// Set by every click, so the delayed automatic first click does nothing after a manual one.
    /// </summary>
    private bool mIsFirstCardOpened;
    public static System.Action OnBagOpen;

    #endregion

    /// <summary>
    /// Remaining clicks; can be 0 or negative after the last reward.
    /// </summary>
    public int pGachaPull
    {
        get
        {
            return mGachaPull;
        }
    }

    private void WaitForProflare()
    {
        // Returns the flare to its origin; Initialize moves it far to the right and schedules this
        // call 0.1 seconds later.
        _ProFlareObj.transform.localPosition = Vector3.zero;
    }

    public void Initialize(Rewards rewards, GachaContent newGachaContent)
    {
        _ProFlareObj.transform.localPosition = Vector3.right * 10000;
        Invoke("WaitForProflare", 0.1f);
        mRewardedItemsList = new List<UICard>();
        _CurrentRewardItem = Instantiate(_CardPrefab, _CurrentRewardCardTransform) as UICard;
        _CurrentRewardItem.Init(UICard.CardName.OFFER);
        _CurrentRewardItem._SpriteLevelBadge.gameObject.SetActive(false);
        mCurrentReward = rewards;
        // Counting before RecordEvents matters, because the event's quantity is read from
        // mGachaPull.
        mGachaPull = GetNumberOfRewardItem();
        mNoOfGachaPull = mGachaPull;
        Gacha gacha = null;
        mGachaContent = newGachaContent;
        // An empty gacha ID leaves gacha null, so the tutorial bag material is loaded instead of
        // the gacha's image asset ID plus _Mat.
        if (newGachaContent.gachaId != string.Empty)
        {
            gacha = GSConfiguration.mCatalog.gacha[newGachaContent.gachaId];
        }

        string assetUrl = "slotbagsmall/Tutorial_Bag_Mat";
        if (gacha != null)
        {
            assetUrl = gacha.imageAssetId;
            assetUrl += "_Mat";
        }

        ResourceManager.Load(assetUrl, OnMatLoad, ResourceManager.ResourceType.Object);
        _LabelNoOfCard.text = mGachaPull.ToString();

        RecordEvents(rewards);
    }

    protected override void OnShown()
    {
        // Both methods run by name through Invoke, so renaming either one stops it from being
        // called.
        Invoke("HideLoadingCursor", 0.1f);
        Invoke("AutoOpenFirstCard", 0.5f);

        base.OnShown();
    }

    private void AutoOpenFirstCard()
    {
        if (!mIsFirstCardOpened)
            OnBagButtonClick();
    }

    private void HideLoadingCursor()
    {
        UiLoadingCursor.Show(false);
    }

    /// <summary>
    /// Sends the opened bag and the currencies it gave.
    /// </summary>
    private void RecordEvents(Rewards reward)
    {
        Dictionary<string, object> customEventProperties = new Dictionary<string, object>();
        customEventProperties.Add(CGAnalyticEventsData.pInstance.GachaId, mGachaContent.gachaId);
        customEventProperties.Add(CGAnalyticEventsData.pInstance.GachaAction, "opened");
        customEventProperties.Add(CGAnalyticEventsData.pInstance.Quantity, mGachaPull);
        // The currency amounts are optional properties; a reward without a currency map still
        // sends the ID, the action and the quantity.
        if (reward != null && reward.currencies != null)
        {
            int amount;
            if (reward.currencies.TryGetValue(Currencies.softCurrency, out amount))
            {
                customEventProperties.Add(CGAnalyticEventsData.pInstance.SoftCurrencyEarned, amount);
            }
            if (reward.currencies.TryGetValue(Currencies.hardCurrency, out amount))
            {
                customEventProperties.Add(CGAnalyticEventsData.pInstance.HardCurrencyEarned, amount);
            }
        }
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.GachaEvent, customEventProperties);
    }

    private void OnMatLoad(ResourceEvent inEvent, string inUrl, object inObj, object inData)
    {
        // Only a completed load changes the materials, and any other event leaves the bag as it
        // was. The same material goes on the skinned bag and on each extra mesh.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            Material mat = inObj as Material;
            _Bag.material = mat;

            for (int i = 0; i < _BagOther.Length; i++)
            {
                _BagOther[i].material = mat;
            }
        }
    }

    private int GetNumberOfRewardItem()
    {
        int count = 0;
        // One per currency entry, one per item, and one for energy whatever its amount: two
        // currencies, three items and energy give 6.
        count += (mCurrentReward.currencies != null) ? mCurrentReward.currencies.Count : 0;
        count += (mCurrentReward.items != null) ? mCurrentReward.items.Length : 0;
        count += (mCurrentReward.energy != null) ? 1 : 0;

        return count;
    }

    public void DestroySelf()
    {
        // Does nothing while rewards remain; the tutorial finish is reported only for the
        // gearBagGacha bag.
        if (mGachaPull <= 0)
        {
            UserNotifyManager.pInstance.DisableShowiningPopup();
            Hide(false);
            UserData.pInstance.UpdateCurrencyWithAnimation(1f);
            GuiSingleton<UiTopBar>.Instance.ShowCoinAnimation(mIsCash, mIsCoin);
            if (mGachaContent.gachaId == "gearBagGacha")
            {
                GuiSingleton<UiMainMenu>.Instance.OnGearGachaTutorialFinished();
            }
        }
    }

    public void OnBagButtonClick()
    {
        mIsFirstCardOpened = true;
        _LabelNewItem.gameObject.SetActive(false);
        // True only on the first click, before any decrement.
        if (mGachaPull == GetNumberOfRewardItem()) _Animator.SetTrigger("BagClick");
        // With 3 rewards the clicks see 3, 2 and 1 and each reveals one reward. The fourth click
        // sees 0 and shows the summary, the fifth sees -1 and plays the out animation, and later
        // clicks only keep counting down. With no rewards the first click fires both BagClick and
        // BagLastClick.
        if (mGachaPull == 0)
        {
            _Animator.SetTrigger("BagLastClick");
            _LabelFinalReward.gameObject.SetActive(true);
            Invoke("SetGrid", 0.1f);
        }
        else if (mGachaPull == -1)
        {
            StopAllCoroutines();
            _Animator.SetTrigger("Out");
            StartCoroutine(StartShowOutAnimation());
        }
        else if (mGachaPull >= 0)
        {
            _Animator.SetTrigger("BagClick_2");
            GenerateRewardsItems();
        }
        mGachaPull--;
        _LabelNoOfCard.text = mGachaPull.ToString();
    }

    private void SetGrid()
    {
        // Columns change only for exactly 4 rewards and for 10 or more; other counts keep the
        // table's own setting. Above 12 the padding widens and the final reward label moves up.
        if (mNoOfGachaPull == 4)
        {
            _TableRewardsItem.columns = 2;
        }

        if (mNoOfGachaPull >= 10)
        {
            _TableRewardsItem.columns = 4;

            if (mNoOfGachaPull > 12)
            {
                _TableRewardsItem.padding = new Vector2(10f, 0);
                _LabelFinalReward.transform.localPosition = new Vector3(0, 430, 0);
            }
        }

        // Cards stay hidden through the layout; OnTableReposition shows them by starting the
        // result animation.
        _TableRewardsItem.onReposition += OnTableReposition;
        foreach (UICard card in mRewardedItemsList)
        {
            card.GetComponent<UIWidget>().alpha = 0;
        }
        _TableRewardsItem.Reposition();
    }

    private void OnTableReposition()
    {
        // The table is disabled, then the cards of an incomplete last row are moved right by child
        // index in creation order. With 10 cards in 4 columns the rows hold 4, 4 and 2, so
        // children 8 and 9 move 130 units; with 11 cards the last row's children 8, 9 and 10 move
        // 65.
        _TableRewardsItem.enabled = false;
        if (mNoOfGachaPull == 5)
        {
            _TableRewardsItem.transform.GetChild(3).transform.localPosition += Vector3.right * 70f;
            _TableRewardsItem.transform.GetChild(4).transform.localPosition += Vector3.right * 70f;
        }
        else if (mNoOfGachaPull == 7)
        {
            _TableRewardsItem.transform.GetChild(6).transform.localPosition += Vector3.right * 130f;
        }
        else if (mNoOfGachaPull == 8)
        {
            _TableRewardsItem.transform.GetChild(6).transform.localPosition += Vector3.right * 65.0f;
            _TableRewardsItem.transform.GetChild(7).transform.localPosition += Vector3.right * 65.0f;
        }
        else if (mNoOfGachaPull == 10)
        {
            _TableRewardsItem.transform.GetChild(8).transform.localPosition += Vector3.right * 130f;
            _TableRewardsItem.transform.GetChild(9).transform.localPosition += Vector3.right * 130.0f;
        }
        else if (mNoOfGachaPull == 11)
        {
            _TableRewardsItem.transform.GetChild(8).transform.localPosition += Vector3.right * 65.0f;
            _TableRewardsItem.transform.GetChild(9).transform.localPosition += Vector3.right * 65.0f;
            _TableRewardsItem.transform.GetChild(10).transform.localPosition += Vector3.right * 65.0f;
        }
        else if (mNoOfGachaPull == 13)
        {
            _TableRewardsItem.transform.GetChild(12).transform.localPosition += Vector3.right * 138f;
        }
        else if (mNoOfGachaPull == 14)
        {
            _TableRewardsItem.transform.GetChild(12).transform.localPosition += Vector3.right * 103f;
            _TableRewardsItem.transform.GetChild(13).transform.localPosition += Vector3.right * 103f;
        }
        else if (mNoOfGachaPull == 15)
        {
            _TableRewardsItem.transform.GetChild(12).transform.localPosition += Vector3.right * 48.0f;
            _TableRewardsItem.transform.GetChild(13).transform.localPosition += Vector3.right * 48.0f;
            _TableRewardsItem.transform.GetChild(14).transform.localPosition += Vector3.right * 48.0f;
        }

        // The result animation starts only from here, so the cards appear only after the layout.
        StartCoroutine(StartShowResultAnimation());
    }

    private void GenerateRewardsItems()
    {
        // Each call shows at most one reward. count walks currencies, energy and items in that
        // order, and the first reward whose position reaches mCurrentRewardNo is shown; then
        // mCurrentRewardNo advances and the method returns. With two currencies, energy and items,
        // mCurrentRewardNo 3 skips positions 0 to 2 and shows the first item.
        if (mCurrentReward != null)
        {
            int count = -1;
            if (mCurrentReward.currencies != null)
            foreach (Currencies key in mCurrentReward.currencies.Keys)
            {
                count++;
                if (count >= mCurrentRewardNo)
                {
                    string assetId = null, cardName = null;
                    if (key == Currencies.hardCurrency)
                    {
                        assetId = "storeicons/goldGroup01";
                        cardName = "Gold";
                        // Currency cards get string.Empty as their name, so the result animation
                        // hides their type texture.
                        UICard goldCard = InstantiateCard(assetId, mCurrentReward.currencies[key], 5, null, string.Empty);
                        goldCard.SetSpriteCoin("Gold_coinStack", true);
                        _CurrentRewardItem.SetSpriteCoin("Gold_coinStack", true);
                        mIsCoin = true;
                    }

                    if (key == Currencies.softCurrency)
                    {
                        assetId = "storeicons/cashGroup01";
                        cardName = "Cash";
                        UICard cashCard = InstantiateCard(assetId, mCurrentReward.currencies[key], 5, null, string.Empty);
                        cashCard.SetSpriteCoin("Cash_Single", false);
                        _CurrentRewardItem.SetSpriteCoin("Cash_Single", false);
                        mIsCash = true;
                    }

                    if (key == Currencies.vipPoints)
                    {
                        assetId = "storeicons/cashGroup01";
                        cardName = "VIP points";
                        InstantiateCard(assetId, mCurrentReward.currencies[key], 5, null, string.Empty);
                    }

                    SetDescription(cardName);
                    mCurrentRewardNo++;
                    return;
                }
            }

            // Reached only once every currency has been passed, so the coin sprite set by a
            // currency is hidden for energy and items.
            _CurrentRewardItem._SpriteCoin.gameObject.SetActive(false);
            if (mCurrentReward.energy != null)
            {
                count++;
                if (count >= mCurrentRewardNo)
                {
                    string assetId = "storeicons/10Energies";
                    string cardName = "Energy";

                    InstantiateCard(assetId, mCurrentReward.energy, 5, null, "10Energies");
                    SetDescription(cardName);
                    mCurrentRewardNo++;
                    return;
                }
            }

            if (mCurrentReward.items != null)
            {
                for (int index = 0; index < mCurrentReward.items.Length; index++)
                {
                    Rewards.Item item = mCurrentReward.items[index];
                    count++;
                    if (count >= mCurrentRewardNo)
                    {
                        // The card is added to the summary list even when the item is not in the
                        // catalog. In that case no description is set, mCurrentRewardNo still moves
                        // forward and the call returns.
                        UICard itemCard = InstantiateCard(item.id, mCurrentReward.items[index].qty, 5, null, item.id);

                        if (GSConfiguration.mCatalog.gameItems.ContainsKey(item.id))
                        {
                            GameItem gameItem = GSConfiguration.mCatalog.gameItems[item.id];
                            int currentAmount = 0;
                            bool isNewItem = false;
                            // An item absent from the inventory before this bag counts as new,
                            // with amount 0.
                            if (UserData.pPreviousPlayerData.inventoryitems.ContainsKey(item.id))
                                currentAmount = UserData.pPreviousPlayerData.inventoryitems[item.id];
                            else
                                isNewItem = true;

                            // Non-ball items get -1, which hides the progress bar in
                            // SetDescription.
                            if (gameItem.type != GameItem.ItemType.Ball) currentAmount = -1;
                            itemCard.SetNewItemSprite(isNewItem);
                            _CurrentRewardItem.SetNewItemSprite(isNewItem);

                            // The upgrade target uses the current inventory level, while the
                            // starting amount comes from the previous snapshot.
                            LocalPlayerData.InventoryEntry entry = UserData.pPlayer.inventory[item.id];
                            SetDescription(gameItem.displayName, gameItem, currentAmount,
                                GSEquipment.GetReqQuantityToUpgrade(gameItem.upgradePath, entry.level, GSConfiguration.mCatalog),
                                mCurrentReward.items[index].qty, isNewItem);

                            if (gameItem.type == GameItem.ItemType.Ball)
                                _CurrentRewardItem.SetBallPrimaryType(gameItem._id);
                            else
                            {
                                if (_CurrentRewardItem._CardTypeTexture != null)
                                    _CurrentRewardItem._CardTypeTexture.gameObject.SetActive(false);
                            }
                            mCurrentRewardNo++;

                            // OnBagOpen fires only when the item shown is the last one in the
                            // array and is in the catalog.
                            if (mCurrentReward.items.Length == index + 1)
                            {
                                if (OnBagOpen != null)
                                    OnBagOpen();
                            }
                            return;
                        }
                        mCurrentRewardNo++;
                        return;
                    }
                }
            }
        }
    }

    private UICard InstantiateCard(string assetId, int? noOfItem, int? cardLevel, int? progressValue = null, string id = null)
    {
        // The same contents go into this table card and into the large current card. The table
        // card keeps its id as its object name for the ball lookup in StartShowResultAnimation.
        UICard wBag = Instantiate(_CardPrefab, _TableRewardsItem.transform) as UICard;
        wBag.name = id;
        wBag.transform.parent = _TableRewardsItem.transform;
        wBag.transform.localPosition = Vector3.zero;
        wBag.Init(UICard.CardName.OFFER);
        _CurrentRewardItem._SpriteLevelBadge.gameObject.SetActive(false);
        wBag.SetItemsInCard(assetId, noOfItem, cardLevel, (float?)progressValue, null, true);
        _CurrentRewardItem.SetItemsInCard(assetId, noOfItem, cardLevel, (float?)progressValue, id: id, isTemplateClickable: true);
        mRewardedItemsList.Add(wBag);
        wBag.GetComponent<UIWidget>().alpha = 0;
        // Scale depends on the total reward count: 0.9 for up to 6, 0.6 for 7 to 12, 0.5 above 12.
        wBag.transform.localScale = Vector3.one * (mNoOfGachaPull > 6 ? mNoOfGachaPull > 12 ? 0.5f : 0.6f : 0.9f);

        return wBag;
    }

    private void SetDescription(string cardName, GameItem gameItem = null, int currentCardAmount = -1, int maxCardAmount = -1, int increaseCardAmount = -1, bool showNewItemFound = false)
    {
        // Cash and Gold are replaced by localized currency names; any other name is shown as
        // given.
        if (cardName.ToLower() == "cash")
            _CardName.text = Localization.Get("softcurrency");
        else if (cardName.ToLower() == "gold")
            _CardName.text = Localization.Get("hardcurrency");
        else
            _CardName.text = cardName;

        // Rarity shows only for game items, coloured with the badge colour that the large card's
        // data holds for that rarity.
        _CardRarity.gameObject.SetActive(gameItem != null);
        if (_CardRarity.gameObject.activeSelf)
        {
            _CardRarity.text = Localization.Get(gameItem.rarity.ToString());
            if (gameItem.rarity == Rarity.Common)
            {
                _CardRarity.color = _CurrentRewardItem._CardColorData.Find(r => r._Rarity == Rarity.Common)._BadgeColor;
            }
            else if (gameItem.rarity == Rarity.Rare)
            {
                _CardRarity.color = _CurrentRewardItem._CardColorData.Find(r => r._Rarity == Rarity.Rare)._BadgeColor;
            }
            else if (gameItem.rarity == Rarity.Epic)
            {
                _CardRarity.color = _CurrentRewardItem._CardColorData.Find(r => r._Rarity == Rarity.Epic)._BadgeColor;
            }
            else if (gameItem.rarity == Rarity.Legendary)
            {
                _CardRarity.color = _CurrentRewardItem._CardColorData.Find(r => r._Rarity == Rarity.Legendary)._BadgeColor;
            }
        }

        if (showNewItemFound)
        {
        }
        else
            _LabelNewItem.gameObject.SetActive(false);

        // Only a real amount, which only ball items pass, shows the bar and starts the animation.
        _CardProgressBar.gameObject.SetActive(currentCardAmount != -1);

        if (currentCardAmount == -1) return;

        // A running bar animation and its loop sound are stopped first, so the previous reward's
        // animation no longer writes to the bar.
        if (mProgressValueCouroutine != null)
        {
            StopCoroutine(mProgressValueCouroutine);
            if (AudioController.IsPlayingSound(_ProgressBarSound))
                AudioController.Stop(_ProgressBarSound);
        }
        mProgressValueCouroutine = ProgressValueAnimation(currentCardAmount, maxCardAmount, increaseCardAmount);
        StartCoroutine(mProgressValueCouroutine);
        // The post-reward total is passed back to the previous snapshot, so a later reward of the
        // same item in this bag starts from it.
        UserData.pPreviousPlayerData.AddItem(gameItem._id, currentCardAmount + increaseCardAmount);
    }

    private IEnumerator ProgressValueAnimation(int currentCardAmount, int maxcardAmount, int increaseCardAmount)
    {
        yield return new WaitForSeconds(0.8f);

        // After 0.8 seconds the bar jumps to the start fraction, then moves to the target over one
        // second, and Lerp clamps any overshoot past 1. Having 3 and gaining 2 of 10 runs the bar
        // from 0.3 to 0.5 and the label from 3/10 to 5/10.
        _CardProgressBar.value = ((float)currentCardAmount / (float)maxcardAmount);
        float animationTime = 1f;
        float currentTime = 0;
        float speed = 1 / animationTime;
        int targetAmount = currentCardAmount + increaseCardAmount;
        // A gain of exactly one card plays no sound; otherwise the looping sound is stopped
        // halfway through the animation.
        if (increaseCardAmount != 1)
        {
            AudioController.PlaySFX(_ProgressBarSound, true, "SFX", _ProgressBarSoundVolume);
        }
        while (currentTime <= animationTime)
        {
            if (currentTime >= animationTime / 2f && AudioController.IsPlayingSound(_ProgressBarSound))
            {
                AudioController.Stop(_ProgressBarSound);
            }
            currentTime += Time.deltaTime;
            float amount = Mathf.Lerp(currentCardAmount, targetAmount, currentTime * speed);
            _CardProgressBar.value = amount / maxcardAmount;
            _CardAmount.text = Mathf.RoundToInt(amount) + "/" + maxcardAmount;
            yield return null;
        }

        if (AudioController.IsPlayingSound(_ProgressBarSound))
            AudioController.Stop(_ProgressBarSound);
    }

    private IEnumerator StartShowResultAnimation()
    {
        // Waits one frame. Then each card, in creation order, gets its ball type or a hidden type
        // texture, becomes visible and plays its in animation at double speed, waiting a tenth of
        // the state's length before the next card.
        yield return null;
        foreach (UICard card in mRewardedItemsList)
        {
            if (!string.IsNullOrEmpty(card.name) && GSConfiguration.mCatalog.gameItems.ContainsKey(card.name) && GetGameItem(card.name).type == GameItem.ItemType.Ball)
            {
                card.SetBallPrimaryType(card.name);
            }
            else
            {
                if (card._CardTypeTexture != null)
                    card._CardTypeTexture.gameObject.SetActive(false);
            }

            card._Animator.speed = 2;
            card.PlayInAnimation();
            card.GetComponent<UIWidget>().alpha = 1;
            yield return new WaitForSeconds(card._Animator.GetCurrentAnimatorStateInfo(0).length / 10f);
            card._Animator.speed = 1;
        }
    }

    private IEnumerator StartShowOutAnimation()
    {
        yield return null;
        foreach (UICard card in mRewardedItemsList)
        {
            // Plays the out animation at negative speed, one card after another with the same
            // tenth-of-length wait as the result animation.
            card._Animator.speed = -5;
            card.PlayOutAnimation();
            card.GetComponent<UIWidget>().alpha = 1;
            yield return new WaitForSeconds(card._Animator.GetCurrentAnimatorStateInfo(0).length / 10f);
            card._Animator.speed = 1;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the looping bar sound and any running coroutines, such as the bar animation, when
        // the panel is destroyed.
        if (AudioController.IsPlayingSound(_ProgressBarSound)) AudioController.Stop(_ProgressBarSound);
        StopAllCoroutines();
    }


    private GameItem GetGameItem(string id)
    {
        // A null or empty ID returns null; a missing non-empty ID throws from the dictionary
        // indexer, so the caller checks the catalog first.
        if (!string.IsNullOrEmpty(id))
        {
            GameItem gameItem = GSConfiguration.mCatalog.gameItems[id];
            return gameItem;
        }
        return null;
    }
}
