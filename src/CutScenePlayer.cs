/*
 * Extends the cutscene avatar with warm-up animations, cycled through a static index shared by
 * every instance. The first call picks a random clip, and later calls step forward and wrap.
 * Destroying any instance resets the index, so the next call picks randomly again.
 */
using SelneRa;
using SelneRa.UI;
using System;
using UnityEngine;

public class CutScenePlayer : CutSceneAvatar
{
    [Serializable]
    public class InAndOutTransitionData
    {
        [Serializable]
        public class InData
        {
            public string _Category;
            public string _AnimationName;
            public float  _AnimationDelay;
        }

        public Data[]  _Data;
    }

    private static int      pWarmupAnimIndex    = -1;

    public  UIProfilePicture3D  _ProfilePicture;
    public  string[]            _WarmupAnims;

    public  InAndOutTransitionData _InAndOutTransitionData;

    public void             PlayWarmingUpAnim()
    {
        // Example with 3 clips and a random start of 1: successive calls play 1, 2, 0, 1.
        if (pWarmupAnimIndex == -1)
            pWarmupAnimIndex = UnityEngine.Random.Range(0, _WarmupAnims.Length);
        else
        {
            pWarmupAnimIndex++;

            if (pWarmupAnimIndex >= _WarmupAnims.Length)
                pWarmupAnimIndex = 0;
        }

        _Animation.Play(_WarmupAnims[pWarmupAnimIndex]);
    }

    private void PlayNextIdle()
    {
    }

    private void PlayAnim()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        pWarmupAnimIndex = -1;
    }
}
