using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using BRADADEX.WebService;
using SelneRa;
using System;

/// <summary>
/// A face is a set of blend shape weights on the shared head mesh, plus an optional default skin
/// and eye material; it loads no bundle of its own.
/// </summary>
[System.Serializable]
public class Face : AbstractArticle
{
    /// <summary>
    /// Whether to apply the face's default skin on the next apply.
    /// </summary>
    /// <value><c>true</c> if can apply default skin; otherwise, <c>false</c>.</value>
    public static bool canApplyDefaultSkin = false;

    #region Variable

    public string[] unAffectedItems;

    /// <summary>
    /// The face mesh.
    /// </summary>
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private SkinnedMeshRenderer[] eyesMeshRenderer;
    private Face previousFaceBlend;
    public List<string> _BlendNames = new List<string>();
    public List<float> _BlendWeights = new List<float>();
    public string defaultSkinId;
    public string eyeId;
    public List<FaceItem.BlendShapeCombinations> blendShapeCombinations = new List<FaceItem.BlendShapeCombinations>();

    // head blend shape prefix
    private const string blendShapePrefix = "Head_Blendshaape.";

    #endregion

    public Face() : base(string.Empty)
    {
        
    }

    public Face(string name) : base(name)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Face"/> class.
    /// </summary>
    /// <param name="item">Face item from configuration or loaded from resouce file.</param>
    public Face(FaceItem item)
    {
        ID = item._id;
        previewImgId = item.previewImgId;
        defaultSkinId = item.defaultSkinId;
        eyeId = item.eyeId;
        blendShapeCombinations = item.blendCombinations;
        unAffectedItems = item.itemNames;
        subCategory = BRADADEX.WebService.GameItem.Subcategory.None;
        defaultItem = true;
        itemType = BRADADEX.WebService.GameItem.ItemType.Face;
    }

    /// <summary>
    /// Gets the slot type.
    /// </summary>
    /// <value>The slot.</value>
    public override ArticleType slot
    {
        get { return ArticleType.Face; }
    }

    /// <summary>
    /// Apply the selected facial item.
    /// </summary>
    /// <param name="inOldFaceBlend">Previous facial item.</param>
    public Face Apply(Face inOldFaceBlend)
    {
        previousFaceBlend = inOldFaceBlend;
        skinnedMeshRenderer = Mannequin.Instance.skinRenderer;
        Apply();
        // Headgear and eyewear shapes are recomputed after the face weights because they depend on
        // this face's unaffected list.
        UpdateHeadGearBlendShape(Mannequin.Instance.hairRenderer, Mannequin.Instance.hair.ID);
        UpdateEyewearBlendShape(Mannequin.Instance.eyewearRenderer, Mannequin.Instance.eyewear.ID);
        UpdateEyes(Mannequin.Instance.eyes);
        return this;
    }

    public override void Apply()
    {
        // The previous face is cleared first so that its weights do not linger on shapes this face
        // leaves out.
        if (previousFaceBlend != null && previousFaceBlend != this)
        {
            previousFaceBlend.Remove();
            previousFaceBlend = null;
        }

        // Every head shape is tested against every combination, so the cost is shape count times
        // combination count; a combination that matches nothing is silently skipped.
        for (int i = 0; i < skinnedMeshRenderer.sharedMesh.blendShapeCount; ++i)
        {
            for (int j = 0; j < blendShapeCombinations.Count; ++j)
            {
                // A name matches with or without the head prefix and ignoring case, so both
                // "Smile" and "Head_Blendshaape.smile" hit a combination named "smile".
                if (skinnedMeshRenderer.sharedMesh.GetBlendShapeName(i).Equals(blendShapePrefix + blendShapeCombinations[j].name, System.StringComparison.OrdinalIgnoreCase) ||
                    skinnedMeshRenderer.sharedMesh.GetBlendShapeName(i).Equals(blendShapeCombinations[j].name, System.StringComparison.OrdinalIgnoreCase))
                {
                    skinnedMeshRenderer.SetBlendShapeWeight(i, blendShapeCombinations[j].weight);
                }
            }
        }

        // The static flag is consumed after one use, so a later apply keeps the current skin until
        // something sets the flag again.
        if (!string.IsNullOrEmpty(defaultSkinId) && canApplyDefaultSkin)
        {
            Skin defaultSkin = CatalogueManager.GetArticleByID(defaultSkinId) as Skin;
            if (defaultSkin != null)
            {
                Mannequin.Instance[ArticleType.Skin] = defaultSkin;
            }
            canApplyDefaultSkin = false;
        }
    }

