/*
 * Panel offering audible cards to the player who is not on turn. Showing it needs two flags. The
 * scenario-start handler readies the cards, either tutorial cards or cards fetched through
 * GSObserverModeSystem. The other flag comes from the transition-out finishing on the opponent's
 * turn. Whichever arrives second shows the panel and resets both. Clicking a card triggers its
 * audible and enables the blocker collider. Consumption refreshes that card's count and animates
 * the panel out 1.5 s later. Awake wires local handlers and keeps the matching unsubscriptions in
 * one delegate that OnDestroy invokes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.UI;
using SelneRa.Gameplay;
using TalmeVia.GamePlay.TurnBased;

namespace TalmeVia.UI.Audibles
{
    public class UIAudible : GuiPanel
    {
        #region Public Members

        /// <summary>
        /// Raised with the fetched card names before the card slots are initialised.
        /// </summary>
        public static Action< string[] > OnGetAudiblesCard;

        #endregion
        
        #region Serialized Members
        [ SerializeField ] private GameObject      mTestButtonParent;
        [ SerializeField ] private GameObject      mTestButtonGroup;
        [ SerializeField ] private BoxCollider     mCardBlocker;
        [ SerializeField ] private Audible[]       mAudibles;
        #endregion


        #region Private Members

        private bool mCanShowAudibleCards       = false;
        private bool mIsTransitionOutCompleted  = false;
        private bool mTestToggle                = false;
        private Action mUnsubscribeEvents;
        #endregion
        
        #region  Unity Event Handlers


        /// <summary>
        /// The handlers are local functions, so only code in this scope can name them to
        /// unsubscribe. That is why the removals are collected into mUnsubscribeEvents.
        /// </summary>
        protected override void Awake()
        {
           mTestButtonParent.SetActive( false );


           UITurnbased.OnTransitionOutComplete += HandleTransitionOutComplete;
           void HandleTransitionOutComplete( bool isMyTurn )
           {
               if( !isMyTurn )
               {
                   mIsTransitionOutCompleted = true;
                   ShowAudibleCardsIfPossible();
               }
           }

           UITurnbased.OnTransitionOutStart += OnTransitionOutStart;
               
           ScenarioLogic.OnScenarioStart += HandleScenarioStart;
           void HandleScenarioStart( string str, bool isClimaxShot )
           {
               // With no local KOTournamentPlayer, no cards are prepared for this scenario.
               if( PlayerManager.GetLocalPlayer<KOTournamentPlayer>() == null )
               {
                   return;
               }

               bool isMyTurn = PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn;
               if( !isMyTurn && mAudibles != null && AudibleManager.Instance != null )
               {
                   // Until the "observer_shot2-2" tutorial is complete, the first two slots get
                   // fixed Guard and Goalie cards and nothing is fetched. This needs at least two
                   // slots.
                   if( !Singleton<TutorialManager>.Instance.IsTutorialComplete( "observer_shot2-2" ) )
                   {
                       mAudibles[0].Init( "Guard" );
                       mAudibles[1].Init( "Goalie" );
                       mCanShowAudibleCards = true;
                       ShowAudibleCardsIfPossible();
                   }
                   else
                   {
                       GSObserverModeSystem.GetAudibleCards( AudibleManager.Instance.GetCurrentAudibleElements(),
                           cards =>
                           {
                               OnGetAudiblesCard?.Invoke( cards.ToArray() );
                               // When the fetched count differs from the slot count, the slots
                               // keep their old cards. The event, the analytics record and the
                               // show still happen.
                               if( mAudibles.Length == cards.Count )
                               {
                                   for( int x = 0; x < cards.Count; x++ )
                                   {
                                       mAudibles[x].Init( cards[x] );
                                   }
                               }
                               CGMatchEvents.RecordAudiblesShownEvent( cards );
                               mCanShowAudibleCards = true;
                               ShowAudibleCardsIfPossible();
                           } );
                   }
               }
           }

           AudibleManager.OnAudibleConsumed += HandleAudibleConsumed;
           void HandleAudibleConsumed( AudibleManager.AudibleType consumedType )
           {
               RefreshAudibleOfType( consumedType );
               StartCoroutine( WaitAndAnimateOut( 1.5f ) );
           }

           if( mAudibles != null && mAudibles.Length > 0 )
           {
               for( int x = 0; x < mAudibles.Length; x++ )
               {
                   mAudibles[ x ].SubscribeOnClickEvent( OnAudibleSelect );
               }
           }


           // The panel animates out when the opponent kicks, and when a turn is decided in the
           // local player's favour.
           TurnbasedPunListener.OnOpponentKicked += AnimateOutIfOpen;
           TurnbasedPunListener.OnTurnDecided += HandleTurnDecided;
           void HandleTurnDecided( bool myTurn )
           {
               if( myTurn )
               {
                   AnimateOutIfOpen();
               }
           }

           TurnbasedPunListener.OnDeinit += HandleDeinit;
           void HandleDeinit()
           {
               Hide( true );
           }

           mUnsubscribeEvents = () =>
           {
               UITurnbased.OnTransitionOutComplete -= HandleTransitionOutComplete;
               UITurnbased.OnTransitionOutStart -= OnTransitionOutStart;
               ScenarioLogic.OnScenarioStart -= HandleScenarioStart;
               AudibleManager.OnAudibleConsumed -= HandleAudibleConsumed;
               TurnbasedPunListener.OnOpponentKicked -= AnimateOutIfOpen;
               TurnbasedPunListener.OnTurnDecided -= HandleTurnDecided;
               TurnbasedPunListener.OnDeinit -= HandleDeinit;
           };

           // Starts hidden. It is shown only through ShowAudibleCardsIfPossible.
           Hide( true );
        }

        protected override void OnHidden()
        {
           base.OnHidden();
           // Hiding re-enables card clicks for the next time the panel opens.
           mCardBlocker.enabled = false;
        }

        protected override void OnDestroy()
        {
           base.OnDestroy();
           mUnsubscribeEvents?.Invoke();
        }

        #endregion

        #region Private Functions


        /// <summary>
        /// For example, if the transition finishes first, only mIsTransitionOutCompleted is set and
        /// nothing shows. When the cards arrive, this call finds both flags set and shows the
        /// panel.
        /// </summary>
        private void ShowAudibleCardsIfPossible()
        {
            if( mIsTransitionOutCompleted && mCanShowAudibleCards )
            {
                Show( true );
                // Resetting both flags means the next turn again needs both events before the
                // panel shows.
                mIsTransitionOutCompleted = false;
                mCanShowAudibleCards = false;
            }
        }

        private void OnTransitionOutStart( bool isMyTurn )
        {
           if( isMyTurn )
           {
               Hide( true );
           }
        }


        IEnumerator WaitAndAnimateOut( float delay )
        {
            yield return new WaitForSeconds( delay );
            _Animator.SetTrigger( "ObserverOut" );
        }

        /// <summary>
        /// Blocks clicks first. The trigger is skipped when the panel is already in the
        /// ObserverMode_Out state, so it is not queued twice.
        /// </summary>
        private void AnimateOutIfOpen()
        {
           mCardBlocker.enabled = true;
           if( !_Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "ObserverMode_Out" ) )
           {
               _Animator.SetTrigger( "ObserverOut" );
           }
        }


        #endregion


        private void OnAudibleSelect( AudibleManager.AudibleType audibleType )
        {
            // Blocking here stops a second card from being picked while the first is processed.
            mCardBlocker.enabled = true;
            
            if( AudibleManager.Instance != null )
            {
                AudibleManager.Instance.TriggerAudible( audibleType );
            }
        }

        private void RefreshAudibleOfType( AudibleManager.AudibleType audibleType )
        {
            if( mAudibles != null )
            {
                for( int x = 0; x < mAudibles.Length; x++ )
                {
                    if( mAudibles[ x ].pType == audibleType )
                    {
                        // Only the first card of the consumed type is refreshed.
                        mAudibles[ x ].RefreshQuantity();
                        break;
                    }
                }
            }
        }


        #region Test Methods, only being used to trigger test visuals while building the system
        public void Rain()
        {
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.Rain );
        }

        public void Deflate()
        {
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.DeflateBall );
        }

        public void ReverseWind()
        {
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.ReverseWind );
        }

        public void StrongWind()
        {
            // Unlike the other test triggers, this one and Approch enable the blocker, as a real
            // selection does.
            mCardBlocker.enabled = true;
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.StrongerWind );
        }

        public void Approch()
        {
            mCardBlocker.enabled = true;
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.Approach );
        }

        public void Wall()
        {
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.Wall );
        }

        public void Guard()
        {
            AudibleManager.Instance.TriggerAudible( AudibleManager.AudibleType.Guard );
        }

        public void ToggleTestButtons()
        {
            // Shows or hides the test group. Its parent is deactivated in Awake.
            mTestToggle = !mTestToggle;
            mTestButtonGroup.SetActive( mTestToggle );
        }
        #endregion

    }
}
