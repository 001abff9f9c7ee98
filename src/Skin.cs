/*
 * Skin article made of two materials, head and body, loaded as separate assets and applied once
 * both callbacks have returned. loadCount counts outstanding callbacks from 2 down to 0; each
 * callback decrements it whether its load succeeded or not, and HandleSkinLoadCompleat acts at
 * zero. In cache mode, started by PrepareSkinInCache, the materials are only kept and the callback
 * is told; ApplyFromCache later puts them on any renderer and limbs. Otherwise the old skin is
 * removed, the head material goes on the target renderer and the body material on every limb, and
 * the mannequin's facial hair is re-applied.
 */
using UnityEngine;
using System;

[Serializable]
public class Skin : ClothingArticle
{
	private bool mLoadedSkin = false;
		
	public Material headMat;
	public Material bodyMat;

	private MannequinLimb[] bodyParts;
	/// <summary>
	/// Starts at 2, one for each pending asset.
	/// </summary>
	private int loadCount = 2;
	private const string SKIN_HEAD = "head";
	private const string SKIN_BODY = "body";
	/// <summary>
	/// Set by PrepareSkinInCache and cleared once both materials have arrived.
	/// </summary>
	private Action<Skin> OnSkinLoadedToCache;
	private bool loadingFromCache = false;
    private Skin oldSkin;

    #region CONSTRUCTORS
    /// <summary>
	/// Empty Constructor.
	/// </summary>
	public Skin() : base(string.Empty)
	{

	}

    /// <summary>
    /// Constructor.
    /// </summary>
    public Skin(string name) : base(name)
	{
        
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="item">Game item definition. <see cref="BRADADEX.WebService.GameItem"/></param>
    public Skin(BRADADEX.WebService.GameItem item)
    {
        // Chains to the parameterless base constructor and, unlike Shorts and Socks, copies no
        // slot or stadium tier.
        this.ID = item._id;
        this.name = item.displayName;
        this.maleAssetPath = item.maleAssetId;
        this.femaleAssetPath = item.femaleAssetId;
        this.previewImgId = item.previewImgId;
        this.subCategory = item.subcategory;
        this.itemType = item.type;
        this.itemRarity = item.rarity;
        this.defaultItem = true;
	}
	#endregion

    public override ArticleType slot {
		get {
			return ArticleType.Skin;
		}
	}

	public bool pLoadedSkin { get { return this.mLoadedSkin; } }
		
	private SkinnedMeshRenderer _skinRenderer { get { return Mannequin.Instance.skinRenderer; } }
		
	public Skin Apply(Skin oldSkin)
	{
		this.modifiedComponent = Mannequin.Instance.skinRenderer;
		this.bodyParts = Mannequin.Instance.limbs;
		this.oldSkin = oldSkin;
		Load();
		return this;
	}
	
	public override void Apply()
	{
		this.modifiedComponent = Mannequin.Instance.skinRenderer;
		this.bodyParts = Mannequin.Instance.limbs;
		// Passes the mannequin's current skin as the one to remove; if that is this instance, the
		// check in HandleSkinLoadCompleat keeps it.
		Apply(Mannequin.Instance.skin);
	}

	public override void Load()
	{
        string url = UserData.pPlayer.isMale ? this.maleAssetPath : this.femaleAssetPath;
		// The body path replaces every "head" in the URL with "body"; for example, "skins/head_02"
		// becomes "skins/body_02". Both requests start together, and the counter lets them finish
		// in either order.
		string bodyString = url.Replace(SKIN_HEAD, SKIN_BODY);
		SelneRa.ResourceManager.Load(url, OnHeadSkinLoaded, SelneRa.ResourceManager.ResourceType.Object, null, true, false);
		SelneRa.ResourceManager.Load(bodyString, OnBodySkinLoaded, SelneRa.ResourceManager.ResourceType.Object, null, true, false);
	}

	public void Load(SkinnedMeshRenderer headRenderer,  MannequinLimb[] limbs)
	{
		this.modifiedComponent = headRenderer;
		this.bodyParts = limbs;
		Load();
	}

	/// <summary>
	/// Nothing is released here; headMat and bodyMat stay set after Unload.
	/// </summary>
	public override void Unload()
	{
	}
	
	public void PrepareSkinInCache(Action<Skin> callback)
	{
		OnSkinLoadedToCache = callback;
		loadingFromCache = true;
		Load();
	}

	/// <summary>
	/// Uses whatever materials are held now; a null material leaves that part unchanged. Every limb
	/// must carry a SkinnedMeshRenderer.
	/// </summary>
	public void ApplyFromCache(SkinnedMeshRenderer skinRenderer, MannequinLimb[] limbs)
	{
		if(headMat != null)
		{
			skinRenderer.sharedMaterial = headMat;
		}
		
		if(bodyMat != null)
		{
			for(int i=0; i<limbs.Length; i++)
			{
				limbs[i].limbObject.GetComponent<SkinnedMeshRenderer>().sharedMaterial = bodyMat;
			}
		}
	}
	
	private void OnHeadSkinLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			if (inObject == null)
			{
				SelneRa.CGDebug.LogException("Head skin could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
				// A null asset still counts toward completion below.
			}
			else
			{
				headMat = (Material)inObject;
				AssetBundleShaderFix.FixShader(headMat);
			}
		}
		else if (inEvent == SelneRa.ResourceEvent.ERROR)
		{
			SelneRa.CGDebug.LogException("Failed to head skin at path " + inURL, SelneRa.CGDebug.Priority.High);
		}

		loadCount--;

		// mLoadedSkin becomes true only on the second callback, and it stays true after loadCount
		// is reset.
		this.mLoadedSkin = loadCount <= 0;

		HandleSkinLoadCompleat();
	}
	
