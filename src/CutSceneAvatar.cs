/*
 * Builds a cutscene character from outfit data. A non-defender gets shirt, shorts, socks, shoes,
 * face blends, skin materials, hair and ball, while a defender only gets a hair prefab that is
 * loaded asynchronously and bound to this rig's bones by name. Ball and hair assets arrive through
 * resource-loader callbacks that swap materials or instantiate prefabs once loading completes.
 * Initialize must run first: it caches the child transforms the hair callback searches and finds
 * the spine bone that Update uses to keep the blob shadow under the character.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SelneRa;

public class CutSceneAvatar : MonoBehaviour {

    public SkinnedMeshRenderer skinRenderer;
    public SkinnedMeshRenderer shirtRenderer;
    public SkinnedMeshRenderer shortsRenderer;
    public SkinnedMeshRenderer shoesRenderer;
    public SkinnedMeshRenderer socksRenderer;
    public SkinnedMeshRenderer hairRenderer;

	public MannequinLimb[]			limbs;
	public SkinnedMeshRenderer[]	meshInfos;
	public SkinnedMeshRenderer		defaultHairInfo;
	public MeshRenderer				ballRenderer;

    public Animator _Animator;
    public Animation _Animation;
    public string[]	_StartAnims;

    public Transform		_RootBone;
    public Transform		_BlobShadow;
    public bool				_IsDefender = true;
    public Vector3			_ShadowOffset = Vector3.zero;


    private GameObject		hairObj;
    private Transform[]		mChildTransforms;
    private Transform		mBipSpineCenter;
    private string 			mGender;

    /// <summary>
    /// A null outfit skips all loading but still finds the spine bone and hides the shadow. With an
    /// outfit, a shirt on a non-defender selects the full outfit; otherwise only hair is loaded,
    /// and LoadHair acts only for defenders.
    /// </summary>
    public virtual void Initialize(OutfitData outfitData)
    {
        if (outfitData != null)
        {
            // Cached here for OnHairLoaded, which matches hair bones by name against this list.
            mChildTransforms = gameObject.GetComponentsInChildren<Transform>();
            if (outfitData.shirt != null && !_IsDefender)
            {
                LoadOutfit(outfitData);
            }
            else if (outfitData.hair != null)
            {
                mGender = outfitData._Gender;
                LoadHair(outfitData.hair);
            }
        }

        if (_RootBone != null)
        {
            mBipSpineCenter = _RootBone.Find("Bip001");
        }

        if (_BlobShadow != null)
        {
            // Update keeps positioning the shadow even while it stays inactive.
            _BlobShadow.gameObject.SetActive(false);
        }
    }

	public void EquipNewBall (string ID) {
		// The asset path is the ball's bundle name followed by its ID; OnBallLoaded applies the
		// loaded result.
		ResourceManager.Load (ArticleCatalogue.GetBundleNameByArticleType (ArticleType.Ball, ID) + ID, OnBallLoaded, ResourceManager.ResourceType.Object, null, true);
	}

    public void PlayWalkAnim()
    {
        // The int overload excludes the upper bound, so every clip index can be chosen; the array
        // must not be empty.
        _Animation.Play(_StartAnims[UnityEngine.Random.Range(0, _StartAnims.Length)]);
    }

    private void LoadOutfit(OutfitData data)
    {
        mGender = data._Gender;
        data.shirt.Load(shirtRenderer, limbs, meshInfos);

        data.shorts.Load(shortsRenderer, limbs, meshInfos);

        data.socks.Load(socksRenderer);

        data.shoes.Load(shoesRenderer);

        if (data.skin != null)
        {
            ApplyFacialBlends(data.Face, data.skin, data._Gender);
        }

        if (!_IsDefender)
        {
            // Hair is applied to the existing renderer here, unlike the defender path, which
            // instantiates a hair prefab.
            if(data.hair != null && hairRenderer != null)
            {
                data.hair.Load(hairRenderer, meshInfos, defaultHairInfo);
            }

			if (data.Ball != null) {
				ResourceManager.Load (ArticleCatalogue.GetBundleNameByArticleType (ArticleType.Ball, data.Ball.ID) + data.Ball.ID, OnBallLoaded, ResourceManager.ResourceType.Object, null, true);
			}
        }
    }

    private void LoadHair(Hair hair)
    {
        if (_IsDefender)
        {
            // mGender is set from the outfit data in Initialize before this path is reached, and
            // selects which hair asset is loaded.
            ResourceManager.Load(mGender == "Male" ? hair.maleAssetPath : hair.femaleAssetPath, OnHairLoaded, ResourceManager.ResourceType.Object, null, true);
        }
    }

    private void ApplyFacialBlends(Face inFace, Skin inSkin, string inGender)
    {
        if (skinRenderer == null)
        {
            CGDebug.LogException("Unable to apply facial blends skinRenderer is null", CGDebug.Priority.High);
            return;
        }

        // Weights are matched by name: each mesh blend shape is compared with every entry of
        // _BlendNames, read at the same index as _BlendWeights, so _BlendNames needs at least as
        // many entries.
        for (int i=0; i<skinRenderer.sharedMesh.blendShapeCount; ++i)
        {
            for (int j = 0; j < inFace._BlendWeights.Count; ++j)
            {
                if (skinRenderer.sharedMesh.GetBlendShapeName(i) == inFace._BlendNames[j])
                {
                    skinRenderer.SetBlendShapeWeight(i, inFace._BlendWeights[j]);
                }
            }
        }

        // Medium is kept as the fallback when the ID matches none of the cases below.
        SkinType skinType = SkinType.MediumSkin;
        // An empty skin ID falls back to the catalogue's default skin article, whose ID is mapped
        // the same way.
        if(string.IsNullOrEmpty(inSkin.ID))
        {
			AbstractArticle article = CatalogueManager.GetDefaultArticleByType(ArticleType.Skin);
			switch(article.ID)
			{
				case "skinLight":
					skinType = SkinType.LightSkin;
					break;
				case "skinMedium":
					skinType = SkinType.MediumSkin;
					break;
				case "skinDark":
					skinType = SkinType.DarkSkin;
					break;
				case "skinDark_02":
					skinType = SkinType.DarkerSkin;
					break;
				case "skinAlien":
					skinType = SkinType.BlueAlienSkin;
					break;
			    case "skinAlien_02":
			        skinType = SkinType.ZombieSkin;
			        break;
				case "skinAlien_03":
					skinType = SkinType.GreenAlienSkin;
					break;
				case "skinAlien_04":
					skinType = SkinType.PinkAlienSkin;
					break;
				case "skinAlien_05":
					skinType = SkinType.RedAlienSkin;
					break;
			}
        }
        else 
        {
			switch(inSkin.ID)
			{
				case "skinLight":
					skinType = SkinType.LightSkin;
					break;
				case "skinMedium":
					skinType = SkinType.MediumSkin;
					break;
				case "skinDark":
					skinType = SkinType.DarkSkin;
					break;
				case "skinDark_02":
					skinType = SkinType.DarkerSkin;
					break;
				case "skinAlien":
					skinType = SkinType.BlueAlienSkin;
					break;
				case "skinAlien_02":
					skinType = SkinType.ZombieSkin;
					break;
				case "skinAlien_03":
					skinType = SkinType.GreenAlienSkin;
					break;
				case "skinAlien_04":
					skinType = SkinType.PinkAlienSkin;
					break;
				case "skinAlien_05":
					skinType = SkinType.RedAlienSkin;
					break;
			}
        }

        // Materials come from the skin loader, keyed by face ID and skin type.
        skinRenderer.materials = ContentLoader.skinLoader.GetPlayerSkin(inFace.ID, skinType, false);
    }

    private void OnHairLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        // Other load events are ignored.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (hairRenderer != null)
            {
                // The old renderer is hidden before the field is pointed at the new prefab's
                // renderer.
                hairRenderer.enabled = false;
            }

            hairObj = (GameObject)Instantiate(inObject as GameObject);

            if (hairObj != null)
            {
                hairRenderer = hairObj.GetComponentInChildren<SkinnedMeshRenderer>();
                if (hairRenderer != null)
                {
                    hairRenderer.updateWhenOffscreen = true;
                    List<string> bonesName = new List<string>();
                    // Each hair bone is swapped for the rig transform of the same name, and the
                    // first match wins; a name with no match adds nothing to the new bone list.
                    foreach (var bone in hairRenderer.bones)
                        bonesName.Add(bone.name);

                    List<Transform> bones = new List<Transform>();

                    foreach (string boneName in bonesName)
                    {
                        foreach (Transform boneTransform in mChildTransforms)
                        {
                            if (boneTransform.name == boneName)
                            {
                                bones.Add(boneTransform);
                                // The prefab is reparented to each matched bone in turn, but its
                                // final parent is set below to this object.
                                hairObj.transform.parent = boneTransform;
                                break;
                            }
                        }
                    }

                    hairRenderer.bones = bones.ToArray();
                    hairRenderer.GetComponent<Renderer>().enabled = true;
                }
                hairObj.transform.parent = gameObject.transform;
            }
        }
    }

	private void OnBallLoaded (ResourceEvent inEvent, string inURL, object inObject, object inUserData) {
		if (inEvent == ResourceEvent.COMPLETE) {
			// The loaded object is cast to Material and passed through the shader fix, then
			// replaces every material on the ball with this single one.
			Material newMat = AssetBundleShaderFix.FixShader ((Material) inObject);

			if (ballRenderer != null) {
				ballRenderer.materials = new [] {newMat};
			}
		}
	}

    void Update () {
        if (_BlobShadow != null && mBipSpineCenter != null)
        {
            // Projects the spine center onto y = 0 and adds the offset: a spine at (2, 1.1, 5)
            // with offset (0, 0.01, 0) puts the shadow at (2, 0.01, 5).
            Vector3 pos = mBipSpineCenter.position;
            pos.y = 0;
            _BlobShadow.position = pos + _ShadowOffset;
        }
    }

    protected virtual void OnDestroy()
    {
    }
}
