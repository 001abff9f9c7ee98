/*
 * Loads a torso mesh onto the mannequin's shirt renderer, then shows or hides sleeve limb objects
 * for the shirt's subcategory and rebinds bones from the mesh-info list. Apply clears isLoaded,
 * marks itself as the previous shirt, refreshes the jersey logic and calls Load, which builds the
 * limb list and copies the mesh-info array before requesting the asset; the Load overload does the
 * same for a given renderer, limbs and mesh infos. OnShirtLoaded copies mesh and materials,
 * keeping the renderer's second material when it has more than one. isLoaded turns true only when
 * an asset arrives, mLoadedShirt however loading ends; Unload resets both.
 */
using UnityEngine;
using BRADADEX.WebService;
using SelneRa;

[System.Serializable]
public class Shirt : ClothingArticle
{
    #region Variable

    private Shirt oldShirt;
    private bool mLoadedShirt;
    public string _ShirtAssetBundleName = "torso/";

    #endregion

    #region Constructor
    public Shirt() : base(string.Empty)
    {
    }

    public Shirt(string name) : base(name)
    {
    }

    public Shirt(BRADADEX.WebService.GameItem item)
        : base(item)
    {
        ID = item._id;
        name = item.displayName;
        maleAssetPath = item.maleAssetId;
        femaleAssetPath = item.femaleAssetId;
        previewImgId = item.previewImgId;
        itemSlot = item.slot;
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
        get { return ArticleType.Shirt; }
    }

    public bool pLoadedShirt
    {
        get { return mLoadedShirt; }
    }

    #endregion

    /// <summary>Apply the articel components to Mannequin </summary>
    public Shirt Apply(Shirt oldShirt)
    {
        this.oldShirt = oldShirt;

        if (oldShirt != this)
        {
            Apply();
        }
        return this;
    }

    public override void Apply()
    {
        isLoaded = false;
        // With oldShirt set to this, the callback never removes a previous shirt on this path; the
        // new mesh simply replaces the old one on the same renderer.
        oldShirt = this;
        modifiedComponent = Mannequin.Instance.shirtRenderer;
        // Called with this shirt before the asset request starts, so it runs ahead of the new mesh
        // being in place.
        JerseyManager.Instance.jerseyLogic.JustRefresh(this);
        Load();
    }

    #region LOAD ARTICAL
    /// <summary>Loads the given asset</summary>
    public override void Load()
    {
        limbs = CreateMannequinLimb(Mannequin.Instance.limbs);
        // Shallow copy of the array: later changes to the mannequin's list do not affect this
        // load.
        meshInfo = (SkinnedMeshRenderer[])Mannequin.Instance.pMeshInfo.Clone();
        LoadBundle();
    }



    /// <summary>
    /// Loads the given asset with parameters.
    /// </summary>
    public void Load(SkinnedMeshRenderer skinnedRenderer, MannequinLimb[] limbInfos, SkinnedMeshRenderer[] meshInfos)
    {

        isLoaded = false;
        oldShirt = this;
        modifiedComponent = skinnedRenderer;
        limbs = CreateMannequinLimb(limbInfos);
        meshInfo = (SkinnedMeshRenderer[])meshInfos.Clone();
        LoadBundle();
    }
    #endregion

    #region LOAD BUNDLE
    /// <summary>Loads the bundle and apply shirt.</summary>
    private void LoadBundle()
    {
        string path = UserData.pPlayer.isMale ? maleAssetPath : femaleAssetPath;
        ResourceManager.Load(path, OnShirtLoaded, SelneRa.ResourceManager.ResourceType.Object, null);
    }

    /// <summary>Called when the Bundle is  loaded.</summary>
    private void OnShirtLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            // A missing asset sets the loaded flag before returning, as a failed load does, so
            // waiting on that flag ends.
            if (inObject == null)
            {
                CGDebug.LogException("Shirt could not be found at path: " + inURL, CGDebug.Priority.High);
                mLoadedShirt = true;
                return;
            }
            // Destroy the previous shirt.
            if (oldShirt != null && oldShirt != this)
            {
                oldShirt.Remove();
                oldShirt = null;
            }

