/*
 * Applies an OutfitData to a goalie's renderers, loads the glove material asynchronously, keeps a
 * blob shadow under the spine each frame, and toggles the defender marker. UpdateOutfit sends each
 * outfit piece to that piece's own Load method and skips any piece where either the piece or its
 * target renderer is null. Gloves follow a different path: a resource request whose callback,
 * OnGloveLoaded, assigns the material once loading completes.
 */
using UnityEngine;
using SelneRa;
using TalmeVia.GamePlay.DefenderMarker;


public class GoalieBody : BaseBehaviour
{

    public Transform head;

    public Animator animator;

    public Vector3 _BlobShadowOffset = Vector3.zero;

    public Transform CenterMass;

    public GoalieHandControler handController;

    public SkinnedMeshRenderer shirt;

    public SkinnedMeshRenderer shorts;

    public SkinnedMeshRenderer skin;

    public SkinnedMeshRenderer socks;

    public SkinnedMeshRenderer shoes;

    public SkinnedMeshRenderer hair;

    public SkinnedMeshRenderer gloves;

    public MannequinLimb[] limbs;

    public CollisionAnnouncer[] colliders;

    public Camera cam;

    public GameObject _BlobShadow;

    public Transform SpineCenter;

    public DefenderMarker _DefenderMarker;

    public ParticleSystem selectionParticles;

    [SerializeField] SkinnedMeshRenderer[] mannequinMeshInfos;

    [SerializeField] SkinnedMeshRenderer defaultHairInfo;

    public SkinnedMeshRenderer[] pMeshInfos { get { return mannequinMeshInfos; } }

    public SkinnedMeshRenderer pDefaultHairInfo { get { return defaultHairInfo; } }

    /// <summary>
    /// Prefix of the glove resource path, with a trailing slash so the glove id can be appended
    /// directly.
    /// </summary>
    const string GLOVE_BUNDLE = "goaliegloves/";

    public void UpdateOutfit(OutfitData outfitData)
    {
        if (outfitData != null)
        {

            // Shirt and shorts also need the limbs and mannequin mesh arrays, so they are skipped
            // unless those arrays are set; socks and shoes need only their renderer.
            if (outfitData.shirt != null && shirt != null && limbs != null && pMeshInfos != null)
            {

                outfitData.shirt.Load(shirt, limbs, pMeshInfos);
            }

            if (outfitData.shorts != null && shorts != null && limbs != null && pMeshInfos != null)
            {

                outfitData.shorts.Load(shorts, limbs, pMeshInfos);
            }

            if (outfitData.socks != null && socks != null)
            {

                outfitData.socks.Load(socks);
            }

            if (outfitData.shoes != null && shoes != null)
            {

                outfitData.shoes.Load(shoes);
            }

            if (outfitData.hair != null && hair != null)
            {

                outfitData.hair.Load(hair, pMeshInfos, defaultHairInfo);
            }

            if (outfitData.skin != null && skin != null)
            {

                outfitData.skin.Load(skin, limbs);
            }


            // The glove request is sent for any non-null outfitData, whichever pieces above were
            // applied; a gloveId of 3 would request "goaliegloves/3".
            ResourceManager.Load(GLOVE_BUNDLE + outfitData.gloveId, OnGloveLoaded, ResourceManager.ResourceType.Object);
        }

    }



    void OnGloveLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        // Only the COMPLETE event is handled; any other event leaves the gloves unchanged.
        switch (inEvent)
        {
            case ResourceEvent.COMPLETE:
                // A null result passes the cast and is skipped by the check below; an object that
                // is not a Material would make the cast throw.
                Material mat = (Material)inObject;
                if (mat != null)
                {
                    // The material returned by FixShader, rather than the loaded one, is what the
                    // gloves receive.
                    mat = AssetBundleShaderFix.FixShader(mat);
                    gloves.material = mat;
                }
                break;

        }
    }

    void Update()
    {
        // The shadow is repositioned only while it is active in the hierarchy.
        if (_BlobShadow != null && SpineCenter != null && _BlobShadow.activeInHierarchy)
        {
            Vector3 pos = SpineCenter.position;
            // Dropping the height keeps the shadow on the ground plane: a spine at (1, 0.9, 2)
            // with an offset of (0, 0.01, 0) puts the shadow at (1, 0.01, 2).
            pos.y = 0f;

            _BlobShadow.transform.position = pos + _BlobShadowOffset;
        }
    }

    public void SetBlobShadow()
    {
        // Deactivating the shadow also stops Update from repositioning it.
        _BlobShadow.gameObject.SetActive(false);
    }

    public void SetMarkerState(bool state)
    {
        // Unity's object truth test treats a destroyed marker as absent, so nothing is called on
        // it.
        if (_DefenderMarker)
        {
            if (state == false)
            {
                _DefenderMarker.DisableMarkers();
            }
            else
            {
                _DefenderMarker.ActivateOnSelectMarker();
            }
        }
    }
}
