/*
 * Base class for Photon observers. On enable it adds itself once to the PhotonView's observed
 * components, so Photon calls OnPhotonSerializeView on it. Update calls ObserverUpdate only while
 * the client is connected, in a room, not inactive, and has a view, and while pRunUpdate is true.
 */
using UnityEngine;

namespace TalmeVia.GamePlay.ViewObserver
{
	public class BradadexPhotonViewObserverBase : Photon.MonoBehaviour, IPunObservable
	{
		protected PhotonView mAssignedView;

		protected bool       mUseCachedView	= true;
		protected bool			 mRunUpdate				= true;
		
		protected PhotonView pView
		{
			get { return mUseCachedView ? photonView : mAssignedView; }
			// Once set, the getter returns the assigned view from then on. Assigning null makes
			// pIsConnectedAndHasView false, which stops the updates.
			set
			{
				mUseCachedView = false;
				mAssignedView  = value;
			}
		}

		public bool pRunUpdate
		{
			get
			{
				return mRunUpdate;
			}
			set
			{
				mRunUpdate = value;
			}
		}

		public virtual void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
		{ 
			
		}

		protected bool pIsConnectedAndHasView { get { return PhotonNetwork.connected && PhotonNetwork.inRoom && !PhotonNetwork.player.IsInactive && pView != null; } }
		

		protected virtual void OnEnable()
		{
			AddToViewsObservbleComponent();
		}

		protected virtual void AddToViewsObservbleComponent()
		{
			if( photonView != null && photonView.ObservedComponents != null && !photonView.ObservedComponents.Contains( this ) )
			{
				photonView.ObservedComponents.Add( this );
			}
		}
		

		protected virtual void ObserverUpdate()
		{ 
			
		}
		
		private void Update()
		{
			if( !pIsConnectedAndHasView || !mRunUpdate ) { return; }
			ObserverUpdate();
		}

	}
}
