using UnityEngine;

/// <summary>
/// Disables a dynamic effect by setting all time to 0,
/// We only need a single frame to flush the effect's data.
/// </summary>
public class FxLoopTrailKiller : MonoBehaviour
{
    public ParticleSystem[] particleSystems;
    private TrailRenderer[] mTrailRenderers;

    private void Awake()
    {
        mTrailRenderers = GetComponentsInChildren<TrailRenderer>();
    }

    /// <summary>
    /// Every particleSystems entry must be non-null. Trails are gathered once in Awake from this
    /// object and its children, so trails added later are not cleared.
    /// </summary>
    public void KillFx()
    {
        int ii;
        for(ii=0; ii<particleSystems.Length; ++ii)
        {
            particleSystems[ii].Clear();
            particleSystems[ii].time = 0f;
        }
        for(ii=0; ii<mTrailRenderers.Length; ++ii)
        {
            mTrailRenderers[ii].Clear();
            mTrailRenderers[ii].time = 0f;
        }
    }
}