            SkinnedMeshRenderer skinnedMesh = (inObject as GameObject).GetComponent<SkinnedMeshRenderer>();
            if (skinnedMesh != null)
            {
                modifiedComponent.sharedMesh = skinnedMesh.sharedMesh;

                if (skinnedMesh.sharedMaterials != null)
                {
                    // Keeps slot 1 of the current renderer: with loaded materials [L0, L1] and
                    // current [C0, C1, C2], the result is [L0, C1]; with one or no current
                    // material, the loaded materials replace them all. Reading materials, not
                    // sharedMaterials, gives the renderer its own instances.
                    if (modifiedComponent.materials != null && modifiedComponent.materials.Length > 1)
                    {
                        modifiedComponent.sharedMaterials = new Material[] { skinnedMesh.sharedMaterials[0], modifiedComponent.materials[1] };
                    }
                    else
                    {
                        modifiedComponent.sharedMaterials = skinnedMesh.sharedMaterials;
                    }
                    // Runs on the renderer's first shared material.
                    AssetBundleShaderFix.FixShader(modifiedComponent.sharedMaterial);
                }

                // Disable or enable the arms as per the shirt loaded.
                UpdateArms();

                // Apply the effect as per the limb and meshInfo if needed.
                UpdateMeshInfo(modifiedComponent.sharedMesh);
            }
            // Set once a non-null asset arrives, even when it has no SkinnedMeshRenderer.
            isLoaded = true;
            mLoadedShirt = true;
        }
        else if (inEvent == SelneRa.ResourceEvent.FAILED)
        {
            CGDebug.LogException("Failed to load shirt at path " + inURL, CGDebug.Priority.High);

            mLoadedShirt = true;
        }
    }
    #endregion

    #region PRIVATE
    /// <summary>
    /// Changes the limb SetActive property according to the shirt loaded.
    /// </summary>
    private void UpdateArms()
    {
        // Only limbs of types NoSleeve, HalfSleeve and TankTop change; others are untouched.
        // Hoodie and JerseyLS show NoSleeve and hide HalfSleeve and TankTop; TShirt and JerseySS
        // show HalfSleeve and hide NoSleeve and TankTop; any other subcategory hides all three.
        if (limbs != null && limbs.Length > 0)
        {
            for (int i = 0; i < limbs.Length; i++)
            {
                if (subCategory == BRADADEX.WebService.GameItem.Subcategory.Hoodie ||
                    subCategory == BRADADEX.WebService.GameItem.Subcategory.JerseyLS)
                {
                    if (limbs[i].type.Equals(MannequinLimb.LimbType.NoSleeve))
                    {
                        limbs[i].limbObject.SetActive(true);
                        continue;
                    }
                }
                if (subCategory == BRADADEX.WebService.GameItem.Subcategory.TShirt ||
                    subCategory == BRADADEX.WebService.GameItem.Subcategory.JerseySS)
                {
                    if (limbs[i].type.Equals(MannequinLimb.LimbType.HalfSleeve))
                    {
                        limbs[i].limbObject.SetActive(true);
                        continue;
                    }
                }
                if (limbs[i].type.Equals(MannequinLimb.LimbType.HalfSleeve) ||
                    limbs[i].type.Equals(MannequinLimb.LimbType.NoSleeve) ||
                    limbs[i].type.Equals(MannequinLimb.LimbType.TankTop))
                {
                    limbs[i].limbObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Fetches the bones from the given Mesh info.
    /// </summary>
    private void UpdateMeshInfo(Mesh mesh)
    {
        // Takes a copy of the bones of the first mesh-info entry whose mesh name equals the new
        // mesh's name; a null entry or one without a mesh ends the search and the bones stay as
        // they were.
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

                if (mesh != null && modifiedComponent != null && meshInfo[i].sharedMesh.name.Equals(mesh.name))
                {
                    modifiedComponent.bones = (Transform[])meshInfo[i].bones.Clone();
                    break;
                }
            }
        }
    }
    #endregion

    #region REMOVE

    /// <summary>Unload the Asssetbundle.</summary>
    public override void Unload()
    {
        oldShirt = null;

        if (modifiedComponent != null)
        {
            // Only the bones are cleared; the mesh and materials stay assigned to the renderer.
            modifiedComponent.bones = null;
        }

        // Dropping limbs and mesh info means UpdateArms and UpdateMeshInfo have nothing to act on
        // until the next Load.
        limbs = null;
        meshInfo = null;

        // Released by the field's bundle name, not by this shirt's asset path.
        string bundleName = _ShirtAssetBundleName;
        ResourceManager.Unload(bundleName);
        isLoaded = false;
        mLoadedShirt = false;
    }

    #endregion
}