    /// <summary>
    /// Applys the face item to the face mesh renderer.
    /// </summary>
    /// <param name="faceRenderer">The face mesh renderer.</param>
    /// <param name="hairRenderer">Current headGear to the head.</param>
    /// <param name="eyeWearRenderer">Current eyewear to the head.</param>
    public void Apply(SkinnedMeshRenderer faceRenderer, SkinnedMeshRenderer hairRenderer, SkinnedMeshRenderer eyeWearRenderer)
    {
        skinnedMeshRenderer = faceRenderer;
        Apply();
        UpdateHeadGearBlendShape(hairRenderer, Mannequin.Instance.hair.ID);
        UpdateEyewearBlendShape(eyeWearRenderer, Mannequin.Instance.eyewear.ID);
    }

    /// <summary>
    /// Update the blendshape on the headgear meshrenderer data..
    /// When there is special item.
    /// </summary>
    /// <param name="headGearRenderer">HeadGear headRenderer.</param>
    /// <param name="id">Headgear item id.</param>
    public void UpdateHeadGearBlendShape(SkinnedMeshRenderer headGearRenderer, string id)
    {
        // Return when the headgear renderer or headgear mesh is null.
        if (headGearRenderer == null || headGearRenderer.sharedMesh == null)
        {
            return;
        }

        // Clear the blendshape on the head gear.
        ResetBlendShapes(headGearRenderer);

        // Special headgears
        if (unAffectedItems != null && unAffectedItems.Length > 0 &&
            Array.Find(unAffectedItems, e => e.Equals(id, StringComparison.OrdinalIgnoreCase)) == null)
        {
            for (int i = 0; i < headGearRenderer.sharedMesh.blendShapeCount; ++i)
            {
                headGearRenderer.SetBlendShapeWeight(i, 100f);
            }
        }
    }

    /// <summary>
    /// Update the blendshape on the eyewear meshrenderer data..
    /// When there is special item.
    /// </summary>
    /// <param name="eyewearRenderer">eyewear meshrender.</param>
    /// <param name="id">eyewear item id.</param>
    public void UpdateEyewearBlendShape(SkinnedMeshRenderer eyewearRenderer, string id)
    {
        // Return when the eyewear renderer or eyewear mesh is null.
        if (eyewearRenderer == null || eyewearRenderer.sharedMesh == null)
        {
            return;
        }

        // Clear the blendshape on the eyewear.
        ResetBlendShapes(eyewearRenderer);

        // Special eyewear
        if (unAffectedItems != null && unAffectedItems.Length > 0 &&
            Array.Find<string>(unAffectedItems, e => e.Equals(id, StringComparison.OrdinalIgnoreCase)) == null)
        {
            for (int i = 0; i < eyewearRenderer.sharedMesh.blendShapeCount; ++i)
            {
                eyewearRenderer.SetBlendShapeWeight(i, 100f);
            }
        }
    }

    /// <summary>
    /// Eyes change only when this face names an eye material; otherwise the current eye material
    /// stays.
    /// </summary>
    public void UpdateEyes(SkinnedMeshRenderer[] eyes)
    {
        if (!string.IsNullOrEmpty(eyeId) && eyes != null)
        {
            eyesMeshRenderer = eyes;
            ResourceManager.Load(eyeId, OnEyesLoaded, ResourceManager.ResourceType.Object, null);
        }
    }

    /// <summary>
    /// Remove needs the face renderer set by an earlier apply, and it zeroes every head shape, not
    /// just the ones this face set.
    /// </summary>
    public override void Remove()
    {
        for (int i = 0; i < skinnedMeshRenderer.sharedMesh.blendShapeCount; ++i)
        {
            skinnedMeshRenderer.SetBlendShapeWeight(i, 0);
        }
    }

    public override void Load() { }

    public override void Unload() { }

    private void ResetBlendShapes(SkinnedMeshRenderer renderer)
    {
        if (renderer == null || renderer.sharedMesh == null)
        {
            return;
        }

        for (int i = 0; i < renderer.sharedMesh.blendShapeCount; ++i)
        {
            renderer.SetBlendShapeWeight(i, 0);
        }
    }

    /// <summary>
    /// The eye material goes through the shader fix before it is assigned to each eye renderer.
    /// </summary>
    private void OnEyesLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (inObject == null)
            {
                CGDebug.LogException("Eyes could not be found at path: " + inURL, CGDebug.Priority.High);
                return;
            }

            Material material = (inObject as Material);
            material = AssetBundleShaderFix.FixShader(material);
            if (eyesMeshRenderer != null)
            {
                foreach (var eyes in eyesMeshRenderer)
                {
                    eyes.material = material;
                }
            }
        }
        else if (inEvent == ResourceEvent.FAILED)
        {
            CGDebug.LogException("Failed to load eyes at path " + inURL, CGDebug.Priority.High);
        }
    }

}
