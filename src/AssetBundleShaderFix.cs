using UnityEngine;

/// <summary>
/// A material that comes out of an asset bundle points to the bundle's copy of its shader; this
/// points it back to the shader of that name that the game has.
/// </summary>
public static class AssetBundleShaderFix
{
    public static Material FixShader(Material inMaterial)
    {
        if (inMaterial != null && inMaterial.shader != null)
        {
            Shader shader = Shader.Find(inMaterial.shader.name);
            if (shader != null)
                inMaterial.shader = shader;
        }
        return inMaterial;
    }
}
