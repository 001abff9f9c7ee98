/*
 * Widgets for a small reward entry in a bag. Icon loading requests the article's bundle and passes
 * the target UITexture as user data. OnAvatarIconTextureLoaded reads that back to assign the
 * loaded texture, and ApplySizeInfoForTextures sizes the texture from a SizeInfo.
 */
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.UI.Bag;

public class UiMiniBagRewardItem : MonoBehaviour
{
    public UISprite _MiniItemRewardSprite;
    public UITexture _MiniItemRewardTexture;

    public UILabel _NumberOfRewardItems;

    public Texture2D _EnergyIconTexture;

    public void UpdateMiniRewardItem(BagManager.Reward inReward, List<RewardItemsSizeInfo.SizeInfo> inSizeInfo)
    {

    }

    void LoadItemIconTexture(AbstractArticle inArticle, UITexture inTexture)
    {
        ResourceManager.Load(CatalogueManager.GetBundleNameByType(inArticle.slot, inArticle.ID), OnAvatarIconTextureLoaded, ResourceManager.ResourceType.Object, inTexture);
    }

    void OnAvatarIconTextureLoaded(ResourceEvent inEvent, string inUrl, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            UITexture targetTexture = inUserData as UITexture;

            // If the loaded object is not a Texture2D, the cast yields null and the texture is
            // cleared.
            targetTexture.mainTexture = inObject as Texture2D;
        }
        else if (inEvent == ResourceEvent.ERROR)
        {

        }
    }

    void ApplySizeInfoForTextures(RewardItemsSizeInfo.SizeInfo inSizeInfo)
    {
        UIWidget.AspectRatioSource retainedAspectRatioMode = _MiniItemRewardTexture.keepAspectRatio;
        // Aspect-ratio locking is lifted while width and height are set, so both apply as given,
        // and the previous mode is restored afterwards; sizes are cut to whole numbers, e.g. 120.7
        // becomes 120.
        _MiniItemRewardTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;

        _MiniItemRewardTexture.width = (int)inSizeInfo._Size.x;
        _MiniItemRewardTexture.height = (int)inSizeInfo._Size.y;
        _MiniItemRewardTexture.aspectRatio = inSizeInfo._AspectRatio;

        _MiniItemRewardTexture.keepAspectRatio = retainedAspectRatioMode;
    }
}
