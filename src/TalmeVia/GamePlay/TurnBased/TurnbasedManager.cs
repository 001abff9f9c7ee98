using SelneRa.Gameplay;
using System.Collections;
using UnityEngine;

namespace TalmeVia.GamePlay.TurnBased
{
    /// <summary>
    /// Shootout rules on top of the turn base: tutorial first turn, strict alternation, early end
    /// and the tutorial hurry-up prompt.
    /// </summary>
    public class TurnbasedManager : TurnbasedPunListener
    {
        /// <summary>
        /// Log prefix to be used with logs made in this class
        /// </summary>
        private const string mLogPrefix = "[TurnbasedManager]";

        /// <summary>
        /// Holds known defender outfit information
        /// </summary>
        private DefenderOutfitData mDefenderOutfit;

        /// <summary>
        /// Flag set once the tutorial hurry up message was shown for the running turn
        /// </summary>
        private bool mIsTutorialTimeIsRunningMessageShown;

        /// <summary>
        /// Coroutine checking the turn timer while the tutorial is running
        /// </summary>
        private Coroutine mCheckForTutorialTimePause;

        /// <summary>
        /// Actual implementation of first turn decider, at a time, either an opponent or local player would be elbigle to play first turn
        /// </summary>
        protected override void ImplDecideFirstTurn()
        {
            // While the exploration tutorial is not complete the local player always kicks first.
            if (!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
            {
                // Registers this manager with the tutorial flow so it can drive the timer.
                TutorialMatchManager.Instance._TurnbasedManager = this;
                for (int index = 0; index < pPlayers.Count; index++)
                {
                    if (pPlayers[index].IsLocal)
                    {
                        mChosenPlayerIndex = index;
                    }
                }
                pLocalPlayer.pIsCurrentTurn = true;
            }
            else
                base.ImplDecideFirstTurn();
        }

        /// <summary>
        /// Actual implementation of next turn decider, a player cannot take two successive turns in kickoff/shootout matches
        /// </summary>
        protected override void ImplDecideNextTurn()
        {
            Log(mLogPrefix, "Deciding next turn");
            //Cache player list to minimize GC allocations
            var players = pPlayers;

            //Get player whom ever played the last turn
            var currentPlayer = players.Find(p => p != null && p.pIsCurrentTurn);
            // IndexOf returns -1 if no player holds the turn, and then no turn is assigned.
            var currentPlayerIndex = players.IndexOf(currentPlayer);

            //Is last turn holder off list?
            if (currentPlayerIndex >= 0)
            {
                //Invert player turn to false since its current player
                players[currentPlayerIndex].pIsCurrentTurn = false;

                //Item after last played player is index of next turn
                mChosenPlayerIndex = currentPlayerIndex == players.Count - 1 ? 0 : currentPlayerIndex + 1;

                //Invert player turn to true
                players[mChosenPlayerIndex].pIsCurrentTurn = true;
            }

        }

        /// <summary>
        /// Callback when opponents recently updated defender outfit information is loaded
        /// </summary>
        protected override void OnAllDefendersLoaded()
        {
            //Only update defender information if opponents turn is in progress
            //When local players turn is in progress, outfit information of defenders are already matching ones
            if (!pMyTurn)
            {
                // Defenders take the opponent's outfit only while the opponent is kicking.
                SetPlayerOutfitForDefenders();
            }

            base.OnAllDefendersLoaded();
        }

        /// <summary>
        /// Triggered when local player completes recently chosen scenario
        /// </summary>
        protected override void OnLocalPlayerScenarioComplete()
        {
            // A bot kick is reported for the opponent; otherwise the local player is credited.
            OnPlayerShotEnd(pIsBotsTurn ? GetPlayerAs<KOTournamentPlayer>(pOpponentPlayer) : GetPlayerAs<KOTournamentPlayer>(pLocalPlayer),
                                            StageManager.matchStateData.GetLastShotScore());
        }

        /// <summary>
        /// Inheritance of base to inject required custom actions when goal is blocked, good(or any criteria to decide)
        /// scenario completion. You can use the shot score differnce to decide the scenario statistics to trigger good or save
        /// goalkeeper actions
        /// </summary>
        /// <param name="inPlayer"></param>
        /// <param name="currentScore"></param>
        protected override void OnShotEnd(SelneRa.Gameplay.Player inPlayer, int currentScore)
        {
            base.OnShotEnd(inPlayer, currentScore);

            //Counts a blocked goal for the local player when an audible was triggered on the opponent's missed shot
            if (!pMyTurn && currentScore == 0 && AudibleManager.Instance != null)
            {
                if (AudibleManager.Instance.pTriggeredAudible.HasValue)
                {
                   GetPlayerAs<KOTournamentPlayer>(pLocalPlayer).GoalsBlocked+=1;
                }
            }
        }

        /// <summary>
        /// Inject additional logic for kickoff shootout turn base.
        /// </summary>
        protected override void OnNextTurnBegins(int turn)
        {
            //Starts tutorial check timer to see if the timer runs out
            if (!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
            {
                // The handle is kept so it can be stopped when the player finishes the turn.
                mCheckForTutorialTimePause = StartCoroutine(CheckForTutorialTimePause());
            }

            base.OnNextTurnBegins(turn);
        }

        /// <summary>
        /// Checks if rounds are over, ending early once the trailing player can no longer catch up
        /// </summary>
        protected override bool AreRoundsOver()
        {
            // Early-end check runs only within the regular turns; each player has mTotalShots
            // kicks, so total turns is twice that.
            if (pTurn > 0 && pTurn <= mTotalShots * 2)
            {
                var total = mTotalShots * 2;
                var remaining = total - pTurn;
                // Example: mTotalShots 5 gives 10 turns; at turn 6, 4 remain and 6 > 4, so the
                // check applies past the halfway point.
                if (remaining > 0 && pTurn > remaining)
                {
                    var p1 = GetPlayerAs<KOTournamentPlayer>(pLocalPlayer);
                    var p2 = GetPlayerAs<KOTournamentPlayer>(pOpponentPlayer);

                    KOTournamentPlayer leader = null;
                    KOTournamentPlayer runner = null;

                    if (p1.GoalsScored > p2.GoalsScored)
                    {
                        leader = p2;
                        runner = p1;
                    }
                    else if (p2.GoalsScored > p1.GoalsScored)
                    {
                        leader = p1;
                        runner = p2;
                    }

                    if (leader != null && runner != null)
                    {
                        // Kicks left for this player: shots allowed minus shots already scored or
                        // missed.
                        var leaderMaxPossible = mTotalShots - (leader.GoalsScored + leader.Misses);
                        if (leader.GoalsScored + leaderMaxPossible < runner.GoalsScored)
                        {
                            return true;
                        }
                    }
                }
            }
            // Falls back to the base rule when no early end applies.
            return base.AreRoundsOver();
        }

        /// <summary>
        /// Checks if both players scored the same number of goals
        /// </summary>
        protected override bool Tied()
        {
            // Compares goals only; misses and blocks are not counted.
            return GetPlayerAs<KOTournamentPlayer>(pLocalPlayer).GoalsScored == GetPlayerAs<KOTournamentPlayer>(pOpponentPlayer).GoalsScored;
        }


        /// <summary>
        /// Inject behavior to stop tutorial timer
        /// </summary>
        protected override void OnPlayerFinishedTurn(SelneRa.Gameplay.Player player, int turn, object move)
        {
            // Stops the tutorial timer check so it cannot pause the next turn's timer.
            if (mCheckForTutorialTimePause != null)
            {
                StopCoroutine(mCheckForTutorialTimePause);
            }
            base.OnPlayerFinishedTurn(player, turn, move);
        }

        /// <summary>
        /// Toggle pause-resume game state
        /// </summary>
        public void SetTimerPauseState(bool state)
        {
            // Pausing only freezes the displayed clock; mPausedTime and mPausedTimeDifference are
            // not updated here.
            mPaused = state;
        }

        /// <summary>
        /// Property to get current turn time 
        /// </summary>
        public float pRemainingTime
        {
            get
            {
                return pRemainingSecondsInTurn;
            }
        }

        /// <summary>
        ///Check if current turn timer is running out during the tutorial, show the hurry_up message and pause the timer
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckForTutorialTimePause()
        {
            // Polls every quarter second until the turn time runs out or the coroutine is stopped.
            while (pRemainingSecondsInTurn > 0)
            {
                yield return new WaitUntil(() => SelneRa.Networking.CGMultiplayerManager.pIsConnected && SelneRa.Networking.CGMultiplayerManager.pIsInRoom);
                // In the last 2 seconds the timer is frozen so the tutorial player cannot lose the
                // turn to a timeout.
                if (pRemainingSecondsInTurn <= 2)
                {
                    var activeTutName = TutorialManager.Instance.pActiveTutorialName;
                    if (activeTutName == "draw_back_pvp" || activeTutName == "SwipeUp_PVP")
                    {
                        // Shown once per pause window and only before the ball was kicked.
                        if (!mIsTutorialTimeIsRunningMessageShown && !WindManager.Instance.pScenarioLogic.Kicked)
                        {
                            //Trigger hurry up message if showing time is complete.
                            if (TutorialManager.Instance.IsTutorialActive)
                            {
                                TutorialMatchManager.Instance._LastActiveTutorial = TutorialManager.Instance.pActiveTutorialName;
                                var tut = TutorialManager.Instance.GetTutorial(TutorialManager.Instance.pActiveTutorialName);
                                if (tut.instructions != "hurry_up")
                                {
                                    // The original instructions and window setting are kept so
                                    // they can be put back after the hurry-up prompt is shown.
                                    var temp = tut.instructions;
                                    tut.instructions = "hurry_up";
                                    var miniWindowStatus = tut._ShowMiniWindow;
                                    // The tutorial is finished and restarted so the UI rebuilds
                                    // with the temporary hurry_up text.
                                    TutorialManager.Instance.FinishTutorial(TutorialManager.Instance.pActiveTutorialName, true);
                                    tut._ShowMiniWindow = true;
                                    //Wait for tutorial to actually finish
                                    yield return new WaitForEndOfFrame();
                                    TutorialManager.Instance.StartTutorial(TutorialMatchManager.Instance._LastActiveTutorial, false);
                                    //Wait for tutorial to actually start
                                    yield return new WaitForEndOfFrame();
                                    tut.instructions = temp;
                                    tut._ShowMiniWindow = miniWindowStatus;
                                }
                            }
                            mIsTutorialTimeIsRunningMessageShown = true;
                        }
                    }
                    // Pausing also disarms the timeout trigger so Update cannot end the turn.
                    mPaused = true;
                    mTriggerTimerOverCall = false;
                }
                else
                    mIsTutorialTimeIsRunningMessageShown = false;

                yield return new WaitForSeconds(0.25f);
            }
        }
        /// <summary>
        /// When opponent turn is used, call this method after fetching server updated data information to update 
        /// outfit of defenders
        /// </summary>
        private void SetPlayerOutfitForDefenders()
        {
            // Without a mannequin there is no outfit source, so defenders keep their current
            // outfit.
            if (!Mannequin.HasInstance())
            {
                LogError(mLogPrefix, "Failed to update defenders outfit, unable to get players outfit information");
                return;
            }
            // Outfit data is built once from the mannequin and reused for later opponent turns.
            if (mDefenderOutfit == null)
            {
                mDefenderOutfit = new DefenderOutfitData();
                mDefenderOutfit.shirt = Mannequin.Instance.shirtRenderer;
                mDefenderOutfit.shorts = Mannequin.Instance.shortsRenderer;
                mDefenderOutfit.socks = Mannequin.Instance.socksRenderer;
                mDefenderOutfit.shoes = Mannequin.Instance.shoesRenderer;
                mDefenderOutfit.outfitData = Mannequin.Instance.GetOutfitData();
            }

            if (mDefenders != null)
            {
                for (int index = 0; index < mDefenders.Count; index++)
                {
                    mDefenders[index].SetUpDefenderOutfit(mDefenderOutfit);
                }
            }

        }

    }
}
