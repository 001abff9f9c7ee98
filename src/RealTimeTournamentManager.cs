/*
 * Drives the real-time knockout tournament flow on top of KOTournamentManager and keeps a bracket
 * UI in step with it. On the first join the bracket prefab is loaded through the resource manager,
 * and later joins only reset it. Each created stage match is handed to the bracket, and match
 * results update user stats, streak prefs, medals and achievements before saving. After a match
 * the bracket is shown again, and once its local-match animation finishes, the next round is
 * entered by waiting for connectivity and retrying until the local player reaches the setup-done
 * status. Closing the bracket deinitialises the manager and returns to tournament selection.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Gameplay.KOTournament;
using SelneRa.Gameplay.Achievements;
using SelneRa.SoccerHeroes.Cutscene;
using SelneRa.SoccerHeroes.Gameplay;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;

public class RealTimeTournamentManager : KOTournamentManager
{
    public const string _KOTreeUIPath = "kotreeui/Panel - KOTreeUI";
    /// <summary>
    /// Read here and by UIKOTournamentTree.Awake, but not assigned in this class; result
    /// bookkeeping and the trophy load both use its _TournamentID, so it must be set before
    /// joining.
    /// </summary>
    public static CGTournamentsList.CGTournament _Tournament;
    /// <summary>
    /// Null until the asynchronous load started by JoinTournament completes; CreateStageMatch, the
    /// result handlers and DeInit use it without a check, so they rely on that load having
    /// finished.
    /// </summary>
    UIKOTournamentTree mUIKOTournamenTree = null;

    public RealTimeTournamentManager()
    {
    }
    public override void Init(params object[] inObject)
    {
        base.Init(inObject);
    }
    public override void JoinTournament(CGMatchArenaSettings.CGMatchAreana settings)
    {
        base.JoinTournament(settings);
        // The first join loads the prefab asynchronously and OnLoadingKOTreeUI builds it; later
        // joins reuse the existing bracket and only clear it.
        if (mUIKOTournamenTree == null)
            SelneRa.ResourceManager.Load(_KOTreeUIPath, OnLoadingKOTreeUI);
        else
            mUIKOTournamenTree.ResetStageTree();
    }
    protected override T CreateStageMatch<T>(TournamentStages stage, int groupAllowed)
    {
        T match = base.CreateStageMatch<T>(stage, groupAllowed);
        KOTournamentStageMatch stageMatch = match as KOTournamentStageMatch;
        mUIKOTournamenTree.OnStageMatchesAdded(stageMatch);
        return match;
    }
    protected override void AddPlayersToMatch(CGKOTournamentPlayer player, TournamentStages stage)
    {
        // Snapshot of the flag so that the XOR after the base call is true only if the base call
        // flipped mIsStatsUpdated: false before and true after gives true, while an unchanged flag
        // gives false.
        bool changed = mIsStatsUpdated;
        base.AddPlayersToMatch(player, stage);
        
        changed ^= mIsStatsUpdated;
        // The lose-medal amount is applied only for the local player, only when a current match
        // exists with at least one player, and only when the stats flag changed during this call.
        if (CGMatch.pCurrentMatch != null && player.IsLocal && changed)
        {
            var players = CGMatch.pCurrentMatch.GetPlayersInMatch<Player>();
            if (players.Count >= 1)
            {
                MedalSystemManager.AddOrDeductCurrentAmount(_Tournament.pLoseMedals, false);
            }
        }
        
    }
    protected override void OnLocalPlayerEnteringGamePlay(CGKOTournamentStageMatch match)
    {
        base.OnLocalPlayerEnteringGamePlay(mLocalMatch);
        mStageMatch = match as KOTournamentStageMatch;
        // Both streak prefs are set true on entering play; a final result sets KOTournament_Streak
        // back to false in OnLocalPlayerMatchEnded.
        Utilities.SetPrefBool("KOTournament_Streak", true);
        Utilities.SetPrefBool("TotalStreakKey", true); 
        UiProfile.HideUi(true);
        StartCoroutine(WaitAndHideTreeUi());
    }
    IEnumerator WaitAndHideTreeUi()
    {
        // Waits until CutsceneManager.IsMovieAlive is true before hiding the bracket.
        yield return new WaitUntil(() => CutsceneManager.IsMovieAlive);
        if (mUIKOTournamenTree != null)
            mUIKOTournamenTree.Hide(false);
    }
    protected override void MatchEnded(CGMatch matchEnded)
    {
        base.MatchEnded(matchEnded);
    }
    protected override void OnLocalPlayerMatchEnded(CGMatch match)
    {
        base.OnLocalPlayerMatchEnded(match);
        // A match without a winner touches no stats and saves nothing.
        if (match.GetWinner() != null)
        {
            bool localPlayerWin = match.GetWinner().IsLocal;
            mUIKOTournamenTree._PlayerLost = !localPlayerWin;
            KOTournamentStageMatch stageMatch = match as KOTournamentStageMatch;
            // The final ends the tournament whichever way it goes: the streak pref is cleared, the
            // back button is enabled, and the bracket is told that the final is over, so Show
            // switches to the post-match kitty.
            if (stageMatch.pStage == TournamentStages.Final)
            {
                Utilities.SetPrefBool("KOTournament_Streak", false);
                mUIKOTournamenTree.SetButtonStatus(true);
                mUIKOTournamenTree._TournamentFinalMatchEnded = true;
                if (match.GetWinner().IsLocal)
                {
                    UserData.pInstance.TotalTournamentsWon++;
                    UserData.UpdateStreakFor("KOTournament", true, true);
                    // Per-tournament win count keyed by _TournamentID: the first win adds an entry
                    // of 1, and later wins increment it.
                    if (UserData.pInstance.TournamentsWon.ContainsKey(_Tournament._TournamentID))
                    {
                        UserData.pInstance.TournamentsWon[_Tournament._TournamentID]++;
                    }
                    else
                    {
                        UserData.pInstance.TournamentsWon.Add(_Tournament._TournamentID, 1);
                    }
                    CGGooglePlayAchievementManager.Instance.IncrementAchievement(GPG.EGPGAchievements.ACH_PLAY_TOURNAMENT, 1);
                    CGAchievementManager.SetAchievement(AchievementType.WinTournaments, 1);
                }
            }
            // Handle for all basic match round
            if (!match.GetWinner().IsLocal)
            {
                mUIKOTournamenTree.SetButtonStatus(true);
                UserData.UpdateStreakFor("KOTournament", false, true);
                // Play Again is offered only after a loss before the final.
                mUIKOTournamenTree._PlayAgain.gameObject.SetActive(stageMatch.pStage != TournamentStages.Final);
                if (UserData.pInstance.TournamentsLost.ContainsKey(_Tournament._TournamentID))
                {
                    UserData.pInstance.TournamentsLost[_Tournament._TournamentID]++;
                }
                else
                {
                    UserData.pInstance.TournamentsLost.Add(_Tournament._TournamentID, 1);
                }
            }
            // One save covers both the win and the loss updates.
            UserData.Save();
        }
    }
    protected override void ShowPostMatchUI(bool showPlayerCeleb)
    {
        // showPlayerCeleb is not used; the post-match UI is always the bracket.
        UiStageSelection.pShowInterstitials = true;
        PostMatchSetup();
    }
    void OnLoadingKOTreeUI(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
    {
        if (inPath == _KOTreeUIPath)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                // The object is named after the second path segment, "Panel - KOTreeUI", and
                // parented under the GUI root.
                mUIKOTournamenTree = Utilities.Instantiate<UIKOTournamentTree>(inObject, _KOTreeUIPath.Split('/')[1], GuiManager.Instance._Root.transform);
                mUIKOTournamenTree.OnClosingTournamentTree += HandleOnClosingTournamentTree;
                // The quarter-final column is shown only when the arena's player count and
                // players-per-match resolve to a quarter-final first round.
                var stage = PlayersCountInStages.FindTournamentStage(mArena._PlayersCount, mArena._PlayersPerMatch);
                mUIKOTournamenTree.UpdateTree(stage == TournamentStages.QuarterFinal);
                mUIKOTournamenTree.Show();
                mUIKOTournamenTree.SetArenaData(mArena);
            }
            else if (inEvent == ResourceEvent.ERROR)
            {
                Debug.Log("Failed to load bundle" + inPath);
            }
        }
    }

    public override void DeInit()
    {
        base.DeInit();
        GameObject.Destroy(mUIKOTournamenTree.gameObject);
        SelneRa.ResourceManager.Unload(_KOTreeUIPath, false, true);
    }
    void HandleOnClosingTournamentTree()
    {
        if (mUIKOTournamenTree != null)
        {
            // DeInit destroys the bracket and unloads its bundle before the tournament selection
            // screen is shown.
            DeInit();
            FriendManager.pCanShowNotification = true;
            UiTournamentSelection.ShowTournamentSelection();
        }
    }
    void PostMatchSetup()
    {
        // Subscribed after every match; OnTreeAnimCompleted removes itself once the bracket
        // reports that the local match animation is done.
        mUIKOTournamenTree.OnLocalMatchAnimDone += OnTreeAnimCompleted;
        if (mUIKOTournamenTree != null)
            mUIKOTournamenTree.Show(false);
        HeaderTextManager.HideUi();
        DeInitializeMatch();
    }
    void OnTreeAnimCompleted()
    {
        mUIKOTournamenTree.OnLocalMatchAnimDone -= OnTreeAnimCompleted;
        // There is no next round after the final, so nothing more is started.
        if (mStageMatch.pStage != TournamentStages.Final)
        {
            // Passes 0.5f and the target status GamePlaySetupDone; the callback casts x[0] to a
            // status and applies it only while the local player is still below GamePlaySetupDone,
            // then checks whether it held.
            StartCoroutine(WaitAndDoWhenConnectionIsAvailable(0.5f, x =>
            {
                if (pLocalPlayer.pStatus < Player.Status.GamePlaySetupDone)
                {
                    pLocalPlayer.pStatus = (Player.Status)x[0];
                    StartCoroutine(WaitTillGamePlaySetupDone());
                }
            }, Player.Status.GamePlaySetupDone));
        }
    }
    IEnumerator WaitTillGamePlaySetupDone()
    {
        // One second later, if the internet is unavailable or the status is still below setup
        // done, the step repeats from OnTreeAnimCompleted, so this loops until setup succeeds.
        yield return new WaitForSeconds(1.0f);
        if (!ConnectivityMonitor.pIsInternetAvailable || pLocalPlayer.pStatus < Player.Status.GamePlaySetupDone)
            OnTreeAnimCompleted();
    }
}
