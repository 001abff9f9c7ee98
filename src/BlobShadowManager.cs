/*
 * Creates a blob shadow object for a target transform and destroys it again on request, keyed by
 * the target so each target holds one shadow. The static RequestShadow and RevokeShadow entry
 * points forward to the singleton instance. Awake must run first, since it registers that instance
 * and fills the per-type size table that _RequestShadow looks up. New shadows are parented under
 * the content loader's content parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlobShadowManager : Singleton<BlobShadowManager>
{
    public enum BlobShadowType
    {
        Player,
        Ball,
        LargeObject
    }

    public Dictionary<BlobShadowType, Vector3> shadowSizes;
    public GameObject BlobShadowPrefab;
    public Dictionary<Transform, BlobShadow> registeredShadows;
    int shadowCount;
    void Awake() 
    {
        RegisterSingleton(this);
        registeredShadows = new Dictionary<Transform, BlobShadow>();
        shadowSizes = new Dictionary<BlobShadowType, Vector3>();
        shadowSizes.Add(BlobShadowType.Ball, new Vector3(0.645f,0.645f,0.645f));
        shadowSizes.Add(BlobShadowType.LargeObject, new Vector3(2.5f,2.5f,2.5f));
        shadowSizes.Add(BlobShadowType.Player, new Vector3(1.655f,1.655f,1.655f));
    }

    public static void RequestShadow(BlobShadowType type, Transform target, bool useInitialPosition, float manualGroundHeight = 0.015f)
    {
        Instance._RequestShadow(type, target, useInitialPosition, manualGroundHeight);
    }

    public void _RequestShadow(BlobShadowType type, Transform target, bool useInitialPosition, float manualGroundHeight)
    {
        // shadowCount tracks requests minus revokes, and _RevokeShadow asserts it never drops
        // below zero.
        shadowCount++;
        GameObject shadowGO = Instantiate(BlobShadowPrefab);
        BlobShadow shadow = shadowGO.GetComponent<BlobShadow>();
        shadow.Initialize(shadowSizes[type], target, useInitialPosition, manualGroundHeight);

        shadow.transform.parent = ContentLoader.Instance.contentParent;
        // Dictionary.Add throws if the target already has a shadow, so a target must be revoked
        // before it is requested again.
        registeredShadows.Add(target, shadow);
    }

    public static void RevokeShadow(Transform target)
    {
        // Calls made while no instance exists are ignored.
        if (HasInstance())
        {
            Instance._RevokeShadow(target);
        }
    }

    private void _RevokeShadow(Transform t)
    {
        if (t == null)
        {
            return;
        }

        shadowCount--;
        SelneRa.CGDebug.Assert(shadowCount >= 0);

        BlobShadow shadow;

        bool success = registeredShadows.TryGetValue(t, out shadow);
        SelneRa.CGDebug.Assert(success, t.name + " does not have a shadow");
        SelneRa.CGDebug.Assert(shadow != null, t.name +  " shadow is null");

        if (success)
        {
            registeredShadows.Remove(t);
        }

        // Destroy is only called in play mode; outside it the entry is dropped from the dictionary
        // without destroying the object.
        if (Application.isPlaying && shadow != null)
        {
            GameObject.Destroy(shadow.gameObject); 
        }
    }
        
}
