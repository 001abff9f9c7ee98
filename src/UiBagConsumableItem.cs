using System;
using System.Collections.Generic;
using SelneRa.Gameplay.Achievements;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.Gameplay.Cards;
using SelneRa.SoccerHeroes.UI.Bag;
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes.ItemsHistory;
using XML = SelneRa.SoccerHeroes.XML;

// ReSharper disable once CheckNamespace
public class UiBagConsumableItem : UIBagRewardItem {

    /// <summary>
    /// Title label to display the type of item to be unlocked/unlocked.
    /// </summary>
    public UILabel _Title;

    /// <summary>
    /// Title label to display the item name.
    /// </summary>
    public UILabel _ItemName;

    /// <summary>
    /// Texture to display the item icon.
    /// </summary>
    public UITexture _ItemTexture;

    /// <summary>
    /// Sprite to display the item icon.
    /// </summary>
    public UISprite _ItemSprite;

    /// <summary>
    /// Texture to display the item rewarded icon.
    /// </summary>
    public UITexture _ItemRewardedTexture;

    /// <summary>
    /// Sprite to display the item rewarded icon.
    /// </summary>
    public UISprite _ItemRewardedSprite;

    /// <summary>
    /// Label to show the quantity of the item rewarded.
    /// </summary>
    public UILabel _ItemRewarded;

    /// <summary>
    /// Label to show the item rarity.
    /// </summary>
    public UILabel _ItemRarity;

    /// <summary>
    /// Button to use/select the item once unlocked.
    /// </summary>
    public UIButton _UseNowButton;

    /// <summary>
    /// Animation component for two halves of TS banner.
    /// </summary>
    public Anim3D _BannerAnim;

    /// <summary>
    /// Animation component for TS banner template.
    /// </summary>
    public Anim3D _TemplateAnim;

    /// <summary>
    /// Current Reward cache.
    /// </summary>
    private BagManager.Reward mCurrentReward;

    /// <summary>
    /// Update the UI visual to match the reward.
    /// </summary>
    /// <param name="inReward">Reward.</param>
    /// <param name="inSizeInfo"></param>
    public void UpdateConsumeableVisuals(BagManager.Reward inReward, List<RewardItemsSizeInfo.SizeInfo> inSizeInfo) {

        mCurrentReward = inReward;

        bool is_boost = inReward.Type == XML.Bag.Rewards.Item.Type.Booster;

        // ... by default disable all ....
        _ItemSprite.gameObject.SetActive(is_boost);
        _ItemName.gameObject.SetActive(false);
        _ItemTexture.gameObject.SetActive(!is_boost);
        _ItemRewarded.gameObject.SetActive(false);
        _ItemRarity.gameObject.SetActive(false);
        _ItemRewardedTexture.gameObject.SetActive(false);
        _ItemRewardedSprite.gameObject.SetActive(false);
        _UseNowButton.gameObject.SetActive(false);

        if (inReward.Type == XML.Bag.Rewards.Item.Type.AvatarItem) {

            AbstractArticle avatar_item = CatalogueManager.GetArticleByID(inReward.ID);
            // Ball articles skip the avatar visuals but still get the use button below.
            if (avatar_item.slot != ArticleType.Ball) {
                ApplyVisualsForAvatarItems(avatar_item, inReward);
            }
            
            _UseNowButton.gameObject.SetActive(true);
            // Handlers stack with +=; OnUseNowClick clears them all once it is used.
            UIEventListener.Get(_UseNowButton.gameObject).onClick += (go) => {
                OnUseNowClick(avatar_item);
            };

            // Matches the size category by name against the article slot, ignoring case, so the
            // category names must match the slot names.
            ApplySizeSettingsFor(inSizeInfo.Find(s => s._Type.ToString().ToLower() == avatar_item.slot.ToString().ToLower()));

        } else {
            _ItemRewarded.gameObject.SetActive(true);

            _Title.text = inReward.Type.ToString().ToUpper();
            _ItemRewarded.text = inReward.Quantity.ToString();

            _ItemName.gameObject.SetActive(true);
            _ItemName.text = inReward.Type.ToString().ToUpper();

            if (inReward.Type == XML.Bag.Rewards.Item.Type.Cash || inReward.Type == XML.Bag.Rewards.Item.Type.Gold) {
                
                _ItemRewardedSprite.gameObject.SetActive(true);
                // Cash uses "CashIcon"; every other type in this branch, Gold, uses "CoinIcon 1".
                _ItemRewardedSprite.spriteName = inReward.Type == XML.Bag.Rewards.Item.Type.Cash ? "CashIcon" : "CoinIcon 1";

                LoadItemIconTexture(inReward.Type, _ItemTexture);
                
            } else if (inReward.Type == XML.Bag.Rewards.Item.Type.Energy) {
                _ItemRewardedTexture.gameObject.SetActive(true);
                _ItemRewardedTexture.mainTexture = _ItemTexture.mainTexture = _EnergyIconTexture;
            } else if (inReward.Type == XML.Bag.Rewards.Item.Type.Booster) {
                _ItemName.gameObject.SetActive(true);
                _ItemRewardedSprite.gameObject.SetActive(true);
                // The booster ID is used directly as the sprite name in the atlas.
                _ItemRewardedSprite.spriteName = _ItemSprite.spriteName = inReward.ID;
            }

            ApplySizeSettingsFor(inSizeInfo.Find(s => s._Type == RewardItemsSizeInfo.SizeInfo.CategoryType.none));
        }
    }

