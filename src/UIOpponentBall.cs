/*
 * Shows the opponent's chosen ball in turn-based matches: its preview texture, name, rarity badge,
 * and the level read from room properties. Init subscribes only in TurnBasedMultiplayer or
 * TurnbasedTargetShooting matches, while DeInit removes every subscription either way. The panel
 * hides when a transition in starts and reappears when a transition out finishes on the opponent's
 * turn. Ability effects light up when a powerup is activated during the opponent's turn and are
 * switched off at the next transition in.
 */
using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Networking;
using BRADADEX.WebService;
using TalmeVia.UI.BallLoadOuts;
using UnityEngine;

public class UIOpponentBall : MonoBehaviour
{
    
    #region Serialized Members
    
    [ SerializeField ] private UITexture mBallTexture;
    [ SerializeField ] private UILabel mBallName;
    [ SerializeField ] private UILabel mBallLevel;
    [ SerializeField ] private BallAbilityParticle[] mBallAbilityParticles;
    [ SerializeField ] private LoudOutBallBadge mLoudOutBallBadge;
    #endregion

    #region Private Members

    private KOTournamentPlayer mOpponentPlayer;
    private GameObject         mActivatedEffect;

    #endregion
    public void Init()
    {
        if( StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting )
        {
            // Takes the first player that is not local as the opponent.
            mOpponentPlayer = PlayerManager.Players.Find( p => !p.IsLocal ) as KOTournamentPlayer;
            mOpponentPlayer.OnNewBallSelect += OnNewBallSelect;
            PowerupManager.OnPowerupActivated += OnPowerUpActivated;
            UITurnbased.OnTransitionInStart += OnTransitionInStart;
            UITurnbased.OnTransitionOutComplete += OnTransitionOutComplete;
            CGMultiplayerManager.AddCustomRoomPropertiesUpdatedListener( OnCustomRoomPropertiesChanged );
        }
    }
    private void OnTransitionOutComplete( bool isLocalPlayersTurn ){
        // Shown only when the finished transition ends on the opponent's turn.
        if( !isLocalPlayersTurn ){ gameObject.SetActive( true ); }
    }
    public void DeInit()
    {
        PowerupManager.OnPowerupActivated -= OnPowerUpActivated;
        UITurnbased.OnTransitionInStart -= OnTransitionInStart;

        // Null when Init ran outside the two turn-based match types.
        if( mOpponentPlayer != null )
        {
            mOpponentPlayer.OnNewBallSelect -= OnNewBallSelect;
        }

        CGMultiplayerManager.RemoveCustomRoomPropertiesUpdatedListener( OnCustomRoomPropertiesChanged );
            UITurnbased.OnTransitionOutComplete -= OnTransitionOutComplete;
    }

    private void OnCustomRoomPropertiesChanged( Dictionary< string , object > updatedProperties )
    {
        if (updatedProperties.ContainsKey("SelectedBallLevel"))
        {
            // The level arrives as a string in the room property and is shown as is.
            mBallLevel.text = (string) updatedProperties [ "SelectedBallLevel" ];
        }
    }

    private void OnTransitionInStart( bool isLocalPlayersTurn )
    {
        // Switches off the effect lit by OnPowerUpActivated and forgets it, then hides the panel
        // until the next qualifying transition out.
        if( mActivatedEffect != null )
        {
            mActivatedEffect.SetActive( false );
            mActivatedEffect = null;
        }
        gameObject.SetActive( false );
    }

    private void OnPowerUpActivated( PowerupType powerType )
    {
        // Effects light up only while the local player is not on turn. Every entry whose ability
        // type matches is activated, and mActivatedEffect keeps the last one.
        if( !PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn )
        {
            for( int x = 0 ; x < mBallAbilityParticles.Length; x++ )
            {
                if( mBallAbilityParticles[ x ]._AbilityType == powerType )
                {
                    mBallAbilityParticles[ x ]._Effect.SetActive( true );
                    mActivatedEffect = mBallAbilityParticles[ x ]._Effect;
                }
            }
        }
        
    }

    private void OnNewBallSelect(KOTournamentPlayer player){
        // The texture loads asynchronously. OnTextureLoaded applies it only on COMPLETE, so the
        // previous texture stays for any other result.
        ResourceManager.Load( GSConfiguration.mCatalog.gameItems[ player.pNewEquippedBallID ].previewImgId, OnTextureLoaded, ResourceManager.ResourceType.Object );
        mBallName.text = GSConfiguration.mCatalog.gameItems[ player.pNewEquippedBallID ].displayName;
        // The badge background is coloured from the catalog rarity of the newly equipped ball.
        mLoudOutBallBadge.SetBadgeBkgColor( mBadgeBkg, GSConfiguration.mCatalog.gameItems[ player.pNewEquippedBallID ].rarity );
    }

    private void OnTextureLoaded(ResourceEvent inEvent, string inUrl, object inData, object inUserData)
    {
        if( inEvent == ResourceEvent.COMPLETE )
		{
			mBallTexture.mainTexture = ( Texture ) inData;
		}
    }

    #region Privatve Members

    /// <summary>
    /// Inspector pairing of a powerup type with the effect object shown when that powerup is
    /// activated.
    /// </summary>
    [System.Serializable]
    private struct BallAbilityParticle
    {
        public PowerupType _AbilityType;
        public GameObject _Effect;
    }

    [ SerializeField ] private UISprite  mBadgeBkg;
    #endregion


}
