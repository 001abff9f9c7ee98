using UnityEngine;

/// <summary>
/// The skin materials of the player models: one material per skin tone, in SkinType order.
/// The player's own skin is the last one built for the player.
/// </summary>
public class SkinLoader : MonoBehaviour
{
    public Material[] _SkinMaterials;
    public SkinType _DefaultSkin = SkinType.MediumSkin;

    private Material[] mPlayerSkin;

    /// <summary>
    /// The player's skin (the default tone until one is built for the player).
    /// </summary>
    public Material[] GetPlayerSkin()
    {
        if (mPlayerSkin == null)
            mPlayerSkin = BuildSkin(null, _DefaultSkin);
        return mPlayerSkin;
    }

    /// <summary>
    /// The skin for a face and a tone: a copy of the tone's material named after the face. When
    /// inIsPlayer it becomes the player's skin.
    /// </summary>
    public Material[] GetPlayerSkin(string inFaceID, SkinType inSkinType, bool inIsPlayer)
    {
        Material[] skin = BuildSkin(inFaceID, inSkinType);
        if (inIsPlayer)
            mPlayerSkin = skin;
        return skin;
    }

    Material[] BuildSkin(string inFaceID, SkinType inSkinType)
    {
        int index = (int)inSkinType;
        if (_SkinMaterials == null || index < 0 || index >= _SkinMaterials.Length || _SkinMaterials[index] == null)
            return new Material[0];

        Material material = new Material(_SkinMaterials[index]);
        material.name = string.IsNullOrEmpty(inFaceID) ? inSkinType.ToString() : inFaceID + "_" + inSkinType;
        return new Material[] { material };
    }
}
