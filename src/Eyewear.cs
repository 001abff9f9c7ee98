/*
 * Equips eyewear by loading the asset for the player's gender and copying its skinned mesh and
 * materials onto a target renderer. Apply targets the mannequin's eyewear renderer. The load
 * callback removes the previous eyewear, copies the mesh and materials, notifies cache listeners
 * and marks the load finished. PrepareEyewearInCache loads without needing a renderer, and
 * afterwards ApplyFromCache can copy the stored object onto any renderer. Unload empties the
 * materials, releases the eyewear bundle and zeroes the blend shapes.
 */
using System;
using SelneRa;
using UnityEngine;
using BRADADEX.WebService;
using System.Collections.Generic;

	[Serializable]
	public class Eyewear : ClothingArticle
	{

	    /// <summary>
	    /// Each completed load invokes every handler added so far through PrepareEyewearInCache.
	    /// </summary>
	    public Action<Eyewear> OnEyewearLoadedToCache;
        private const string EYEWEAR_BUNDLE_NAME = "eyewear/";

	    /// <summary>
	    /// Holds the loaded GameObject; ApplyFromCache reads its SkinnedMeshRenderer.
	    /// </summary>
	    public GameObject eyeWearRenderer;

        private Eyewear oldEyewear;

        private bool mLoadedEyewear;

        public bool pLoadedEyewear
        {
            get { return mLoadedEyewear; }
        }

		public Eyewear():base(string.Empty)
        {
            
        }

        public Eyewear(string name)
            : base(name)
        {
            
        }

        public Eyewear(GameItem item) : base(item)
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

        public override ArticleType slot { get { return ArticleType.Eyewear; } }

        /// <summary>
        /// Method called to set equipped eyewear for character 
        /// </summary>
        public Eyewear Apply(Eyewear oldEyewear)
        {
            this.oldEyewear = oldEyewear;
            // Re-applying the current eyewear does nothing, so it is neither reloaded nor removed
            // by its own callback.
            if (oldEyewear != this)
            {
                Apply();
            }
            return this;
        }

        public override void Apply()
        {
            modifiedComponent = Mannequin.Instance.eyewearRenderer;
            // The previous eyewear passed to Apply(Eyewear) is kept, so the completion handler
            // removes it once the load arrives.
            if (oldEyewear == null) oldEyewear = this;
            // On a first equip, oldEyewear is set to this, so the completion handler skips
            // removal.
            Load();
        }

        public override void Load()
        {
            // Players who are not male get femaleAssetPath.
            string resourcePath = UserData.pPlayer.isMale ? maleAssetPath : femaleAssetPath;
            
            ResourceManager.Load(resourcePath,
                OnEyewearLoaded, ResourceManager.ResourceType.Object, null, baseURLPath: true, cache: false);
        }

        /// <summary>
        /// Points the load at the given renderer instead of the mannequin's, and leaves oldEyewear
        /// as it was.
        /// </summary>
        public void Load(SkinnedMeshRenderer skinnedMeshRenderer)
        {
            modifiedComponent = skinnedMeshRenderer;
            Load();
        }

        /// <summary>
        /// Loads the eyewear and calls back once it is in the cache
        /// </summary>
        public void PrepareEyewearInCache(Action<Eyewear> callback)
        {
            OnEyewearLoadedToCache += callback;
            Load();
        }

        /// <summary>
        /// Copies the cached eyewear mesh and materials onto the given renderer
        /// </summary>
        public SkinnedMeshRenderer ApplyFromCache(SkinnedMeshRenderer renderer)
        {
            // This needs eyeWearRenderer from a completed load, as after the PrepareEyewearInCache
            // callback.
            renderer.enabled = true;
            renderer.sharedMesh = eyeWearRenderer.GetComponent<SkinnedMeshRenderer>().sharedMesh;
            renderer.sharedMaterials = eyeWearRenderer.GetComponent<SkinnedMeshRenderer>().sharedMaterials;

            return renderer;
        }

		void OnEyewearLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
				// An empty completion is logged and counted as finished. It returns before the
				// previous eyewear is removed, so that eyewear stays on.
				if (inObject == null) 
				{
					CGDebug.LogException("Eyewear could not be found at path: " + inURL, CGDebug.Priority.High);
					mLoadedEyewear = true;	
					return;
				}

                if (oldEyewear != null && oldEyewear != this)
                {
                    oldEyewear.Remove();
                    oldEyewear = null;
                }
                eyeWearRenderer = (GameObject)inObject;
                if (eyeWearRenderer != null && modifiedComponent != null)
                {
                    modifiedComponent.enabled = true;
                    modifiedComponent.sharedMesh = eyeWearRenderer.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                    // When the source has no materials array, the target keeps its current
                    // materials.
                    if(eyeWearRenderer.GetComponent<SkinnedMeshRenderer>().sharedMaterials != null)
                        modifiedComponent.sharedMaterials = eyeWearRenderer.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                }


                if (OnEyewearLoadedToCache != null)
                {
                    OnEyewearLoadedToCache(this);
                }

                mLoadedEyewear = true;

            }
            else if (inEvent == ResourceEvent.ERROR)
            {
                // Failure is also marked finished, without logging, so pLoadedEyewear reports
                // completion rather than success.
                mLoadedEyewear = true;
            }
        }

        public override void Unload()
        {
            oldEyewear = null;

            // A renderer that was never set, as after a load made only for the cache, is skipped.
            if(modifiedComponent != null)
                modifiedComponent.materials = new Material[0];

            ResourceManager.Unload(EYEWEAR_BUNDLE_NAME, false, true);
            ResetBlendShapes();
            mLoadedEyewear = false;
        }
        
        /// <summary>
        /// Zeroes every blend shape weight of the mesh still assigned to the renderer, because
        /// Unload empties the materials but leaves the mesh. With no renderer or no mesh, it
        /// returns at once.
        /// </summary>
        void ResetBlendShapes()
	    {
	        if (modifiedComponent == null || modifiedComponent.sharedMesh == null)
	        {
	            return;
	        }
	            
	        for (var i = 0; i < modifiedComponent.sharedMesh.blendShapeCount; i++)
	        {
	            modifiedComponent.SetBlendShapeWeight(i, 0);
	        }
	    }
}
