/*
 * Abstract base for articles worn on the mannequin through a skinned mesh renderer. Subclasses set
 * modifiedComponent, and Remove unloads before it drops that renderer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#pragma warning disable 109

[Serializable]
public abstract class ClothingArticle : AbstractArticle
{
    protected SkinnedMeshRenderer modifiedComponent;

    protected MannequinLimb[] limbs;
    protected SkinnedMeshRenderer[] meshInfo;

    public ClothingArticle() : base() { }

    public ClothingArticle(string name) : base(name) { }

    public ClothingArticle(BRADADEX.WebService.GameItem gameItem)
        : base(gameItem)
    {

    }

    public override void Remove()
    {
        Unload();
        modifiedComponent = null;
    }

    public SkinnedMeshRenderer GetSkinnedMeshRenderer()
    {
        return modifiedComponent;
    }

    protected GameObject mannequinRoot
    {
        get { return Mannequin.Instance.mannequinRoot; }
    }

    /// <summary>
    /// Returns a new array of fresh MannequinLimb entries that carry only type and limbObject. The
    /// limb GameObjects are shared, not duplicated. An empty input gives an empty array, and a null
    /// input throws.
    /// </summary>
    protected MannequinLimb[] CreateMannequinLimb(MannequinLimb[] mannequinLimbs)
    {
        List<MannequinLimb> limbList = new List<MannequinLimb>();

        foreach (MannequinLimb limb in mannequinLimbs)
        {
            MannequinLimb limbClone = new MannequinLimb
            {
                type = limb.type,
                limbObject = limb.limbObject
            };

            limbList.Add(limbClone);
        }

        return limbList.ToArray();
    }
}
