/*
 * Mirrors collectible pickups across a turn-based multiplayer room through one room property. When
 * its Collectibles raises OnCollectCollectible, the owning client writes the collected type under
 * Collected_Key. Other clients see that key change and replay the collect effects on any
 * collectible whose type matches. Outside turn-based multiplayer the component disables itself on
 * enable, and both paths check enabled.
 */
using SelneRa.Networking;
using ExitGames.Client.Photon;
using UnityEngine;

namespace SelneRa.Gameplay.TurnBased.Observers
{
    [ RequireComponent( typeof( PhotonView  ) ) ]
    [ RequireComponent( typeof( Collectibles ) ) ]
    public class PhotonCollectiblesObserver : Photon.PunBehaviour
    {
        public   const      string mCollectedKey = "Collected_Key";
        
        private Collectibles mCollectible;
        
        private void Awake()
        {
            mCollectible = GetComponent< Collectibles >() ;
            mCollectible.OnCollectCollectible    += OnCollect;
        }


        private void OnEnable()
        {
            if( StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer )
            {
                enabled = false;
            }
        }
		
        private void OnCollect( CollectibleData data )
        {
            if( !enabled || !photonView.isMine ) { return; }
            CGMultiplayerManager.SetRoomProperty( mCollectedKey, data._Type );
        }


        public override void OnPhotonCustomRoomPropertiesChanged( Hashtable propertiesThatChanged )
        {
            base.OnPhotonCustomRoomPropertiesChanged( propertiesThatChanged );

            if( !photonView.isMine && enabled && propertiesThatChanged.ContainsKey( mCollectedKey ) )
            {
                // The room property holds only a type, not an instance. Every remote observer
                // whose collectible has that type plays the effects.
                CollectibleType type = ( CollectibleType ) propertiesThatChanged[ mCollectedKey ];
                if( type == mCollectible.pCollectibleType )
                {
                    mCollectible.SimulteOnCollectEffects();
                }
            }
        }
    }
}
