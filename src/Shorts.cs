/*
 * Shorts article that loads its mesh asynchronously through SelneRa.ResourceManager and swaps it
 * onto a target SkinnedMeshRenderer, by default the mannequin's shorts renderer. Apply records the
 * previously worn shorts, Load gathers limb and mesh data, and LoadBundle requests the male or
 * female asset path based on the player. When the asset arrives, OnShortLoaded removes the old
 * shorts, copies the mesh and materials, shows or hides the knee limbs for Shorts or Pants, and
 * borrows bones from the matching mesh entry. pLoadedShorts turns true on success and on failure
 * alike.
 */
using UnityEngine;
using System;

[Serializable]
public class Shorts : ClothingArticle
{
	/// <summary>
	/// Previous shorts; they are removed only in OnShortLoaded, once the new asset is in hand.
	/// </summary>
	private Shorts oldShorts;
	public string _ShortsAssetBundleName = "shorts/";
	
	private bool mLoadedShorts = false;

	#region CONSTRUCTORS
	/// <summary>
	/// Empty Constructor.
	/// </summary>
	public Shorts() : base(string.Empty)
	{
	}
	
	/// <summary>
	/// Constructor.
	/// </summary>
	public Shorts(string name) : base(name)
	{

	}

    /// <summary>
	/// Constructor.
	/// </summary>
    public Shorts(BRADADEX.WebService.GameItem item) : base(item)
    {
        this.ID = item._id;
        this.name = item.displayName;
        this.maleAssetPath = item.maleAssetId;
        this.femaleAssetPath = item.femaleAssetId;
        this.previewImgId = item.previewImgId;
        this.itemSlot = item.slot;
        this.subCategory = item.subcategory;
        this.itemType = item.type;
		this.itemRarity = item.rarity;
		this.stadiumTierUnlock = item.stadiumTierUnlock;
		// Every article built from a GameItem is flagged as a default item.
		this.defaultItem = true;
	}
	#endregion

	public override ArticleType slot {
		get {
			return ArticleType.Shorts;
		}
	}
	
	public bool pLoadedShorts { get { return this.mLoadedShorts; } }

	public Shorts Apply(Shorts oldShorts)
	{
		this.oldShorts = oldShorts;
		// Re-applying the shorts already worn loads nothing, though the reference is still stored.
		if (oldShorts != this)
		{
			Apply();
		}
		return this;
	}

	public override void Apply ()
	{
		this.modifiedComponent = Mannequin.Instance.shortsRenderer;
		this.Load();
	}

	public override void Load()
	{
		limbs = CreateMannequinLimb(Mannequin.Instance.limbs);
        // Array Clone copies the array but not the renderers it holds.
        this.meshInfo = (SkinnedMeshRenderer[])Mannequin.Instance.pMeshInfo.Clone();
		LoadBundle();
	}

	public void Load(SkinnedMeshRenderer skinnedRenderer, MannequinLimb[] limbInfos, SkinnedMeshRenderer[] meshInfos)
	{
		this.modifiedComponent = skinnedRenderer;
		// Targets any renderer, with caller-supplied limbs and mesh data instead of the
		// mannequin's.
		this.limbs = CreateMannequinLimb(limbInfos);
		this.meshInfo = (SkinnedMeshRenderer[])meshInfos.Clone();
		LoadBundle();
	}

	private void LoadBundle()
	{		
		string url = UserData.pPlayer.isMale ? this.maleAssetPath : this.femaleAssetPath;
		SelneRa.ResourceManager.Load(url, OnShortLoaded, SelneRa.ResourceManager.ResourceType.Object, null, true, false);
	}

	private void OnShortLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			if (inObject == null)
			{
				SelneRa.CGDebug.LogException("Shorts could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
				// Loaded here means finished, not succeeded.
				mLoadedShorts = true;
				return;
			}
			
			if (oldShorts != null && oldShorts != this)
			{
				oldShorts.Remove();
				oldShorts = null;
			}

            SkinnedMeshRenderer renderer = ((GameObject)inObject).GetComponent<SkinnedMeshRenderer>();

            if (renderer != null)
			{
				modifiedComponent.sharedMesh = renderer.sharedMesh;
				if (renderer.sharedMaterials != null)
				{
					modifiedComponent.sharedMaterials = renderer.sharedMaterials;
					AssetBundleShaderFix.FixShader(modifiedComponent.sharedMaterial);
				}
				// UpdateLegs and UpdateMeshInfo run only when the asset has a SkinnedMeshRenderer.
				UpdateLegs();
				UpdateMeshInfo(modifiedComponent.sharedMesh);
			}
			
			mLoadedShorts = true;

		}
		else if (inEvent == SelneRa.ResourceEvent.ERROR)
		{
			SelneRa.CGDebug.LogException("Failed to load shorts at path " + inURL, SelneRa.CGDebug.Priority.High);
			mLoadedShorts = true;
		}
	}


	private void UpdateLegs()
	{
		if (this.limbs != null && this.limbs.Length > 0)
		{
			for (int i = 0; i < this.limbs.Length; i++)
			{
				// Only Knees limbs change: they are shown for the Shorts subcategory and hidden
				// for Pants; other subcategories leave them as they are.
				if (this.subCategory == BRADADEX.WebService.GameItem.Subcategory.Shorts && this.limbs[i].type == MannequinLimb.LimbType.Knees)
				{
					this.limbs[i].limbObject.SetActive(true);
				}
				else if (subCategory == BRADADEX.WebService.GameItem.Subcategory.Pants && this.limbs[i].type == MannequinLimb.LimbType.Knees)
				{
					this.limbs[i].limbObject.SetActive(false);
				}
			}
		}
	}
	
	private void UpdateMeshInfo(Mesh mesh)
	{
		if (meshInfo != null && meshInfo.Length > 0)
		{
			for (int i = 0; i < meshInfo.Length; i++)
			{
				// A null entry ends the whole search, not just that entry.
				if(meshInfo[i] == null || mesh == null)
					return;

				// Entries are matched by mesh name; the first match that has bones supplies a copy
				// of its bone array to the target renderer.
				if (meshInfo[i].sharedMesh.name.Equals(mesh.name))
				{
					if (meshInfo[i].bones != null && meshInfo[i].bones.Length > 0)
					{					
						this.modifiedComponent.bones = (Transform[])meshInfo[i].bones.Clone();
						break;
					}
				}
			}	
		}
	}

	public override void Unload() 
	{
		// Clears references but leaves the target renderer's mesh and materials as they are.
		oldShorts = null;
		limbs = null;
		
		//All shorts will be loaded from "Shorts/" bundle
		SelneRa.ResourceManager.Unload(this._ShortsAssetBundleName, false, true);	

		mLoadedShorts = false;
	}
}
