/*
 * Base component for a bag reward entry. Awake hides both sub-item objects. The Update methods
 * forward a reward and its size settings to the given consumable or ball-card component; the
 * consumable first receives this component's energy texture. The protected virtual icon and size
 * methods are empty here, so derived classes decide what they do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using static SelneRa.SoccerHeroes.XML.Bag.Rewards;
using SelneRa.SoccerHeroes.UI.Bag;

public class UIBagRewardItem : MonoBehaviour
{
    public const string _CashIconPath = "storeicons/CashMini";
    public const string _GoldIconPath = "storeicons/GoldPack1";

    public Texture2D _EnergyIconTexture;

    public UiBagConsumableItem _ConsumableItems;
    public UiBagBallsRewardItem _BallRewardItems;

    /// <summary>
    /// Time in seconds that the count-up in UpdateItemCountByTicks takes to add inFinalTick.
    /// </summary>
    public float _FinishTicksInSeconds = 2.5f;

    protected virtual void Awake()
    {
        if (_ConsumableItems != null)
        {
            _ConsumableItems.gameObject.SetActive(false);
        }

        if (_BallRewardItems != null)
        {
            _BallRewardItems.gameObject.SetActive(false);
        }
    }

    protected virtual void LoadItemIconTexture(UITexture inTexture, AbstractArticle inArticle)
    {
    }

    protected virtual void ApplySizeSettingsFor(RewardItemsSizeInfo.SizeInfo inSizeInfo)
    {
    }

    protected virtual void LoadItemIconTexture(Item.Type inType, UITexture inTexture, AbstractArticle inArticle = null)
    {
    }

    public void UpdateConsumableRewardItem(BagManager.Reward inReward, List<RewardItemsSizeInfo.SizeInfo> inSizeInfo, UiBagConsumableItem inConsumableInfo)
    {
        inConsumableInfo._EnergyIconTexture = _EnergyIconTexture;
        inConsumableInfo.UpdateConsumeableVisuals(inReward, inSizeInfo);
    }

    public void UpdateBallCardRewardItem(BagManager.Reward inReward, List<RewardItemsSizeInfo.SizeInfo> inSizeInfo, UiBagBallsRewardItem inBallRewardInfo, int inDuplicateItemQuantity = 0)
    {
        inBallRewardInfo.UpdateBallRewardVisuals(inReward, inSizeInfo, inDuplicateItemQuantity);
    }

    IEnumerator UpdateItemCountByTicks(BagManager.Reward inReward, float inCurrentTick, float inFinalTick)
    {
        yield return new WaitForSeconds(0.3f);
        // The count runs from inCurrentTick up to their sum, rising by inFinalTick /
        // _FinishTicksInSeconds per second; e.g. 10 and 50 with 2.5 s rise by 20 per second and
        // reach 60 after 2.5 s, following the 0.3 s delay.
        float total = inCurrentTick + inFinalTick;
        while (inCurrentTick < total)
        {
            inCurrentTick += (inFinalTick / _FinishTicksInSeconds) * Time.deltaTime;

            // Clamp with the value as its own lower bound only caps it, so the last frame's
            // overshoot shows exactly the total, cut to int.
            _BallRewardItems._ItemStatus.text = ((int)Mathf.Clamp(inCurrentTick, inCurrentTick, total)).ToString();

            yield return null;
        }
    }

    public string GetFormattedTitle(Item.Type inType)
    {
        string title = string.Empty;
        // Only BallCard has a title; every other type returns an empty string.
        switch (inType)
        {
        case Item.Type.BallCard:
            title = "Ball Card";
            break;
        }

        return title;
    }
}
