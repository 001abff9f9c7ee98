using UnityEngine;

/// <summary>
/// The baked lightmap settings of one renderer, kept on the object so that LightMapUtilities can
/// put them back after the object is loaded from a bundle.
/// </summary>
public class LightmapParams : MonoBehaviour
{
    public int lightmapIndex = -1;
    public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
    public Texture2D lightmapFar;
}
