/*
 * Socks article that loads a mesh and materials asynchronously and copies them onto a target
 * renderer, by default the mannequin's socks renderer. Apply(Socks) records the outgoing socks and
 * skips re-applying the same instance. OnSocksLoaded removes the outgoing socks only after a
 * non-null asset has arrived. pLoadedSocks is set on success, on a missing asset and on error
 * alike, and Unload clears the renderer's materials and unloads the shared "socks/" bundle.
 */
using UnityEngine;
using System;

[Serializable]
public class Socks : ClothingArticle
{
	private Socks oldSocks;
	/// <summary>
	/// Bundle name used only by Unload; loading uses the male or female asset path instead.
	/// </summary>
	public string _SocksAssetBundleName = "socks/";

	private bool mLoadedSocks = false;
	
	#region CONSTRUCTORS
	/// <summary>
	/// Empty Constructor.
	/// </summary>
	public Socks() : base(string.Empty)
	{
		
	}
	
	/// <summary>
	/// Constructor.
	/// </summary>
	public Socks(string name) : base(name)
	{
		
	}

    /// <summary>
	/// Constructor.
	/// </summary>
    public Socks(BRADADEX.WebService.GameItem item) : base (item)
    {
        this.ID = item._id;
        this.name = item.displayName;
        this.maleAssetPath = item.maleAssetId;
        this.femaleAssetPath = item.femaleAssetId;
        this.previewImgId = item.previewImgId;
        this.itemType = item.type;
        this.itemRarity = item.rarity;
		this.stadiumTierUnlock = item.stadiumTierUnlock;
        this.subCategory = item.subcategory;
        this.defaultItem = true;
	}
	#endregion

	public override ArticleType slot {
		get {
			return ArticleType.Socks;
		}
	}

	public bool pLoadedSocks { get { return this.mLoadedSocks; } }

	public Socks Apply(Socks oldSocks)
	{
		// Re-applying the socks already worn does nothing beyond storing the reference.
		this.oldSocks = oldSocks;
		if (oldSocks != this)
		{
			Apply();
		}
		return this;
	}

	public override void Apply ()
	{
		this.modifiedComponent = Mannequin.Instance.socksRenderer;
        // This keeps the old socks stored by Apply(Socks), so the callback's
        // removal check removes the previous socks.
        if (this.oldSocks == null) this.oldSocks = this;
		Load();
	}

    /// <summary>
    /// Load model and materials asynchronously from asset details stored in the class.
    /// </summary>
	public override void Load()
	{
        // The asset path follows the player's gender, not the article's.
        string url = UserData.pPlayer.isMale ? this.maleAssetPath : this.femaleAssetPath;
        SelneRa.ResourceManager.Load(url, OnSocksLoaded, SelneRa.ResourceManager.ResourceType.Object, null, true, false);
	}

    /// <summary>
    /// Load model and materials asynchronously from asset details stored in the class.
    /// </summary>
	public void Load(SkinnedMeshRenderer skinnedMeshRenderer)
	{
		// Lets the socks load onto any renderer while leaving oldSocks as it was.
		this.modifiedComponent = skinnedMeshRenderer;
		Load();
	}

	private void OnSocksLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			if (inObject == null)
			{
				SelneRa.CGDebug.LogException("Socks could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
				mLoadedSocks = true;
				return;
			}
			
			if (oldSocks != null && oldSocks != this)
			{
				oldSocks.Remove();
				oldSocks = null;
			}


            // inObject is cast to GameObject; a missing renderer leaves the target's mesh
            // unchanged but still marks loading done.
            SkinnedMeshRenderer renderer = ((GameObject)inObject).GetComponent<SkinnedMeshRenderer>();

            if (renderer != null)
			{
				modifiedComponent.sharedMesh = renderer.sharedMesh;
				if (renderer.sharedMaterials != null)
				{
					modifiedComponent.sharedMaterials = renderer.sharedMaterials;
					AssetBundleShaderFix.FixShader(modifiedComponent.sharedMaterial);
				}
			}
			mLoadedSocks = true;
			
		}
		else if (inEvent == SelneRa.ResourceEvent.ERROR)
		{
			SelneRa.CGDebug.LogException("Failed to load socks at path " + inURL, SelneRa.CGDebug.Priority.High);
			mLoadedSocks = true;
		}
	}

	public override void Unload() 
	{
		oldSocks = null;
		if(modifiedComponent != null)
		{			
			// Replaces the renderer's material array with an empty one before the bundle is
			// unloaded.
			modifiedComponent.materials = new Material[0];
		}
		string bundle = this._SocksAssetBundleName;
		SelneRa.ResourceManager.Unload(bundle, false, true);
		mLoadedSocks = false;
	}
}
