/*
 * Sets up the warmup cutscene for a knockout tournament match. Run reads the stage, the local
 * outfit, the opponents' outfits and a type value from its parameters, and feeds the stage and
 * type to both animators. It then spawns one cutscene avatar per participant at that participant's
 * marker. Each avatar is paired with its tournament player, whose pending ball choice replaces the
 * outfit's ball before InitializePlayer dresses the avatar and starts the warmup animation. Run
 * subscribes each found player's OnNewBallSelect to a per-slot handler so later ball changes reach
 * the right avatar, and OnDestroy removes those subscriptions through the stored player fields.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using SelneRa.SoccerHeroes.Gameplay.Ball;

public class CutSceneWarmup : SelneRa.SoccerHeroes.Cutscene.CutSceneBase
{
    /* Fields */
    public const string ANIM_PARAM_STAGE = "Stages";
    public const string ANIM_PARAM_TYPE = "Players";

    public GameObject _CutSceneMaleAvatar;
    public GameObject _CutSceneFemaleAvatar;

    public Animator mCameraController;
    public Animator mPlayerController;

    public Transform _LocalPlayerMarker;

    public Transform _Opponents1;
    public Transform _Opponents2;
    public Transform _Opponents3;

    /// <summary>
    /// Spawned avatar for each slot; the per-slot ball handlers equip new balls on these.
    /// </summary>
    private CutScenePlayer mLocalScenePlayer;
    private CutScenePlayer mOtherScenePlayer_1;
    private CutScenePlayer mOtherScenePlayer_2;
    private CutScenePlayer mOtherScenePlayer_3;

    /// <summary>
    /// Kept so OnDestroy can unsubscribe; null when no player matched the slot.
    /// </summary>
    private KOTournamentPlayer mLocalTournamentPlayer;
    private KOTournamentPlayer mOtherTournamentPlayer_1;
    private KOTournamentPlayer mOtherTournamentPlayer_2;
    private KOTournamentPlayer mOtherTournamentPlayer_3;

    /* Methods */
    public override void Run(params object[] parameters)
    {
        // Parameters are read by position: 0 is the stage, 1 the local OutfitData, 2 an OutfitData
        // array for opponents, 4 the type. A missing index or a non-int value at 0 or 4 throws.
        int stage = (int)parameters[0];
        int type = (int)parameters[4];

        // Any type of 3 or more becomes 4, so 3 gives 4 and 4 stays 4, while 0 to 2 pass through
        // unchanged.
        type = type >= 3 ? 4 : type;

        mPlayerController.SetInteger(CutSceneWarmup.ANIM_PARAM_STAGE, stage);
        mPlayerController.SetInteger(CutSceneWarmup.ANIM_PARAM_TYPE, type);
        mCameraController.SetInteger(CutSceneWarmup.ANIM_PARAM_STAGE, stage);
        mCameraController.SetInteger(CutSceneWarmup.ANIM_PARAM_TYPE, type);

        // Any gender other than "Male" gets the female prefab.
        mLocalScenePlayer = Utilities.Instantiate<CutScenePlayer>(AvatarManager.GetCurrentGender() == "Male" ? _CutSceneMaleAvatar : _CutSceneFemaleAvatar, "LocalPlayer", _LocalPlayerMarker);

        KOTournamentPlayer mLocalPlayer = Player.GetLocalPlayer<KOTournamentPlayer>();
        OutfitData mLocalOutfit = parameters[1] as OutfitData;

        if (mLocalPlayer != null)
        {
            mLocalTournamentPlayer = mLocalPlayer;
            // Subscribing here means a ball chosen later still reaches the local avatar through
            // OnLocalPlayerNewBallEquipped.
            mLocalPlayer.OnNewBallSelect += OnLocalPlayerNewBallEquipped;
            string newEquipBallID = mLocalPlayer.pNewEquippedBallID;
            if (!string.IsNullOrEmpty(newEquipBallID))
            {
                BallData mBallData = BallSystemManager.GetDataForDeprecated(newEquipBallID);
                // A pending ball ID replaces the outfit's ball only when it resolves to data; an
                // unknown ID keeps the outfit's ball.
                if (mBallData != null)
                {
                    mLocalOutfit.Ball = mBallData;
                }
            }
        }

        // Runs even without a local tournament player; in that case no profile picture is set.
        InitializePlayer(mLocalOutfit, mLocalPlayer, mLocalScenePlayer);

        OutfitData[] mOtherOutfits = parameters[2] as OutfitData[];

        // Opponents are built only if the array exists and its first entry is non-null; otherwise
        // no opponent spawns and the opponent markers are left as they are.
        if (mOtherOutfits != null && mOtherOutfits.Length > 0 && mOtherOutfits[0] != null)
        {
            // The match's own player list is used when the current match is a
            // KOTournamentStageMatch; otherwise every player known to PlayerManager is searched.
            KOTournamentStageMatch mMatch = CGMatch.pCurrentMatch as KOTournamentStageMatch;
            List<KOTournamentPlayer> otherPlayers = null;

            if (mMatch != null)
            {
                otherPlayers = mMatch.GetPlayersInMatch<KOTournamentPlayer>();
            }
            else
            {
                otherPlayers = PlayerManager.GetPlayersAs<KOTournamentPlayer>();
            }

            mOtherScenePlayer_1 = Utilities.Instantiate<CutScenePlayer>(mOtherOutfits[0]._Gender == "Male" ? _CutSceneMaleAvatar : _CutSceneFemaleAvatar, "_Opponents1", _Opponents1);
            OutfitData mData = mOtherOutfits[0];
            // Opponents are matched by UserID against the outfit's ID. If none matches, no
            // subscription is made and the outfit's own ball is kept.
            KOTournamentPlayer mOtherPlayer = otherPlayers.Find(p => p.UserID == mData.ID);
            mOtherTournamentPlayer_1 = mOtherPlayer;

            if (mOtherPlayer != null) mOtherPlayer.OnNewBallSelect += OnOtherPlayerNewBallEquipped_1;
            string newEquipBallID = mOtherPlayer != null ? mOtherPlayer.pNewEquippedBallID : null;
            // For this slot the pending ball is applied only when the outfit already has a ball,
            // and the lookup result is assigned as it comes back.
            if (!string.IsNullOrEmpty(newEquipBallID) && mData.Ball != null)
            {
                BallData mBallData = BallSystemManager.GetDataForDeprecated(newEquipBallID);
                mData.Ball = mBallData;
            }

            InitializePlayer(mData, mOtherPlayer, mOtherScenePlayer_1);

            // Slots fill in order: a second opponent needs Length > 1 and a third needs Length >
            // 2. Unused markers are deactivated, so a two-entry array hides only _Opponents3.
            if (mOtherOutfits.Length > 1)
            {
                mOtherScenePlayer_2 = Utilities.Instantiate<CutScenePlayer>(mOtherOutfits[1]._Gender == "Male" ? _CutSceneMaleAvatar : _CutSceneFemaleAvatar, "_Opponents2", _Opponents2);

                mData = mOtherOutfits[1];
                mOtherPlayer = otherPlayers.Find(p => p.UserID == mData.ID);

                mOtherTournamentPlayer_2 = mOtherPlayer;
                if (mOtherPlayer != null) mOtherPlayer.OnNewBallSelect += OnOtherPlayerNewBallEquipped_2;
                newEquipBallID = mOtherPlayer != null ? mOtherPlayer.pNewEquippedBallID : null;
                // Any non-empty pending ID is applied here, whether or not the outfit already has
                // a ball.
                if (!string.IsNullOrEmpty(newEquipBallID))
                {
                    BallData mBallData = BallSystemManager.GetDataForDeprecated(newEquipBallID);
                    mData.Ball = mBallData;
                }

                InitializePlayer(mData, mOtherPlayer, mOtherScenePlayer_2);

                if (mOtherOutfits.Length > 2)
                {
                    mOtherScenePlayer_3 = Utilities.Instantiate<CutScenePlayer>(mOtherOutfits[2]._Gender == "Male" ? _CutSceneMaleAvatar : _CutSceneFemaleAvatar, "_Opponents3", _Opponents3);

                    mData = mOtherOutfits[2];
                    mOtherPlayer = otherPlayers.Find(p => p.UserID == mData.ID);

                    mOtherTournamentPlayer_3 = mOtherPlayer;
                    if (mOtherPlayer != null) mOtherPlayer.OnNewBallSelect += OnOtherPlayerNewBallEquipped_3;
                    newEquipBallID = mOtherPlayer != null ? mOtherPlayer.pNewEquippedBallID : null;
                    if (!string.IsNullOrEmpty(newEquipBallID))
                    {
                        BallData mBallData = BallSystemManager.GetDataForDeprecated(newEquipBallID);
                        mData.Ball = mBallData;
                    }

                    InitializePlayer(mData, mOtherPlayer, mOtherScenePlayer_3);
                }
                else {
                    _Opponents3.gameObject.SetActive(false);
                }
            }
            else
            {
                _Opponents2.gameObject.SetActive(false);
                _Opponents3.gameObject.SetActive(false);
            }
        }
    }

    private void InitializePlayer(OutfitData outfitData, KOTournamentPlayer player, CutScenePlayer cutScenePlayer)
    {
        cutScenePlayer._IsDefender = false;

        // Every warmup avatar is marked non-defender and dressed from the outfit as resolved by
        // CatalogueManager, then its ball renderer is turned on.
        cutScenePlayer.Initialize(CatalogueManager.GetResolveOutfit(outfitData));
        cutScenePlayer.ballRenderer.enabled = true;

        // The profile picture is shown only when there is a matching tournament player and the
        // avatar has a picture component.
        if (player != null)
        {
            if (cutScenePlayer._ProfilePicture != null)
            {
                cutScenePlayer._ProfilePicture.gameObject.SetActive(true);
                cutScenePlayer._ProfilePicture.SetTexture(player.pAvatarPicture);
            }
        }

        // The warmup animation starts last, after outfit and ball are applied.
        cutScenePlayer.PlayWarmingUpAnim();
    }


    /// <summary>
    /// Removes only subscriptions Run made; slots without a matched player were never subscribed,
    /// so their fields are null and skipped.
    /// </summary>
    private void OnDestroy()
    {
        if (mLocalTournamentPlayer != null) mLocalTournamentPlayer.OnNewBallSelect -= OnLocalPlayerNewBallEquipped;
        if (mOtherTournamentPlayer_1 != null) mOtherTournamentPlayer_1.OnNewBallSelect -= OnOtherPlayerNewBallEquipped_1;
        if (mOtherTournamentPlayer_2 != null) mOtherTournamentPlayer_2.OnNewBallSelect -= OnOtherPlayerNewBallEquipped_2;
        if (mOtherTournamentPlayer_3 != null) mOtherTournamentPlayer_3.OnNewBallSelect -= OnOtherPlayerNewBallEquipped_3;
    }

    /// <summary>
    /// Each handler equips the ball on its own slot's avatar, reading the ID from the player that
    /// raised the event.
    /// </summary>
    private void OnLocalPlayerNewBallEquipped(KOTournamentPlayer inPlayer)
    {
        Debug.Log("Local player equipped new ball, Applying now!!");
        mLocalScenePlayer.EquipNewBall(inPlayer.pNewEquippedBallID);
    }

    private void OnOtherPlayerNewBallEquipped_1(KOTournamentPlayer inPlayer)
    {
        Debug.Log("Other player 1 have changed the ball, Applying now!!");
        mOtherScenePlayer_1.EquipNewBall(inPlayer.pNewEquippedBallID);
    }

    private void OnOtherPlayerNewBallEquipped_2(KOTournamentPlayer inPlayer)
    {
        mOtherScenePlayer_2.EquipNewBall(inPlayer.pNewEquippedBallID);
    }

    private void OnOtherPlayerNewBallEquipped_3(KOTournamentPlayer inPlayer)
    {
        mOtherScenePlayer_3.EquipNewBall(inPlayer.pNewEquippedBallID);
    }
}
