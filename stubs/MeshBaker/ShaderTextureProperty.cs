// Stand-in for DigitalOpus.MB.Core.ShaderTextureProperty (Mesh Baker asset): a texture property of a shader,
// named in the game's TextureBlender interface only.
namespace DigitalOpus.MB.Core
{
    public class ShaderTextureProperty
    {
    }
}
