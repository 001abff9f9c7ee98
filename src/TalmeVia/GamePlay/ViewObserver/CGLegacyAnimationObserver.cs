/*
 * Syncs legacy Animation playback. On the owner, each update picks the first animation state with
 * positive normalized time and weight, and serialization sends its clip name, normalized time and
 * speed. A remote copy with transferred ownership stores these values. Each frame it gives the
 * clip full weight, eases its time toward the received time and copies the speed. It then samples
 * the pose once, with the state enabled only around Sample.
 */
using System;
using UnityEngine;

namespace TalmeVia.GamePlay.ViewObserver
{    
	[RequireComponent( typeof( Animation ) )]
	public class CGLegacyAnimationObserver : BradadexPhotonViewObserverBase
	{
		private Animation     mNetworkAnimation;
		private AnimationState mCurrentState;
		
		private CGAnimationState mCurrentAnimation = new CGAnimationState();
        
		public float _AnimationSyncSpeed = 5;

		private void Awake( )
		{
			mNetworkAnimation = GetComponent< Animation >();
		}

		protected override void ObserverUpdate()
		{
			// Before the first packet, clipName is null and normalizedTime is 0, so nothing is
			// sampled.
			if( !pView.isMine && pView.OwnerShipWasTransfered && mCurrentAnimation.clipName != null && mCurrentAnimation.normalizedTime > 0 )
			{
				mNetworkAnimation[ mCurrentAnimation.clipName ].weight  = 1;
				// The lerp factor is speed times frame time. With speed 5 and 0.02 s frames, each
				// frame closes 10% of the gap.
				mNetworkAnimation[ mCurrentAnimation.clipName ].normalizedTime = Mathf.Lerp(  mNetworkAnimation[ mCurrentAnimation.clipName ].normalizedTime, mCurrentAnimation.normalizedTime, _AnimationSyncSpeed * Time.deltaTime );
				mNetworkAnimation[ mCurrentAnimation.clipName ].normalizedSpeed = mCurrentAnimation.normalizedSpeed;
				mNetworkAnimation[ mCurrentAnimation.clipName ].enabled = true;
				mNetworkAnimation.Sample();
				// Leaving the state disabled means the pose changes only through these explicit
				// samples.
				mNetworkAnimation[ mCurrentAnimation.clipName ].enabled = false;
			}
			else if( pView.isMine )
			{
				foreach( AnimationState animState in mNetworkAnimation )
				{
					if( animState != null && mNetworkAnimation[ animState.name ].normalizedTime > 0 && mNetworkAnimation[ animState.name ].weight > 0 )
					{
						mCurrentState = animState;
						break;
					}
				}	
			}
		}
		
		public override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
		{
			if( stream.isWriting )
			{ 
				// When no state is playing nothing is written, so the packet can be empty.
				if( mCurrentState != null ) 
				{
					stream.SendNext( mCurrentState.clip.name );
					stream.SendNext( mCurrentState.normalizedTime );
					stream.SendNext( mCurrentState.normalizedSpeed );
				}
			}
			else 
			{
				// Reads only if the packet has items. An empty packet leaves the last received
				// values in place.
				if( stream.currentItem < stream.Count )
				{
					mCurrentAnimation.clipName = ( string ) stream.ReceiveNext();
					mCurrentAnimation.normalizedTime = ( float ) stream.ReceiveNext();
					mCurrentAnimation.normalizedSpeed = ( float ) stream.ReceiveNext();
				}
			}
		}

		[ Serializable ]
		public class CGAnimationState
		{
			public string clipName;
			public float normalizedTime;
			public float normalizedSpeed;
			
			public CGAnimationState() { }
			
			public void Init( string inClipName, float inNormalizedTime, float inNormalizedSpeed )
			{
				clipName       = inClipName;
				normalizedTime = inNormalizedTime;
				normalizedSpeed= inNormalizedSpeed;
			}
		}
	}
}
