/*
 * Runs a computer-controlled opponent in a knockout tournament match, with its shots and score
 * planned ahead instead of played. On the master client, Init rolls the bot's identity, medals and
 * profile stats, Reset rolls its kick slots, balls and outfit, and OnStatusChanged builds a timed
 * scoring sequence once gameplay setup is done. The sequence is shared through a synced player
 * property, so every client replays it in Update against the same timer, and the master writes
 * back the resulting score. Coroutines handle the end of a match: rematch decisions, delayed
 * disconnects and timed emoji chat, all stopped by StopChatMessages, Reset or OnDestroy.
 */
using SelneRa;
using static SelneRa.EmojiData;
using SelneRa.Gameplay;
using SelneRa.Networking;
using BRADADEX.WebService;
using SelneRa.SoccerHeroes.Gameplay.Ball;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Bot player whose state lives mostly in synced player properties, so the master's choices reach
/// other clients; most decisions run only when CGMultiplayerManager.pIsMaster is true.
/// </summary>
public class KOTournamentBotPlayer : KOTournamentPlayer
{
    /// <summary>
    /// One planned shot: which scoring value it lands and when it fires.
    /// </summary>
    public class BotScoringShot
    {
        /// <summary>
        /// Index into mScoringValues; 0 is a miss, higher indexes are the goal zones.
        /// </summary>
        public int _ScoringIndex;
        /// <summary>
        /// Seconds on mBotScoreUpdateTimer after which Update fires this shot.
        /// </summary>
        public float _ScoreTime;
    }

    public const string BotConfigPicked = "BotConfig";

    public const string BotProfilePageKey = "BotProfilePage";

    public const string ScoringSequenceKey = "ScoringSequence";

    public const string CurrentShotIndexKey = "BOT-ShotIdx";

    private const string GDATACONFIG_KEY_BotDisconnect = "BotDisconnectTime";

    public const string TotalMedalsKey = "BOT-TMDW";

    public const string TotalMatchesPlayedKey = "BOT-TMP";

    public const string TotalMatchesWonKey = "BOT-TMW";

    public const string WinningStreakKey = "BOT-WS";

    public const string TotalGoalsKey = "BOT-TG";

    public const string TournyCupsInfo = "BOT_TCI";

    /// <summary>
    /// The chosen bot configuration is stored as JSON in a synced property, so every read
    /// deserializes a fresh object; mutating the returned object does not change the stored config.
    /// </summary>
    private MultiplayerXPLevelBotConfiguration mBotConfig
    {
        get
        {
            return JsonUtility.FromJson<MultiplayerXPLevelBotConfiguration>(GetProperty<string>(BotConfigPicked));
        }
        set
        {
            SetProperty(BotConfigPicked, JsonUtility.ToJson(value));
        }
    }

    /// <summary>
    /// Synced copy of mCurrentShotIndex, written by OnBotShot on the master.
    /// </summary>
    private int CurrentShotIndex
    {
        get
        {
            return GetProperty<int>(CurrentShotIndexKey);
        }
        set
        {
            SetProperty(CurrentShotIndexKey, value);
        }
    }

    /// <summary>
    /// The setter publishes JSON to the synced property, but the getter returns the local cache,
    /// which is only refreshed in OnPropertiesUpdated. A value set here is therefore visible only
    /// after that property update comes back.
    /// </summary>
    protected BotScoringShot[] ScoringSequence
    {
        get
        {
            return mScoringSequence;
        }
        set
        {
            SetProperty(ScoringSequenceKey, JsonUtility.ToJson(value));
        }
    }

    /// <summary>
    /// Win streak backed by a synced property, so reads and writes go through GetProperty and
    /// SetProperty rather than a field.
    /// </summary>
    public int WinningStreak
    {
        get
        {
            return GetProperty<int>(WinningStreakKey);
        }
        set
        {
            SetProperty(WinningStreakKey, value);
        }
    }

    /// <summary>
    /// Length of the bot's playing window in seconds. Update stops firing shots after it, and
    /// PrepareScoreSequence spreads shot times across it.
    /// </summary>
    public float _MatchDuration;

    /// <summary>
    /// Mode- and stage-specific profile picked in OnStatusChanged. It supplies the shot-count,
    /// kick-time and score-margin ranges used by PrepareScoreSequence and GetTargetScore.
    /// </summary>
    private MultiplayerBotProfileConfiguration mBotProfileData;

    /// <summary>
    /// Seconds since the bot started playing this match. Compared against each shot's _ScoreTime
    /// and zeroed on reset, tie and time over.
    /// </summary>
    private float mBotScoreUpdateTimer;

    private BotScoringShot[] mScoringSequence;

    /// <summary>
    /// Base points per scoring index: index 0 is a miss worth nothing, and indexes 1 to 3 are the
    /// goal zones. Planned shots store indexes into this list.
    /// </summary>
    private List<int> mScoringValues = new List<int>
    {
        0,
        ScenarioScoreRecord._InnerGoalScore,
        ScenarioScoreRecord._MidGoalScore,
        ScenarioScoreRecord._OuterGoalScore
    };

    /// <summary>
    /// Live multiplier tracker for the bot's actual shots; PrepareScoreSequence and
    /// GetPredictedCurrentScore use separate throwaway instances.
    /// </summary>
    private ScoringSystem mScoringSystem = new ScoringSystem();

    /// <summary>
    /// Per-turn plan of whether the kick succeeds, which ability it uses, and which ball and ball
    /// level it uses. Created lazily by SetupKickStatuses.
    /// </summary>
    private KOBotKickStatuses[] mBotKickStatus;

    /// <summary>
    /// Next entry of ScoringSequence to fire; also tells GetPredictedCurrentScore how many entries
    /// to replay.
    /// </summary>
    private int mCurrentShotIndex;

    /// <summary>
    /// Best human AvgScore in the match, floored at the stage minimum by DecideBestScoreForMatch;
    /// it is the base for GetTargetScore.
    /// </summary>
    private int mBestAvgScoreOfPlayerInMatch;

    /// <summary>
    /// Number of kick slots GetKickStatusData forces to succeed, set by DecideToalSuccessfulShots.
    /// </summary>
    private int mBestAverageSuccessfulShots;

    private bool mCanChat = true;

    /// <summary>
    /// Remaining rematches the bot will accept; DecideRematchRequest decrements it until it reaches
    /// 0.
    /// </summary>
    private int mMaxRematchAccept;

    /// <summary>
    /// Set once any client sees GamePlaySetupDone. The master then moves a later
    /// WaitingGamePlaySetup straight to GamePlaySetupDone.
    /// </summary>
    private bool mIsTournamentStarted;

    private IEnumerator mRematchRequestCoroutine;

    private IEnumerator mLeaveRoomCoroutine;

    /// <summary>
    /// Guards PrepareScoreSequence so it runs only once per match; cleared when the status reaches
    /// Ended.
    /// </summary>
    private bool mIsScoringSequenceReady;

    /// <summary>
    /// Score already held when the match tied. GetPredictedCurrentScore adds it to the replayed
    /// sequence, because the sequence restarts from index 0.
    /// </summary>
    private int mScoreOnMatchTied;

    private List<EmojiItem> _Emojis = new List<EmojiItem>();

    private int mChatMessagesTriggered;

    /// <summary>
    /// Cap on emojis per chat burst; -1 makes the TriggerChatMessages loop condition false straight
    /// away.
    /// </summary>
    private int mMaxChatMessagesAllowed = -1;

    private int mAudiblesToUse;

    /// <summary>
    /// Ability meter: an ability costs 100, goals raise it, and it is capped at 200. It starts
    /// full, so one ability is available at once.
    /// </summary>
    private float mBoatMana = 100f;

    /// <summary>
    /// Lazily builds the kick plan on first read, so callers never see null.
    /// </summary>
    public KOBotKickStatuses[] pBotKickStatus
    {
        get
        {
            if (mBotKickStatus == null)
            {
                SetupKickStatuses();
            }
            return mBotKickStatus;
        }
    }

    /// <summary>
    /// Tournament cup stats kept as JSON in a synced property; each get returns a newly
    /// deserialized object.
    /// </summary>
    public KOBotTournamentStats TournamentStats
    {
        get
        {
            return JsonUtility.FromJson<KOBotTournamentStats>(GetProperty<string>(TournyCupsInfo));
        }
        set
        {
            SetProperty(TournyCupsInfo, JsonUtility.ToJson(value));
        }
    }

