/*
 * Carries one face entry read by Json.NET: ids, tag and item-name arrays, an eyewear count and
 * blend-shape name and weight pairs that a Face copies onto matching head blend shapes.
 */
using System;
using System.Collections.Generic;
using SelneRa;
using Newtonsoft.Json;
using UnityEngine;

namespace BRADADEX.WebService
{
    [Serializable]
    public class FaceItem
    {
        public struct BlendShapeCombinations
        {
            public string name;
            public int weight;
        }

        /// <summary>
        /// JsonProperty on a private setter lets Json.NET fill the value while other code can only
        /// read it.
        /// </summary>
        [JsonProperty]
        public string _id { get; private set; }

        [JsonProperty]
        public string previewImgId { get; private set; }

        [JsonProperty]
        public string defaultSkinId { get; private set; }

        [JsonProperty]
        public string eyeId { get; private set; }

        [JsonProperty]
        public string[] tags { get; private set; }

        [JsonProperty]
        public string[] itemNames { get; private set; }

        [JsonProperty]
        public int noOfEyewear;

        string[] rawBlendCombinations;

        [JsonProperty]
        public List<BlendShapeCombinations>  blendCombinations= new List<BlendShapeCombinations>();
    }
}
