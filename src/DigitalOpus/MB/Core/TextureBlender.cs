/*
 * Contract for per-shader hooks used when tinting and blending textures: match a shader by name,
 * prepare before a source material's texture is tinted, adjust each pixel, compare and copy
 * non-texture properties, and supply a colour when a material has no texture.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core
{
    public interface TextureBlender
    {
        bool DoesShaderNameMatch(string shaderName);
        void OnBeforeTintTexture(Material sourceMat, string shaderTexturePropertyName);
        Color OnBlendTexturePixel(string shaderPropertyName, Color pixelColor);
        bool NonTexturePropertiesAreEqual(Material a, Material b);
        void SetNonTexturePropertyValuesOnResultMaterial(Material resultMaterial);
        Color GetColorIfNoTexture(Material m, ShaderTextureProperty texPropertyName);
    }
}