    public int pAudiblesToUse
    {
        get
        {
            return mAudiblesToUse;
        }
    }

    /// <summary>
    /// True while the meter holds at least one ability's worth. For example, 100 → consume → 0 →
    /// goals of 60 and 50 → 110, so an ability is usable again.
    /// </summary>
    public bool pCanBotUseAbility
    {
        get
        {
            return mBoatMana >= 100f;
        }
    }

    /// <summary>
    /// Deducts one ability's cost without checking pCanBotUseAbility; callers are expected to check
    /// first.
    /// </summary>
    public void OnBotConsumeAbility()
    {
        mBoatMana -= 100f;
    }

    /// <summary>
    /// Handler for the static Goal.OnGoal event, added in Init on the master and removed in
    /// OnDestroy. In turn-based modes it credits the last shot's score to the meter when the remote
    /// player held the turn.
    /// </summary>
    private void Goal_OnGoal(Rigidbody obj)
    {
        if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting)
        {
            // Takes the first non-local player in PlayerManager.Players as the one whose turn is
            // checked.
            Player player = PlayerManager.Players.Find((Player p) => !p.IsLocal);
            if (player.pIsCurrentTurn)
            {
                // Clamp keeps the meter between 0 and 200, so at most two stored abilities can
                // build up.
                mBoatMana = Mathf.Clamp(mBoatMana + StageManager.matchStateData.GetLastShotScore(), 0f, 200f);
            }
        }
    }

    /// <summary>
    /// On the master, rolls a new bot identity, medal count, level, country and profile stats from
    /// room properties and bot manager ranges. Every client marks the player as a bot and loads the
    /// rematch limit.
    /// </summary>
    public override void Init()
    {
        base.Init();
        // Only the master generates bot data; other clients receive it through synced properties.
        if (CGMultiplayerManager.pIsMaster)
        {
            mBoatMana = 100f;
            Name = GetRandomBotName();
            BuddyCode = Utilities.GetUniqueKey(false);
            UserID = MultiplayerBotManager.pInstance.GetBotUUIDPrefix() + Guid.NewGuid().ToString();
            Goal.OnGoal += Goal_OnGoal;
            // The lower medal bound comes from the "MNSL" room property, raised to the bot minimum
            // and then capped at the bot maximum.
            int minMedalRangeAroundUsersMedal = 0;
            if (PhotonNetwork.room.CustomProperties.ContainsKey("MNSL"))
            {
                minMedalRangeAroundUsersMedal = (int)PhotonNetwork.room.CustomProperties["MNSL"];
            }
            int minMedalValue = MultiplayerBotManager.pInstance.GetMinMedalOfBot();
            if (minMedalRangeAroundUsersMedal < minMedalValue)
            {
                minMedalRangeAroundUsersMedal = minMedalValue;
            }
            // The upper bound comes from "MXSL" and stays 0 when that key is missing.
            int maxMedalRangeAroundUsersMedal = 0;
            if (PhotonNetwork.room.CustomProperties.ContainsKey("MXSL"))
            {
                maxMedalRangeAroundUsersMedal = (int)PhotonNetwork.room.CustomProperties["MXSL"];
            }
            int maxMedalValue = MultiplayerBotManager.pInstance.GetMaxMedalOfBot();
            if (minMedalRangeAroundUsersMedal > maxMedalValue)
            {
                minMedalRangeAroundUsersMedal = maxMedalValue;
            }
            // Unity's integer Random.Range excludes the upper value, so the config is picked for a
            // medal count in [min, max).
            MultiplayerXPLevelBotConfiguration botConfig = MultiplayerBotManager.pInstance.GetBotConfigForMedal(UnityEngine.Random.Range(minMedalRangeAroundUsersMedal, maxMedalRangeAroundUsersMedal));
            mBotConfig = botConfig;
            // Medal, level and profile stats are only set when a config exists for the rolled
            // medal count.
            if (botConfig != null)
            {
                int medal = 0;
                Stage stage = Stage.Street;
                if (PhotonNetwork.room.CustomProperties.ContainsKey("SI"))
                {
                    stage = (Stage)PhotonNetwork.room.CustomProperties["SI"];
                }
                int avgMedals = CGMultiplayerManager.GetRoomProperty<int>("realPlayersAvgMedals", 0);
                IntRange playersAvgMedalRange = MultiplayerBotManager.pInstance.GetBotMedalRangeAroundPlayersAvgMedals();
                BotProfileData botPageData = MultiplayerBotManager.pInstance.GetBotProfileDataForStage(stage);
                // Medals are drawn around the human players' average. When the window's lower edge
                // falls below that average, a roll of 0.6 or more (about 40%) lifts it to the
                // average itself.
                int minRange = avgMedals + playersAvgMedalRange._Min;
                if (minRange < avgMedals && UnityEngine.Random.value >= 0.6f)
                {
                    minRange = avgMedals;
                }
                // The upper edge is exclusive: with an average of 100 and a range of -20 to 30,
                // the medal falls in [80, 130) or [100, 130).
                medal = UnityEngine.Random.Range(minRange, avgMedals + playersAvgMedalRange._Max);
                IntRange level = MultiplayerBotManager.pInstance.GetLevelRange();
                // Level is offset from the local player's level by the configured range, then
                // raised to at least 1.
                int newLevel = UnityEngine.Random.Range(UserData.pPlayer.level + level._Min, UserData.pPlayer.level + level._Max);
                if (medal < 0)
                {
                    medal = 0;
                }
                if (newLevel <= 0)
                {
                    newLevel = 1;
                }
                // Rounds the medal count down to a multiple of 5, for example 47 → remainder 2 →
                // 45.
                int reminder = medal % 5;
                CurrentMedal = ((reminder == 0) ? medal : (medal - reminder));
                Level = newLevel;
                AvgScore = 0;
                // Country comes from a comma-separated config list, with "US,GB,AU" as the
                // default.
                string[] possibleCountries = CommonData.GetString("MultiplayerBotCountries", "US,GB,AU").Split(',');
                CountryID = possibleCountries[UnityEngine.Random.Range(0, possibleCountries.Length)];
                SetBotProfilePageData(botPageData);
            }
        }
        // Set on every client, not just the master, so any client treats this player as a bot.
        IsBot = true;
        mScoringSystem.Init();
        mMaxRematchAccept = MultiplayerBotManager.pInstance.GetBotMaxRematchAllowed();
    }

    /// <summary>
    /// Fills the profile page with fake career stats drawn from the stage's ranges. Win counts and
    /// lifetime shots are percentages of the rolled match count.
    /// </summary>
    private void SetBotProfilePageData(BotProfileData profileData)
    {
        if (CGMultiplayerManager.pIsMaster)
        {
            int matchesPlaying = UnityEngine.Random.Range(profileData._TotalMatchesPlayedRange._Min, profileData._TotalMatchesPlayedRange._Max);
            TotalMatches = matchesPlaying;
            int maxMatchesWonPercentage = UnityEngine.Random.Range(profileData._TotalMatchesWonRange._Min, profileData._TotalMatchesWonRange._Max);
            // For example, 200 matches with a 55% win roll gives 110 wins; the float value also
            // feeds TotalMedalsEarned.
            float matchesWon = matchesPlaying * maxMatchesWonPercentage / 100f;
            TotalMatchesWon = (int)Mathf.Round(matchesWon);
            MaxTier = UnityEngine.Random.Range(profileData._MaxStadiumTierRange._Min, profileData._MaxStadiumTierRange._Max);
            // Maximum possible turns is the match count times the catalog's "PvpTurns". Lifetime
            // shots, blocks and goals are then percentages rolled from the profile ranges.
            int pvpMatchesMaxTurns = matchesPlaying * int.Parse(GSConfiguration.mCatalog.common["PvpTurns"].attribute);
            // For example, 200 matches × 5 turns = 1000 turns, and an 80% roll gives 800 lifetime
            // shots; blocks and goals are then percentages of those 800.
            int lifetimeShots = (int)Mathf.Round((float)(pvpMatchesMaxTurns * UnityEngine.Random.Range(profileData._TotalLifeTimeShotsRange._Min, profileData._TotalLifeTimeShotsRange._Max)) / 100f);
            TotalLifeTimeShots = lifetimeShots;
            TotalGoalsBlocked = (int)Mathf.Round((float)(lifetimeShots * UnityEngine.Random.Range(profileData._TotalGoalsBlockedRange._Min, profileData._TotalGoalsBlockedRange._Max)) / 100f);
            TotalLifeTimeGoals = (int)Mathf.Round((float)(lifetimeShots * UnityEngine.Random.Range(profileData._TotalGoalsScoredRange._Min, profileData._TotalGoalsScoredRange._Max)) / 100f);
            TotalBallsUnlocked = UnityEngine.Random.Range(profileData._TotalBallsUnlockedRange._Min, profileData._TotalBallsUnlockedRange._Max);
            // Medals are truncated wins times the victory medals of the catalog entry one past the
            // stage index.
            TotalMedalsEarned = (int)matchesWon * GSConfiguration.mCatalog.pvpMedals[(int)profileData._Stage + 1].victoryMedals;
            // Tier mirrors the local player's arena tier, so the bot appears in the same tier.
            CurrentTier = UserData.pPlayer.arenaTier;
        }
    }

    /// <summary>
    /// Fixed names are used while the early tutorials are incomplete. After that a random catalog
    /// "BotNames" entry is used, or a generated guest name when that list is missing.
    /// </summary>
    private string GetRandomBotName()
    {
        if (!TutorialManager.Instance.IsTutorialComplete("observer_shot2-2"))
        {
            return "Jordan";
        }
        if (!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
        {
            return "Sophia";
        }
        if (GSConfiguration.mCatalog.botNames != null && GSConfiguration.mCatalog.botNames.ContainsKey("BotNames"))
        {
            int selectedRandomNameIndex = 0;
            string[] array = GSConfiguration.mCatalog.botNames["BotNames"];
            selectedRandomNameIndex = UnityEngine.Random.Range(0, array.Length);
            return array[selectedRandomNameIndex];
        }
        return Utilities.GetGuestName(false);
    }

    /// <summary>
    /// Keeps the local scoring-sequence cache in step with the synced property on every client.
    /// Returning to InitCompleted cancels any pending rematch or leave coroutine.
    /// </summary>
    protected override void OnPropertiesUpdated(Dictionary<string, object> updatedproperties)
    {
        base.OnPropertiesUpdated(updatedproperties);
        if (updatedproperties.ContainsKey(ScoringSequenceKey))
        {
            // This is the only place mScoringSequence is filled, so the ScoringSequence getter on
            // any client depends on this update arriving.
            mScoringSequence = GetProperty<string>(ScoringSequenceKey).FromJson<BotScoringShot[]>();
        }
        // A status of InitCompleted means a new match is starting, so scheduled disconnects must
        // not fire.
        if (updatedproperties.ContainsKey(PROPKEY_PlayerStatus) && pStatus == Player.Status.InitCompleted)
        {
            if (mRematchRequestCoroutine != null)
            {
                StopCoroutine(mRematchRequestCoroutine);
            }
            if (mLeaveRoomCoroutine != null)
            {
                StopCoroutine(mLeaveRoomCoroutine);
            }
            Log("Cancelling bot disconnection", CGDebug.Mask.Gameplay, "Player");
        }
    }

    /// <summary>
    /// Drives the bot's match lifecycle from status changes; several checks rely on the ordering of
    /// Player.Status values.
    /// </summary>
    protected override void OnStatusChanged()
    {
        base.OnStatusChanged();
        if (CGMultiplayerManager.pIsMaster)
        {
            // On later rounds the master skips the wait for gameplay setup, because the bot has
            // nothing to set up.
            if (mIsTournamentStarted && pStatus == Player.Status.WaitingGamePlaySetup)
            {
                pStatus = Player.Status.GamePlaySetupDone;
            }
            // The sequence is built once, in the window from GamePlaySetupDone up to (but not
            // including) StartedPlaying. It needs a bot config to select the mode profile.
            if (!mIsScoringSequenceReady && pStatus >= Player.Status.GamePlaySetupDone && pStatus < Player.Status.StartedPlaying && mBotConfig != null)
            {
                mBotProfileData = MultiplayerBotManager.pInstance.GetBotConfigForMode(StageManager.pCurrentMode, pCurrentStage, mBotConfig);
                PrepareScoreSequence();
            }
            // Clearing the flag lets the next match or rematch build a new sequence.
            if (pStatus == Player.Status.Ended)
            {
                mIsScoringSequenceReady = false;
            }
            // After the match ends the bot leaves on its own after a short random delay, unless a
            // rematch or a new match cancels it.
            if (pStatus == Player.Status.PostGamePlay)
            {
                int[] deltaDisconnectTime = GameDataConfig.GetIntArray(GDATACONFIG_KEY_BotDisconnect, new int[] { 12, 4, 6 });
                // Only entries 1 and 2 of the config array are used. With the default {12, 4, 6},
                // integer Random.Range gives a delay of 4 or 5 seconds.
                int botDisconnectDelay = UnityEngine.Random.Range(deltaDisconnectTime[1], deltaDisconnectTime[2]);
                mLeaveRoomCoroutine = LeaveRoom(botDisconnectDelay);
                StartCoroutine(mLeaveRoomCoroutine);
            }
        }
        // Runs on every client, so any client that reaches GamePlaySetupDone remembers that the
        // tournament has started.
        if (pStatus == Player.Status.GamePlaySetupDone)
        {
            mIsTournamentStarted = true;
        }
        // Chat stops once gameplay begins, so emojis from the cutscene don't continue into the
        // match.
        if (pStatus == Player.Status.EnteringGamePlay && CGMultiplayerManager.pIsMaster)
        {
            StopChatMessages();
        }
    }

    /// <summary>
    /// Responds to a human's rematch request after a delay; chat stops first so no emoji lands
    /// mid-decision.
    /// </summary>
    public void OnPlayerRequestingForRematch()
    {
        StopChatMessages();
        StartCoroutine(DecideRematchRequest());
    }

    /// <summary>
    /// Cancels any pending leave, waits the configured rematch time, then accepts while rematches
    /// remain. Otherwise it rejects and schedules a disconnect.
    /// </summary>
    private IEnumerator DecideRematchRequest()
    {
        if (mLeaveRoomCoroutine != null)
        {
            StopCoroutine(mLeaveRoomCoroutine);
        }
        yield return new WaitForSeconds(MultiplayerBotManager.pInstance.GetBotRematchDuration());
        // Accepting also clears mIsTournamentStarted, so the next round waits for setup again.
        if (mMaxRematchAccept > 0)
        {
            pStatus = Player.Status.RematchAccepted;
            mMaxRematchAccept--;
            mIsTournamentStarted = false;
        }
        else
        {
            // Same delay rule as in OnStatusChanged, but read through CommonData: by default 4 or
            // 5 seconds.
            int[] deltaDisconnectTime = CommonData.GetIntArray(GDATACONFIG_KEY_BotDisconnect, new int[] { 12, 4, 6 });
            int botDisconnectDelay = UnityEngine.Random.Range(deltaDisconnectTime[1], deltaDisconnectTime[2]);
            pStatus = Player.Status.RematchRejected;
            mLeaveRoomCoroutine = LeaveRoom(botDisconnectDelay);
            StartCoroutine(mLeaveRoomCoroutine);
        }
    }

    /// <summary>
    /// Bot-initiated rematch. It counts the delay down frame by frame, then accepts only if the bot
    /// is still master, still connected and in the room, and the match is still Ended.
    /// </summary>
    private IEnumerator RequestRematch(float inParam)
    {
        float waitDelay = inParam;
        while (waitDelay > 0f)
        {
            waitDelay -= Time.deltaTime;
            yield return null;
        }
        // The delay check is always true once the loop exits; the connection checks stop a late
        // coroutine from changing status after leaving.
        if (waitDelay <= 0f && CGMultiplayerManager.pIsMaster && CGMultiplayerManager.pIsInRoom && CGMultiplayerManager.pIsConnected && pAppStatus != AppStatus.Disconnected)
        {
            StopChatMessages();
            if (pStatus == Player.Status.Ended)
            {
                pStatus = Player.Status.RematchAccepted;
            }
        }
    }

    /// <summary>
    /// Prepares a new match: clears the shot cursor, timer, tie base and multipliers, rerolls the
    /// kick plan and outfit, and refills the ability meter.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        // Stops all pending rematch, leave and chat coroutines, not just the tracked ones.
        StopAllCoroutines();
        mCurrentShotIndex = 0;
        mBotScoreUpdateTimer = 0f;
        mScoringSystem.ResetToDefault();
        mScoreOnMatchTied = 0;
        // Must run before SetupAvatarData, which reads ball IDs from mBotKickStatus.
        SetupKickStatuses();
        SetupAvatarData();
        mBoatMana = 100f;
    }

    /// <summary>
    /// Replays the planned sequence on every client that has it cached. Because OnBotShot advances
    /// the cursor, each frame fires at most one shot.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // Only runs for game mode 0 while the status is between StartedPlaying and Ended, and
        // while planned shots remain.
        if (CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.pGameMode == 0 && pStatus >= Player.Status.StartedPlaying && pStatus < Player.Status.Ended && ScoringSequence != null && mCurrentShotIndex < ScoringSequence.Length)
        {
            mBotScoreUpdateTimer += Time.deltaTime;
            // Shots due after _MatchDuration never fire, because the timer check fails from then
            // on.
            if (mBotScoreUpdateTimer < _MatchDuration && mBotScoreUpdateTimer > ScoringSequence[mCurrentShotIndex]._ScoreTime)
            {
                OnBotShot(ScoringSequence[mCurrentShotIndex]._ScoringIndex);
            }
        }
    }

    /// <summary>
    /// The master moves the bot into StartedPlaying, which lets Update start firing shots, unless
    /// the bot has already exited.
    /// </summary>
    public override void OnMatchStarted()
    {
        base.OnMatchStarted();
        if (CGMultiplayerManager.pIsMaster && pStatus != Player.Status.Exited)
        {
            pStatus = Player.Status.StartedPlaying;
        }
    }

    /// <summary>
    /// A zero timer means the bot was never running or has already handled time over; resetting it
    /// makes repeated calls no-ops.
    /// </summary>
    public override void OnMatchTimeOver()
    {
        if (mBotScoreUpdateTimer > 0f)
        {
            mBotScoreUpdateTimer = 0f;
            StartCoroutine(WaitAndSetEndStatus());
        }
    }

    /// <summary>
    /// Waits until the client is connected and in a room, then on the master settles the final
    /// score from the sequence and marks the bot Ended.
    /// </summary>
    private IEnumerator WaitAndSetEndStatus()
    {
        // A status or score change made while disconnected would not sync, so the wait comes
        // first.
        yield return new WaitUntil(() => CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom);
        if (CGMultiplayerManager.pIsMaster && pStatus == Player.Status.StartedPlaying)
        {
            // Recomputing from the sequence keeps the final score equal to what the replayed shots
            // add up to.
            int predictedscore = GetPredictedCurrentScore();
            if (Score != predictedscore)
            {
                Score = predictedscore;
            }
            pStatus = Player.Status.Ended;
        }
    }

    /// <summary>
    /// End-of-match choice in PvP: a roll above 0.6 (about 40%) asks for a rematch after the delay;
    /// otherwise the bot leaves after the same delay, unless a rematch was already accepted.
    /// </summary>
    public void RequestRematchOrLeaveRoom()
    {
        if (CGMultiplayerManager.pIsMaster && StageManager.pCurrentMode == StageManager.Mode.PvP)
        {
            // While the explore tutorial is incomplete the bot neither asks for a rematch nor
            // leaves.
            if (!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
            {
                return;
            }
            int[] deltaDisconnectTime = CommonData.GetIntArray(GDATACONFIG_KEY_BotDisconnect, new int[] { 12, 4, 6 });
            int botDisconnectDelay = UnityEngine.Random.Range(deltaDisconnectTime[1], deltaDisconnectTime[2]);
            // Each branch cancels the other's coroutine first, so only one outcome stays pending.
            if (UnityEngine.Random.value > 0.6f)
            {
                if (mLeaveRoomCoroutine != null)
                {
                    StopCoroutine(mLeaveRoomCoroutine);
                }
                mRematchRequestCoroutine = RequestRematch(botDisconnectDelay);
                StartCoroutine(mRematchRequestCoroutine);
            }
            else if (pStatus != Player.Status.RematchAccepted)
            {
                if (mRematchRequestCoroutine != null)
                {
                    StopCoroutine(mRematchRequestCoroutine);
                }
                // LeaveRoom itself checks the status again when the delay ends.
                mLeaveRoomCoroutine = LeaveRoom((float)botDisconnectDelay);
                StartCoroutine(mLeaveRoomCoroutine);
            }
            Log("Bot will disconnect in " + botDisconnectDelay + " sec", CGDebug.Mask.Gameplay, "Player");
        }
    }

    /// <summary>
    /// Counts down the audible budget set by SetupAudibleUsages, stopping at 0.
    /// </summary>
    public void OnUsingAudible()
    {
        if (mAudiblesToUse > 0)
        {
            mAudiblesToUse--;
        }
    }

    /// <summary>
    /// A tie replays the scoring sequence from the start on top of the current score; every client
    /// resets its multipliers.
    /// </summary>
    public override void OnMatchTied()
    {
        base.OnMatchTied();
        if (CGMultiplayerManager.pIsMaster)
        {
            // Only the master rewinds the timer and cursor; other clients follow through synced
            // data.
            mBotScoreUpdateTimer = 0f;
            mCurrentShotIndex = 0;
        }
        // Recorded on every client, so each client's GetPredictedCurrentScore adds the same base.
        mScoreOnMatchTied = Score;
        mScoringSystem.ResetToDefault();
    }

    /// <summary>
    /// Disconnects for good after the delay, but only if the match has ended and no rematch was
    /// accepted meanwhile.
    /// </summary>
    private IEnumerator LeaveRoom(float waitDelay)
    {
        yield return new WaitForSeconds(waitDelay);
        if (pStatus != Player.Status.RematchAccepted && pStatus >= Player.Status.Ended)
        {
            StopChatMessages();
            DisconnectPermanently();
        }
    }

    /// <summary>
    /// The stage comes from the "SI" room property, defaulting to Street, and selects the ability
    /// usage data.
    /// </summary>
    private AbilityUsageData GetAbilityUsageProbablity()
    {
        Stage abiliytUsageStage = Stage.Street;
        if (PhotonNetwork.room.CustomProperties.ContainsKey("SI"))
        {
            abiliytUsageStage = (Stage)PhotonNetwork.room.CustomProperties["SI"];
        }
        return MultiplayerBotManager.pInstance.GetAbilityUsageForStage(abiliytUsageStage);
    }

    private AudibleUsageData GetAudibleUsage()
    {
        Stage audibleUsageStage = Stage.Street;
        if (PhotonNetwork.room.CustomProperties.ContainsKey("SI"))
        {
            audibleUsageStage = (Stage)PhotonNetwork.room.CustomProperties["SI"];
        }
        return MultiplayerBotManager.pInstance.GetAudibleUsageForStage(audibleUsageStage);
    }

    /// <summary>
    /// Creates the kick plan once, sized to "PvpTurns" (default 5) plus the catalog's extra tie
    /// turns. Every call rerolls shots, abilities, balls and audibles.
    /// </summary>
    private void SetupKickStatuses()
    {
        if (mBotKickStatus == null)
        {
            int shotsLength = CommonData.GetInt("PvpTurns", 5);
            if (GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.common != null)
            {
                string inKey = "PvpExtraTurnsOnTie";
                if (GSConfiguration.mCatalog.common.ContainsKey(inKey))
                {
                    try
                    {
                        // An unparsable extra-turns value is ignored and leaves the base turn
                        // count.
                        shotsLength += int.Parse(GSConfiguration.mCatalog.common[inKey].attribute);
                    }
                    catch
                    {
                    }
                }
            }
            // Each slot is a new KOBotKickStatuses, filled by the steps that follow.
            mBotKickStatus = new KOBotKickStatuses[shotsLength];
            for (int i = 0; i < shotsLength; i++)
            {
                mBotKickStatus[i] = new KOBotKickStatuses();
            }
        }
        // Order matters: SetupAbilityUsages assigns balls based on abilityToUse, and that requires
        // the shot and slot data to exist first.
        SetShots();
        SetupAbilityUsages();
        SetupAudibleUsages();
    }

    /// <summary>
    /// Copies the success plan from GetKickStatusData; its array has the same length, so every slot
    /// gets a 0 or 1.
    /// </summary>
    private void SetShots()
    {
        if (mBotKickStatus != null)
        {
            int[] array = GetKickStatusData(mBotKickStatus.Length);
            for (int i = 0; i < array.Length; i++)
            {
                mBotKickStatus[i].shot = array[i];
            }
        }
    }

    /// <summary>
    /// Gives the first _Usage kick slots an ability rolled from the stage's weights, then assigns
    /// balls and reorders slots so ability shots are spread out.
    /// </summary>
    private void SetupAbilityUsages()
    {
        AbilityUsageData currentAbilityUsageData = GetAbilityUsageProbablity();
        if (currentAbilityUsageData != null && currentAbilityUsageData._UsageProbability != null && currentAbilityUsageData._UsageProbability.Count > 0)
        {
            int abilityShotUsageCount = currentAbilityUsageData._Usage;
            // Sorts the weights ascending, so the cumulative walk in GetAbilityForUsage reaches
            // small weights first.
            currentAbilityUsageData._UsageProbability.Sort(delegate(AbilityUsageData.UsageProbability p1, AbilityUsageData.UsageProbability p2)
            {
                return p1._Probability.CompareTo(p2._Probability);
            });
            // Slots past _Usage keep whatever abilityToUse they already hold.
            for (int i = 0; i < abilityShotUsageCount; i++)
            {
                mBotKickStatus[i].abilityToUse = GetAbilityForUsage(currentAbilityUsageData);
            }
        }
        // Balls are chosen after abilities, because ability slots look for a ball with a matching
        // ability.
        AssignBallsToUse();
        SortKickStatues();
    }

    /// <summary>
    /// Walks the weights as a running sum against a 0–99 roll. The first entry whose sum reaches
    /// the roll wins, and None is returned if no entry does.
    /// </summary>
    private GameItem.AbilityType GetAbilityForUsage(AbilityUsageData data)
    {
        GameItem.AbilityType abilitytype = GameItem.AbilityType.None;
        // For example, weights 20 and 80 with a first roll of 15 pick the first ability; a new
        // roll is drawn before each later entry is checked.
        int probabality = UnityEngine.Random.Range(0, 100);
        float currentWeight = 0f;
        for (int i = 0; i < data._UsageProbability.Count; i++)
        {
            currentWeight += data._UsageProbability[i]._Probability;
            if (probabality <= currentWeight)
            {
                abilitytype = data._UsageProbability[i]._Ability;
                break;
            }
            probabality = UnityEngine.Random.Range(0, 100);
        }
        return abilitytype;
    }

    /// <summary>
    /// Gives each kick slot a ball ID and level. Balls unlocked at the player's tier come first
    /// (shuffled), then lower-tier balls (shuffled). If there are fewer candidates than slots, the
    /// player's own loadout is used.
    /// </summary>
    private void AssignBallsToUse()
    {
        bool willUseUsersBall = false;
        int repititionStartOffsetIdx = 0;
        // Slots from this index onward reuse earlier slots' balls in order, starting from slot 0.
        int novelAbilityBallSlot = 5;
        if (GSConfiguration.mCatalog != null)
        {
            List<GameItem> gameballs = BallSystemManager.pBalls;
            int playerTier = UserData.pPlayer.arenaTier;
            if (gameballs != null)
            {
                // Same-tier balls lead the list, so low slot indexes prefer them.
                List<GameItem> validBalls = gameballs.FindAll((GameItem p) => p.stadiumTierUnlock == playerTier);
                Utilities.ShuffleList<GameItem>(validBalls);
                List<GameItem> balls = gameballs.FindAll((GameItem p) => p.stadiumTierUnlock < playerTier);
                if (balls.Count > 0)
                {
                    Utilities.ShuffleList<GameItem>(balls);
                    validBalls.AddRange(balls);
                }
                if (validBalls.Count > 0)
                {
                    // The per-slot path needs at least one candidate per slot, because it indexes
                    // validBalls by slot number.
                    if (validBalls.Count >= mBotKickStatus.Length)
                    {
                        for (int inIndex = 0; inIndex < mBotKickStatus.Length; inIndex++)
                        {
                            // An ability slot prefers a candidate with the same ability. That ball
                            // is removed from the list so no other slot picks it, which shifts
                            // later indexes down.
                            if (mBotKickStatus[inIndex].abilityToUse != GameItem.AbilityType.None)
                            {
                                // The lambda captures the loop variable inIndex, so it compares
                                // against the current slot's ability.
                                GameItem ball = validBalls.Find((GameItem p) => p.abilityType == mBotKickStatus[inIndex].abilityToUse);
                                // From slot 5 on the slot copies an earlier slot's ball instead;
                                // for example slot 5 copies slot 0 and slot 6 copies slot 1.
                                if (inIndex >= novelAbilityBallSlot && repititionStartOffsetIdx < mBotKickStatus.Length)
                                {
                                    mBotKickStatus[inIndex].ballToUse = mBotKickStatus[repititionStartOffsetIdx].ballToUse;
                                    repititionStartOffsetIdx++;
                                }
                                else if (null != ball)
                                {
                                    mBotKickStatus[inIndex].ballToUse = ball._id;
                                    validBalls.Remove(ball);
                                }
                                else
                                {
                                    // With no matching ability ball, the candidate at the slot's
                                    // own index is used.
                                    ball = validBalls[inIndex];
                                    mBotKickStatus[inIndex].ballToUse = validBalls[inIndex]._id;
                                }
                                mBotKickStatus[inIndex].ballLevel = MultiplayerBotManager.pInstance.GetRandomAbilityBallLevel((Stage)playerTier, ball.rarity, ball.unlockAbilityLevel);
                            }
                            else if (validBalls.Count > inIndex)
                            {
                                // Non-ability slots take the candidate at their own index, or
                                // repeat an earlier slot from slot 5 on. The level is still rolled
                                // from the candidate at that index.
                                if (inIndex >= novelAbilityBallSlot && repititionStartOffsetIdx < mBotKickStatus.Length)
                                {
                                    mBotKickStatus[inIndex].ballToUse = mBotKickStatus[repititionStartOffsetIdx].ballToUse;
                                    repititionStartOffsetIdx++;
                                }
                                else
                                {
                                    mBotKickStatus[inIndex].ballToUse = validBalls[inIndex]._id;
                                }
                                GameItem ball2 = validBalls.Find((GameItem p) => p._id == validBalls[inIndex]._id);
                                mBotKickStatus[inIndex].ballLevel = MultiplayerBotManager.pInstance.GetRandomNonAbilityBallLevel((Stage)playerTier, ball2.rarity);
                            }
                            else
                            {
                                if (inIndex >= novelAbilityBallSlot && repititionStartOffsetIdx < mBotKickStatus.Length)
                                {
                                    mBotKickStatus[inIndex].ballToUse = UserData.pPlayer.loadout[repititionStartOffsetIdx];
                                    repititionStartOffsetIdx++;
                                }
                                else
                                {
                                    mBotKickStatus[inIndex].ballToUse = UserData.pPlayer.loadout[inIndex];
                                }
                                GameItem ball3 = validBalls.Find((GameItem p) => p._id == mBotKickStatus[inIndex].ballToUse);
                                mBotKickStatus[inIndex].ballLevel = (ball3 != null) ? MultiplayerBotManager.pInstance.GetRandomNonAbilityBallLevel((Stage)playerTier, ball3.rarity) : UnityEngine.Random.Range(1, 5);
                            }
                        }
                    }
                    else
                    {
                        // Any missing catalog, ball list or enough candidates sends every slot to
                        // the loadout fallback below.
                        willUseUsersBall = true;
                    }
                }
                else
                {
                    willUseUsersBall = true;
                }
            }
            else
            {
                willUseUsersBall = true;
            }
        }
        else
        {
            willUseUsersBall = true;
        }
        if (!willUseUsersBall)
        {
            return;
        }
        // Fallback: slot i uses loadout entry i. Slots past the loadout's length repeat it from
        // the start, and levels are rolled from 0 to 7.
        for (int inIndex2 = 0; inIndex2 < mBotKickStatus.Length; inIndex2++)
        {
            if (inIndex2 >= UserData.pPlayer.loadout.Length && repititionStartOffsetIdx < mBotKickStatus.Length)
            {
                mBotKickStatus[inIndex2].ballToUse = UserData.pPlayer.loadout[repititionStartOffsetIdx];
                repititionStartOffsetIdx++;
            }
            else
            {
                mBotKickStatus[inIndex2].ballToUse = UserData.pPlayer.loadout[inIndex2];
            }
            mBotKickStatus[inIndex2].ballLevel = UnityEngine.Random.Range(0, 8);
        }
    }

    /// <summary>
    /// Reorders kick slots based on how many carry an ability.
    /// </summary>
    private void SortKickStatues()
    {
        int abilityShots = 0;
        for (int i = 0; i < mBotKickStatus.Length; i++)
        {
            if (mBotKickStatus[i].abilityToUse != GameItem.AbilityType.None)
            {
                abilityShots++;
            }
        }
        // With one ability shot, a random slot below "PvpTurns" is chosen and the later ability
        // slot is swapped into it, so the ability lands on a random turn rather than slot 0.
        if (abilityShots == 1)
        {
            int randomIndex = UnityEngine.Random.Range(0, CommonData.GetInt("PvpTurns", 5));
            for (int inIndex = 0; inIndex < mBotKickStatus.Length; inIndex++)
            {
                if (inIndex > randomIndex && mBotKickStatus[inIndex].abilityToUse != GameItem.AbilityType.None)
                {
                    KOBotKickStatuses _aBkp = mBotKickStatus[randomIndex];
                    mBotKickStatus[randomIndex] = mBotKickStatus[inIndex];
                    mBotKickStatus[inIndex] = _aBkp;
                }
            }
        }
        else if (abilityShots == 2)
        {
            // The counter rises on each ability slot and falls on each plain slot. Reaching 2
            // means the ability shots are bunched, so the current slot is swapped one step later,
            // or into slot 0 at the end.
            int consecutiveAbilityCount = 0;
            for (int inIndex2 = 0; inIndex2 < mBotKickStatus.Length; inIndex2++)
            {
                if (mBotKickStatus[inIndex2].abilityToUse != GameItem.AbilityType.None)
                {
                    consecutiveAbilityCount++;
                }
                else if (consecutiveAbilityCount > 0)
                {
                    consecutiveAbilityCount--;
                }
                if (consecutiveAbilityCount > 1)
                {
                    if (inIndex2 == mBotKickStatus.Length - 1)
                    {
                        KOBotKickStatuses _aBkp2 = mBotKickStatus[0];
                        mBotKickStatus[0] = mBotKickStatus[inIndex2];
                        mBotKickStatus[inIndex2] = _aBkp2;
                    }
                    else
                    {
                        KOBotKickStatuses _aBkp3 = mBotKickStatus[inIndex2];
                        mBotKickStatus[inIndex2] = mBotKickStatus[inIndex2 + 1];
                        mBotKickStatus[inIndex2 + 1] = _aBkp3;
                    }
                }
            }
        }
        else if (abilityShots == 3)
        {
            KOBotKickStatuses[] alternateKickStatus = new KOBotKickStatuses[5];
            int abilityInsertIndex = 0;
            int normalInsertIndex = 1;
            for (int inIndex3 = 0; inIndex3 < mBotKickStatus.Length; inIndex3++)
            {
                if (mBotKickStatus[inIndex3].abilityToUse != GameItem.AbilityType.None)
                {
                    if (abilityInsertIndex < alternateKickStatus.Length)
                    {
                        alternateKickStatus[abilityInsertIndex] = mBotKickStatus[inIndex3];
                        abilityInsertIndex += 2;
                    }
                }
                else if (normalInsertIndex < alternateKickStatus.Length)
                {
                    alternateKickStatus[normalInsertIndex] = mBotKickStatus[inIndex3];
                    normalInsertIndex += 2;
                }
            }
        }
    }

    /// <summary>
    /// Loads how many audibles the bot may use this match from the stage data, and keeps the old
    /// count when no data exists.
    /// </summary>
    private void SetupAudibleUsages()
    {
        AudibleUsageData data = GetAudibleUsage();
        if (data != null)
        {
            mAudiblesToUse = data._Usage;
        }
    }

    /// <summary>
    /// Builds a random outfit and lists each kick slot's ball in slot order, so the avatar shows
    /// the balls the bot will kick.
    /// </summary>
    private void SetupAvatarData()
    {
        KOPlayerAvatarData botStyle = GetRandomOutfit();
        botStyle._BallId = new string[mBotKickStatus.Length];
        for (int i = 0; i < mBotKickStatus.Length; i++)
        {
            botStyle._BallId[i] = mBotKickStatus[i].ballToUse;
        }
        CustomisedAvatarData = botStyle;
    }

    /// <summary>
    /// Plans the bot's shots for the match. It draws scoring values that steer the running average
    /// toward the target average per shot, then spreads shot times across _MatchDuration and
    /// publishes the result as JSON.
    /// </summary>
    private void PrepareScoreSequence()
    {
        int shotlength = 0;
        // Integer Random.Range excludes the maximum, so the profile's top shot count never
        // appears; the tutorial range adds 1 to include its maximum.
        if (TutorialManager.Instance.IsTutorialComplete("TutorialvsBot"))
        {
            shotlength = UnityEngine.Random.Range(mBotProfileData._ShotsRange._Min, mBotProfileData._ShotsRange._Max);
        }
        else
        {
            shotlength = UnityEngine.Random.Range(SHBasicsTutorialFlowManager.Instance._MinBotKickRange, SHBasicsTutorialFlowManager.Instance._MaxBotKickRange + 1);
        }
        int targetScore = GetTargetScore();
        // Integer division: for example, a target of 600 over 6 shots aims for 100 per shot.
        int averageScorePerShot = targetScore / shotlength;
        // The first shot is drawn from all four values, the miss included.
        List<int> maxRandomDictionary = new List<int>(mScoringValues);
        int score = 0;
        List<int> scoreList = new List<int>();
        int totalShots = 0;
        ScoringSystem _aTempScoreSystem = new ScoringSystem();
        // A throwaway ScoringSystem tracks multipliers during planning, so the plan's running
        // total matches what replay will produce.
        do
        {
            int randomScoreIndex = UnityEngine.Random.Range(0, maxRandomDictionary.Count);
            int score2 = maxRandomDictionary[randomScoreIndex];
            totalShots++;
            if (score2 > 0)
            {
                // The goal is registered before the score is added, so the multiplier that counts
                // is the one in effect after this goal.
                _aTempScoreSystem.OnGoal(mScoringValues.FindIndex((int v) => v == score2), true);
                score += score2 * _aTempScoreSystem.pCurrentMultiplier;
            }
            else
            {
                _aTempScoreSystem.OnMiss();
            }
            scoreList.Add(score2);
            // The running average is the total so far (multipliers included) divided by shots so
            // far, using integer division.
            int predictedAvgScorePerSull = score / scoreList.Count;
            // Below target, the next candidates are the values that, multiplied, beat the current
            // average; if none do, the highest value is used.
            if (predictedAvgScorePerSull < averageScorePerShot)
            {
                maxRandomDictionary = new List<int>();
                int maxScore = 0;
                for (int j = 0; j < mScoringValues.Count; j++)
                {
                    int scoringValue = mScoringValues[j];
                    if (scoringValue > maxScore)
                    {
                        maxScore = scoringValue;
                    }
                    if (scoringValue * _aTempScoreSystem.pCurrentMultiplier > predictedAvgScorePerSull)
                    {
                        maxRandomDictionary.Add(scoringValue);
                    }
                }
                if (maxRandomDictionary.Count == 0)
                {
                    maxRandomDictionary.Add(maxScore);
                }
            }
            else
            {
                // At or above target, the next candidates are the values that, multiplied, fall
                // under the current average; if none do, the lowest value (0, a miss) is used.
                maxRandomDictionary = new List<int>();
                int minScore = int.MaxValue;
                for (int k = 0; k < mScoringValues.Count; k++)
                {
                    int scoringValue2 = mScoringValues[k];
                    if (scoringValue2 < minScore)
                    {
                        minScore = scoringValue2;
                    }
                    if (scoringValue2 * _aTempScoreSystem.pCurrentMultiplier < predictedAvgScorePerSull)
                    {
                        maxRandomDictionary.Add(mScoringValues[k]);
                    }
                }
                if (maxRandomDictionary.Count == 0)
                {
                    maxRandomDictionary.Add(minScore);
                }
            }
        }
        while (totalShots < shotlength);
        List<BotScoringShot> scoringSequence = new List<BotScoringShot>();
        float scoreTime = 0f;
        // Time is split into count + 1 equal gaps. Shot i starts at i × gap plus a random offset
        // from the kick time range.
        float minKickRange = _MatchDuration / (float)(scoreList.Count + 1);
        for (int i = 0; i < scoreList.Count; i++)
        {
            // For example, a 60-second match with 5 shots gives a gap of 10; shot 2 with a kick
            // range of 1–3 fires between 21 and 23 seconds.
            scoreTime = (float)i * minKickRange;
            scoreTime = UnityEngine.Random.Range(mBotProfileData._KickTimeRange._Min + scoreTime, mBotProfileData._KickTimeRange._Max + scoreTime);
            BotScoringShot scoringShot = new BotScoringShot();
            scoringShot._ScoringIndex = mScoringValues.IndexOf(scoreList[i]);
            scoringShot._ScoreTime = scoreTime;
            scoringSequence.Add(scoringShot);
        }
        // Writes to the synced property directly; every client, the master included, fills its
        // cache in OnPropertiesUpdated.
        string scoreJson = scoringSequence.ToArray().ToJson();
        SetProperty(ScoringSequenceKey, scoreJson);
        mIsScoringSequenceReady = true;
    }

    /// <summary>
    /// Picks the score the planned sequence aims for, always rounded to a multiple of 10.
    /// Math.Round rounds a .5 to the even value, so 445 → 440 and 455 → 460.
    /// </summary>
    private int GetTargetScore()
    {
        int targetScore = 0;
        if (TutorialManager.Instance.IsTutorialComplete("TutorialvsBot"))
        {
            if (SHBasicsTutorialFlowManager.FinishedBotMatches())
            {
                // After the bot-match tutorials: the best human average plus a rolled percentage
                // margin, using integer math. For example, 437 with 10% → 437 + 43 = 480.
                targetScore = mBestAvgScoreOfPlayerInMatch + mBestAvgScoreOfPlayerInMatch * UnityEngine.Random.Range(mBotProfileData._ScoreMargin._Min, mBotProfileData._ScoreMargin._Max) / 100;
                targetScore = (int)Math.Round((double)targetScore / 10.0) * 10;
            }
            else
            {
                // Second-bot setting in the form "tier|min-max,tier|min-max". The tier is read as
                // the single first character of each entry.
                string[] range = GameDataConfig.GetString("SecondBotScoreRange", "0|600-1200,1|750-1200").Split(',');
                int[] tiers = new int[2] { int.Parse(range[0][0].ToString()), int.Parse(range[1][0].ToString()) };
                IntRange[] scoreRange = new IntRange[2];
                string[] temp = range[0].Split('|')[1].Split('-');
                scoreRange[0] = new IntRange(int.Parse(temp[0]), int.Parse(temp[1]));
                string[] temp2 = range[1].Split('|')[1].Split('-');
                scoreRange[1] = new IntRange(int.Parse(temp2[0]), int.Parse(temp2[1]));
                // Uses the first range when the current tournament tier equals the first entry's
                // tier, and the second range otherwise.
                targetScore = ((KOTournamentManager.CurrentTier != tiers[0]) ? ((int)Math.Round((double)UnityEngine.Random.Range(scoreRange[1]._Min, scoreRange[1]._Max) / 10.0) * 10) : ((int)Math.Round((double)UnityEngine.Random.Range(scoreRange[0]._Min, scoreRange[0]._Max) / 10.0) * 10));
            }
        }
        else
        {
            // During the tutorial the target comes from the tutorial manager's range.
            targetScore = (int)Math.Round((double)UnityEngine.Random.Range(SHBasicsTutorialFlowManager.Instance._MinBotScoreRange, SHBasicsTutorialFlowManager.Instance._MaxBotScoreRange) / 10.0) * 10;
        }
        return targetScore;
    }

    /// <summary>
    /// Applies one planned shot on this client: a goal for index &gt; 0, otherwise a miss, then
    /// advances the cursor. On the master it also syncs the cursor, reports the shot and corrects
    /// the score.
    /// </summary>
    private void OnBotShot(int inScoreIndex)
    {
        if (inScoreIndex > 0)
        {
            mScoringSystem.OnGoal(inScoreIndex, true);
            if (CGMultiplayerManager.pIsMaster)
            {
                TotalLifeTimeGoals++;
            }
        }
        else
        {
            mScoringSystem.OnMiss();
        }
        // Advancing here is what keeps Update from firing the same entry twice.
        mCurrentShotIndex++;
        if (CGMultiplayerManager.pIsMaster && CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom)
        {
            CurrentShotIndex = mCurrentShotIndex;
            // The reported shot score is the base value times the multiplier after this shot,
            // matching how PrepareScoreSequence added it up.
            int score = mScoringValues[inScoreIndex] * mScoringSystem.pCurrentMultiplier;
            OnShotEnd(score, mScoringSystem.pCurrentMultiplier, mScoringSystem.pMultiplierInProgress);
            // The score is rebuilt from the sequence rather than summed up step by step, so it
            // stays consistent after ties and missed frames.
            int predictedscore = GetPredictedCurrentScore();
            if (Score != predictedscore)
            {
                Score = predictedscore;
            }
        }
    }

    /// <summary>
    /// Replays the first mCurrentShotIndex planned shots through a fresh ScoringSystem and adds the
    /// pre-tie base. The result depends only on the sequence and the cursor.
    /// </summary>
    private int GetPredictedCurrentScore()
    {
        ScoringSystem tempScoreSystem = new ScoringSystem();
        int score = 0;
        // Reads ScoringSequence, so it needs the cached sequence to hold at least
        // mCurrentShotIndex entries.
        for (int i = 0; i < mCurrentShotIndex; i++)
        {
            if (ScoringSequence[i]._ScoringIndex > 0)
            {
                tempScoreSystem.OnGoal(ScoringSequence[i]._ScoringIndex, true);
            }
            else
            {
                tempScoreSystem.OnMiss();
            }
            score += mScoringValues[ScoringSequence[i]._ScoringIndex] * tempScoreSystem.pCurrentMultiplier;
        }
        return mScoreOnMatchTied + score;
    }

    /// <summary>
    /// Builds a male outfit by picking, for each clothing category, a random article unlocked at or
    /// below the player's arena tier. Skins are picked from all entries, and a category with no
    /// match leaves its ID unset.
    /// </summary>
    private KOPlayerAvatarData GetRandomOutfit()
    {
        KOPlayerAvatarData style = new KOPlayerAvatarData();
        List<AbstractArticle> articles = new List<AbstractArticle>();
        style._Gender = AbstractArticle.Gender.Male.ToString();
        // The same articles list is reused and cleared between categories.
        foreach (Shirt shirt in LockerRoomLogic.articleCat.shirts)
        {
            if (shirt.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(shirt);
            }
        }
        int randomindex = 0;
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._ShirtId = articles[randomindex].ID;
        }
        articles.Clear();
        foreach (Shoes shoe in LockerRoomLogic.articleCat.shoes)
        {
            if (shoe.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(shoe);
            }
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._ShoesId = articles[randomindex].ID;
        }
        articles.Clear();
        foreach (Shorts shorts in LockerRoomLogic.articleCat.shorts)
        {
            if (shorts.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(shorts);
            }
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._ShortsId = articles[randomindex].ID;
        }
        articles.Clear();
        foreach (Socks sock in LockerRoomLogic.articleCat.socks)
        {
            if (sock.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(sock);
            }
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._SocksId = articles[randomindex].ID;
        }
        articles.Clear();
        foreach (Hair hair in LockerRoomLogic.articleCat.hair)
        {
            if (hair.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(hair);
            }
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._HairId = articles[randomindex].ID;
        }
        articles.Clear();
        foreach (Skin skin in LockerRoomLogic.articleCat.skins)
        {
            articles.Add(skin);
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._SkinId = articles[randomindex].ID;
        }
        articles.Clear();
        // Faces whose ID contains "Female" are skipped.
        if (LockerRoomLogic.articleCat.facialStyles != null && LockerRoomLogic.articleCat.facialStyles.Count > 0)
        {
            foreach (Face face in LockerRoomLogic.articleCat.facialStyles)
            {
                if (!face.ID.Contains("Female"))
                {
                    if (style._Gender == AbstractArticle.Gender.Female.ToString())
                    {
                        if (face.gender == AbstractArticle.Gender.Female)
                        {
                            articles.Add(face);
                        }
                    }
                    else
                    {
                        articles.Add(face);
                    }
                }
            }
            if (articles.Count > 0)
            {
                randomindex = UnityEngine.Random.Range(0, articles.Count);
                style._FaceId = articles[randomindex].ID;
            }
        }
        articles.Clear();
        foreach (Eyewear eye in LockerRoomLogic.articleCat.eyewears)
        {
            if (eye.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(eye);
            }
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._EyewearId = articles[randomindex].ID;
        }
        articles.Clear();
        foreach (FacialHair facialHair in LockerRoomLogic.articleCat.facialHairs)
        {
            if (facialHair.gameItem.stadiumTierUnlock <= UserData.pPlayer.arenaTier)
            {
                articles.Add(facialHair);
            }
        }
        if (articles.Count > 0)
        {
            randomindex = UnityEngine.Random.Range(0, articles.Count);
            style._FacialHairId = articles[randomindex].ID;
        }
        // The colour is a float roll from 0 up to the highest CustomJerseyColor value, truncated
        // to an int.
        style.JerseyColor = (int)UnityEngine.Random.Range(0f, (float)(int)Enum.GetValues(typeof(CustomJerseyColor)).Cast<CustomJerseyColor>().Max());
        // Jersey number is 0 to 99, because the integer maximum is excluded.
        style.JerseyNumber = UnityEngine.Random.Range(0, 100).ToString();
        return style;
    }

    /// <summary>
    /// Sets mBestAvgScoreOfPlayerInMatch to the highest AvgScore among non-bot players, floored at
    /// the stage minimum. GetTargetScore uses it, so this must run before PrepareScoreSequence.
    /// </summary>
    public void DecideBestScoreForMatch(List<KOTournamentPlayer> matchPlayers)
    {
        mBestAvgScoreOfPlayerInMatch = 0;
        for (int i = 0; i < matchPlayers.Count; i++)
        {
            if (!matchPlayers[i].IsBot && mBestAvgScoreOfPlayerInMatch < matchPlayers[i].AvgScore)
            {
                mBestAvgScoreOfPlayerInMatch = matchPlayers[i].AvgScore;
            }
        }
        // The stage comes from the "SI" room property, defaulting to Street.
        Stage avgScorerage = Stage.Street;
        if (PhotonNetwork.room.CustomProperties.ContainsKey("SI"))
        {
            avgScorerage = (Stage)PhotonNetwork.room.CustomProperties["SI"];
        }
        int minAvgScore = MultiplayerBotManager.pInstance.GetMinimumAvgScore(avgScorerage);
        if (mBestAvgScoreOfPlayerInMatch < minAvgScore)
        {
            mBestAvgScoreOfPlayerInMatch = minAvgScore;
        }
    }

    /// <summary>
    /// Sets how many kicks GetKickStatusData forces to succeed. It is the best human
    /// AvgSuccessfulShots plus a win-percent bonus, floored at the stage minimum.
    /// </summary>
    public void DecideToalSuccessfulShots(List<KOTournamentPlayer> matchPlayers)
    {
        mBestAverageSuccessfulShots = 0;
        Stage totalShotsStage = Stage.Street;
        if (PhotonNetwork.room.CustomProperties.ContainsKey("SI"))
        {
            totalShotsStage = (Stage)PhotonNetwork.room.CustomProperties["SI"];
        }
        int minTotalShots = MultiplayerBotManager.pInstance.GetMinimumAverageScoringShots(totalShotsStage);
        for (int i = 0; i < matchPlayers.Count; i++)
        {
            if (!matchPlayers[i].IsBot && mBestAverageSuccessfulShots < matchPlayers[i].AvgSuccessfulShots)
            {
                mBestAverageSuccessfulShots = matchPlayers[i].AvgSuccessfulShots;
                // The bonus is added only when a player sets a new best, and it uses that player's
                // win percent.
                mBestAverageSuccessfulShots += MultiplayerBotManager.pInstance.GetScoringDataForWinPercent(totalShotsStage, matchPlayers[i].AverageWinPercent);
            }
        }
        if (mBestAverageSuccessfulShots < minTotalShots)
        {
            mBestAverageSuccessfulShots = minTotalShots;
        }
    }

    /// <summary>
    /// The first mBestAverageSuccessfulShots entries are 1, the rest are coin flips, and the array
    /// is then shuffled. For example, length 5 with 3 forced gives three 1s plus two random values
    /// in random order.
    /// </summary>
    public int[] GetKickStatusData(int shotsLength)
    {
        int[] temporaryData = new int[shotsLength];
        for (int i = 0; i < temporaryData.Length; i++)
        {
            if (i < mBestAverageSuccessfulShots)
            {
                temporaryData[i] = 1;
                continue;
            }
            int[] array = temporaryData;
            int i2 = i;
            // Random.value of 0.5 or more counts as a success, so each slot beyond the forced ones
            // has an even chance.
            array[i2] = ((UnityEngine.Random.value >= 0.5f) ? 1 : 0);
        }
        Utilities.ShuffleArray<int>(temporaryData);
        return temporaryData;
    }

    /// <summary>
    /// Waits a random gap, then, if gameplay hasn't started, loads cutscene emojis and a random
    /// message cap and starts the chat loop.
    /// </summary>
    private IEnumerator StartCutsceneChat()
    {
        FloatRange range = MultiplayerBotManager.pInstance.GetEmojisTimesGap();
        yield return new WaitForSeconds(UnityEngine.Random.Range(range._Min, range._Max));
        mChatMessagesTriggered = 0;
        if (pStatus < Player.Status.EnteringGamePlay)
        {
            MultiplayerBotEmojiData botEmojis = MultiplayerBotManager.pInstance.GetEmojiItemsFor(MultiplayerBotEmojiLoc.CutScene);
            if (botEmojis != null)
            {
                EmojiItem[] _aEmojis = botEmojis._Emojis;
                mMaxChatMessagesAllowed = UnityEngine.Random.Range(botEmojis._MaxEmojisAllowed._Min, botEmojis._MaxEmojisAllowed._Max);
                if (_aEmojis == null)
                {
                    _Emojis = new List<EmojiItem>();
                }
                else
                {
                    _Emojis = new List<EmojiItem>(_aEmojis);
                }
                // Started by name so that StopChatMessages can stop it with StopCoroutine(string).
                StartCoroutine("TriggerChatMessages");
            }
        }
    }

    /// <summary>
    /// Resets the message count and starts post-match chat using the win or loss emoji set.
    /// </summary>
    public void EnableChat(bool won)
    {
        mChatMessagesTriggered = 0;
        StartCoroutine(StartPostMatchChat(won));
    }

    private IEnumerator StartPostMatchChat(bool won)
    {
        // Chat is re-enabled before the wait; a StopChatMessages call during the wait sets it
        // false again and keeps the loop from starting.
        mCanChat = true;
        FloatRange range = MultiplayerBotManager.pInstance.GetEmojisTimesGap();
        yield return new WaitForSeconds(UnityEngine.Random.Range(range._Min, range._Max));
        MultiplayerBotEmojiData botEmojis = MultiplayerBotManager.pInstance.GetEmojiItemsFor(won ? MultiplayerBotEmojiLoc.PostMatchBotWon : MultiplayerBotEmojiLoc.PostMatchBotLost);
        if (botEmojis != null)
        {
            EmojiItem[] _aEmojis = botEmojis._Emojis;
            mMaxChatMessagesAllowed = UnityEngine.Random.Range(botEmojis._MaxEmojisAllowed._Min, botEmojis._MaxEmojisAllowed._Max);
            if (_aEmojis == null)
            {
                _Emojis = new List<EmojiItem>();
            }
            else
            {
                _Emojis = new List<EmojiItem>(_aEmojis);
            }
            if (mCanChat)
            {
                StartCoroutine("TriggerChatMessages");
            }
        }
    }

    /// <summary>
    /// Sends random emojis from _Emojis with a random gap between them. It stops when the list is
    /// empty, the cap is reached, chat is disabled, or the app status leaves None.
    /// </summary>
    private IEnumerator TriggerChatMessages()
    {
        while (pAppStatus == AppStatus.None && _Emojis != null && _Emojis.Count > 0 && mChatMessagesTriggered < mMaxChatMessagesAllowed && mCanChat)
        {
            int randomChatId = UnityEngine.Random.Range(0, _Emojis.Count);
            SendChatMessage(_Emojis[randomChatId]._ID);
            // Each emoji is removed once sent, so no emoji repeats within a burst.
            _Emojis.RemoveAt(randomChatId);
            mChatMessagesTriggered++;
            FloatRange range = MultiplayerBotManager.pInstance.GetEmojisTimesGap();
            yield return new WaitForSeconds(UnityEngine.Random.Range(range._Min, range._Max));
        }
    }

    /// <summary>
    /// Stops the running loop and leaves every loop condition false, so a chat coroutine still
    /// waiting cannot send more.
    /// </summary>
    public void StopChatMessages()
    {
        mMaxChatMessagesAllowed = -1;
        _Emojis = new List<EmojiItem>();
        StopCoroutine("TriggerChatMessages");
        mCanChat = false;
    }

    /// <summary>
    /// Removes the static Goal.OnGoal handler so a destroyed bot no longer receives goal events.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        Goal.OnGoal -= Goal_OnGoal;
    }
}
