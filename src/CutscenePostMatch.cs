using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Cutscene;
using SelneRa.SoccerHeroes.Gameplay;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Cutscene class that houses positioning of animatable transform datas.<para></para>
/// Cutscene animation must be attached on this, so have effect on local player<para></para>
/// If cutscene uses player model, use this class by itself, else create new derived class of this, and implement needed functionality
/// </summary>
public class CutscenePostMatch : CutSceneBase
{
    /// <summary>
    /// One record per transform reparented during the cutscene, so the model can be put back under
    /// its old parent when it ends.
    /// </summary>
    public class CutScenePostMatchPlayerPosInfo
    {
        public Transform _Player;
        public Transform _ParentBeforePlayingCutscene;
    }

    public const string ANIM_PARAM_STAGE = "Stages";
    public const string ANIM_PARAM_TYPE = "Players";
    public const string ANIM_PARAM_WON = "Won";

    public Animator mAnimator;
    public Transform _LocalPlayerPos;
    public Transform[] _OpponentsPlayerPos;
    public Transform _PlayersPlatform;

    public float _CutsceneDuration = 3f;
    
    private Transform mPlatform;

    private List<CutScenePostMatchPlayerPosInfo> mPlayerOldParentInfo = new List<CutScenePostMatchPlayerPosInfo>();

    public override void Run(params object[] parameters)
    {
        // Parameters are positional: stage, local player, opponents, tournament winner, then
        // optional penalty flag and platform. The first four must be present.
        int stageNo = (int) parameters[0];
        PrototypePlayer localPlayer = parameters[1] as PrototypePlayer;
        // A null opponents entry becomes an empty array, so the opponent loop runs zero times and
        // the player count is 1.
        PrototypeChallenger[] opponents = parameters[2] == null ? new List<PrototypeChallenger>().ToArray() : parameters[2] as PrototypeChallenger[];
        KOTournamentPlayer tournamentWinner = parameters[3] as KOTournamentPlayer;
        bool isPenaltyKicks = false;
        if (parameters.Length >= 5 && parameters[4] != null) { isPenaltyKicks = (bool)parameters[4]; }

        #region Platform Player
        if (parameters.Length >= 6 && parameters[5] != null)
        {
            mPlatform = (Transform)parameters[5];

            if (mPlatform != null)
            {
                // Store player information for resetting transform after cutscene has ended, Since platform object is being re-used
                CutScenePostMatchPlayerPosInfo mInfo = new CutScenePostMatchPlayerPosInfo();
                mInfo._Player = mPlatform;
                mInfo._ParentBeforePlayingCutscene = mPlatform.transform.parent;
                mPlayerOldParentInfo.Add(mInfo);

                // The platform is reused between cutscenes, so its old parent is recorded above
                // before it is moved under the players platform.
                mPlatform.transform.parent = _PlayersPlatform.transform;
                mPlatform.transform.localPosition = Vector3.zero;
                mPlatform.transform.rotation = Quaternion.identity;

                // Players are moved onto the platform only after a delay, once the platform
                // animation has started.
                StartCoroutine(ParentPlayersToPlatform());
            }
        }
        #endregion
        #region Local Player
        if (localPlayer != null)
        {
            localPlayer.ShowBlobShadow(false);
            if (!localPlayer.gameObject.activeInHierarchy) { localPlayer.gameObject.SetActive(true); }

            // Loser pose if localPlayer was beaten by tournamentWinner
            UpdatePlayerPosition(_LocalPlayerPos, localPlayer.transform, PlayerModelAligner.Instance,
                tournamentWinner == null || (tournamentWinner != null && tournamentWinner.IsLocal)
                ? PositionMode.Position5
                : PositionMode.Position6,
                isPenaltyKicks);
        }
        #endregion
        #region Opponents

        // Looks up the challenger matching the winner's user ID, so the opponent who won gets the
        // Position5 pose.
        PrototypeChallenger localChallenger = tournamentWinner == null ? null : ChallengerMannequin.Instance.GetChallenger(tournamentWinner.UserID);

        // Opponent i is placed at _OpponentsPlayerPos[i], so that array needs at least as many
        // entries as there are opponents.
        for (int i = 0; i < opponents.Length; i++)
        {
            opponents[i].ballRenderer.enabled = false;
            opponents[i].ShowBlobShadow(false);
            UpdatePlayerPosition(_OpponentsPlayerPos[i], opponents[i].transform, opponents[i],
                tournamentWinner == null || opponents[i] == localChallenger
                ? PositionMode.Position5
                : PositionMode.Position6,
                isPenaltyKicks);
        }

        #endregion

        // For example, three opponents plus the local player gives 4, which drives the animator's
        // player-count parameter.
        int NoPlayersRemaining = opponents.Length + 1; // Count myself
        mAnimator.SetInteger(ANIM_PARAM_STAGE, stageNo);
        mAnimator.SetInteger(ANIM_PARAM_TYPE, NoPlayersRemaining);
        // With no tournament winner, the Won flag is false.
        mAnimator.SetBool(ANIM_PARAM_WON, tournamentWinner == null ? false : tournamentWinner.IsLocal);
        StartCoroutine(OnCutSceneEnded(_CutsceneDuration));
    }

