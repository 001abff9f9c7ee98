/*
 * Switches the mannequin's hair or headgear renderer to the mesh and materials of a loaded asset
 * and rebinds its bones. Apply copies the mannequin's mesh-info array and default hair renderer,
 * then Load starts an asset request, one at a time. OnHairLoaded removes the previous hair if it
 * is another object, copies mesh and materials from the asset's SkinnedMeshRenderer, rebinds bones
 * and calls any cache callback. The loading flag blocks repeat requests until the callback runs,
 * and the loaded flag turns true however loading ends.
 */
using UnityEngine;
using BRADADEX.WebService;
using SelneRa;

[System.Serializable]
public class Hair : AbstractArticle
{
    #region VARIABLE

    // aassetbundle name
    private const string mHairAssetBundleName = "hair/";
    private GameObject obj;

    /// <summary>
    /// Left pointing at the loaded asset's renderer after each successful load.
    /// </summary>
    public SkinnedMeshRenderer headGearRenderer;
    private SkinnedMeshRenderer modifiedComponent;
    private SkinnedMeshRenderer defaultHairMeshInfo;
    private SkinnedMeshRenderer[] meshInfo;
    private Hair oldHair;
    /// <summary>
    /// True from the moment a request is issued until its callback reports COMPLETE or FAILED;
    /// while true, Load issues nothing.
    /// </summary>
    private bool mIsLoadingHair;
    private bool mLoadedHair;

    /// <summary>
    /// Set by PrepareHeadGearInCache and invoked with this item after each completed load that
    /// finds its asset; it is never cleared, so later loads call it again.
    /// </summary>
    private System.Action<Hair> OnHeadGearLoadedToCache = null;
    #endregion

    #region CONSTRUCTORS

    public Hair() : base(string.Empty)
    {
    }

    public Hair(string name) : base(name)
    {
    }

    public Hair(BRADADEX.WebService.GameItem item) : base(item)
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
        get { return ArticleType.Hair; }
    }

    public GameObject pObj
    {
        get { return obj; }
    }

    public bool pIsLoadingHair
    {
        get { return mIsLoadingHair; }
    }

    public bool pLoadedHair
    {
        get { return mLoadedHair; }
    }

    #endregion

    /// <summary>
    /// Apply the selected hair item.
    /// </summary>
    /// <param name="oldHair">Previous hair item.</param>
    public Hair Apply(Hair oldHair)
    {
        this.oldHair = oldHair;
        if (oldHair != this)
        {
            Apply();
        }
        return this;
    }

    public override void Apply()
    {
        modifiedComponent = Mannequin.Instance.hairRenderer;
        // Array Clone is a shallow copy: the renderers are shared, but later changes to the
        // mannequin's array do not change this list.
        meshInfo = (SkinnedMeshRenderer[])Mannequin.Instance.pMeshInfo.Clone();
        defaultHairMeshInfo = Mannequin.Instance.pDefaultHairInfo;
        Load();
    }

    /// <summary>
    /// Loads the given hair item.
    /// </summary>
    public void Load(SkinnedMeshRenderer skinnedMeshRenderer, SkinnedMeshRenderer[] meshInfos, SkinnedMeshRenderer defaultHairInfo)
    {
        meshInfo = (SkinnedMeshRenderer[])meshInfos.Clone();
        modifiedComponent = skinnedMeshRenderer;
        defaultHairMeshInfo = defaultHairInfo;

        Load();
    }

    public override void Remove()
    {
        Unload();
    }

    public override void Load()
    {
        string path = UserData.pPlayer.isMale ? maleAssetPath : femaleAssetPath;

        // A call made while a request is pending is dropped, including one from
        // PrepareHeadGearInCache, whose stored callback then fires with the pending result.
        if (!mIsLoadingHair)
        {
            mIsLoadingHair = true;
            ResourceManager.Load(path, OnHairLoaded, ResourceManager.ResourceType.Object, null);
        }
    }
    
    public void PrepareHeadGearInCache(System.Action<Hair> callback)
    {
        OnHeadGearLoadedToCache = callback;
        Load();
    }

    #region PRIVATE

    /// <summary>
    /// Called when the asssetbundle is loaded.
    /// </summary>
    private void OnHairLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            mIsLoadingHair = false;

            if (inObject == null)
            {
                SelneRa.CGDebug.LogException("Eyewear could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
                mLoadedHair = true;
                return;
            }

            // The previous hair's Remove runs its Unload, which zeroes blend shapes on its own
            // target renderer and nulls that item's renderer reference, not this one's.
            if (oldHair != null && (oldHair != this))
            {
                oldHair.Remove();
                oldHair = null;
            }

            headGearRenderer = (inObject as GameObject).GetComponent<SkinnedMeshRenderer>();

            if (headGearRenderer != null && modifiedComponent != null)
            {
                // Assigns the asset's mesh and materials directly, so the renderer shares them
                // with the loaded asset.
                modifiedComponent.sharedMesh = headGearRenderer.sharedMesh;

                if (headGearRenderer.sharedMaterials != null)
                {
                    modifiedComponent.sharedMaterials = headGearRenderer.sharedMaterials;

                    // Apply the effect as per the limb and meshInfo if needed.
                    UpdateMeshInfo(modifiedComponent.sharedMesh);
                }
            }
            
            if(OnHeadGearLoadedToCache != null)
            {
                OnHeadGearLoadedToCache?.Invoke( this );
            }

            mLoadedHair = true;
        }
        else if (inEvent == SelneRa.ResourceEvent.FAILED)
        {
            mIsLoadingHair = false;
            mLoadedHair = true;
        }
        
    }

    #endregion

    #region PUBLIC

    /// <summary>
    /// Unload the asssetbundle.
    /// </summary>
    public override void Unload()
    {
        // Must run before modifiedComponent is nulled below, since ResetBlendShapes works on that
        // renderer.
        ResetBlendShapes();

        // Destroy the object instantiated.
        if (obj != null)
        {
            Object.Destroy(obj);
        }
        obj = null;

        string bundleName = mHairAssetBundleName;
        ResourceManager.Unload(bundleName);
        modifiedComponent = null;
        // mIsLoadingHair is left as it is, so a pending request still blocks new loads.
        mLoadedHair = false;
    }

    private void ResetBlendShapes()
    {
        if (modifiedComponent == null || modifiedComponent.sharedMesh == null)
        {
            return;
        }

        for (int i = 0; i < modifiedComponent.sharedMesh.blendShapeCount; ++i)
        {
            modifiedComponent.SetBlendShapeWeight(i, 0);
        }
    }

    /// <summary>
    /// Starts from the default hair renderer's bones, then takes a copy of the bones of the first
    /// mesh-info entry whose mesh name equals the new mesh's name. Example: entries with meshes
    /// named A and B and a new mesh named B give B's bones; if the first entry is null or has no
    /// mesh, the search stops and the default bones remain.
    /// </summary>
    private void UpdateMeshInfo(Mesh mesh)
    {
        if(defaultHairMeshInfo != null)
        {
            modifiedComponent.bones = defaultHairMeshInfo.bones;
        }

        if (meshInfo != null && meshInfo.Length > 0)
        {
            for (int i = 0; i < meshInfo.Length; i++)
            {
                if (meshInfo[i] == null)
                {
                    
                    return;
                }

                if (meshInfo[i].sharedMesh == null)
                {
                    return;
                }

                if (mesh != null && (modifiedComponent != null) && meshInfo[i].sharedMesh.name.Equals(mesh.name))
                {
                    modifiedComponent.bones = (Transform[])meshInfo[i].bones.Clone();
                    break;
                }
            }
        }
    }

    #endregion
}
