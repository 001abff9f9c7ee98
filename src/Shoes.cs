/*
 * Loads a shoe asset and copies its mesh and materials onto the mannequin's shoes renderer or onto
 * one passed to Load. Apply(old) records the previous pair and, unless it is the same object,
 * targets the mannequin renderer and starts the request. OnShoeLoaded removes a different previous
 * pair, copies mesh and materials and sets the loaded flag, which also turns true when the asset
 * is missing or the request fails.
 */
using UnityEngine;
using BRADADEX.WebService;
using SelneRa;

[System.Serializable]
public class Shoes : ClothingArticle
{
    #region Variable

    private GameObject obj;
    private Shoes oldShoes;
    public string _ShoeAssetBundleName = "shoes/";
    private bool mLoadedShoes;
    #endregion

    #region Constructor

    public Shoes() : base(string.Empty)
    {
    }
    public Shoes(string name) : base(name)
    {
    }

    public Shoes(BRADADEX.WebService.GameItem item) : base(item)
    {
        ID = item._id;
        name = item.displayName;
        maleAssetPath = item.maleAssetId;
        femaleAssetPath = item.femaleAssetId;
        previewImgId = item.previewImgId;
        itemType = item.type;
        itemRarity = item.rarity;
        stadiumTierUnlock = item.stadiumTierUnlock;
        subCategory = item.subcategory;
        defaultItem = true;
    }
    #endregion

    #region PROPERTIES

    public override ArticleType slot
    {
        get { return ArticleType.Shoes; }
    }

    public bool pLoadedShoes
    {
        get { return mLoadedShoes; }
    }

    public GameObject pObj
    {
        get { return obj; }
    }

    #endregion

    /// <summary>
    /// Apply the current selected shoes.
    /// </summary>
    /// <param name="oldShoes">Previously loaded shoes.</param>
    public Shoes Apply(Shoes oldShoes)
    {
        // Unlike Shirt and FacialHair, Apply does not overwrite this value, so a different
        // previous pair is removed in the callback.
        this.oldShoes = oldShoes;
        if (oldShoes != this)
        {
            Apply();
        }
        return this;
    }

    public override void Apply()
    {
        modifiedComponent = Mannequin.Instance.shoesRenderer;

        Load();
    }

    #region LOAD
    public override void Load()
    {
        string path = UserData.pPlayer.isMale ? maleAssetPath : femaleAssetPath;
        // No pending-request guard: each call issues a new request and callback.
        ResourceManager.Load(path, OnShoeLoaded, ResourceManager.ResourceType.Object, null);
    }

    /// <summary>
    /// Loads the shoes from the assetbundle.
    /// </summary>
    public void Load(SkinnedMeshRenderer skinnedMeshRenderer)
    {
        // Leaves oldShoes as it was, so a previous pair recorded by an earlier Apply may still be
        // removed on load.
        modifiedComponent = skinnedMeshRenderer;
        
        Load();
    }

    /// <summary>
    /// Called when the asset is loaded.
    /// </summary>
    private void OnShoeLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            // A missing asset sets the loaded flag, as a failed load does.
            if (inObject == null)
            {
                SelneRa.CGDebug.LogException("Shoes could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
                mLoadedShoes = true;
                return;
            }

            // Removal waits until the new asset has arrived.
            if (oldShoes != null && oldShoes != this)
            {
                oldShoes.Remove();
                oldShoes = null;
            }

            SkinnedMeshRenderer skinnedMesh = (inObject as GameObject).GetComponent<SkinnedMeshRenderer>();
            if (skinnedMesh != null)
            {
                // Only mesh and materials are copied; the renderer's bones are left as they are.
                modifiedComponent.sharedMesh = skinnedMesh.sharedMesh;

                if (skinnedMesh.sharedMaterials != null)
                {
                    modifiedComponent.sharedMaterials = skinnedMesh.sharedMaterials;
                }
            }
            // True however a COMPLETE or FAILED event ends loading, so code waiting on
            // pLoadedShoes is not left waiting after either.
            mLoadedShoes = true;

        }
        else if (inEvent == ResourceEvent.FAILED)
        {
            CGDebug.LogException("Failed to load shoes at path " + inURL, CGDebug.Priority.High);
            mLoadedShoes = true;
        }
    }
    #endregion

    #region REMOVE
    /// <summary>
    /// Unload the asset.
    /// </summary>
    public override void Unload()
    {
        // With obj null, Unload returns before clearing oldShoes, releasing the bundle or
        // resetting the loaded flag.
        if (obj == null)
        {
            return;
        }

        if (obj != null)
        {
            Object.Destroy(obj);
        }
        obj = null;
        oldShoes = null;
        // Released by the field's bundle name rather than this pair's asset path.
        ResourceManager.Unload(_ShoeAssetBundleName);
        mLoadedShoes = false;
    }

    #endregion

    #region PRIVATE

    private void UnlinkBones()
    {
    }

    #endregion
}
