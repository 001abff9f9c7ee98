/*
 * Holds one defender's outfit as a serializable bundle: clothing renderers, lists of skin,
 * headgear and eyewear options, an OutfitData, hair name strings and a gender string. A
 * MonoBehaviour keeps one such bundle, lets the whole bundle be replaced, and exposes read-only
 * pass-through properties for some of its fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DefenderOutfitData
{
    public SkinnedMeshRenderer shirt;

    public SkinnedMeshRenderer shorts;

    public SkinnedMeshRenderer socks;

    public SkinnedMeshRenderer shoes;

    public List<Skin> skins;

    public List<Hair> headGears;

    public List<Eyewear> eyeWears;

    public OutfitData outfitData;

    public string[] hairs;

    public string _Gender;

}

public class DefenderOutfit : MonoBehaviour {

    [SerializeField]
    DefenderOutfitData outfit;

    /// <summary>
    /// Assigning a new bundle changes what every getter below returns, because each one reads the
    /// current bundle when called.
    /// </summary>
    public DefenderOutfitData Outfit
    {
        get
        {
            return outfit;
        }
        set
        {
            outfit = value;
        }
    }

    /// <summary>
    /// Each pass-through getter dereferences the bundle directly, so it throws if Outfit has been
    /// set to null.
    /// </summary>
    public SkinnedMeshRenderer shirt {
        get
        {
            return outfit.shirt;
        }   
    }

    public SkinnedMeshRenderer shorts
    {
        get
        {
            return outfit.shorts;
        }
    }

    public SkinnedMeshRenderer socks
    {
        get
        {
            return outfit.socks;
        }
    }

    public SkinnedMeshRenderer shoes
    {
        get
        {
            return outfit.shoes;
        }
    }

    public OutfitData outfitData
    {
        get
        {
            return outfit.outfitData;
        }
    }   

    public string[] hairs
    {
        get
        {
            return outfit.hairs;
        }
    }

    public string _Gender
    {
        get
        {
            return outfit._Gender;
        }
    }
	 
}