    public void PostUpdateUseNowButtonStatus() {
        if (mCurrentReward.Type == XML.Bag.Rewards.Item.Type.AvatarItem) {
            AbstractArticle avatar_item = CatalogueManager.GetArticleByID(mCurrentReward.ID);
            // Shows the button again only if the item is not already worn in its slot.
            if (Singleton<Mannequin>.Instance[avatar_item.slot].ID != mCurrentReward.ID) {
                _UseNowButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Handler for use now click.
    /// </summary>
    /// <param name="inArticle"></param>
    private void OnUseNowClick(AbstractArticle inArticle) {
        UIEventListener.Get(_UseNowButton.gameObject).onClick = null;
        // Removes the item from items history before it is equipped.
        CGItemsHistoryManager.RemoveItem(inArticle.ID);
        _UseNowButton.gameObject.SetActive(false);

        Singleton<Mannequin>.Instance[inArticle.slot] = inArticle;
        UserData.pInstance.SavePlayerCustomizationByType(inArticle.slot, inArticle.ID, save: true);
        
        // Equipping from the bag counts toward the avatar customization achievement.
        CGAchievementManager.SetAchievement(AchievementType.CustomizeAvatar, 1);
    }

    /// <summary>
    /// Visual settings for avatar items.
    /// </summary>
    /// <param name="inArticle">Article.</param>
    /// <param name="inReward">Reward.</param>
    private void ApplyVisualsForAvatarItems(AbstractArticle inArticle, BagManager.Reward inReward) {
        LoadItemIconTexture(inReward.Type, _ItemTexture, inArticle);
        _ItemName.gameObject.SetActive(true);
        _ItemRarity.gameObject.SetActive(true);

        _ItemRarity.text = inArticle.rarity.ToUpper();
        // Without an ID, the reward type name is used in place of the article name.
        _ItemName.text = !string.IsNullOrEmpty(inReward.ID) ? inArticle.name.ToUpper() : inReward.Type.ToString();
        _Title.text = inArticle.slot.ToString().ToUpper();
    }

    /// <summary>
    /// Apply Size settings to all the UI elements as per the category type.
    /// </summary>
    /// <param name="inSizeInfo">current size info.</param>
    protected override void ApplySizeSettingsFor(RewardItemsSizeInfo.SizeInfo inSizeInfo) {
        UIWidget.AspectRatioSource initial_aspect_ratio = _ItemTexture.keepAspectRatio;
        _ItemTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        _ItemTexture.width = (int) inSizeInfo._Size.x;
        _ItemTexture.height = (int) inSizeInfo._Size.y;
        _ItemTexture.aspectRatio = inSizeInfo._AspectRatio;
        _ItemTexture.keepAspectRatio = initial_aspect_ratio;
    }

    /// <summary>
    /// Loads the item icon for the texture, could be a avatar item if an id was provided.
    /// </summary>
    /// <param name="inType">Item type.</param>
    /// <param name="inTexture">Texture to load the icon on.</param>
    /// <param name="inArticle"></param>
    protected override void LoadItemIconTexture(XML.Bag.Rewards.Item.Type inType, UITexture inTexture,
        AbstractArticle inArticle = null) {
        base.LoadItemIconTexture(inType, inTexture, inArticle);

        if (inType == XML.Bag.Rewards.Item.Type.AvatarItem) {
            if (inArticle != null) {
                ResourceManager.Load(CatalogueManager.GetBundleNameByType(inArticle.slot, inArticle.ID), OnIconLoaded, 
                    ResourceManager.ResourceType.Object, inTexture);
            }
        } else {
            // Only Gold and Cash have icon paths; other types leave this empty and load nothing.
            string load_asset = string.Empty;
            if (inType == XML.Bag.Rewards.Item.Type.Gold) {
                load_asset = _GoldIconPath;
            } else if (inType == XML.Bag.Rewards.Item.Type.Cash) {
                load_asset = _CashIconPath;
            }

            if (!string.IsNullOrEmpty(load_asset)) {
                ResourceManager.Load(load_asset, OnIconLoaded, ResourceManager.ResourceType.Object, inTexture);
            }
        }

    }

    /// <summary>
    /// Item Icon loaded handler.
    /// </summary>
    /// <param name="inEvent">Event type.</param>
    /// <param name="inUrl"></param>
    /// <param name="inObject"></param>
    /// <param name="inUserData">Passed through parameter.</param>
    private void OnIconLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inUserData) {
        if (inEvent == ResourceEvent.COMPLETE) {
            var texture = inUserData as UITexture;
            texture.mainTexture = inObject as Texture2D;
        } else if (inEvent == ResourceEvent.ERROR) {
        }
    }

}
