/*
 * Raises OnFreezeActivated when the power-up is initialized, after the base setup and its sound.
 * Raises OnFreezeDeactivated once when the power-up ends, through Cleanup or destruction,
 * whichever comes first.
 */
using UnityEngine;

/// <summary>
/// The freeze ball power-up: the defenders stand frozen from its start until it is cleaned up.
/// </summary>
public class FreezeBall : PowerupEffect
{
    public static event System.Action OnFreezeActivated;
    public static event System.Action OnFreezeDeactivated;

    private bool mFreezeActive;

    public override void Initialize(Transform ball, Transform foot, Vector3 goalPoint)
    {
        base.Initialize(ball, foot, goalPoint);
        if (powerupAudio != null)
        {
            powerupAudio.AddPower("Freezeball");
        }

        mFreezeActive = true;
        if (OnFreezeActivated != null)
            OnFreezeActivated();
    }

    public override void Cleanup(float vfx, float self)
    {
        // This runs before the base cleanup, so listeners are told the freeze is over before the
        // effect is torn down.
        EndFreeze();
        base.Cleanup(vfx, self);
    }

    void OnDestroy()
    {
        EndFreeze();
    }

    void EndFreeze()
    {
        // mFreezeActive stops Cleanup followed by OnDestroy from raising the end event twice.
        if (!mFreezeActive)
            return;

        mFreezeActive = false;
        if (OnFreezeDeactivated != null)
            OnFreezeDeactivated();
    }
}