	private void OnBodySkinLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			if (inObject == null)
			{
				SelneRa.CGDebug.LogException("Body Skin could not be found at path: " + inURL, SelneRa.CGDebug.Priority.High);
			}
			else
			{
				bodyMat = (Material)inObject;
				AssetBundleShaderFix.FixShader(bodyMat);
			}
		}
		else if (inEvent == SelneRa.ResourceEvent.ERROR)
		{
			SelneRa.CGDebug.LogException("Failed to bodu skin at path " + inURL, SelneRa.CGDebug.Priority.High);
		}
		
		loadCount--;

		this.mLoadedSkin = loadCount <= 0;

		HandleSkinLoadCompleat();
	}

	private void HandleSkinLoadCompleat()
	{
		if (loadCount <= 0)
		{
			// Cache mode applies nothing and removes no old skin; it only reports this instance
			// and resets its own state.
			if (loadingFromCache)
			{
				if (OnSkinLoadedToCache != null)
				{
					OnSkinLoadedToCache(this);
				}
				OnSkinLoadedToCache = null;
				loadingFromCache = false;
				loadCount = 2;
				return;
			}
			else
			{
				// The outgoing skin is removed only now, after both callbacks, and never when it
				// is this same instance.
				if (oldSkin != null && oldSkin != this)
				{
					oldSkin.Remove();
					oldSkin = null;
				}
				
				if(headMat != null)
				{
					modifiedComponent.sharedMaterial = headMat;
				}
				
				if(bodyMat != null)
				{
					for(int i=0; i < bodyParts.Length; i++)
					{
						bodyParts[i].limbObject.GetComponent<SkinnedMeshRenderer>().sharedMaterial = bodyMat;
					}
				}
				
				//Skin is applied after facial Hair thus facial hair is discarded and texture does not gets applied for facial Hair
				if(this.modifiedComponent == Mannequin.Instance.skinRenderer && Mannequin.Instance.facialHair != null)
				{
					Mannequin.Instance.facialHair.ReApplyFromCache();
				}
			}
			
			// The counter is reset so the same instance can be loaded again; the cache path
			// resets it before returning earlier.
			loadCount = 2;
		}
	}
}
