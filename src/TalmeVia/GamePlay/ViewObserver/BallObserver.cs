/*
 * Syncs a ball's Rigidbody over Photon. The owner sends velocity, position and rotation. A remote
 * copy stores these and, in FixedUpdate, blends its own body toward them, but only after ownership
 * was transferred and while the body is not kinematic. Once the ball is within 0.02 of the target
 * position, the target is pushed ahead along the current velocity, scaled by the packet's age plus
 * ping, so the ball keeps moving between packets. While this client owns the view, the stored
 * target is cleared.
 */
using UnityEngine;


namespace TalmeVia.GamePlay.ViewObserver
{
	[ RequireComponent( typeof( Rigidbody ) ) ]
	public class BallObserver : BradadexPhotonViewObserverBase
	{
		public float _PosLerpSpeed            = 10;
		public float _RotLerpSpeed            = 10;
		public float _VelocityLerpSpeed       = 10;
        
		private Rigidbody mRigidBody;
		/// <summary>
		/// Null means no target yet, or that the view is owned locally; FixedUpdate blends only
		/// when it has a value.
		/// </summary>
		private Vector3?   mNetworkPosition;
		private Vector3    mNetworkVelocity;
		private Quaternion mNetworkRotation;

		private float      mLastReceivedDataAt;
        
		/// <summary>
		/// Packet age plus one-way latency estimate in seconds. A packet 0.1 s old with 80 ms ping
		/// gives 0.18.
		/// </summary>
		private float pLap { get { return ( float ) ( PhotonNetwork.time - mLastReceivedDataAt ) + PhotonNetwork.GetPing() * 0.001f; } }

		

		private void Awake()
		{
			mRigidBody = GetComponent< Rigidbody >();
		}

		private void FixedUpdate()
		{
			if( !pIsConnectedAndHasView || !pRunUpdate ) { return; }
		
			if( pView != null )
			{
				if( !pView.isMine && pView.OwnerShipWasTransfered && !mRigidBody.isKinematic && mNetworkPosition.HasValue )
				{
					mRigidBody.velocity = Vector3.Lerp( mRigidBody.velocity, mNetworkVelocity, _VelocityLerpSpeed * Time.fixedDeltaTime );
					mRigidBody.transform.position = Vector3.Lerp( mRigidBody.transform.position, mNetworkPosition.Value, _PosLerpSpeed * Time.fixedDeltaTime );
					mRigidBody.transform.rotation = Quaternion.Lerp( mRigidBody.transform.rotation, mNetworkRotation, _RotLerpSpeed * Time.fixedDeltaTime );
					
					if ( mRigidBody.transform.position.AlmostEquals( mNetworkPosition.Value, 0.02f ) )
					{
						mNetworkPosition = mRigidBody.transform.position + ( mRigidBody.velocity * pLap * Time.deltaTime );
						mNetworkRotation.eulerAngles = mRigidBody.transform.rotation.eulerAngles + ( mRigidBody.velocity * pLap * Time.deltaTime );
					}
				}
				else if( pView.isMine && mNetworkPosition.HasValue )
				{
					mNetworkPosition = null;
				}
			}
		}
		
		public override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
		{	
			// The writes and the reads in the else branch must keep the same order: velocity,
			// position, rotation.
			if( stream.isWriting )
			{
				stream.SendNext( mRigidBody.velocity );
				stream.SendNext( mRigidBody.transform.position );
				stream.SendNext( mRigidBody.transform.rotation );
			}
			else 
			{
				mNetworkVelocity = ( Vector3 ) stream.ReceiveNext();
				mNetworkPosition = ( Vector3 ) stream.ReceiveNext();
				mNetworkRotation = ( Quaternion ) stream.ReceiveNext();
				mLastReceivedDataAt = ( float ) info.timestamp;
			}
		}

	}
}
