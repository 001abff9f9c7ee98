/*
 * Syncs transform position and rotation. The owner writes position then rotation. The reader peeks
 * at each item's type, so a missing item keeps the old target. A remote copy with transferred
 * ownership lerps toward the targets, or snaps to them when teleport is enabled and the distance
 * is over the threshold. The owner clears its targets.
 */
using UnityEngine;

namespace TalmeVia.GamePlay.ViewObserver
{
    public class CGPhotonTransformObserver : BradadexPhotonViewObserverBase
    {
        public float _PositionLerpSpeed = 0.1f;
        public bool _EnableTeleport;

        public float    _RotationLerpSpeed = 0.1f;
        public float    _TeleportIfDistanceIsGreaterThan = 20.0f;

        /// <summary>
        /// Position starts at zero, but rotation starts null. Since both are needed, nothing moves
        /// until a rotation arrives.
        /// </summary>
        private Vector3? mNetworkPosition = Vector3.zero;
        private Quaternion? mNetworkRotation;

        protected override void ObserverUpdate()
        {
            if( !pView.isMine && pView.OwnerShipWasTransfered )
            {
                if( mNetworkPosition != null && mNetworkRotation != null )
                {
                    // With teleport off this branch always runs. With the threshold at 20, a
                    // distance of 25 snaps and a distance of 10 lerps. A distance of exactly 20
                    // matches neither branch, so the transform stays put that frame.
                    if( Vector3.Distance( transform.position, mNetworkPosition.Value ) < _TeleportIfDistanceIsGreaterThan || !_EnableTeleport )
                    {
                        // The factor is speed times frame time. The default 0.1 at 0.016 s closes
                        // 0.16% of the gap per frame.
                        transform.position = Vector3.Lerp( transform.position, mNetworkPosition.Value, _PositionLerpSpeed * Time.deltaTime );
                        transform.rotation = Quaternion.Lerp( transform.rotation, mNetworkRotation.Value, _RotationLerpSpeed * Time.deltaTime );
                    }
                    else if( Vector3.Distance( transform.position, mNetworkPosition.Value ) > _TeleportIfDistanceIsGreaterThan )
                    {
                        transform.position = mNetworkPosition.Value;
                        transform.rotation = mNetworkRotation.Value;
                    }
                }
            }
            else if( pView.isMine )
            {
                // Once cleared, a later remote phase waits for fresh packets with both values
                // before moving.
                if( mNetworkPosition != null )
                {
                    mNetworkPosition = null;
                }

                if( mNetworkRotation != null )
                {
                    mNetworkRotation = null;
                }
            }

        }

        public override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
        {
            if( stream.isWriting )
            {
                stream.SendNext( transform.position );
                stream.SendNext( transform.rotation );
            }
            else
            {
                if( stream.PeekNext() is Vector3 )
                {
                    mNetworkPosition = ( Vector3 ) stream.ReceiveNext();
                }

                if( stream.PeekNext() is Quaternion )
                {
                    mNetworkRotation = ( Quaternion ) stream.ReceiveNext();

                }
            }
        }
    }
}
