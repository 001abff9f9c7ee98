/*
 * Serializable data for sizing reward items on screen: each RewardItemsSizeInfo ties a reward item
 * type to a list of per-category sizes and aspect ratios, and OpenBagTexInfo pairs an ID with a
 * texture.
 */
using static SelneRa.SoccerHeroes.XML.Bag.Rewards;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa.SoccerHeroes.UI.Bag
{
    [Serializable]
    public class RewardItemsSizeInfo
    {
        [Serializable]
        public class SizeInfo
        {
            public enum CategoryType
            {
                none,
                skin,
                hair,
                shirt,
                shorts,
                socks,
                shoes,
                ball
            }
            public CategoryType _Type;
            public Vector2 _Size;
            /// <summary>
            /// UiMiniBagRewardItem.ApplySizeInfoForTextures copies this into the texture's aspect
            /// ratio and cuts _Size down to whole pixels.
            /// </summary>
            public float _AspectRatio;
        }

        public Item.Type _Type;
        public List<SizeInfo> _SizeInfo;
    }

    [Serializable]
    public class OpenBagTexInfo
    {
        public string _Id;
        public Texture _Texture;
    }
}
