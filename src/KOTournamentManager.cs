/*
 * Runs the local side of a knockout-tournament soccer match on top of the base game manager. It
 * joins rooms and fills in the local player's stats, loads opponents' outfits and pictures, starts
 * the match logic, and at match end settles currency, medals, achievements and analytics before
 * running the rematch handshake. Most control arrives through base-class overrides fired by room,
 * match and status events. Each frame, Update drives a rematch wait timer and wraps up the match
 * once time is over and no shot is in flight. A loss is booked when the local player is added to a
 * match, and a final-stage win reverses it, so those two paths must stay paired.
 */
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes.Cutscene;
using SelneRa.Gameplay;
using SelneRa.Gameplay.KOTournament;
using SelneRa.Networking;
using ExitGames.Client.Photon;
using SelneRa.Gameplay.Achievements;
using Fabric.Crashlytics;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using System.Collections;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using SelneRa.UI.Networking;

/// <summary>
/// KOTournament Manager for mode : StageSelection 
/// </summary>
public class KOTournamentManager : CGGameManagerBase
{
    #region Public Vars


    /// <summary>
    /// Raised after both sides agree to a rematch, once the pre-match restart coroutine has been
    /// started.
    /// </summary>
    public static System.Action OnRematchStarted;

    #endregion

    #region Constants
    /// <summary>
    /// Keys for Crashlytics custom values; they are set when the local player enters gameplay and
    /// reset to "-" when the post-match cutscene ends.
    /// </summary>
    public const string CRASH_KEY_BOT_COUNT = "Bots in match";
    public const string CRASH_KEY_PLAYER_COUNT = "Players in match";
    public const string CRASH_KEY_GAMETYPE = "Game Type";


    /// <summary>
    /// Stored as the popup's sub-state while a remote rematch invitation is on screen, so
    /// HandleShopHidden can tell that the invitation must be shown again.
    /// </summary>
    public const string REMATCH_INVITATION = "RematchInvitaion";
    /// <summary>
    /// PlayerPrefs counter that is raised by one when a match is booked as lost up front and
    /// lowered by one when the final is won.
    /// </summary>
    public const string MATCH_LOST = "MatchLost";
    /// <summary>
    /// Room property through which the master client shares the room hash key with the other
    /// clients.
    /// </summary>
    public const string Room_Hash_Key = "room_hash_key";
    /// <summary>
    /// Room property holding the running average of real players' medal counts, updated as each
    /// local player is added to the room.
    /// </summary>
    public const string REAL_PLAYERS_AVG_MEDALS = "realPlayersAvgMedals";


    #endregion
    #region Static vars
    /// <summary>
    /// Current tier According to which objects/opponents will spawn
    /// </summary>
    public static int CurrentTier = -1;

    /// <summary>
    /// Game type of the current match; it selects which currency or medal rules apply at booking
    /// and at match end.
    /// </summary>
    public static GameType CurrentGameType;

    /// <summary>
    /// Raised from OnMatchFinished before the match logic is ended.
    /// </summary>
    public static System.Action OnLocalMatchEnded;
    #endregion
    /// <summary>
    /// Holds the fallback value until the master publishes a key or the room property is read.
    /// </summary>
    protected string mRoomHashKey = "abcd1234";
    /// <summary>
    /// Found in Start, so every method that uses it needs Start to have run first.
    /// </summary>
    protected MatchLogic mMatchLogic;
    /// <summary>
    /// Match that receives time-over and shot events for the local player; after the post-match UI
    /// is shown it is set back to the last ended match.
    /// </summary>
    protected KOTournamentStageMatch mStageMatch;
    //to check if stats are updated when much fails
    protected bool mIsStatsUpdated;
    private KOTournamentPlayer mLocPlayer;
    /// <summary>
    /// False from a kick until its scenario completes; starts true so that a time-over with no kick
    /// in flight can wrap up at once.
    /// </summary>
    private bool mIsLocalPlayerShotCompleted = true;


    /// <summary>
    /// Set by the stage match's time-over callback; together with the shot flag it triggers
    /// WrapUpLocalMatch from Update.
    /// </summary>
    private bool mIsLocalMatchTimeOver;
    /// <summary>
    /// True until the first OnJoinedRoom that gets past the inactive-player check; later joins only
    /// refresh the bot join timer.
    /// </summary>
    protected bool mIsFirstJoin = true;
    /// <summary>
    /// Seconds left for the rematch answer; only a value above zero is counted down, and reaching
    /// zero marks the local player as having rejected.
    /// </summary>
    private float mWaitCountDown;
    /// <summary>
    /// Whether the local player sent the current rematch request, which decides if the accepted
    /// popup is shown.
    /// </summary>
    private bool mIsLocalRequestedRematch;
    /// <summary>
    /// Set by MatchAborted and read and cleared by MatchEnded, so analytics can report the match as
    /// aborted instead of ended.
    /// </summary>
    private bool mMatchAborted = false;
    /// <summary>
    /// Set after a final-stage loss and cleared on joining a tournament; used with the win counter
    /// for the lose-then-win-rematch achievement.
    /// </summary>
    private bool mLostAMatch = false;
    /// <summary>
    /// Final-stage wins since the last JoinTournament; the third one unlocks a Play Games
    /// achievement.
    /// </summary>
    private int mMatchesWonWithSameOpponent = 0;
    /// <summary>
    /// Counts local ties in the current match; reset when the local player is added, and a win
    /// after any tie unlocks a Play Games achievement.
    /// </summary>
    private int mMatchTiedCountBeforeWinning = 0;
    /// <summary>
    /// Looks up the local player lazily and caches it; while the lookup returns null it is repeated
    /// on every access.
    /// </summary>
    protected KOTournamentPlayer pLocalPlayer
    {
        get
        {
            if (mLocPlayer == null)
            {
                mLocPlayer = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
            }

            return mLocPlayer;
        }
    }

    /// <summary>
    /// Last match passed to OnMatchFinished in an arena with more than one player per match;
    /// restored into mStageMatch when the post-match UI appears.
    /// </summary>
    private KOTournamentStageMatch mPreviousMatchEnded = null;

