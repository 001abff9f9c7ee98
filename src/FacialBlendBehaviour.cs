/*
 * Serializable data tree for face animation clips: a blend ID holds categories, each category
 * holds animation types, and each type lists clips by gender string.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class FacialBlendBehaviour
{

    public string _BlendID;
    public List<BlendAnimationInfo> _BlendAnimationInfo;

    [System.Serializable]
    public class BlendAnimationInfo
    {

        public string animationCategory;
        public List<BlendClipInfo> _BlendClipInfo;

        [System.Serializable]
        public class BlendClipInfo
        {
            public string animationType;
            public List<GenderInfo> _Gender;

            [System.Serializable]
            public class GenderInfo
            {
                /// <summary>
                /// Entries default to "Male" unless serialized data overrides it.
                /// </summary>
                public string _Gender = "Male";
                public AnimationClip faceAnimation;
            }
        }

    }

}
