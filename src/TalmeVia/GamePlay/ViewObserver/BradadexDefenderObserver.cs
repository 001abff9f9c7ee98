/*
 * Links a Defender to the PhotonView in its children. Opponent moves are passed on to the
 * defender. OnSelect raises the defender's select event only on a remote copy or when selection is
 * forced. Assigning pView in Awake makes the base use that child view instead of its own
 * photonView.
 */
using UnityEngine;

namespace TalmeVia.GamePlay.ViewObserver
{
	public class BradadexDefenderObserver : BradadexPhotonViewObserverBase
	{
		private Defender            mDefender;

		public void OnOpponentMadeMove()
        {
            mDefender.OnSelectByOpponent();
        }
		
		private void Awake()
		{
			mDefender     = GetComponent< Defender >();
			pView     		 = GetComponentInChildren< PhotonView >();
		}

		private void OnSelect(  )
		{
			if( !pIsConnectedAndHasView ) { return; }
			if( !pView.isMine || mDefender.pSelectDefenderByForce  ) 
			{
				mDefender.TriggerOnSelectDefenderEvent();
			}
		}
	}
}