    /// <summary>
    /// Set player into cutscene
    /// </summary>
    /// <param name="positionRef"></param>
    /// <param name="playerRef"></param>
    /// <param name="aligner"></param>
    /// <param name="mode"></param>
    /// <param name="tied">Any single opponent who tied with me set this = true, so we no play losing animation even if it was in reverse</param>
    private void UpdatePlayerPosition(Transform positionRef, Transform playerRef, IAligner aligner, PositionMode mode, bool tied)
    {
        // Store player information for resetting transform after cutscene has ended
        CutScenePostMatchPlayerPosInfo mInfo = new CutScenePostMatchPlayerPosInfo();
        mInfo._Player = playerRef;
        mInfo._ParentBeforePlayingCutscene = playerRef.transform.parent;
        mPlayerOldParentInfo.Add(mInfo);

        // The old parent is recorded first, because the end coroutine restores every recorded
        // model to it.
        playerRef.transform.parent = positionRef.transform;
        playerRef.transform.localPosition = Vector3.zero;
        playerRef.transform.localRotation = Quaternion.identity;

        if (aligner != null)
        {
            // A tie plays the idle animation and ignores the winner or loser pose mode.
            if (tied)
            {
                aligner.PlayIdleAnimation();
            }
            else
            {
                aligner.SetPositionMode(mode);
            }
        }
    }

    /// <summary>
    /// Pause after frames to allow cutscene to start playing positions
    /// </summary>
    /// <returns></returns>
    private IEnumerator ParentPlayersToPlatform()
    {
        yield return new WaitForSeconds(0.5f);

        // Find the animating child of the platform and move the players' bodies under it, so they follow the platform animation
        Transform animatingTransform = Utilities.FindChildTransform(mPlatform.gameObject, "PlayerPlatform_Gr");
        // Only the first child of each slot is moved, which is the model placed there by
        // UpdatePlayerPosition.
        if (_LocalPlayerPos.childCount >= 1)
        {
            _LocalPlayerPos.GetChild(0).parent = animatingTransform.transform;
        }
        for (int i = 0; i < _OpponentsPlayerPos.Length; i++)
        {
            if (_OpponentsPlayerPos[i].childCount >= 1)
            {
                _OpponentsPlayerPos[i].GetChild(0).parent = animatingTransform.transform;
            }
        }
    }

    private IEnumerator OnCutSceneEnded(float waitDuration)
    {
        yield return new WaitForSeconds(waitDuration);

        CutsceneManager.StopMovie();
    }

    /// <summary>
    /// However the cutscene is stopped, its models are put back before it is destroyed, in the order
    /// recorded: platform first, then local player, then opponents.
    /// </summary>
    public override void Delete()
    {
        foreach (var item in mPlayerOldParentInfo)
        {
            item._Player.parent = item._ParentBeforePlayingCutscene;
        }
        base.Delete();
    }

    private void OnDestroy()
    {
        AvatarManager.pCurrentPlayer.ShowBlobShadow(false);
    }
}
