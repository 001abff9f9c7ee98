/*
 * Each frame, turns the spectator camera to face the target given to SetLookAtTarget through the
 * base LookRotation, and leaves the rotation alone when no target is set.
 */
using SelneRa;
using UnityEngine;

namespace SelneRa.Gameplay.SpectatorCamera
{
    public class GoaliePerspectiveSpectatorCamera : SpectatorCameraBase
    {
        private Transform mLookAtTarget;
        public void SetLookAtTarget( Transform target )
        {
            mLookAtTarget = target;
        }

        protected void Update() 
        {
            if( mLookAtTarget != null )
            {
                Quaternion lookAtRotation =
                    Quaternion.LookRotation( mLookAtTarget.position - transform.position );
                LookRotation( lookAtRotation, true );
            }
        }
    }
}
