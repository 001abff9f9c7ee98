/*
 * Wraps the TapResearch survey SDK behind ICGSurvey. Init configures the SDK with the player's id
 * and hooks its events, and InitPlacement requests a placement. The ready callback stores that
 * placement, so ShowSurvey can open the survey wall. Wall-opened and dismissed events go through
 * HandleSurveyState, and rewards go straight to the callback that callers assign through the
 * p-prefixed properties. A stored placement is used for one showing only, so InitPlacement must
 * run again before the next ShowSurvey, and any callback left null is skipped.
 */
using UnityEngine;

namespace BRADADEX.Survey
{
    public class CGTapResearch : ICGSurvey
    {
        private const string API_TOKEN = "YOUR_TAPRESEARCH_API_TOKEN";
        private const string PLACEMENT_ID = "YOUR_TAPRESEARCH_PLACEMENT_ID";
        /// <summary>
        /// Holds the last placement passed to the ready callback, even one with code -1; it is
        /// cleared after each showing.
        /// </summary>
        private TRPlacement trPlacement = null;

        private System.Action<TRReward> OnSurveyRewarded;
        private System.Action OnSurveyWallShown;
        private System.Action OnSurveyWallHidden;
        private System.Action OnSurveyFailed;

        public bool IsSurveyPlacementAvailable
        {
            // False until a placement has arrived; after that it mirrors the placement's own
            // availability flag.
            get { return trPlacement != null ? trPlacement.IsSurveyWallAvailable : false; }
        }

        public System.Action<TRReward> pOnSurveyRewarded
        {
            get { return OnSurveyRewarded; }
            set { OnSurveyRewarded = value; }
        }

        public System.Action pOnSurveyWallShown
        {
            get { return OnSurveyWallShown; }
            set { OnSurveyWallShown = value; }
        }

        public System.Action pOnSurveyHidden
        {
            get { return OnSurveyWallHidden; }
            set { OnSurveyWallHidden = value; }
        }

        public System.Action pOnSurveyFailed
        {
            get { return OnSurveyFailed; }
            set { OnSurveyFailed = value; }
        }

        /// <summary>
        /// Needs UserData.pPlayer loaded, since its player id becomes the SDK user identifier. A
        /// second call would register the three event handlers again, and each callback would then
        /// run once per registration.
        /// </summary>
        public void Init()
        {
            TapResearch.Configure(API_TOKEN);
            TapResearch.SetUniqueUserIdentifier(UserData.pPlayer.playerId);

            SubscribeEvents();

            // Assigned with = rather than +=, so this handler replaces any earlier one; it must be
            // set before InitPlacement for the placement to reach trPlacement.
            TapResearch.OnPlacementReady = HandleOnPlacementReady;
        }
        
        public void InitPlacement()
        {
            TapResearch.InitPlacement(PLACEMENT_ID);
        }
        
        public void ShowSurvey()
        {     
            // With no stored placement the failure path runs instead, so pOnSurveyFailed fires
            // just as it does for an SDK that did not load.
            if(trPlacement != null)
            {
                trPlacement.ShowSurveyWall();
                // Dropping the placement makes IsSurveyPlacementAvailable false until the next
                // ready callback.
                trPlacement = null;
            }
            else
            {
                HandleSurveyState(null, CGSurveyManager.SurveyState.SurveyFailedToLoad);
            }
        }

        /// <summary>
        /// Maps each of the three handled states to its callback; any other state hits default and
        /// does nothing. The sender argument is not read.
        /// </summary>
        public void HandleSurveyState(System.Object inSender, CGSurveyManager.SurveyState inState)
        {
            switch (inState)
            {               
                case CGSurveyManager.SurveyState.SurveyFailedToLoad:
                    if (pOnSurveyFailed != null)
                    {
                        pOnSurveyFailed();
                    }
                    Debug.LogError("SurveyState.SurveyFailedToLoad");
                break;
                
                case CGSurveyManager.SurveyState.SurveyWallDismissed:
                    if (pOnSurveyHidden != null)
                    {
                        pOnSurveyHidden();
                    }
                    Debug.LogError("SurveyState.SurveyWallDismissed");
                break;
                
                case CGSurveyManager.SurveyState.SurveyWallOpened:
                    if (pOnSurveyWallShown != null)
                    {
                        pOnSurveyWallShown();
                    }
                    Debug.LogError("SurveyState.SurveyWallOpened");
                    break;              
                  
                default:
                    break;
            }
        }

        private void HandleOnPlacementReady(TRPlacement placement)
        {
            // A code of -1 counts as the SDK not being ready and is reported as a failed load; any
            // other code only logs when the wall is available.
            if (placement.PlacementCode != -1)
            {
                if (placement.IsSurveyWallAvailable)
                {
                    Debug.LogError("TapResearch: PlacementReady");
                }
            }
            else
            {
                HandleSurveyState(null, CGSurveyManager.SurveyState.SurveyFailedToLoad);
                Debug.LogError("TapResearch: SDK not ready");
            }
            // Stored in both branches, so later availability is judged by the placement's own
            // flag.
            trPlacement = placement;
        }

        private void SubscribeEvents()
        {
            TapResearch.OnReceiveReward += HandleOnRewardRecived;
            TapResearch.OnSurveyWallOpened += HandleOnSurveyWallOpened;
            TapResearch.OnSurveyWallDismissed += HandleOnSurveyWallDismissed;
        }

        private void HandleOnSurveyWallDismissed(TRPlacement placement)
        {
            HandleSurveyState(null, CGSurveyManager.SurveyState.SurveyWallDismissed);
        }

        private void HandleOnSurveyWallOpened(TRPlacement placement)
        {
            HandleSurveyState(null, CGSurveyManager.SurveyState.SurveyWallOpened);
        }

        private void HandleOnRewardRecived(TRReward reward)
        {
            if (OnSurveyRewarded != null)
            {
                OnSurveyRewarded(reward);
            }           
        }
    }
}