    /// <summary>
    /// Needs a MatchLogic in the scene, because the scenario subscription below dereferences it
    /// straight away.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        mMatchLogic = FindObjectOfType<MatchLogic>();
        // A kick marks a shot as in flight, and the scenario's completion marks it finished, so
        // Update waits for the ball to settle before ending a timed-out match.
        ScenarioLogic.OnKick += () =>
        {
            mIsLocalPlayerShotCompleted = false;
        };
        mMatchLogic.scenarioLogic.OnScenarioComplete += (ScenarioLogic arg1, bool arg2, bool agr2) =>
        {
            mIsLocalPlayerShotCompleted = true;
        };

    }






    /// <summary>
    /// Tears down the match visuals and UI and returns the tier to its unset value; each UI panel
    /// is hidden only if it exists and is showing.
    /// </summary>
    public override void DeInit()
    {
        base.DeInit();
        CurrentTier = -1;

        UiHudOneVsOne.HideHud();

        if (mMatchLogic != null) { mMatchLogic.DeInitialize(); }
        if (GuiSingleton<UiOneVsOnePreMatch>.Instance != null && GuiSingleton<UiOneVsOnePreMatch>.Instance.isShown)
        {
            UiOneVsOnePreMatch.HidePreMatch();
        }
        if (GuiSingleton<UiOneVsOnePostMatch>.Instance != null && GuiSingleton<UiOneVsOnePostMatch>.Instance.isShown)
        {
            UiOneVsOnePostMatch.HidePostmatch(true);
        }
        if (GuiManager.HasInstance() && GuiManager.Instance.popupPanel != null && GuiManager.Instance.popupPanel.isShown)
        {
            GuiManager.Instance.popupPanel.HidePanel(true);
        }

        ChallengerMannequin.Instance.ResetChallengers();
        HeaderTextManager.HideUi();

        if (CutsceneManager.IsMovieAlive)
            CutsceneManager.StopMovie();


        if (mMatchLogic != null)
        {
            // Unsubscribing is harmless even if the countdown handler was never added.
            mMatchLogic.scenarioLogic._Countdown.OnCountDownDone -= OnCountDownDone;
            mMatchLogic.scenarioLogic.RemovePlayerPlatform(true);
        }
    }

    /// <summary>
    /// Starting a new tournament resets the flags that track first join and the rematch
    /// achievements.
    /// </summary>
    public override void JoinTournament(CGMatchArenaSettings.CGMatchAreana settings)
    {
        base.JoinTournament(settings);
        mIsFirstJoin = true;
        mMatchesWonWithSameOpponent = 0;
        mLostAMatch = false;
    }

    protected override void Update()
    {
        base.Update();
        // The rematch timer only runs while there is a local player; with the default of 15
        // seconds, no answer within that time counts as a rejection.
        if (mWaitCountDown > 0 && pLocalPlayer != null)
        {
            mWaitCountDown -= Time.deltaTime;
            if (mWaitCountDown <= 0)
            {
                pLocalPlayer.pStatus = Player.Status.RematchRejected;
                if (GuiManager.HasInstance() && GuiManager.Instance.popupPanel != null && GuiManager.Instance.popupPanel.isShown)
                {
                    GuiManager.Instance.popupPanel.HidePanel(true);
                }
            }
        }
        // This check runs every frame while all three conditions hold; OnMatchFinished and
        // OnLocalMatchTied clear the time-over flag, which stops repeat wrap-ups.
        if (mIsLocalMatchTimeOver && mIsLocalPlayerShotCompleted && !MatchLogic.pIsMatchingEndingNow)
        {
            WrapUpLocalMatch();
        }
    }

    /// <summary>
    /// Always builds a KOTournamentStageMatch whatever T is and casts it through object, so T must
    /// be a type that match can be cast to, or the cast throws.
    /// </summary>
    protected override T CreateStageMatch<T>(TournamentStages stage, int groupAllowed)
    {
        KOTournamentStageMatch match = base.CreateStageMatch<KOTournamentStageMatch>(stage, groupAllowed);
        match.Init(mArena);
        return (T)(object)match;
    }

    /// <summary>
    /// In public rooms, any inactive remote player stops the join from going on; mIsFirstJoin then
    /// stays true, so the next call retries the full setup.
    /// </summary>
    public override void OnJoinedRoom()
    {
        if (!pIsPrivateTournament)
        {
            foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
            {
                if (player.IsInactive)
                    //Cant start match if other players are inactive. This will decide by the current master
                    return;
            }
        }
        if (mIsFirstJoin)
        {
            mIsStatsUpdated = false;
            // The player manager is set up only on the first join, before the base join logic adds
            // players.
            PlayerManager.Init<SelneRa.SoccerHeroes.Gameplay.SHPlayerManager>();
            base.OnJoinedRoom();
        }
        else
        {
            RefreshBotJoinTimer();
        }
        mIsFirstJoin = false;
    }

    /// <summary>
    /// Only the local player, and only when user data exists, fills in its stats and updates the
    /// shared medal average before the base class adds it.
    /// </summary>
    protected override void OnPlayersAddingToRoom(Player player)
    {
        if (player.IsLocal && UserData.pInstance != null)
        {
            SetLocalPlayerStats();
            int averageMedals = CGMultiplayerManager.GetRoomProperty(REAL_PLAYERS_AVG_MEDALS, 0);
            // This is a running pairwise average, so each newcomer counts for half: a room value
            // of 100 and a local 60 give 80, and a later player with 20 brings it to 50.
            if (PlayerManager.Players.Count > 1)
            {
                averageMedals = (averageMedals + UserData.pPlayer.medals) / 2;
            }
            else
            {
                averageMedals = UserData.pPlayer.medals;
            }
            CGMultiplayerManager.SetRoomProperty(REAL_PLAYERS_AVG_MEDALS, averageMedals);
        }
        base.OnPlayersAddingToRoom(player);
    }

    /// <summary>
    /// Copies profile and per-arena averages from UserData into the cached local player;
    /// pLocalPlayer must already resolve.
    /// </summary>
    protected void SetLocalPlayerStats()
    {
        pLocalPlayer.AvgScore = UserData.pInstance.GetMultiplayerAvgScore(mArena._Name);
        pLocalPlayer.AvgSuccessfulShots = UserData.pInstance.GetAvgSuccessfulShots(mArena._Name);
        pLocalPlayer.AverageWinPercent = UserData.pInstance.GetAverageWins(mArena._Id);
        pLocalPlayer.CurrentMedal = UserData.pPlayer.medals;
        pLocalPlayer.TotalMedalsEarned = UserData.pPlayer.totalMedalsEarned;
        pLocalPlayer.Level = UserData.pPlayer.level;
        pLocalPlayer.TotalMatches = UserData.pPlayer.totalMatches;
        pLocalPlayer.TotalMatchesWon = UserData.pPlayer.totalMatchesWon;
        #region #STAT Stats which are coming from FB
        pLocalPlayer.CurrentTier = UserData.pPlayer.arenaTier;
        pLocalPlayer.MaxTier = UserData.pPlayer.maxTierReached;
        #endregion
        pLocalPlayer.TotalLifeTimeGoals = UserData.pPlayer.totalGoals;
        pLocalPlayer.TotalLifeTimeShots = UserData.pPlayer.totalShots;
        pLocalPlayer.TotalGoalsBlocked = UserData.pPlayer.totalGoalsBlocked;
        pLocalPlayer.TotalBallsUnlocked = UserData.pPlayer.totalBallsUnlocked;
    }

    /// <summary>
    /// After the base adds the player, the local player's match is booked as lost once: loss
    /// counters, then bet or medals, then the completed count. A final win reverses this in
    /// WaitAndUpdateMatchEndStats.
    /// </summary>
    protected override void AddPlayersToMatch(CGKOTournamentPlayer player, TournamentStages stage)
    {
        base.AddPlayersToMatch(player, stage);
        if (CGMatch.pCurrentMatch != null)
        {
            List<Player> players = CGMatch.pCurrentMatch.GetPlayersInMatch<Player>();
            if (player.IsLocal && !mIsStatsUpdated)
            {
                // Needs at least one player in the current match; with none, nothing is booked and
                // mIsStatsUpdated stays false, so a later call can still book it.
                if (players.Count >= 1)
                {
                    UserData.pInstance.AddTieredMatchesLostForMode(mArena._Id, 1, CurrentGameType);
                    PlayerPrefs.SetInt(MATCH_LOST, PlayerPrefs.GetInt(MATCH_LOST, 0) + 1);
                    // Medal threshold for the friends mode; it defaults to 4 when the config has
                    // no value.
                    int medalForVsFriendsMode = GameDataConfig.GetInt("MedalsToDedudctInVsFriendsMode", 4);
                    // Bets are only charged once the bot tutorial is done; the medal deduction for
                    // one-vs-one and one-vs-three below is applied whether or not it is done.
                    if (Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"))
                    {
                        if (CurrentGameType == GameType.OneVsOne || CurrentGameType == GameType.OneVsThree)
                        {
                            UserData.pInstance.SubtractCurrency(CurrencyType.SoftCurrency, mArena._BetAmount);
                        }
                        else if (CurrentGameType == GameType.WithFriends && PWFModeManager.pInstance != null)
                        {
                            CGPlayerInfo opp = PWFModeManager.pInstance.pOtherParticipantInfo;
                            // If either side is below the threshold the bet is charged; if both
                            // have at least the threshold, medals are deducted instead. With the
                            // opponent missing and the local player at or above it, neither is
                            // charged.
                            if ((opp != null && opp._CurrentMedals < medalForVsFriendsMode) || UserData.pInstance.CurrentMedals < medalForVsFriendsMode)
                            {
                                UserData.pInstance.SubtractCurrency(CurrencyType.SoftCurrency, mArena._BetAmount);
                            }
                            else if (opp != null && opp._CurrentMedals >= medalForVsFriendsMode && UserData.pInstance.CurrentMedals >= medalForVsFriendsMode)
                            {
                                MedalSystemManager.AddOrDeductCurrentAmount(MedalSystemManager.GetAmountOnLoseForMode(CurrentGameType, CurrentTier), false);
                            }
                        }
                    }
                    if (CurrentGameType == GameType.OneVsOne || CurrentGameType == GameType.OneVsThree)
                    {
                        MedalSystemManager.AddOrDeductCurrentAmount(MedalSystemManager.GetAmountOnLoseForMode(CurrentGameType, CurrentTier), false);
                    }

                    UserData.pInstance.AddTieredMatchesCompleatedForMode(mArena._Id, 1, CurrentGameType);
                    mIsStatsUpdated = true;
                }
                // The master makes a fresh room hash key from a unique key plus the user ID and
                // publishes it; other clients read the published one and use the default string if
                // it has not arrived.
                if (CGMultiplayerManager.pIsMaster)
                {
                    mRoomHashKey = Utilities.GetUniqueKey(false) + player.UserID;
                    CGMultiplayerManager.SetRoomProperty(Room_Hash_Key, mRoomHashKey);
                }
                else
                {
                    mRoomHashKey = CGMultiplayerManager.GetRoomProperty(Room_Hash_Key, "abcd1234");
                }
            }
        }

        // Runs after the local-player booking so that avatar loading waits separately on each
        // player's data.
        StartCoroutine(OnPlayersAdded(player));
    }

    /// <summary>
    /// Waits, with no timeout, until the player's avatar data has arrived; remote players then get
    /// a challenger model, and the local player resets the tie counter.
    /// </summary>
    private IEnumerator OnPlayersAdded(CGKOTournamentPlayer player)
    {
        KOTournamentPlayer koPlayer = player as KOTournamentPlayer;
        yield return new WaitUntil(delegate ()
        {
            return koPlayer.CustomisedAvatarData != null;
        });

        if (!player.IsLocal)
        {
            ChallengerMannequin.Instance.CreateNewChallenger(koPlayer.UserID, koPlayer.CustomisedAvatarData._Gender);
            OnPlayerDataLoaded(koPlayer);
        }
        else
        {
            mMatchTiedCountBeforeWinning = 0;
        }
    }

    /// <summary>
    /// Builds an OutfitData from the player's catalogue article IDs and loads it onto that player's
    /// challenger. The picture comes from an avatar photo for bots and guests, or from a profile
    /// picture fetched by user ID for other players.
    /// </summary>
    private void OnPlayerDataLoaded(KOTournamentPlayer player)
    {
        OutfitData outfit = new OutfitData();
        outfit.shirt = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._ShirtId) as Shirt;
        outfit.shorts = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._ShortsId) as Shorts;
        outfit.socks = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._SocksId) as Socks;
        outfit.eyewear = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._EyewearId) as Eyewear;
        outfit.facialHair = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._FacialHairId) as FacialHair;
        outfit.hair = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._HairId) as Hair;
        outfit.skin = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._SkinId) as Skin;
        outfit.shoes = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._ShoesId) as Shoes;
        outfit._Gender = player.CustomisedAvatarData._Gender;
        string pNewEquippedBall = player.pNewEquippedBallID;
        // A newly equipped ball overrides the first ball in the avatar data; with neither,
        // _BallId[0] must still exist.
        string ballID = string.IsNullOrEmpty(pNewEquippedBall) ? player.CustomisedAvatarData._BallId[0] : pNewEquippedBall;
        BallData data = CatalogueManager.GetArticleByID(ballID) as BallData;
        outfit.Ball = data;

        outfit.Face = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._FaceId) as Face;

        // For bots the photo is taken only once the outfit is ready, through the ready callback.
        if (player.IsBot)
        {
            player.PicSource = PicSource.AvPhotoManager;
            ChallengerMannequin.Instance.LoadChallengerOutfit(player.UserID, outfit, OnOpponentOutfitReady);
        }
        else
        {
            ChallengerMannequin.Instance.LoadChallengerOutfit(player.UserID, outfit, null);

            if (!Utilities.IsGuestUser(player.UserID))
            {
                player.PicSource = PicSource.ResourceManager;
                // The user ID is passed as user data, so OnImageLoaded can match the texture to
                // its player.
                ResourceManager.LoadURL(SelneRa.UI.UIProfilePictureBase.Facebook.GetQuery(player.UserID, SelneRa.UI.UIProfilePictureBase.Facebook.PictureType.normal), OnImageLoaded, ResourceManager.ResourceType.Texture, player.UserID, false);
            }

            else
                StartCoroutine(WaitAndLoadOpponentsOutfit(0.3f, player.UserID));
        }
    }

    /// <summary>
    /// Loads an outfit onto the player's challenger and plays a sound effect once it is ready.
    /// </summary>
    private void LoadOpponentOutfit(KOTournamentPlayer player, OutfitData outfit)
    {
        ChallengerMannequin.Instance.LoadChallengerOutfit(player.UserID, outfit, delegate (PrototypeChallenger challenger)
        {
            AudioController.PlaySFX("Looking", false, "SFX");
        });
    }

    /// <summary>
    /// Delays the avatar photo so the guest's challenger outfit has time to load.
    /// </summary>
    private IEnumerator WaitAndLoadOpponentsOutfit(float delay, string userID)
    {
        yield return new WaitForSeconds(delay);
        OnOpponentOutfitReady(ChallengerMannequin.Instance.GetChallenger(userID));
    }

    /// <summary>
    /// Finds the player whose user ID matches the challenger and gives them a picture: a fixed
    /// tutorial image before the explore tutorial is complete, otherwise a photo taken of the
    /// challenger.
    /// </summary>
    private void OnOpponentOutfitReady(PrototypeChallenger challenger)
    {
        List<Player> players = PlayerManager.Players;
        for (int i = 0; i < players.Count; i++)
        {
            KOTournamentPlayer player = players[i] as KOTournamentPlayer;
            if (player.UserID == challenger.mChallengerID)
            {
                if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
                {
                    GetTutorialBotPic();
                }
                else
                {
                    Singleton<AvPhotoManager>.Instance.TakeAvatarPic(challenger, delegate (Texture inPicture)
                    {
                        player.pAvatarPicture = inPicture;
                        // The suffix marks the texture as made at runtime.
                        player.pAvatarPicture.name += "DynamicTex";
                    });
                }
            }
        }
    }

    /// <summary>
    /// Chooses between two tutorial bot textures according to whether one tutorial step is
    /// complete.
    /// </summary>
    private void GetTutorialBotPic()
    {
        string path;

        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("observer_shot2-2"))
            path = "tutorialbotimages/tutbot1tex";
        else
            path = "tutorialbotimages/tutbot2tex";

        SelneRa.ResourceManager.Load(path, OnTutorialBotImage, ResourceManager.ResourceType.Object);
    }


    /// <summary>
    /// Gives the loaded tutorial texture to the first bot in the player list, then unloads the
    /// tutorial image folder.
    /// </summary>
    private void OnTutorialBotImage(ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            KOTournamentPlayer shBotPlayer = PlayerManager.Players.Find(x => x.IsBot) as KOTournamentPlayer;
            shBotPlayer.pAvatarPicture = inObject as Texture;
            SelneRa.ResourceManager.Unload("tutorialbotimages", true);
        }
    }

    /// <summary>
    /// Handles the profile picture load. The this == null test uses Unity's check for destroyed
    /// objects, so a callback arriving after the manager is gone does nothing.
    /// </summary>
    private void OnImageLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (this == null)
            return;

        if (inEvent == ResourceEvent.COMPLETE)
        {
            Texture tex = (Texture)inObject;
            string uuid = (string)inUserData;
            // A completed load with no texture is treated like an error, and an avatar photo is
            // used instead.
            if (tex == null)
            {
                OnFailedDownloadPic(uuid);
            }

            else
            {
                // Stops at the first player with a matching user ID.
                for (int i = 0; i < PlayerManager.Players.Count; i++)
                {
                    KOTournamentPlayer player = PlayerManager.Players[i] as KOTournamentPlayer;
                    if (player.UserID == uuid)
                    {
                        player.pAvatarPicture = tex;
                        break;
                    }
                }
            }
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            string uuid = (string)inUserData;
            OnFailedDownloadPic(uuid);
        }
    }
    /// <summary>
    /// Same matching rule as OnImageLoaded, for a picture that arrives directly as a texture.
    /// </summary>
    private void OnFriendPicLoaded(string uuid, Texture inTex)
    {
        if (inTex == null)
        {
            OnFailedDownloadPic(uuid);
        }

        else
        {
            for (int i = 0; i < PlayerManager.Players.Count; i++)
            {
                KOTournamentPlayer player = PlayerManager.Players[i] as KOTournamentPlayer;
                if (player.UserID == uuid)
                {
                    player.pAvatarPicture = inTex;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Falls back to an avatar photo: it is taken now if the challenger's outfit is ready, or else
    /// set as the outfit-ready callback, which replaces any callback already set there.
    /// </summary>
    private void OnFailedDownloadPic(string userId)
    {
        PrototypeChallenger challenger = ChallengerMannequin.Instance.GetChallenger(userId);
        if (challenger.pIsOutfitReady)
            OnOpponentOutfitReady(challenger);
        else
            challenger.OnChallengerOutfitReady = OnOpponentOutfitReady;
    }


    /// <summary>
    /// Sets the crash keys before the base runs, then prepares defender outfits, the powerup panel
    /// and the match logic. An extra-time match continues through OnTextShown; a normal match marks
    /// the bot ready after a second.
    /// </summary>
    protected override void OnLocalPlayerEnteringGamePlay(CGKOTournamentStageMatch match)
    {
        KOTournamentStageMatch stageMatch = match as KOTournamentStageMatch;
        Crashlytics.SetKeyValue(CRASH_KEY_GAMETYPE, CurrentGameType.ToString());
        Crashlytics.SetKeyValue(CRASH_KEY_PLAYER_COUNT, stageMatch.GetPlayersInMatch<Player>().Count.ToString());
        Crashlytics.SetKeyValue(CRASH_KEY_BOT_COUNT, stageMatch.GetPlayersInMatch<Player>().FindAll((Player x) => { return x.IsBot; }).Count.ToString());
        base.OnLocalPlayerEnteringGamePlay(match);
        // Set before the match logic initializes, so the stage is not introduced again.
        StageManager.shouldIntroduceStage = false;
        try
        {
            mMatchLogic._DefenderOutfitdata = GetDefenderOutfit();
        }
        catch (System.Exception)
        {

        }
        // The powerup panel is hidden in extra time and while the bot tutorial or the basic bot
        // matches are not finished.
        if (stageMatch.IsPlayingUnderExtraTime() || (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot") || !SHBasicsTutorialFlowManager.FinishedBotMatches()))
        {
            if (GuiSingleton<UiHudOneVsOne>.HasInstance())
            {
                GuiSingleton<UiHudOneVsOne>.Instance.HidePowerupPanel();
            }
        }
        // Subscribed before Initialize, so the stage-loaded event cannot be missed; the handler
        // removes itself.
        MatchLogic.StageLoaded += OnStageLoaded;
        // The last argument is true only outside extra time.
        mMatchLogic.Initialize(((KOTournamentStageMatch)mLocalMatch).GetMatchDataToSetup(), string.Empty, !stageMatch.IsPlayingUnderExtraTime());
        if (stageMatch.IsPlayingUnderExtraTime())
        {
            // In extra time, the tie header is shown; OnTextShown then shows the extra-time header
            // and finally marks the local player ready.
            HeaderTextManager.ShowText("MatchResults", MultiplayerMatchResult.Tie.ToString(), OnTextShown);
        }
        else
        {
            QuestManager.Instance.pCurrentQuest = null;
            if (pLocalPlayer.pStatus == Player.Status.EnteringGamePlay)
            {
                // Only while the local player is still entering gameplay; if no bot is in the
                // match, null is passed and SetStatusReadyToPlay skips the status change.
                StartCoroutine(SetStatusReadyForBot(1, match.GetPlayersInMatch<Player>().Find(x => x.IsBot)));
            }
        }
    }

    /// <summary>
    /// One-shot handler; the Unity null checks skip the coroutine if the manager has been destroyed
    /// meanwhile.
    /// </summary>
    protected virtual void OnStageLoaded()
    {
        MatchLogic.StageLoaded -= OnStageLoaded;
        if (this != null && this.gameObject != null)
        {
            StartCoroutine(WaitAndHidePreMatch());
        }
    }

    /// <summary>
    /// When all players are ready, the countdown step is done directly instead of waiting for the
    /// countdown event.
    /// </summary>
    protected override void OnLocalMatchPlayersReadyToPlay(CGKOTournamentStageMatch match)
    {
        base.OnLocalMatchPlayersReadyToPlay(match);

        QuestManager.Instance.pCurrentQuest = null;
        OnCountDownDone();
    }

    /// <summary>
    /// Can be reached from the countdown event or directly, so the unsubscribe first stops a second
    /// call. The HUD and exit button are set only for matches that are not turn-based.
    /// </summary>
    public virtual void OnCountDownDone()
    {
        mMatchLogic.scenarioLogic._Countdown.OnCountDownDone -= OnCountDownDone;
        KOTournamentStageMatch match = mLocalMatch as KOTournamentStageMatch;
        if (match.pGameMode != CGMatch.GameMode.TurnBased)
        {
            UiHudOneVsOne.ShowHud(match);
            UiHudOneVsOne.OnExitGameButtonCallback = OnQuitGame;
        }
        SetStatusCountDownDone();
        CutsceneManager.StopMovie(); //due to tutorial hand over countdown and gameplay starts. so this line  
        mMatchLogic.OnCutsceneFinished();
        HeaderTextManager.HideUi();
    }


    /// <summary>
    /// Forwards property changes to every tournament match, and takes up a room hash key published
    /// by the master.
    /// </summary>
    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
        foreach (CGKOTournamentStageMatch koMatch in mTournamentMatches)
        {
            koMatch.OnRoomPropertiesUpdated(propertiesThatChanged);
        }
        if (propertiesThatChanged.ContainsKey(Room_Hash_Key))
        {
            mRoomHashKey = (string)propertiesThatChanged[Room_Hash_Key];
        }
    }

    /// <summary>
    /// Starts the local match: time-over is routed to this manager, shot ends are listened for, and
    /// the shot and time-over flags are reset.
    /// </summary>
    protected override void OnLocalPlayerMatchStarted(CGMatch match)
    {
        base.OnLocalPlayerMatchStarted(match);
        EnableNoInternetWifiIconNotification(true);
        mStageMatch = match as KOTournamentStageMatch;
        mStageMatch.OnMatchTimeOver = OnLocalPlayersMatchTimeOver;
        pLocalPlayer.pStatus = Player.Status.StartedPlaying;
        // Removing before adding keeps exactly one subscription across rematches.
        StageManager.matchStateData.OnChange -= OnShotEnd;
        StageManager.matchStateData.OnChange += OnShotEnd;
        mIsLocalPlayerShotCompleted = true;
        mIsLocalMatchTimeOver = false;
    }

    protected override void OnLocalPlayerMatchEnded(CGMatch match)
    {
        base.OnLocalPlayerMatchEnded(match);
        OnMatchFinished(match);
    }
    /// <summary>
    /// On the final stage it resets a streak preference, raises the ended event and ends the match
    /// logic unless it is already ending. A winner starts the post-match cutscene and stats; any
    /// result except a tie in a match that is not turn-based hides the HUD and may show post-match
    /// UI.
    /// </summary>
    protected virtual void OnMatchFinished(CGMatch match)
    {
        if (mLocalMatch.pStage == TournamentStages.Final)
        {
            Utilities.SetPrefBool("TotalStreakKey", false);
        }
        if (OnLocalMatchEnded != null)
        {
            OnLocalMatchEnded.Invoke();
        }
        EnableNoInternetWifiIconNotification(false);
        if (!MatchLogic.pIsMatchingEndingNow)
            mMatchLogic.EndMatchWithDelay(0);
        mIsLocalMatchTimeOver = false;
        // A tie in a match that is not turn-based does nothing here; OnLocalMatchTied handles it.
        if (match.GetWinner() == null && mLocalMatch.pGameMode != CGMatch.GameMode.TurnBased)
        {


        }
        else
        {
            if (match.GetWinner() != null)
            {
                // The end cutscene that the match-end stats wait for.
                CutsceneManager.OnMovieStart += OnPostMatchCutSceneStarted;
                CutsceneManager.StartMovie("cutscenes/PfCutScenePostMatch", gameObject, StageManager.currentStage, AvatarManager.pCurrentPlayer, null, match.GetWinner());
                CutsceneManager.OnMovieFinished += OnPostMatchCutSceneEnd;
                StartCoroutine(WaitAndUpdateMatchEndStats(match));
            }
            UiHudOneVsOne.HideHud();
            UiHudOneVsOne.OnExitGameButtonCallback -= OnQuitGame;
            // Post-match UI, and saving the ended match for later, only apply in arenas with more
            // than one player per match.
            if (mArena._PlayersPerMatch > 1)
            {
                mPreviousMatchEnded = match as KOTournamentStageMatch;
                mMatchLogic.scenarioLogic.player.ResetKickState();
                ShowPostMatchUI(true);
            }

        }
    }

    /// <summary>
    /// Waits until the cutscene is running plus half a second, then settles the result. Only a win
    /// in the final stage, with the match ended, pays out and updates medals, counters and
    /// achievements; the header and voice play for every win or loss.
    /// </summary>
    IEnumerator WaitAndUpdateMatchEndStats(CGMatch match)
    {
        yield return new WaitUntil(() => CutsceneManager.IsMovieAlive);
        yield return new WaitForSeconds(0.5f);
        int myMedalAmount = MedalSystemManager.GetCurrentMedalCount();
        int opponentMedalAmount = MedalSystemManager.GetAmountOnLoseForMode(CurrentGameType, (int)StageManager.currentStage);
        int lostMedals = 0;
        List<KOTournamentPlayer> players = match.GetPlayersInMatch<KOTournamentPlayer>();
        // lostMedals is the smaller of the current medal count and the loss amount for the current
        // stage; with 3 medals and a loss amount of 5 it is 3.
        if (myMedalAmount >= opponentMedalAmount)
        {
            lostMedals = opponentMedalAmount;
        }
        else
        {
            lostMedals = myMedalAmount;
        }
        int currentTier = CurrentTier;
        if (match.GetWinner().IsLocal)
        {
            if (mLocalMatch.pStage == TournamentStages.Final)
            {
                if (mLocalMatch.GetStatus() == CGMatch.Status.Ended)
                {
                    if (!PlayerPrefs.HasKey("PlayersFirstWin"))
                    {
                        PlayerPrefs.SetInt("PlayersFirstWin", 1);
                        PlayerPrefs.Save();
                    }
                    if (UserData.pInstance != null)
                    {
                        UserData.pInstance.AddCurrency(CurrencyType.SoftCurrency, mArena._WinnerAmount);
                        if (pIsPrivateTournament)
                            UpdateTotalWinningsOf(ref UserData.pInstance.TotalSCWinningsFM, mArena._WinnerAmount);
                        else
                        {
                            UpdateTotalWinningsOf(ref UserData.pInstance.TotalSCWinningsMM, mArena._WinnerAmount);
                            CGSocialPlayServices.PostLeadboardScore("YOUR_LEADERBOARD_ID", UserData.pInstance.TotalSCWinningsMM);
                        }
                    }
                    // Wins are counted against the tier while the booked loss is counted against
                    // the arena ID, which reverses the up-front booking from AddPlayersToMatch.
                    UserData.pInstance.AddTieredMatchesWonForMode(currentTier, 1, CurrentGameType);
                    UserData.pInstance.AddTieredMatchesLostForMode(mArena._Id, -1, CurrentGameType);
                    PlayerPrefs.SetInt(MATCH_LOST, PlayerPrefs.GetInt(MATCH_LOST, 0) - 1);
                    if (CurrentGameType != GameType.WithFriends)
                    {
                        MedalSystemManager.AddAmountForTier(currentTier, CurrentGameType);
                        MedalSystemManager.AddTotalAmount(MedalSystemManager.GetAmountOnWinForMode(CurrentGameType, currentTier));
                        // Adds the win amount plus lostMedals; with a win amount of 10 and
                        // lostMedals of 3, 13 medals are added.
                        MedalSystemManager.AddOrDeductCurrentAmount(MedalSystemManager.GetAmountOnWinForMode(CurrentGameType, currentTier) + lostMedals, true);
                        if (CurrentGameType == GameType.OneVsOne)
                        {
                            CGGooglePlayAchievementManager.Instance.IncrementAchievement(3, 1);
                            // The one-vs-one win streak goes up until it reaches the achievement's
                            // maximum and is then left alone.
                            if (CGAchievementManager.GetMaxCountFor(15) != CGAchievementManager.pInstance._OneVsOneWinStreak)
                            {
                                CGAchievementManager.pInstance._OneVsOneWinStreak++;
                                PlayerPrefs.SetString("Achievement_" + 15, CGAchievementManager.pInstance._OneVsOneWinStreak.ToString());
                                CGAchievementManager.SetAchievement(AchievementType.Unstoppable, 1);
                            }
                        }
                        else if (CurrentGameType == GameType.OneVsThree)
                        {
                            CGGooglePlayAchievementManager.Instance.IncrementAchievement(14, 1);
                        }
                    }
                    mMatchesWonWithSameOpponent++;
                    CGAchievementManager.SetAchievement(AchievementType.FirstWin, 1);
                    CGAchievementManager.SetAchievement(AchievementType.WinLiveMatches, 1);
                    for (int i = 0; i < players.Count; i++)
                    {
                        if (CGAchievementManager.pInstance._FriendsLostTo.Contains(players[i].BuddyCode))
                        {
                            CGAchievementManager.SetAchievement(AchievementType.GetEven, 1);
                        }
                        if (!players[i].IsLocal)
                        {
                            CGAchievementManager.pInstance.SetDominationAchievement(players[i].BuddyCode, true);
                        }
                    }
                    // The win counter was raised just above, so any final loss since joining is
                    // enough for this achievement.
                    if (mLostAMatch)
                    {
                        if (mMatchesWonWithSameOpponent > 0)
                        {
                            CGAchievementManager.SetAchievement(AchievementType.LoseMatchAndWinRematch, 1);
                        }
                    }
                    // Equality means this fires only on exactly the third win with the same
                    // opponent since joining.
                    if (mMatchesWonWithSameOpponent == 3)
                    {
                        CGGooglePlayAchievementManager.Instance.IncrementAchievement(16, 1);
                    }
                    if (mMatchTiedCountBeforeWinning > 0)
                    {
                        CGGooglePlayAchievementManager.Instance.IncrementAchievement(18, 1);
                    }
                }
            }
            HeaderTextManager.ShowText("MatchResults", Localization.Get("youWin"));
            AudioController.PlayVO(Sounds.MatchWonVOs, false, "VO");
        }
        else
        {
            // A final-stage loss records friends the player lost to, clears domination against
            // each opponent, pays the runner-up amount and resets the one-vs-one streak unless it
            // is already at its maximum.
            if (mLocalMatch.pStage == TournamentStages.Final)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    if (!players[i].IsLocal)
                    {
                        if (FriendManager.IsFriendByBuddyCode(players[i].BuddyCode))
                        {
                            CGAchievementManager.pInstance.SetFriendLostTo(players[i].BuddyCode);
                        }
                        CGAchievementManager.pInstance.SetDominationAchievement(players[i].BuddyCode, false);
                    }
                }
                if (UserData.pInstance != null)
                {
                    UserData.pInstance.AddSoftCurrency(mArena._RunnerUpAmount);
                }
                if (pIsPrivateTournament)
                    UpdateTotalWinningsOf(ref UserData.pInstance.TotalSCWinningsFM, mArena._RunnerUpAmount);
                else
                {
                    UpdateTotalWinningsOf(ref UserData.pInstance.TotalSCWinningsMM, mArena._RunnerUpAmount);
                    CGSocialPlayServices.PostLeadboardScore("YOUR_LEADERBOARD_ID", UserData.pInstance.TotalSCWinningsMM);
                }
                if (CurrentGameType == GameType.OneVsOne && CGAchievementManager.GetMaxCountFor(15) != CGAchievementManager.pInstance._OneVsOneWinStreak)
                {
                    CGAchievementManager.ClearAchievement(15);
                    CGAchievementManager.pInstance._OneVsOneWinStreak = 0;
                    PlayerPrefs.SetString("Achievement_" + 15, CGAchievementManager.pInstance._OneVsOneWinStreak.ToString());
                }
                mLostAMatch = true;
            }
            HeaderTextManager.ShowText("MatchResults", Localization.Get("you_lose"));
            AudioController.PlayVO(Sounds.MatchLoseVOs, false, "VO");
        }
    }

    /// <summary>
    /// An aborted final still pays the runner-up amount before the base handles the abort; the
    /// manager then tears itself down and goes back to stage selection.
    /// </summary>
    protected override void OnLocalPlayerMatchAborted(CGKOTournamentStageMatch abortedMatch)
    {
        EnableNoInternetWifiIconNotification(false);
        if (mLocalMatch.pStage == TournamentStages.Final)
        {
            if (UserData.pInstance != null)
            {
                UserData.pInstance.AddSoftCurrency(mArena._RunnerUpAmount);
            }
            if (pIsPrivateTournament)
                UpdateTotalWinningsOf(ref UserData.pInstance.TotalSCWinningsFM, mArena._RunnerUpAmount);
            else
            {
                UpdateTotalWinningsOf(ref UserData.pInstance.TotalSCWinningsMM, mArena._RunnerUpAmount);
                CGSocialPlayServices.PostLeadboardScore("YOUR_LEADERBOARD_ID", UserData.pInstance.TotalSCWinningsMM);
            }
        }
        base.OnLocalPlayerMatchAborted(abortedMatch);
        UiHudOneVsOne.OnExitGameButtonCallback -= OnQuitGame;
        DeInit();
        UiStageSelection.ShowStageSelection("OneVsOne", null);
        GuiSingleton<UiTopBar>.Instance.Show(true);
    }

    /// <summary>
    /// Records a started event for analytics and counts a live match for the achievement.
    /// </summary>
    protected override void MatchStarted(CGMatch matchStarted)
    {
        base.MatchStarted(matchStarted);
        RecordEvents(CGMatch.Status.Started, matchStarted);
        CGAchievementManager.SetAchievement(AchievementType.PlayLiveMatch, 1);
    }
    protected override void MatchAborted(CGKOTournamentStageMatch abortedMatch)
    {
        base.MatchAborted(abortedMatch);
        mMatchAborted = true;
    }
    /// <summary>
    /// Reports the match as aborted or ended depending on whether MatchAborted ran before it, then
    /// clears the flag for the next match.
    /// </summary>
    protected override void MatchEnded(CGMatch matchEnded)
    {
        base.MatchEnded(matchEnded);
        UiStageSelection.pShowInterstitials = true;
        if (mMatchAborted)
        {
            RecordEvents(CGMatch.Status.Aborted, matchEnded);
        }
        else
        {
            RecordEvents(CGMatch.Status.Ended, matchEnded);
        }
        mMatchAborted = false;
    }
    /// <summary>
    /// Builds one analytics event with the match action, a failure reason for aborts and losses,
    /// the equipped balls with their levels, goals on each side, and the opponent.
    /// </summary>
    void RecordEvents(CGMatch.Status inStatus, CGMatch inMatch = null)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(CGAnalyticEventsData.pInstance.MatchAction, inStatus.ToString());
        if (inStatus == CGMatch.Status.Aborted)
        {
            parameters.Add(CGAnalyticEventsData.pInstance.FailureReason, inStatus.ToString());
        }
        else if (inStatus == CGMatch.Status.Ended && inMatch.GetWinner() != null && !inMatch.GetWinner().IsLocal)
        {
            parameters.Add(CGAnalyticEventsData.pInstance.FailureReason, "Goals");
        }
        // Each loadout ball is added as "ballId-level" under a key with a 1-based suffix; the
        // value is the StringBuilder itself.
        for (int i = 0; i < UserData.pPlayer.loadout.Length; i++)
        {
            System.Text.StringBuilder strBallLevel = new System.Text.StringBuilder(string.Empty);
            strBallLevel.Append(UserData.pPlayer.loadout[i] + "-" + UserData.pPlayer.inventory[UserData.pPlayer.loadout[i]].level);
            parameters.Add(CGAnalyticEventsData.pInstance.BallsEquipped + "_" + (i + 1), strBallLevel);
        }
        if (inMatch != null && inMatch.GetPlayersInMatch<CGKOTournamentPlayer>() != null)
        {
            string botvsreal = string.Empty;

            foreach (CGKOTournamentPlayer player in inMatch.GetPlayersInMatch<CGKOTournamentPlayer>())
            {
                // Goals go to the player key or the opponent key; with several opponents the
                // indexer keeps the last one written.
                parameters[player.IsLocal ? CGAnalyticEventsData.pInstance.PlayerGoalScored : CGAnalyticEventsData.pInstance.OpponentGoalScored] = ((KOTournamentPlayer)player).GoalsScored;
                if (player.IsBot == true)
                {
                    botvsreal = "Bot";
                    parameters[CGAnalyticEventsData.pInstance.Bot] = true;
                }
                else if (!player.IsBot && !player.IsLocal)
                {
                    botvsreal = player.Name;
                    parameters[CGAnalyticEventsData.pInstance.Bot] = false;
                }
            }
            // Holds "Bot" or the name of the last remote human seen in the loop, and stays empty
            // if there is no opponent.
            parameters.Add(CGAnalyticEventsData.pInstance.OpponentName, botvsreal);
        }
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.MatchEvent, parameters);
    }
    protected virtual void OnPostMatchCutSceneStarted(CutSceneBase cutScene)
    {
        CutsceneManager.OnMovieStart -= OnPostMatchCutSceneStarted;
    }
    /// <summary>
    /// Cleans up after the post-match cutscene: the platform is removed, the avatar is moved out of
    /// the way, challengers are reset and crash keys are cleared. It also shows post-match UI again
    /// without the player celebration.
    /// </summary>
    protected virtual void OnPostMatchCutSceneEnd()
    {
        mMatchLogic.scenarioLogic.RemovePlayerPlatform(true);
        // Assigning null drops every finished-movie subscriber, not only this one.
        CutsceneManager.OnMovieFinished = null;
        (AvatarManager.pCurrentPlayer).transform.position = new Vector3(100f, 100f, 1000.0f);
        ChallengerMannequin.Instance.ResetAllChallengerPosition();
        UiHudOneVsOne.HideHud();
        UiHudOneVsOne.OnExitGameButtonCallback -= OnQuitGame;
        ShowPostMatchUI(false);
        mStageMatch = mPreviousMatchEnded;

        Crashlytics.SetKeyValue(CRASH_KEY_GAMETYPE, "-");
        Crashlytics.SetKeyValue(CRASH_KEY_BOT_COUNT, "-");
        Crashlytics.SetKeyValue(CRASH_KEY_PLAYER_COUNT, "-");


        EnableNoInternetWifiIconNotification(false);
        CutsceneManager.OnMovieFinished -= OnPostMatchCutSceneEnd;
    }
    /// <summary>
    /// The post-match UI is shown through a coroutine that first waits for the result upload.
    /// </summary>
    protected virtual void ShowPostMatchUI(bool showPlayerCeleb)
    {
        StartCoroutine(CheckIfGameSparksReceivedResult(showPlayerCeleb));
    }
    /// <summary>
    /// One-shot handler: once the post-match UI is visible, the loaded stage and the NPC and player
    /// are switched off.
    /// </summary>
    protected virtual void OnPostMatchUiShown()
    {
        UiOneVsOnePostMatch.OnUiShownCallback -= OnPostMatchUiShown;
        DeInitializeMatch();
    }
    protected override void OnLocalPlayerMatchEndedByDisconnection(CGMatch match)
    {
        //check if other player has left the game
        if (pLocalPlayer != null && match != null && match.GetStatus() >= CGMatch.Status.Ended && match.pGameMode == CGMatch.GameMode.TurnBased)
        {
            // The values are captured before the network check, so the posted result reflects the
            // moment of disconnection.
            int localPlayerTotalShots = pLocalPlayer.TotalShots;
            int localPlayerGoalsScored = pLocalPlayer.GoalsScored;
            int opponentPlayerGoalsScored = 0;
            KOTournamentPlayer botPlayer = PlayerManager.GetPlayersAs<KOTournamentPlayer>().Find(p => p != null && !p.IsLocal);
            if (botPlayer)
            {
                opponentPlayerGoalsScored = botPlayer.GoalsScored;
            }
            int localPlayerGoalsBlocked = pLocalPlayer.GoalsBlocked;
            // Results are posted only after a certain tutorial step, and only if the connectivity
            // check passes or GameSparks reports it is available.
            if (Singleton<TutorialManager>.Instance.IsTutorialComplete("match3_second_shot"))
            {
                ConnectivityMonitor.IsNetworkAvailable((bool connectedToGS) =>
                {
                    if (connectedToGS || GameSparks.Core.GS.Available)
                    {
                        BRADADEX.WebService.GSPVPResults.PostResult(localPlayerTotalShots, localPlayerGoalsScored, opponentPlayerGoalsScored, false, localPlayerGoalsBlocked, false, rewards => { });
                    }
                });
            }
        }
        base.OnLocalPlayerMatchEndedByDisconnection(match);
    }

    /// <summary>
    /// Waits up to 6 seconds, counted down with frame deltas, for the result to reach GameSparks,
    /// then carries on either way.
    /// </summary>
    IEnumerator CheckIfGameSparksReceivedResult(bool showPlayerCeleb)
    {
        float timeOut = 6;
        while (!BRADADEX.WebService.GSPVPResults._IsResultSentToGameSparks && timeOut > 0)
        {
            timeOut -= Time.deltaTime;
            yield return null;
        }
        // Post-match UI is shown only once the match has ended (or was tied or lost to a disconnection).
        if (CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended)
        {
            UiOneVsOnePreMatch.HidePreMatch();
            mStageMatch = mPreviousMatchEnded;
            UiOneVsOnePostMatch.OnPostMatchKittyGroupAnimEnd = OnPostMatchKittyAnimEnd;
            UiOneVsOnePostMatch.OnUiShownCallback += OnPostMatchUiShown;
            UiOneVsOnePostMatch.ShowPostMatch(showPlayerCeleb);
            // Removing before adding keeps one rematch handler however often the post-match UI is
            // shown.
            UiOneVsOnePostMatch.OnRematchButtonClicked -= OnRematchButtonClicked;
            UiOneVsOnePostMatch.OnRematchButtonClicked += OnRematchButtonClicked;
            HeaderTextManager.HideUi();
        }
    }

    /// <summary>
    /// After the post-match animation, bots may chat only if the match has no winner or the bot is
    /// the winner.
    /// </summary>
    private void OnPostMatchKittyAnimEnd()
    {
        if (mLocalMatch != null)
        {
            List<KOTournamentPlayer> players = mLocalMatch.GetPlayersInMatch<KOTournamentPlayer>();
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].IsBot)
                {
                    KOTournamentBotPlayer bot = players[i] as KOTournamentBotPlayer;
                    bot.EnableChat(mLocalMatch.GetWinner() == null || mLocalMatch.GetWinner().UserID == players[i].UserID);
                }
            }
        }
    }
    void OnRematchButtonClicked()
    {
        RequestRematch();
    }

    /// <summary>
    /// Shows the rematch invitation again, with localized accept and reject buttons, if it was the
    /// popup's last sub-state.
    /// </summary>
    private void HandleShopHidden()
    {
        if (GuiManager.Instance.Popup._SubState == REMATCH_INVITATION)
        {
            GuiManager.Instance.Popup.ShowPanel(Localization.Get("rematchRequest"), Localization.Get("accept").ToUpper(), OnRematchAccepted, Localization.Get("reject").ToUpper(), OnRematchRejected,
                true, false, true, null, false, Localization.Get("rematch"));
        }
    }

    /// <summary>
    /// Starts the rematch wait for both sides: the master passes the request to bots that have
    /// ended, the countdown is armed, the requester sees a waiting popup and the other side an
    /// accept or reject invitation.
    /// </summary>
    protected override void OnRequestingRematch(CGKOTournamentPlayer playerRequested)
    {
        base.OnRequestingRematch(playerRequested);
        try
        {
            // Requests are ignored outside a room or from a disconnected requester.
            if (!CGMultiplayerManager.pIsInRoom || playerRequested.pAppStatus == Player.AppStatus.Disconnected)
            {
                return;
            }
            GuiSingleton<UiOneVsOnePostMatch>.Instance._SentRematch = playerRequested.IsLocal;
            if (CGMultiplayerManager.pIsMaster)
            {
                foreach (Player botPlayer in PlayerManager.Players)
                {
                    if (botPlayer.IsBot && botPlayer.pStatus == Player.Status.Ended)
                    {
                        KOTournamentBotPlayer bot = botPlayer as KOTournamentBotPlayer;
                        bot.OnPlayerRequestingForRematch();
                    }
                }
            }
            // The wait lasts 15 seconds unless the common data sets another value.
            mWaitCountDown = CommonData.GetInt("RematchWaitDuration", 15);
            mIsLocalRequestedRematch = playerRequested.IsLocal;
            if (playerRequested.IsLocal)
            {
                GuiManager.Instance.Popup.ShowPanel("opponentResponse", string.Empty, null, string.Empty, null, false, false, false, null, false, "rematch");
            }
            else
            {
                GuiManager.Instance.Popup._SubState = REMATCH_INVITATION;
                GuiManager.Instance.Popup.ShowPanel("rematchRequest", "accept", OnRematchAccepted, "reject", OnRematchRejected,
                    true, false, true, null, false, "rematch");
            }
        }
        catch (System.Exception)
        {

        }

    }

    /// <summary>
    /// Both sides agreed: the answer timer stops and mIsStatsUpdated is cleared, so the new match
    /// is booked again when players are added.
    /// </summary>
    protected override void OnPlayersReadyForRematch()
    {
        mWaitCountDown = 0;
        mIsStatsUpdated = false;
        if (mIsLocalRequestedRematch)
        {
            GuiManager.Instance.Popup.ShowPanel("rematch_accepted", string.Empty, null, string.Empty, null, false, false, false, null, false, "rematch");
        }

        if (UIPlayerProfile.pInstance != null)
        {
            UIPlayerProfile.pInstance.Hide(false);
        }

        StartCoroutine(OnPreMatchShown());
        if (OnRematchStarted != null)
        {
            OnRematchStarted.Invoke();
        }
    }

    /// <summary>
    /// The base rematch logic runs only after 0.7 seconds; the UI is cleared once the local status
    /// is between ReadyToPlay and Ended.
    /// </summary>
    IEnumerator OnPreMatchShown()
    {
        yield return new WaitForSeconds(0.7f);
        base.OnPlayersReadyForRematch();
        yield return new WaitUntil(() => pLocalPlayer.pStatus >= Player.Status.ReadyToPlay && pLocalPlayer.pStatus <= Player.Status.Ended);
        UiLoadingCursor.Show(false);
        HideRematchFeedback();
        UiOneVsOnePostMatch.HidePostmatch(false);
    }

    /// <summary>
    /// Only the player who sent the request sees the rejection and has the rematch button turned
    /// off; the feedback is hidden 1.5 seconds later for everyone.
    /// </summary>
    protected override void OnPlayersRejectingRematch()
    {
        base.OnPlayersRejectingRematch();
        if (GuiSingleton<UiOneVsOnePostMatch>.Instance != null && GuiSingleton<UiOneVsOnePostMatch>.Instance._SentRematch)
        {
            GuiSingleton<UiOneVsOnePostMatch>.Instance.SetRematchButtonState(false);
            GuiManager.Instance.Popup.ShowPanel("rematch_rejected", string.Empty, null, string.Empty, null, false, false, false, null, false, "rematch");
        }
        // Invoke finds the method by its name string, so renaming HideRematchFeedback would stop
        // this call.
        Invoke("HideRematchFeedback", 1.5f);
    }

    /// <summary>
    /// Clears the sub-state as well, so HandleShopHidden will not bring back an old invitation.
    /// </summary>
    void HideRematchFeedback()
    {
        GuiManager.Instance.Popup._SubState = string.Empty;
        GuiManager.Instance.Popup.HidePanel(true);
    }


    /// <summary>
    /// Destroyed-object checks cover a button callback that fires after teardown.
    /// </summary>
    private void OnRematchAccepted()
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }
        if (this.pLocalPlayer == null)
        {
            GuiManager.Instance.Popup.ShowPanel(Localization.Get("rematch_rejected"), string.Empty, null, string.Empty, null, false, false, false, null, false, Localization.Get("rematch"));
            return;
        }
        else
        {
            UiLoadingCursor.Show(true);
            pLocalPlayer.pStatus = Player.Status.RematchAccepted;
            // With more than two players, the player who accepted waits for the other answers.
            if (this.mArena != null && this.mArena._PlayersCount > 2)
            {
                GuiManager.Instance.Popup.ShowPanel(Localization.Get("opponentResponse"), string.Empty, null, string.Empty, null, false, false, false, null, false, Localization.Get("rematch"));
            }
            // Stopping the timer keeps Update from turning the acceptance into a rejection.
            mWaitCountDown = 0;
        }
    }

    private void OnRematchRejected()
    {
        if (pLocalPlayer != null)
        {
            pLocalPlayer.pStatus = Player.Status.RematchRejected;
            mWaitCountDown = 0;
        }
    }

    /// <summary>
    /// Turns off the loaded stage and the NPC and player once the match UI is finished with them.
    /// </summary>
    protected void DeInitializeMatch()
    {
        mMatchLogic.SetLoadedStageState(false);
        mMatchLogic.DisableNPCnPlayer(false);
    }
    /// <summary>
    /// A local tie resets scoring and the time-over flag and sends the player back to setup for
    /// extra time, counting the tie. A tie that does not involve the local player shows the
    /// four-player tie popup.
    /// </summary>
    protected override void OnLocalMatchTied(CGMatch matchTied)
    {
        base.OnLocalMatchTied(matchTied);
        if (matchTied.IsLocalPlayerTied())
        {
            mMatchLogic.scenarioLogic.ResetScoringSystem();
            mIsLocalMatchTimeOver = false;
            pLocalPlayer.pStatus = Player.Status.GamePlaySetupDone;
            mMatchLogic.DisableNPCnPlayer(true);
            if (GuiSingleton<UiHudOneVsOne>.HasInstance())
            {
                GuiSingleton<UiHudOneVsOne>.Instance.OnShowingMatchResults();
            }
            mMatchTiedCountBeforeWinning++;
        }
        else
        {
            FourPlayersMatchTie.ShowPopUp(matchTied as KOTournamentStageMatch);
        }

    }

    /// <summary>
    /// Chains the extra-time headers: the tie header leads to the extra-time header with the extra
    /// seconds, which then marks the local player ready.
    /// </summary>
    void OnTextShown(string type)
    {
        if (type == "MatchResults" && ((KOTournamentStageMatch)mLocalMatch).IsPlayingUnderExtraTime())
        {
            HeaderTextManager.ShowText("ExtraTime", string.Format(Localization.Get("extra_time"), mArena._ExtraTimeOnMatchTie));
        }
        else if (type == "ExtraTime")
        {
            SetStatusReadyToPlay(pLocalPlayer);
        }
    }

    /// <summary>
    /// Callback from the stage match; Update and OnPlayerStatusChanged act on the flag.
    /// </summary>
    private void OnLocalPlayersMatchTimeOver()
    {
        mIsLocalMatchTimeOver = true;
    }

    /// <summary>
    /// If time ran out before the local player reached StartedPlaying, the player is ended as soon
    /// as they get there.
    /// </summary>
    protected override void OnPlayerStatusChanged(Player player)
    {
        base.OnPlayerStatusChanged(player);
        if (player.IsLocal && player.pStatus == Player.Status.StartedPlaying)
        {
            if (mIsLocalMatchTimeOver)
            {
                StartCoroutine(WaitAndSetEndStatus());
            }
        }
    }

    /// <summary>
    /// Waits until connected and in a room, then stores the updated average score and marks the
    /// local player as ended.
    /// </summary>
    protected IEnumerator WaitAndSetEndStatus()
    {
        yield return new WaitUntil(() => CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom);

        if (pLocalPlayer != null)
        {
            pLocalPlayer.AvgScore = UserData.pInstance.UpdateMultiplayerAvgScore(mArena._Name, mArena._Id, pLocalPlayer.Score);
            pLocalPlayer.pStatus = Player.Status.Ended;
        }
    }

    /// <summary>
    /// Waits one frame, then hides the pre-match UI and continues in OnPrematchHidden; without that
    /// UI it continues at once.
    /// </summary>
    private IEnumerator WaitAndHidePreMatch()
    {
        yield return null;
        if (GuiSingleton<UiOneVsOnePreMatch>.Instance != null)
        {
            UiOneVsOnePreMatch.OnPreMatchHidden += OnPrematchHidden;
            UiOneVsOnePreMatch.HidePreMatch();
            AudioController.StopCategory("MainMenu");
        }
        else
        {
            OnPrematchHidden();
        }
    }

    /// <summary>
    /// One-shot handler that shows the ticker and moves on to readying the local player.
    /// </summary>
    protected virtual void OnPrematchHidden()
    {
        UiOneVsOnePreMatch.OnPreMatchHidden -= OnPrematchHidden;
        HeaderTextManager.ShowText("TopTicker", string.Empty);
        HandleOnBoosterSelectionSkipped();
    }

    /// <summary>
    /// Hides the local avatar and the first remote player's challenger, then marks the local player
    /// ready to play.
    /// </summary>
    private void HandleOnBoosterSelectionSkipped()
    {
        QuestManager.Instance.pCurrentQuest = null;
        AvatarManager.pCurrentPlayer.gameObject.SetActive(false);
        PrototypeChallenger challenger = ChallengerMannequin.Instance.GetChallenger(mLocalMatch.GetPlayersInMatch<Player>().Find(p => !p.IsLocal)?.UserID);
        if (challenger != null)
        {
            challenger.gameObject.SetActive(false);
        }
        // Last: a match of one player (an accepted challenge) starts its kicks at once.
        SetStatusReadyToPlay(pLocalPlayer);
    }

    /// <summary>
    /// Only the master decides. With two players, one 50% roll, forced while the bot tutorial is
    /// unfinished, marks every bot ready. With more, each player gets a fresh roll, and bots pass
    /// it 70% of the time.
    /// </summary>
    private void DecideSkipStatusOfBots()
    {
        if (CGMultiplayerManager.pIsMaster)
        {
            List<Player> players = PlayerManager.Players;
            if (players != null)
            {
                bool skipCutscene = UnityEngine.Random.value > 0.5f || !Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot");
                if (players.Count == 2)
                {
                    players.ForEach(p =>
                    {
                        if (p.IsBot && skipCutscene)
                        {
                            SetStatusReadyToPlay(p);
                        }
                    });
                }
                else
                {
                    players.ForEach(p =>
                    {
                        skipCutscene = UnityEngine.Random.value > 0.3f;
                        if (p.IsBot && skipCutscene)
                        {
                            SetStatusReadyToPlay(p);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// One-shot handler: after the times-up display, the end status is set once the connection
    /// allows.
    /// </summary>
    private void OnTimesUpShown()
    {
        GuiSingleton<UiHudOneVsOne>.Instance.OnTimesUpShown -= OnTimesUpShown;
        StartCoroutine(WaitAndSetEndStatus());
    }

    /// <summary>
    /// Subscribed before showing, so the times-up callback cannot be missed.
    /// </summary>
    void WrapUpLocalMatch()
    {
        mMatchLogic.EndMatchWithDelay(0);
        GuiSingleton<UiHudOneVsOne>.Instance.OnTimesUpShown += OnTimesUpShown;
        GuiSingleton<UiHudOneVsOne>.Instance.ShowTimesUp();
    }

    /// <summary>
    /// After half a second and a working connection, the status is raised to PlayerCountDownDone
    /// only if it is not already past it, so it never goes backwards.
    /// </summary>
    void SetStatusCountDownDone()
    {
        StartCoroutine(WaitAndDoWhenConnectionIsAvailable(0.5f, delegate (object[] x)
        {
            if (pLocalPlayer.pStatus <= Player.Status.PlayerCountDownDone)
            {
                pLocalPlayer.pStatus = (Player.Status)x[0];
            }
        }, Player.Status.PlayerCountDownDone));
    }

    /// <summary>
    /// Two waits in a row: first until every player in the match can be reached, then until the
    /// connection is up. ReadyToPlay is set only if the player exists and is not already past it.
    /// </summary>
    void SetStatusReadyToPlay(Player player)
    {
        System.Action wait_and_do_when_connection_is_available = delegate ()
        {
            StartCoroutine(WaitAndDoWhenConnectionIsAvailable(0.5f, delegate (object[] x)
            {
                if (player != null && player.pStatus <= Player.Status.ReadyToPlay)
                {
                    player.pStatus = (Player.Status)x[0];
                }
            }, Player.Status.ReadyToPlay));
        };
        StartCoroutine(WaitAndDoWhenAllPlayersInMatchAreReachable(0.25f, delegate (object[] x)
        {
            wait_and_do_when_connection_is_available();
        }));
    }

    IEnumerator SetStatusReadyForBot(float inDelay, Player inBot)
    {
        yield return new WaitForSeconds(inDelay);
        SetStatusReadyToPlay(inBot);
    }

    /// <summary>
    /// The exit button sets the local status to Exited.
    /// </summary>
    protected void OnQuitGame()
    {
        pLocalPlayer.pStatus = Player.Status.Exited;
    }

    /// <summary>
    /// Passes the last shot's score, multiplier and multiplier progress to the local player at the
    /// end of each shot.
    /// </summary>
    protected virtual void OnShotEnd(MatchChangeType type)
    {
        pLocalPlayer.OnShotEnd(StageManager.matchStateData.GetLastShotScore(),
        mMatchLogic.scenarioLogic.pMultiplier, mMatchLogic.scenarioLogic.GetMultiplierProgressValue());
    }

    /// <summary>
    /// Enables the no internet wifi icon notification.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    protected void EnableNoInternetWifiIconNotification(bool state)
    {
        // While the match runs, the in-match connectivity icon replaces the no-internet and retry
        // popups; false brings the popups back.
        UIPlayerConnectivityIssue.Enable(state);
        GuiManager.AllowNoInternetPopUp(!state);
        CGMultiplayerManager.AllowRetryConnectionPopUp(!state);
    }

    /// <summary>
    /// Adds to the given total. For matchmaking it also adds to the weekly leaderboard total and
    /// posts it, when no reset check was stored or the weekly reset time is earlier than the stored
    /// check.
    /// </summary>
    private void UpdateTotalWinningsOf(ref int totalWinningsRef, int updateValue)
    {
        totalWinningsRef = totalWinningsRef + updateValue;

        if (!pIsPrivateTournament)
        {
            string strLastResetTime = PlayerPrefs.GetString("LBLastResetTimeCheck", "-1");
            long lastResetTimeCheck = -1;
            // A string that does not parse leaves 0, not -1; only the default "-1" or a stored
            // "-1" reaches the -1 branch.
            long.TryParse(strLastResetTime, out lastResetTimeCheck);

            if (lastResetTimeCheck == -1 || BRADADEX.WebService.GSConfiguration.pWeeklyLBReset < lastResetTimeCheck)
            {
                UserData.pInstance.TotalWinningsLB += updateValue;
                WSLeague.PostToZonedLeaderboard(OnPostToGlobalLeaderboard, WSLeague.pWeeklyLeaderboard, UserData.pInstance.TotalWinningsLB, UserData.pInstance.Zone);
            }
        }
    }

    /// <summary>
    /// Logs the leaderboard post result only when it completes.
    /// </summary>
    private void OnPostToGlobalLeaderboard(WebServiceEvent inEvent, string inData, object inUserData)
    {
        if (inEvent == WebServiceEvent.COMPLETE)
        {
            UiConsole.WriteLine("Post to global leaderbord result : " + inData);
        }
    }
    /// <summary>
    /// Builds resolved outfits for the opponents who defend: the tied players if there are any,
    /// otherwise all players, minus the local player. With no local match the array is empty.
    /// </summary>
    private OutfitData[] GetDefenderOutfit()
    {
        List<OutfitData> outfitDatas = new List<OutfitData>();
        if (mLocalMatch != null)
        {
            List<KOTournamentPlayer> players = mLocalMatch.GetTiedPlayersInMatch<KOTournamentPlayer>();
            if (players.Count == 0)
            {
                players = mLocalMatch.GetPlayersInMatch<KOTournamentPlayer>();
            }
            players.Remove(pLocalPlayer);
            for (int i = 0; i < players.Count; i++)
            {
                OutfitData outfit = new OutfitData();
                KOTournamentPlayer player = players[i];
                outfit.ID = player.UserID;
                outfit.shirt = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._ShirtId) as Shirt;
                outfit.shorts = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._ShortsId) as Shorts;
                outfit.socks = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._SocksId) as Socks;
                outfit.eyewear = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._EyewearId) as Eyewear;
                outfit.hair = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._HairId) as Hair;
                outfit.skin = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._SkinId) as Skin;
                outfit.shoes = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._ShoesId) as Shoes;
                outfit.Face = CatalogueManager.GetArticleByID(player.CustomisedAvatarData._FaceId) as Face;
                outfit._Gender = player.CustomisedAvatarData._Gender;
                outfit = CatalogueManager.GetResolveOutfit(outfit);
                outfitDatas.Add(outfit);
            }
        }
        return outfitDatas.ToArray();
    }
}
