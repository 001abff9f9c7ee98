/*
 * Holds a transition scene briefly: on start it unloads unused assets and forces a garbage
 * collection, then after _WaitTime seconds of scaled game time it hands off to
 * ResourceManager.ProcessLoadLevel.
 */
using System;
using SelneRa;
using UnityEngine;

public class Transition : BaseBehaviour
{
    public static string pLevelToLoad = string.Empty;
    private float mElapsedTime;
    public float _WaitTime = 0.5f;

    #region MonoBehaviour functions
    private void Awake()
    {
        Debug.Log("Transition scene loaded : " + Time.realtimeSinceStartup);
    }

    void Start()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    void Update()
    {
        mElapsedTime += Time.deltaTime;

        if (mElapsedTime >= _WaitTime)
        {
            Debug.Log("Loading Main scene : " + Time.realtimeSinceStartup);
            // Disabling the component stops Update, so the level load is requested only once.
            enabled = false;

            ResourceManager.ProcessLoadLevel();
        }
    }
    #endregion
}
