/*
 * Turn logic for turn-based target shooting over Photon, built on TurnbasedPunListener. Turns come
 * in pairs. On even turns the item type recorded from room properties is cleared, and the master
 * keeps the turn with the chosen player. On odd turns the master advances the turn to the next
 * player. Collectibles that become ready register once, and collecting one on the local player's
 * even turn updates the score multiplier. A finished scoring shot is worth 10 points times that
 * multiplier, rounded down.
 */
using SelneRa.Gameplay;
using TalmeVia.GamePlay.TurnBased;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using TalmeVia;
using SelneRa.Gameplay.KOTournament;
using SelneRa.Networking;
using TalmeVia.GamePlay;

public class TurnbasedTargetShootingManager : TurnbasedPunListener {

    #region CONSTS
    private const string mLogPrefix = "[TurnbasedTargetShootingManager]";
    private const float mBonusScoreToAward = 0.5f;
    private const int mScorePointsPerTarget = 10;
    #endregion //CONSTS


    #region VARIABLES

    private CollectibleType mLastCollectedItem;
    private List<Collectibles> mCollectibles;
    private float mScoreMultiplier = 1f;

    #endregion //VARIABLES

    #region METHODS

    #region PUBLIC_METHODS

    public override void Init(params object[] inObjects) {
        base.Init(inObjects);
        // mCollectibles is created here, so Init must run before any collectible reports ready;
        // the shot counts are assigned after base.Init returns.
        mCollectibles = new List<Collectibles>();
        mTotalShots = 4;
        mExtraShots = 1;
    }

    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) {
        base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
        // The value is recorded only while it is not this client's turn, and it must unbox as
        // CollectibleType or the cast throws.
        if (propertiesThatChanged.ContainsKey("Collected_Key") && !pMyTurn) {
            mLastCollectedItem = (CollectibleType)propertiesThatChanged["Collected_Key"];
        }
    }

    #endregion //PUBLIC_METHODS

    #region PROTECTED_METHODS
    protected override void ImplDecideNextTurn() {

        // Example with two players, mChosenPlayerIndex 0 and the first turn being 0: turn 0 goes
        // to player 0; turn 1 advances the index to 1; turn 2 keeps player 1; turn 3 wraps back to
        // 0. Non-master clients only clear the recorded item here.
        if ((pTurn % 2 == 0))
            ResetLastCollectedItem();

        if (CGMultiplayerManager.pIsMaster) {
            if (pTurn % 2 == 0) {
                pPlayers[mChosenPlayerIndex].pIsCurrentTurn = true;
                for (int playerIndex = 0; playerIndex < pPlayers.Count; playerIndex++) {
                    if (playerIndex != mChosenPlayerIndex) {
                        pPlayers[playerIndex].pIsCurrentTurn = false;
                    }
                }
            } else {
                mChosenPlayerIndex = (mChosenPlayerIndex == pPlayers.Count - 1) ? 0 : (mChosenPlayerIndex + 1);
                pPlayers[mChosenPlayerIndex].pIsCurrentTurn = true;
                for (int playerIndex = 0; playerIndex < pPlayers.Count; playerIndex++) {
                    if (playerIndex != mChosenPlayerIndex) {
                        pPlayers[playerIndex].pIsCurrentTurn = false;
                    }
                }
            }
        }
    }

    protected override void OnCollectiblesReady(Collectibles collectible) {
        base.OnCollectiblesReady(collectible);

        #region CODE_TO_SHOW_ONLY_ONE_COLLECTIBLE_PER_ROUND
        // A collectible whose type matches the recorded item is hidden and never registered. While
        // nothing is recorded the value is NONE, so a collectible typed NONE is hidden too.
        if (collectible.pCollectibleType == mLastCollectedItem) {
            collectible.gameObject.SetActive(false);
            return;
        }
        #endregion

        // The Contains check stops a collectible that reports ready twice from being listed or
        // subscribed twice.
        if (!mCollectibles.Contains(collectible)) {
            mCollectibles.Add(collectible);
            collectible.OnCollectCollectible += OnCollectibleCollect;
        }
    }

    protected override void OnLocalPlayerScenarioComplete() {
        int scoreAmount = 0;
        // Example: a scoring shot with multiplier 2.25 earns floor(22.5) = 22 points, while a shot
        // whose last score is 0 earns 0 whatever the multiplier.
        if (StageManager.matchStateData.GetLastShotScore() > 0) {
            scoreAmount = Mathf.FloorToInt(mScorePointsPerTarget * mScoreMultiplier);
        }
        // Credits the opponent when it is the bot's turn, and the local player otherwise.
        OnPlayerShotEnd((!pIsBotsTurn ? GetPlayerAs<KOTournamentPlayer>(pLocalPlayer) : GetPlayerAs<KOTournamentPlayer>(pOpponentPlayer)), scoreAmount);
        // Only the local player's own turn clears the multiplier and the collectible list.
        if (pMyTurn)
            ResetMultiplier();
    }

    protected override void OnShotfeedbackAnimEnds(bool myTurn) {
        // On even turns the flag passed to the base is inverted; on odd turns it passes through
        // unchanged.
        base.OnShotfeedbackAnimEnds((pTurn % 2 == 0) ? !myTurn : myTurn);
    }
    protected override void OnTimesUpObjHidden(bool myTurn) {
        // Ignores the myTurn argument and uses pMyTurn instead, passed as is on even turns and
        // inverted on odd ones.
        base.OnTimesUpObjHidden((pTurn % 2 == 0) ? pMyTurn : !pMyTurn);
    }

    protected override bool Tied() {
        // A tie means the local player and the opponent have equal GoalsScored.
        return (GetPlayerAs<KOTournamentPlayer>(pLocalPlayer).GoalsScored == GetPlayerAs<KOTournamentPlayer>(pOpponentPlayer).GoalsScored);
    }
    #endregion //PROTECTED_METHODS

    #region PRIVATE_METHODS

    private void OnCollectibleCollect(CollectibleData data) {
        if (pMyTurn)
            CalculateScoreMultiplier();
    }

    private void CalculateScoreMultiplier() {

        // Counts registered collectibles, not collected ones. With two or more registered, each
        // call multiplies by 1.5, so 1 becomes 1.5 and then 2.25. With fewer registered, the
        // multiplier returns to 1. Odd turns leave it unchanged but still log.
        if (pMyTurn && (pTurn % 2 == 0)) {
            if (mCollectibles.Count >= 2) {
                mScoreMultiplier = (mScoreMultiplier) + (mScoreMultiplier * mBonusScoreToAward);
            } else {
                mScoreMultiplier = 1f;
            }
        }

        Log(mLogPrefix, "Collectibles in round " + mCollectibles.Count + " Score multiplier for round : " + mScoreMultiplier);
    }

    private void ResetMultiplier() {
        mScoreMultiplier = 1f;
        // Unsubscribing before Clear stops the old collectibles from calling OnCollectibleCollect
        // once the list has dropped them.
        mCollectibles.ForEach(p => p.OnCollectCollectible -= OnCollectibleCollect);
        mCollectibles.Clear();
    }

    private void ResetLastCollectedItem() {
        mLastCollectedItem = CollectibleType.NONE;
    }

    /// <summary>
    /// Disables the Collectibles components, not their GameObjects, a quarter second after it
    /// starts; it does nothing unless started as a coroutine.
    /// </summary>
    private IEnumerator DisableCollectibles() {
        yield return new WaitForSeconds(0.25f);
        for (int i = 0; i < mCollectibles.Count; i++) {
            mCollectibles[i].enabled = false;
        }
    }
    #endregion //PRIVATE_METHODS


    #endregion //METHODS


}
