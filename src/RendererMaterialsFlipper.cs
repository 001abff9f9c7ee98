/*
 * Cycles a renderer through randomly chosen materials to make a flipping effect, then settles on a
 * final material and notifies a listener. Play starts the fast phase, in which Update picks a new
 * material every _FlippingSpeed seconds. StopAfterSlowingDown switches to a slower phase of
 * _SlowdownFlipcounts flips spaced _Slowdown seconds apart, which ends on the final material.
 * StopImmediately skips the slow phase. Both stop paths raise OnFlippingStopped half a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class RendererMaterialsFlipper : MonoBehaviour
{
    [Serializable]
    public class MaterialTextureMapping
    {
        public Renderer _Renderer;
        public Material[] _Materials;
        /// <summary>
        /// Starts at -1, so the first pick is never rejected as a repeat.
        /// </summary>
        private int mPreviousTextureIdx = -1;

        public void UpdateTexture()
        {
            int idx = 0;
            // Rerolls until the index differs from the last one shown. With a single material the
            // repeat is accepted, so the loop ends.
            do
            {
                idx = UnityEngine.Random.Range(0, _Materials.Length);
            }
            while (idx == mPreviousTextureIdx && _Materials.Length > 1);

            mPreviousTextureIdx = idx;
            _Renderer.material = _Materials[idx];
        }
    }

    public MaterialTextureMapping _MatTextureMapping;

    public float _FlippingSpeed = 0.2f;
    public float _Slowdown = 0.5f;
    public int _SlowdownFlipcounts = 3;
    public bool _PlayOnAwake;

    public Action<object> OnFlippingStopped;

    private float mFlipTimer;
    private float mSlowdownTimer;
    private bool mIsPlaying;
    private int mSlowdownFlippedCount;
    private Material mFinalMaterial;
    private object mUserdata;

    // Use this for initialization
    void Start ()
    {
        if (_PlayOnAwake)
            Play();
	}

    // Update is called once per frame
    void Update()
    {
        if (mIsPlaying)
        {
            // The slow phase takes priority. StopAfterSlowingDown zeroes mFlipTimer and sets this
            // timer, so only one branch runs per frame.
            if(mSlowdownTimer > 0)
            {
                mSlowdownTimer -= Time.deltaTime;
                if(mSlowdownTimer < 0)
                {
                    _MatTextureMapping.UpdateTexture();
                    mSlowdownFlippedCount++;
                    // The last counted flip is overwritten in the same frame. With
                    // _SlowdownFlipcounts 3 and _Slowdown 0.5, random materials show at 0.5 s and
                    // 1.0 s, and the final one shows at 1.5 s.
                    if (mSlowdownFlippedCount == _SlowdownFlipcounts)
                    {
                        _MatTextureMapping._Renderer.material = mFinalMaterial;
                        StartCoroutine(DelayedCallback());
                    }
                    else
                        mSlowdownTimer = _Slowdown;
                }
            }
            else if(mFlipTimer > 0)
            {
                mFlipTimer -= Time.deltaTime;
                if(mFlipTimer < 0)
                {
                    _MatTextureMapping.UpdateTexture();
                    mFlipTimer = _FlippingSpeed;
                }
            }
        }
    }

    public void Play()
    {
        mIsPlaying = true;
        mFlipTimer = _FlippingSpeed;
        mSlowdownTimer = 0;
        mSlowdownFlippedCount = 0;
        mUserdata = null;
    }

    public void StopImmediately(Material finalMaterial)
    {
        mIsPlaying = false;
        mFlipTimer = 0;
        if (finalMaterial != null)
            _MatTextureMapping._Renderer.material = finalMaterial;
        StartCoroutine(DelayedCallback());
    }

    public void StopAfterSlowingDown(Material finalMaterial, object inUserData)
    {
        mSlowdownTimer = _Slowdown;
        mFlipTimer = 0;
        mFinalMaterial = finalMaterial;
        mUserdata = inUserData;
    }

    private IEnumerator DelayedCallback()
    {
        // Copies the user data before waiting. A Play call during the delay clears mUserdata, and
        // this copy keeps that from changing what the listener receives.
        object userdata = mUserdata;
        yield return new WaitForSeconds(0.5f);
        if (OnFlippingStopped != null)
            OnFlippingStopped(userdata);
    }
}
