using System;
using System.Collections.Generic;
using UnityEngine;
using String = System.String;

/// <summary>
/// Serialized object holding the textures and materials of each bag.
/// </summary>
public class BagTextureInfo : ScriptableObject
{
    /// <summary>
    /// Bag texture data.
    /// </summary>
    public List<TextureInfo> _BagTextureInfo;

    /// <summary>
    /// Bag texture data.
    /// </summary>
    [Serializable]
    public class TextureInfo
    {
        
        /// <summary>
        /// Key that identifies which bag this texture and material set belongs to.
        /// </summary>
        public String ID;
        public Texture _BagTexture;
        public Material _BagMaterial;
        /// <summary>
        /// Alternate material kept alongside the standard one for the same bag.
        /// </summary>
        public Material _SagaBagMaterial;
    }
}
