/*
 * Turns gameplay events into achievement progress sent to the server through AchievementProgress.
 * pInstance builds the single manager on first use, and Init subscribes its handlers to match,
 * goal, bag, purchase, rematch, power-up and customisation events. Each handler builds an
 * AchievementType-to-value dictionary for UpdateAchievementProgress, which does nothing while the
 * catalog has no achievements. Corner-goal and bag counts are restored by OnGetPlayerData and
 * saved after each increment, while missed-shot, rematch and win-streak state lives only in memory
 * between matches. The static config and completion methods turn the catalog and the player's
 * progress into arrays for the achievements UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BRADADEX.WebService;
using System.Xml.Serialization;
using TalmeVia.GamePlay.TurnBased;
using TalmeVia.UI.BallLoadOuts;
using SelneRa;
using SelneRa.UI.Locker.Customisation;

namespace SelneRa.Gameplay.Achievements
{
    public class CGAchievementManager
    {

        /// <summary>
        /// Called with true when the panel is created and with false when it hides. If nothing
        /// listens when the panel loads, the hide handler is never attached.
        /// </summary>
        public Action<bool> OnShowingAchievementsUi;

        public UiAchievements _UiAchievements;

        public const string AchivementPrefix = "Achievement_";

        public int _OneVsOneWinStreak = 0;
        public int _PerfectShieldsStreak = 0;

        private static CGAchievementManager mInstance = null;
        public static bool _IsRandomPlayer = false;
        /// <summary>
        /// Running totals restored by OnGetPlayerData. OnBagOpen and OnGoal increment them, send
        /// the new total and save it under the matching key below.
        /// </summary>
        public int _NumberOfCornerGoals = 0;
        public int _NumberOfBagsOpened = 0;

        private const string mNumberOfCornerGoals = "NumberOfCornerGoals";
        private const string mNumberOfBagsOpened = "NumberOfBagsOpened";

        /// <summary>
        /// Cleared by OnMatchStart and set by a local time-out or by a miss on the local player's
        /// turn. OnPostMatchUIShown reads it to decide the no-miss win.
        /// </summary>
        private bool mIsShotMissed = false;
        /// <summary>
        /// Set by a KO-tournament rematch and cleared when a match starts from the main screen.
        /// </summary>
        private bool mIsRematch = false;

        /// <summary>
        /// Counts the local player's consecutive wins and resets to 0 on a loss. mIsLastMatchWon
        /// stays null until the first result arrives.
        /// </summary>
        private int mConstantWin = 0;
        private bool? mIsLastMatchWon = null;

        private static Action<bool> mAchievementsUiCallback;


        /// <summary>
        /// Read from the configuration catalog on each access, so it is null until the catalog
        /// holds achievements.
        /// </summary>
        public static Dictionary<AchievementType, Achievement> mAchievements { get { return GSConfiguration.mCatalog.achievements; } }

        public List<string> _UsedBoosters = new List<string>();
        public List<string> _FriendsLostTo = new List<string>();
        public List<string> _StagesExplored = new List<string>();
        public List<string> _PlayersWonAgainst = new List<string>();
        /// <summary>
        /// Maps each league name, as given by the Leagues enum, to the achievement that
        /// OnMainScreenLoaded advances for it.
        /// </summary>
        Dictionary<string, AchievementType> mLeagueAchievement = new Dictionary<string, AchievementType>()
        {
            { UIAllLeaguesPopup.Leagues.Novice.ToString(), AchievementType.LookingGood },
            { UIAllLeaguesPopup.Leagues.Rookie.ToString(), AchievementType.TheHighPointers },
            { UIAllLeaguesPopup.Leagues.Intermediate.ToString(), AchievementType.Domination },
            { UIAllLeaguesPopup.Leagues.Advanced.ToString(), AchievementType.BestServedCold },
            { UIAllLeaguesPopup.Leagues.Expert.ToString(), AchievementType.StartingTheJourney },
            { UIAllLeaguesPopup.Leagues.Pro.ToString(), AchievementType.ClimbingUp },
            { UIAllLeaguesPopup.Leagues.AllStar.ToString(), AchievementType.GoingSteady },
            { UIAllLeaguesPopup.Leagues.Champion.ToString(), AchievementType.SeasonedPlayer },
            { UIAllLeaguesPopup.Leagues.Legend.ToString(), AchievementType.LeavingTheRest },
        };

        public CGAchievementManager()
        {
        }

        /// <summary>
        /// The first read calls Init. Calling Init directly later makes a new instance and
        /// subscribes that one's handlers as well.
        /// </summary>
        public static CGAchievementManager pInstance
        {
            get
            {
                if (mInstance == null)
                    Init();
                return mInstance;
            }
        }

        public static void Init()
        {
            mInstance = new CGAchievementManager();
            mInstance.SubscribeEvents();
        }

        /// <summary>
        /// A missing key leaves the count unchanged. Convert.ToInt32 also takes boxed long or
        /// double values and numeric strings.
        /// </summary>
        public void OnGetPlayerData(Dictionary<string, object> inDict)
        {
            if (inDict.ContainsKey(mNumberOfCornerGoals))
            {
                _NumberOfCornerGoals = Convert.ToInt32(inDict[mNumberOfCornerGoals]);
            }
            if (inDict.ContainsKey(mNumberOfBagsOpened))
            {
                _NumberOfBagsOpened = Convert.ToInt32(inDict[mNumberOfBagsOpened]);
            }
        }

        /// <summary>
        /// Finds the enum league whose name equals the player's leaderboard and sends 1 for its
        /// mapped achievement. This only happens when progress exists and the last tier is not yet
        /// unlocked. For example, with three tiers the last index is 2, so an unlocked index of 0
        /// or 1 sends progress and 2 stops it.
        /// </summary>
        public void OnMainScreenLoaded()
        {
            string leaderboard = UserData.GetPlayerLeaderboard();
            UIAllLeaguesPopup.Leagues[] teams = (UIAllLeaguesPopup.Leagues[])Enum.GetValues(typeof(UIAllLeaguesPopup.Leagues));

            if (!String.IsNullOrEmpty(leaderboard))
            {
                for (int index = 0; index < teams.Length; index++)
                {
                    if(leaderboard == teams[index].ToString())
                    {
                        if (!mLeagueAchievement.ContainsKey(leaderboard))
                        {
                            // An unmapped league ends the whole method, not just this iteration.
                            return;
                        }

                        Achievement achievementData = mAchievements[mLeagueAchievement[leaderboard]];

                        if(UserData.pPlayer.achievementProgress != null)
                        {
                            if (UserData.pPlayer.achievementProgress.ContainsKey(mLeagueAchievement[leaderboard].ToString()))
                            {
                                if (UserData.pPlayer.achievementProgress[mLeagueAchievement[leaderboard].ToString()].tierIndexUnlocked != achievementData.tiers.Count - 1)
                                {
                                    UpdateAchievementProgress(new Dictionary<AchievementType, int>()
                                    {
                                        { mLeagueAchievement[leaderboard], 1 }
                                    });
                                }
                            }
                        }                        
                    }
                }
            }
        }

        private void SetPlayerData (Dictionary<string, object> inDict)
        {
            GSUserData.SavePlayerData(inDict);
        }

        /// <summary>
        /// Both purchase events end in OnRewardAdded. The card event is wired directly, and the
        /// popup event goes through OnDeaLPurchased, which drops its arguments.
        /// </summary>
        private void SubscribeEvents()
        {
            // subscribe to post match results
            TurnbasedMatchManager.OnMachResultRecieved += OnPostMatchResult;

            // subscribe to add reward in rewards page
            UserData.pInstance.OnRewardAdded += OnRewardAdded;

            // subscribe to missed shot
            TurnbasedPunListener.OnMatchStart += OnMatchStart;
            TurnbasedPunListener.OnTimesUp += OnTimesUp;
            Goal.OnMiss += OnGoalMissed;

            // subscribe to open bag event
            UiBagOpen.OnBagOpen += OnBagOpen;

            // subscribe to goal event
            Goal.OnGoal += OnGoal;

            // subscribe to deal purchased event
            UICard.OnDealPurchased += OnRewardAdded;
            UIBallDetailPopup.OnDealPurchasedFromPopup += OnDeaLPurchased;

            // subscribe to post match result ui show up
            UiOneVsOnePostMatch.OnUiShownCallback += OnPostMatchUIShown;

            // subscribe to kind of rematch
            KOTournamentManager.OnRematchStarted += OnRematchStarted;
            MainScreen.OnMatchStarted += OnMatchStarted;

            // subscribe to power up activated
            UIBallLoadOuts.OnPowerUpActivated += OnPowerUpActivated;

            // subscribe to customization event
            ItemSlot.OnCustomization += OnCustomization;
        }

        // when bag is opened
        private void OnBagOpen ()
        {
            _NumberOfBagsOpened++;

            UpdateAchievementProgress(new Dictionary<AchievementType, int>() { { AchievementType.SurpriseLoot, _NumberOfBagsOpened } });

            Dictionary<string, object> inDict = new Dictionary<string, object>();
            inDict.Add(mNumberOfBagsOpened, _NumberOfBagsOpened);
            SetPlayerData(inDict);
        }

        // when goal is shot
        private void OnGoal(Rigidbody obj)
        {
            bool isCornerShot = true;

            if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer ||
                StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting)
            {
                if (!PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn)
                    isCornerShot = false;
            }

            if (isCornerShot)
            {
                // Starts at -1 so any real point value replaces it. For example, points {1, 2, 5}
                // give 5, and only a shot worth 5 counts.
                int highestReward = -1;

                for (int i = 0; i < ScoringSystem.pScoreSetup._ScorePoints.Length; i++)
                {
                    if (ScoringSystem.pScoreSetup._ScorePoints[i]._Points > highestReward)
                    {
                        highestReward = ScoringSystem.pScoreSetup._ScorePoints[i]._Points;
                    }
                }

                if (StageManager.matchStateData.GetLastShotScore() == highestReward)
                {
                    _NumberOfCornerGoals++;

                    UpdateAchievementProgress(new Dictionary<AchievementType, int>() { { AchievementType.CornerShots, _NumberOfCornerGoals } });

                    Dictionary<string, object> inDict = new Dictionary<string, object>();
                    inDict.Add(mNumberOfCornerGoals, _NumberOfCornerGoals);
                    SetPlayerData(inDict);
                }
            }
        }

        // when player is customized
        private void OnCustomization()
        {
            UpdateAchievementProgress(new Dictionary<AchievementType, int>() { { AchievementType.NewOutfit, 1 } });
        }

        // when power up is activated
        private void OnPowerUpActivated ()
        {
            UpdateAchievementProgress(new Dictionary<AchievementType, int>() { { AchievementType.WhoaWhatWasThat, 1 } });
        }

        // when post match data is recieved from back end
        private void OnPostMatchResult(Rewards inRewards, bool isLocalPlayerWon)
        {
            Dictionary<AchievementType, int> achievements = new Dictionary<AchievementType, int>();

            if (UserData.pPlayer.totalMatchesWon == 1)
            {
                achievements.Add(AchievementType.FirstVictory, 1);
            }
            if (UserData.pPlayer.totalMatches > 0)
            {
                achievements.Add(AchievementType.BringItOn, UserData.pPlayer.totalMatches);
            }
            if (UserData.pPlayer.totalMatchesWon > 0)
            {
                achievements.Add(AchievementType.MakingItAHabit, UserData.pPlayer.totalMatchesWon);
            }
            if (UserData.pPlayer.totalMedalsEarned > 0)
            {
                achievements.Add(AchievementType.KeepEmComing, UserData.pPlayer.totalMedalsEarned);
            }
            if (UserData.pPlayer.totalGoals > 0)
            {
                achievements.Add(AchievementType.GoldenBoot, UserData.pPlayer.totalGoals);
            }

            // For example, a win followed by a rematch win gives mConstantWin 2 and Dominate. A
            // third straight win gives StillFriendsRight, but only at exactly 3.
            if(isLocalPlayerWon)
            {
                mConstantWin++;
            }
            else
            {
                mConstantWin = 0;
            }

            if(mConstantWin == 2 && mIsRematch)
            {
                achievements.Add(AchievementType.Dominate, 1);
            }

            // Reads the previous result before it is overwritten below, so Unstoppable is granted
            // for any rematch that follows a loss, whatever this match's result.
            if (mIsLastMatchWon != null && !mIsLastMatchWon.Value && mIsRematch)
            {
                achievements.Add(AchievementType.Unstoppable, 1);
            }

            mIsLastMatchWon = isLocalPlayerWon;

            if(mConstantWin == 3)
            {
                achievements.Add(AchievementType.StillFriendsRight, 1);
            }

            if (achievements.Keys.Count > 0)
            {
                UpdateAchievementProgress(achievements);
            }
        }

        /// <summary>
        /// Sends the number of unlocked balls and the number of inventory items that are not of
        /// type Avatar, Body, Ball, Audibles or SkinType.
        /// </summary>
        private void OnRewardAdded()
        {
            Dictionary<AchievementType, int> achievements = new Dictionary<AchievementType, int>();

            if (UserData.pPlayer.totalBallsUnlocked > 0)
            {
                achievements.Add(AchievementType.GottaOwnEmAll, UserData.pPlayer.totalBallsUnlocked);
            }

            int items = 0;
            foreach (var item in UserData.pPlayer.inventory)
            {
                if (item.Value.itemType != "Avatar" && item.Value.itemType != "Body" && (item.Value.itemType != "Ball" && item.Value.itemType != "Audibles" && item.Value.itemType != "SkinType"))
                {
                    items++;
                }
            }

            if (items > 0)
            {
                achievements.Add(AchievementType.GottoLookGood, items);
            }

            if (achievements.Keys.Count > 0)
            {
                UpdateAchievementProgress(achievements);
            }
        }

        private void OnDeaLPurchased(string arg1, int arg2)
        {
            OnRewardAdded();
        }

        // when post match result ui shows up
        private void OnPostMatchUIShown()
        {
            Dictionary<AchievementType, int> achievements = new Dictionary<AchievementType, int>();

            if (!mIsShotMissed && GuiSingleton<UiOneVsOnePostMatch>.Instance.pIsLocalPlayerWon)
            {
                achievements.Add(AchievementType.GenericAchievementIcon, 1);
            }

            if (achievements.Keys.Count > 0)
            {
                UpdateAchievementProgress(achievements);
            }
        }

        // when match is ready to players
        private void OnMatchStart()
        {
            mIsShotMissed = false;
        }

        // when chaching the time out event from punListner
        private void OnTimesUp(bool isLocalPlayer)
        {
            if (isLocalPlayer)
            {
                mIsShotMissed = true;
            }
        }

        // when goal is missed
        private void OnGoalMissed()
        {
            // Custom matches and matches without a KOTournamentPlayer as local player are ignored.
            // The local player is looked up twice.
            if (StageManager.CurrentMatchType != MatchData.Type.Custom &&
                PlayerManager.GetLocalPlayer<KOTournamentPlayer>() != null)
            {
                if (PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn)
                {
                    mIsShotMissed = true;
                }
            }
        }

        // when we are in rematch mode
        private void OnRematchStarted()
        {
            mIsRematch = true;
        }

        // when mode is started
        private void OnMatchStarted()
        {
            mIsRematch = false;
        }

        /// <summary>
        /// Does nothing while the catalog has no achievements. The result callback ignores both
        /// outcomes.
        /// </summary>
        public static void UpdateAchievementProgress(Dictionary<AchievementType, int> achievementsDictionary)
        {
            if (mAchievements == null)
            {
                return;
            }

            AchievementProgress.UpdateMultipleProgress(achievementsDictionary, OnAchievementProgressUpdated);
        }

        private static void OnAchievementProgressUpdated(bool sucess)
        {
            if (!sucess)
                return;
        }

        #region Standard telnora construct here.

        public static CGAchievementConfig[] pAchievements = null;

        public void HandleOnAchievementClick(UIPlayerProfile profile)
        {
            // The cursor is shown here and hidden in OnAchievementLoaded for every event, so a
            // load error also clears it.
            UiLoadingCursor.Show(true);
            ResourceManager.Load("achievement/Panel-Achievements", OnAchievementLoaded, ResourceManager.ResourceType.Object, profile, true);
        }

        private void OnAchievementLoaded(ResourceEvent inEvent, string inUrl, object inObj, object inData)
        {
            UiLoadingCursor.Show(false);
            if (inEvent == ResourceEvent.COMPLETE)
            {
                GameObject GO = ((GameObject)inObj);
                // The panel is parented to the GUI root and given the profile passed as user data.
                _UiAchievements = Utilities.Instantiate<UiAchievements>(GO, "Panel-Achievements", Singleton<GuiManager>.Instance._Root.transform);
                _UiAchievements._PlayerProfile = (UIPlayerProfile)inData;

                if (OnShowingAchievementsUi != null)
                {
                    OnShowingAchievementsUi(true);
                    // Subscribed only when someone listens, and HandleAchievementsHidden removes
                    // it again, so reopening the panel does not stack handlers.
                    _UiAchievements.OnHide += HandleAchievementsHidden;
                }
            }
            else if (inEvent == ResourceEvent.ERROR)
            {
            }
        }

        private void HandleAchievementsHidden()
        {
            if (OnShowingAchievementsUi != null)
            {
                OnShowingAchievementsUi(false);
                _UiAchievements.OnHide -= HandleAchievementsHidden;
            }
        }

        private void OnMatchResultRecieved(Rewards reward, bool isWin)
        {
        }

        private void OnGachaReward()
        {
        }

        private void OnGachaOpened()
        {
        }

        /// <summary>
        /// Builds pAchievements again from the configuration's achievements: one entry per
        /// achievement, its id the AchievementType value and its counts the tiers' triggers.
        /// </summary>
        public static void OnAchievementConfigLoaded()
        {
            // With no catalog, pAchievements keeps its previous value. An achievement without
            // tiers gets an empty count, and triggers of 5, 10 and 25 give count [5, 10, 25].
            if (mAchievements == null)
            {
                return;
            }

            List<CGAchievementConfig> configs = new List<CGAchievementConfig>();
            foreach (KeyValuePair<AchievementType, Achievement> pair in mAchievements)
            {
                CGAchievementConfig config = new CGAchievementConfig();
                config.id = (int)pair.Key;
                config.count = pair.Value.tiers != null ? pair.Value.tiers.ConvertAll(t => t.triggerValue).ToArray() : new int[0];
                configs.Add(config);
            }
            pAchievements = configs.ToArray();
        }

        public static void GetAchievementsList()
        {
        }

        private static void OnAchievementConfigLoaded(WebServiceEvent inEvent, string inData, object inUserData)
        {
        }

        /// <summary>
        /// Reads the progress from the server, then hands over one entry per tier the player has
        /// reached (index 1 for the first); null when the server gave no progress.
        /// </summary>
        public static void GetCompletedAchievements(System.Action<CGAchievementData[]> OnCompletedAchListReady)
        {
            // With tiers at 5, 10 and 25 and a player value of 12, entries with index 1 and 2 are
            // produced. The loop stops at the first tier not reached, so tiers are read as
            // ascending. A null callback means nothing is sent.
            AchievementProgress.GetAchievementProgress((success) =>
            {
                if (OnCompletedAchListReady == null)
                {
                    return;
                }
                if (!success || mAchievements == null || UserData.pPlayer.achievementProgress == null)
                {
                    OnCompletedAchListReady(null);
                    return;
                }

                List<CGAchievementData> completed = new List<CGAchievementData>();
                foreach (KeyValuePair<AchievementType, Achievement> pair in mAchievements)
                {
                    AchievementProgress progress;
                    if (pair.Value.tiers == null || !UserData.pPlayer.achievementProgress.TryGetValue(pair.Key.ToString(), out progress))
                    {
                        continue;
                    }
                    for (int i = 0; i < pair.Value.tiers.Count && progress.playerValue >= pair.Value.tiers[i].triggerValue; i++)
                    {
                        CGAchievementData data = new CGAchievementData();
                        data.id = (int)pair.Key;
                        data.index = i + 1;
                        // A tier's single reward is wrapped in a one-element array.
                        data.rewards = pair.Value.tiers[i].rewards != null ? new Rewards[] { pair.Value.tiers[i].rewards } : null;
                        completed.Add(data);
                    }
                }
                OnCompletedAchListReady(completed.ToArray());
            });
        }

        /// <summary>
        /// Returns null before OnAchievementConfigLoaded has filled pAchievements, and also when no
        /// config has the id.
        /// </summary>
        public static CGAchievementConfig GetAchievementConfig(int id)
        {
            if (pAchievements == null)
            {
                return null;
            }
            return Array.Find(pAchievements, p => p.id == id);
        }

        static void OnCompletedAchievementsListLoaded(WebServiceEvent inEvent, string inData, object inUserData)
        {
        }

        public static void GetRunningAchievements(System.Action<CGAchievementProgress[]> OnProgressiveAchListReady)
        {
        }

        /// <summary>
        /// Adds value to the achievement's progress on the server.
        /// </summary>
        public static void SetAchievement(AchievementType achievementType, int value = 1)
        {
            UpdateAchievementProgress(new Dictionary<AchievementType, int>() { { achievementType, value } });
        }

        public static void SetAchievementClaimed(int achievementType)
        {
        }

        /// <summary>
        /// Takes a streak achievement's progress back to 0; the server adds what it is sent, so
        /// the current value is sent negated.
        /// </summary>
        public static void ClearAchievement(int achievementId)
        {
            // Works from the locally cached progress. For example, a value of 7 sends -7; a
            // missing entry or a value of 0 or less sends nothing.
            AchievementType type = (AchievementType)achievementId;
            AchievementProgress progress;
            if (UserData.pPlayer.achievementProgress != null &&
                UserData.pPlayer.achievementProgress.TryGetValue(type.ToString(), out progress) && progress.playerValue > 0)
            {
                SetAchievement(type, -progress.playerValue);
            }
        }

        /// <summary>
        /// The trigger of the achievement's last tier; 0 when the configuration does not hold it.
        /// </summary>
        public static int GetMaxCountFor(int id)
        {
            // For example, tiers with triggers 5, 10 and 25 give 25.
            int count = 0;
            Achievement achievement;
            if (mAchievements != null && mAchievements.TryGetValue((AchievementType)id, out achievement) &&
                achievement.tiers != null && achievement.tiers.Count > 0)
            {
                count = achievement.tiers[achievement.tiers.Count - 1].triggerValue;
            }
            return count;
        }

        /// <summary>
        /// A reached tier is complete once its reward is claimed, that is once the server's
        /// unlocked tier index has come up to it.
        /// </summary>
        public bool IsComplete(CGAchievementData achievement)
        {
            // For example, the second tier (index 2) is complete once tierIndexUnlocked is 1 or
            // more.
            AchievementProgress progress;
            return UserData.pPlayer.achievementProgress != null &&
                UserData.pPlayer.achievementProgress.TryGetValue(((AchievementType)achievement.id).ToString(), out progress) &&
                progress.tierIndexUnlocked >= achievement.index - 1;
        }

        #region REMOTECONFIG
        static void OnAchievementSet(WebServiceEvent inEvent, string inData, object inUserData)
        {
          
        }
        #endregion

        void PrepareMaxThresholdDictionary()
        {
        }
        #endregion


        #region REMOTECONFIG
        void OnBoosterGet(WebServiceEvent inEvent, string inData, object inUserData)
        {
        }

        void OnFriendsLostToGet(WebServiceEvent inEvent, string inData, object inUserData)
        {
        }
        void OnStagesExplored(WebServiceEvent inEvent, string inData, object inUserData)
		{
        }
        void OnPlayersWonAgainst(WebServiceEvent inEvent, string inData, object inUserData)
		{
        }

        void OnOneVsOneWinStreak(WebServiceEvent inEvent, string inData, object inUserData)
        {
        }

        void OnPerfectShieldStreak(WebServiceEvent inEvent, string inData, object inUserData)
		{
        }
        #endregion
        #region Setters
        /// <summary>
        /// The Setters keep their record in PlayerPrefs under AchivementPrefix and the record's
        /// name, as the streak counters are kept.
        /// </summary>
        private void SaveRecord(string inName, List<string> inRecord)
        {
            // The list is stored comma-joined, so ["a", "b"] becomes "a,b". PlayerPrefs.Save
            // writes it out immediately.
            PlayerPrefs.SetString(AchivementPrefix + inName, string.Join(",", inRecord.ToArray()));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Each booster used for the first time counts one toward using them all.
        /// </summary>
        public void SetAcquiredBooster(PowerupType type)
		{
			// Boosters are recorded by their PowerupType name, and a repeat adds nothing and sends
			// nothing.
			if (_UsedBoosters.Contains(type.ToString()))
			{
				return;
			}
			_UsedBoosters.Add(type.ToString());
			SaveRecord("UsedBoosters", _UsedBoosters);
			SetAchievement(AchievementType.UseAllBoosters, 1);
		}

		/// <summary>
		/// Records each buddy once and saves the list; no achievement progress is sent.
		/// </summary>
		public void SetFriendLostTo(string buddyCode)
		{
			if (_FriendsLostTo.Contains(buddyCode))
			{
				return;
			}
			_FriendsLostTo.Add(buddyCode);
			SaveRecord("FriendsLostTo", _FriendsLostTo);
		}

		/// <summary>
		/// Each stage played for the first time counts one toward the explorer achievement.
		/// </summary>
		public void SetExplorerAchievement(string arena)
		{
			if (_StagesExplored.Contains(arena))
			{
				return;
			}
			_StagesExplored.Add(arena);
			SaveRecord("StagesExplored", _StagesExplored);
			SetAchievement(AchievementType.Explorer, 1);
        }

		/// <summary>
		/// Keeps the players won against: a win adds the buddy, a loss to the buddy removes them.
		/// </summary>
		public void SetDominationAchievement(string buddyCode, bool add)
		{
			// Returns when there is nothing to change: adding a buddy already listed, or removing
			// one not listed. Only an actual change is saved.
			if (add == _PlayersWonAgainst.Contains(buddyCode))
			{
				return;
			}
			if (add)
			{
				_PlayersWonAgainst.Add(buddyCode);
			}
			else
			{
				_PlayersWonAgainst.Remove(buddyCode);
			}
			SaveRecord("PlayersWonAgainst", _PlayersWonAgainst);
		}

		public void SetLeagueAchievements(int index)
		{
		}
        #endregion

        #region Booster Functions

        private void InitAcquiredBoosters()
		{
        }
        private void InitFriendsLostTo()
		{
		}
        #endregion

        private void OnSettingLoadEvent(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
        {
        }
    }

    /// <summary>
    /// XmlElement names set the tags when this is read from or written to XML.
    /// </summary>
    public class CGAchievementInfo
    {
        [XmlElement("AchievementType")]
        public AchievementType _Type;

        [XmlElement("AchievementID")]
        public int _ID;

        public CGAchievementInfo()
        {
        }
    }

    /// <summary>
    /// AchievementsData is the root tag, and each entry is an AchievementInfo element.
    /// </summary>
    [XmlRoot("AchievementsData")]
    public class CGAchievementsData
    {
        [XmlElement("AchievementInfo")]
        public List<CGAchievementInfo> _Achievements = new List<CGAchievementInfo>();

        public CGAchievementsData()
        {
        }
    }
}
