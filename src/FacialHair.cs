/*
 * Shows a facial-hair texture on the head skin's material by writing it into the _Tattoo5Texture
 * property along with a fixed _PosScale5 vector. Apply(old) records the previous item and, unless
 * it is the same object, targets the mannequin's skin renderer and calls Load, which picks the
 * male or female asset path. An empty path clears the property at once; otherwise the texture
 * arrives later in OnFacialHairLoaded. The loaded flag turns true however loading ends and goes
 * back to false only in Unload, which clears the property and releases the bundle.
 */
using UnityEngine;
using BRADADEX.WebService;
using SelneRa;
using System;

[System.Serializable]
public class FacialHair : ClothingArticle
{
    #region VARIABLE

    // assetbundle name
    private const string FACIAL_HAIR_BUNDLE_NAME = "facehair/";

    // texture property
    private const string posTextureProperty = "_Tattoo5Texture";

    // post scale property
    private const string posScaleProperty = "_PosScale5";

    // texture
    public Texture facialHairTexture;
    private FacialHair oldFacialHair;
    private Material headSkinMat;
    /// <summary>
    /// True once a load ends in any way: empty path, texture applied, asset missing or request
    /// failed; only Unload resets it.
    /// </summary>
    private bool mLoadedFacialHair;
    /// <summary>
    /// Written to _PosScale5 every time a texture is set, so every facial hair item uses this same
    /// placement.
    /// </summary>
    Vector4 positionScale = new Vector4(0, -2.73f, 10.1f, 4.98f);
    #endregion

    #region CONSTRUCTORS

    public FacialHair() : base(string.Empty)
    {
    }
    public FacialHair(string name) : base(name)
    {
    }

    public FacialHair(BRADADEX.WebService.GameItem item) : base(item)
    {
        ID = item._id;
        name = item.displayName;
        maleAssetPath = item.maleAssetId;
        femaleAssetPath = item.femaleAssetId;
        previewImgId = item.previewImgId;
        subCategory = item.subcategory;
        itemType = item.type;
        itemRarity = item.rarity;
        stadiumTierUnlock = item.stadiumTierUnlock;
        defaultItem = true;
    }

    #endregion

    #region PROPERTIES

    public override ArticleType slot
    {
        get { return ArticleType.FacialHair; }
    }

    public bool pLoadedFacialHair
    {
        get { return mLoadedFacialHair; }
    }

    #endregion

    /// <summary>
    /// Apply the selected facial hair item.
    /// </summary>
    /// <param name="oldFacialHair">Previous facial hair item.</param>
    public FacialHair Apply(FacialHair oldFacialHair)
    {
        this.oldFacialHair = oldFacialHair;
        if (oldFacialHair != this)
        {
            Apply();
        }
        return this;
    }

    public override void Apply()
    {
        modifiedComponent = Mannequin.Instance.skinRenderer;
        // Because oldFacialHair becomes this, the callback's removal of a previous item is skipped
        // on this path; the new texture overwrites the same material property instead.
        oldFacialHair = this;
        Load();
    }

    /// <summary>
    /// Load the facial hair bundle.
    /// </summary>
    public override void Load()
    {
        string path = UserData.pPlayer.isMale ? maleAssetPath : femaleAssetPath;

        // No facial hair.
        if (string.IsNullOrEmpty(path))
        {
            mLoadedFacialHair = true;
            // Reading material rather than sharedMaterial gives this renderer its own material
            // instance, so the cleared property does not spread to other renderers using the same
            // material.
            modifiedComponent.material.SetTexture(posTextureProperty, null);
        }
        // Load the assetbundle.
        else
        {
            ResourceManager.Load(path, OnFacialHairLoaded, SelneRa.ResourceManager.ResourceType.Object, null);
        }
    }

    /// <summary>
    /// Sets the target renderer without touching oldFacialHair, so any previous item recorded
    /// earlier stays recorded.
    /// </summary>
    public void Load(SkinnedMeshRenderer skinnedMeshRenderer)
    {
        modifiedComponent = skinnedMeshRenderer;

        Load();
    }

    /// <summary>
    /// Reapplies an already loaded facial hair item to the mannequin.
    /// </summary>
    public void ReApplyFromCache()
    {
        // Reuses the texture kept from the last successful load; needs modifiedComponent from an
        // earlier Apply or Load.
        if (facialHairTexture == null)
        {
            return;
        }
        modifiedComponent.material.SetVector(posScaleProperty, positionScale);
        modifiedComponent.material.SetTexture(posTextureProperty, facialHairTexture);
    }

    private void OnFacialHairLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            if (inObject == null)
            {
                SelneRa.CGDebug.LogException("Facial Hair could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
                mLoadedFacialHair = true;
                return;
            }

            // The previous item is removed only after the new asset has arrived, and only when it
            // is a different object.
            if (oldFacialHair != null && oldFacialHair != this)
            {
                oldFacialHair.Remove();
                oldFacialHair = null;
            }

            facialHairTexture = (Texture)inObject;

            if (facialHairTexture != null)
            {
                modifiedComponent.material.SetVector(posScaleProperty, positionScale);
                modifiedComponent.material.SetTexture(posTextureProperty, facialHairTexture);
            }
            mLoadedFacialHair = true;

        }
        else if (inEvent == SelneRa.ResourceEvent.FAILED)
        {
            SelneRa.CGDebug.LogException("Failed to load Eyewear at path " + inURL, SelneRa.CGDebug.Priority.High);
            mLoadedFacialHair = true;
        }
    }

    /// <summary>
    /// Unload the assetbundle.
    /// </summary>
    public override void Unload()
    {
        oldFacialHair = null;
        if (modifiedComponent != null)
        {
            // This clears only the facial hair slot on the shared head renderer.
            modifiedComponent.material.SetTexture(posTextureProperty, null);
        }

        // Releases by the fixed bundle name, not by this item's asset path.
        string bundleName = FACIAL_HAIR_BUNDLE_NAME;
        ResourceManager.Unload(bundleName);
        mLoadedFacialHair = false;
    }
}
