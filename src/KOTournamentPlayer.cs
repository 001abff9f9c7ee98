/*
 * Represents one player in a knockout tournament match and keeps nearly all per-match and lifetime
 * stats as keyed player properties through GetProperty and SetProperty. Play runs through
 * OnShotEnd, which updates score, multiplier, combo and a per-shot hit sequence. Property changes
 * then reach OnPropertiesUpdated, which raises OnShotCompleted, OnNewBallSelect and
 * OnChatMessageReceived. For the local player, Init fills in avatar appearance, picture and
 * favourite ball from user data, and Reset clears the per-match counters. Chat messages go out as
 * a property and are counted locally as emoji usage.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa.Gameplay;
using SelneRa.Gameplay.KOTournament;
using SelneRa.Networking;

public class KOTournamentPlayer : CGKOTournamentPlayer {
	public const string GMNPY_PROPKEY_NewBall = "new_ball_equipped";

	public const string SelectedBallLevel = "SelectedBallLevel";

	public const string CustomisedAvatarKey = "CusAv";

	private const string CurrentShotScoreKey = "CSS";
	private const string MedalKey = "MK";
	private const string TotalMedalsEarnedKey = "TMEK";
	private const string TotalMatchesPlayedKey = "TMPK";
	private const string TotalMatchesWonKey = "TMWK";
	private const string MaxTierReachedKey = "MTRK";
	private const string CurrentTierKey = "CTK";
	private const string TotalLifeTimeShotsKey = "TLTSK";
	private const string TotalLifeTimeGoalsKey = "TLTGK";
	private const string TotalGoalsBlockedKey = "TGBK";
	private const string TotalBallsUnlockedKey = "TBUK";
	private const string LevelKey = "LK";
	private const string AvgScoreKey = "ASK";
	private const string AvgSuccessfulShotsKey = "ASSK";
	private const string AvgWinPercent = "AWP";
	private const string GoalsScoredKey = "GLSR";
	private const string TotalShotsKey = "PLTSK";
	private const string GoalsBlockedKey = "GBK";
	private const string MaxComboKey = "PLMC";
	private const string ViewIdsAssignedKey = "VIAK";
	private const string ScoringSequenceKey = "SSeqKey";
	private const string TotalAbilitiesUsedKey = "TAUK";
	private const string FavoriteBallKey = "FavoriteBall";
	private const string FavoriteBallLevelKey = "FavoriteBallLevel";
	private const string JERSEY_COLOR_KEY = "jersey_color_key";
	private const string JERSEY_NUMBER_KEY = "jersey_number_key";

	/// <summary>
	/// A value of -1, set by ResetCurrentShotScore, marks that no shot has finished since the last
	/// reset, and OnPropertiesUpdated raises OnShotCompleted only for values of 0 or more.
	/// </summary>
	protected int CurrentShotScore { get { return GetProperty<int>(CurrentShotScoreKey); } set { SetProperty(CurrentShotScoreKey, value); } }

	public System.Action<KOTournamentPlayer, int> OnShotCompleted;
	public System.Action<KOTournamentPlayer> OnNewBallSelect;

	protected const string CurrentMultiplierKey = "CMS";
	protected const string MultiplierProgressKey = "MPK";
	protected int CurrentMultiplier { get { return GetProperty<int>(CurrentMultiplierKey); } set { SetProperty(CurrentMultiplierKey, value); } }
	protected float MultiplierProgressValue { get { return GetProperty<float>(MultiplierProgressKey); } set { SetProperty(MultiplierProgressKey, value); } }

	public int GoalsScored { get { return GetProperty<int>(GoalsScoredKey, 0); } set { SetProperty(GoalsScoredKey, value); } }
	/// <summary>
	/// Derived rather than stored, so it can't drift from its two sources: 7 shots with 4 goals
	/// gives 3 misses.
	/// </summary>
	public int Misses { get { return TotalShots - GoalsScored; } }
	public int TotalShots { get { return GetProperty<int>(TotalShotsKey, 0); } set { SetProperty(TotalShotsKey, value); } }
	public int GoalsBlocked { get { return GetProperty<int>(GoalsBlockedKey, 0); } set { SetProperty(GoalsBlockedKey, value); } }
	public int MaxCombo { get { return GetProperty<int>(MaxComboKey); } set { SetProperty(MaxComboKey, value); } }
	public int Level { get { return GetProperty<int>(LevelKey); } set { SetProperty(LevelKey, value); } }
	public int CurrentMedal { get { return GetProperty<int>(MedalKey); } set { SetProperty(MedalKey, value); } }
	public int TotalMedalsEarned { get { return GetProperty<int>(TotalMedalsEarnedKey); } set { SetProperty(TotalMedalsEarnedKey, value); } }
	public int AvgScore { get { return GetProperty<int>(AvgScoreKey); } set { SetProperty(AvgScoreKey, value); } }
	public int AvgSuccessfulShots { get { return GetProperty<int>(AvgSuccessfulShotsKey, 0); } set { SetProperty(AvgSuccessfulShotsKey, value); } }
	public float AverageWinPercent { get { return GetProperty<float>(AvgWinPercent, 0.0f); } set { SetProperty(AvgWinPercent, value); } }
	/// <summary>
	/// Stays null until the first OnShotEnd, then holds 20 slots where -1 is an unplayed shot, 1 a
	/// scored shot and 0 a miss.
	/// </summary>
	public int[] ShotScoringSequence { get { return GetProperty<int[]>(ScoringSequenceKey, null); } set { SetProperty(ScoringSequenceKey, value); } }

	// cached medals so that it can be retrieved upon player data removal
	private int mCachedMedals = -1;
	/// <summary>
	/// Starts at -1 until a MedalKey update arrives in OnPropertiesUpdated.
	/// </summary>
	public int CachedMedals { get { return mCachedMedals; } set { mCachedMedals = value; } }

	public int TotalMatches { get { return GetProperty<int>(TotalMatchesPlayedKey); } set { SetProperty(TotalMatchesPlayedKey, value); } }
	public int TotalMatchesWon { get { return GetProperty<int>(TotalMatchesWonKey); } set { SetProperty(TotalMatchesWonKey, value); } }
	public int CurrentTier { get { return GetProperty<int>(CurrentTierKey); } set { SetProperty(CurrentTierKey, value); } }
	public int MaxTier { get { return GetProperty<int>(MaxTierReachedKey); } set { SetProperty(MaxTierReachedKey, value); } }
	public int TotalLifeTimeShots { get { return GetProperty<int>(TotalLifeTimeShotsKey); } set { SetProperty(TotalLifeTimeShotsKey, value); } }
	public int TotalLifeTimeGoals { get { return GetProperty<int>(TotalLifeTimeGoalsKey); } set { SetProperty(TotalLifeTimeGoalsKey, value); } }
	public int TotalGoalsBlocked { get { return GetProperty<int>(TotalGoalsBlockedKey); } set { SetProperty(TotalGoalsBlockedKey, value); } }
	public int TotalBallsUnlocked { get { return GetProperty<int>(TotalBallsUnlockedKey); } set { SetProperty(TotalBallsUnlockedKey, value); } }
	public int TotalAbilitiesUsed { get { return GetProperty<int>(TotalAbilitiesUsedKey); } set { SetProperty(TotalAbilitiesUsedKey, value); } }

	public string FavoriteBall { get { return GetProperty<string>(FavoriteBallKey); } set { SetProperty(FavoriteBallKey, value); } }
	/// <summary>
	/// Falls back to 1 when the property has never been set.
	/// </summary>
	public int FavoriteBallLevel { get { return GetProperty<int>(FavoriteBallLevelKey, 1); } set { SetProperty(FavoriteBallLevelKey, value); } }

	public bool MoveWasMade {
		set;
		get;
	}

	// custom game balls support
	public string pNewEquippedBallID {
		// Picks a fallback ball: the first ball in the customised avatar data, or else the
		// catalogue's default ball. Any exception is swallowed and leaves the fallback empty. The
		// stored new-ball property wins whenever it is set.
		get {
			string lDefaultBall = string.Empty;
			try {
				if (CustomisedAvatarData != null && CustomisedAvatarData._BallId != null) {
					lDefaultBall = CustomisedAvatarData._BallId[0];
				} else {
					lDefaultBall = CatalogueManager.GetDefaultArticleByType(ArticleType.Ball).ID;
				}
			} catch { }

			return GetProperty<string>(GMNPY_PROPKEY_NewBall, lDefaultBall);
		}
	}

	// ------ Emojis Update -----
	public string CurrentChatMessage { get { return GetProperty<string>(ChatMessageKey); } private set { SetProperty(ChatMessageKey, value); } } //current message send by this player
	public System.Action<string> OnChatMessageReceived;                                             //invoked when a chat message is received
	protected const string ChatMessageKey = "CHMSG";                                                //key to mark chat message as dirty
	//-------------------------------

	public bool pIsViewIdsAssigned { get { return GetProperty<bool>(ViewIdsAssignedKey, false); } set { SetProperty(ViewIdsAssignedKey, value); } }

	//--Country Texture--
	protected Texture CountryTexture;

	//--Avatar Picture--
	protected Texture mAvatarPicture;
	public Texture pAvatarPicture {
		get { return mAvatarPicture; }
		set { mAvatarPicture = value; }
	}

	// ------ Picture source tracking, when we try to retrieve a local pic we need to know if
	// we were successful or not from the persistent data folder, to make sure we don't repeatedly hit 
	// a failed operation every time the UI component is instantiated ------
	protected PicSource mPicSource = PicSource.SERVER;
	public PicSource PicSource {
		set { mPicSource = value; }
		get { return mPicSource; }
	}

	protected KOPlayerAvatarData mAvatarData = null;
	public KOPlayerAvatarData CustomisedAvatarData {
		// Parses the JSON property only while mAvatarData is null; once parsed, the cached object
		// is returned on every later read.
		get {
			if(mAvatarData == null)
			{
				// Load from the properties
				var lDataStr = GetProperty<string>(CustomisedAvatarKey, null);
				mAvatarData = lDataStr != null ? lDataStr.FromJson<KOPlayerAvatarData>() : null;
			}
			return mAvatarData;
		}
		set {
			// Writes only the JSON property and leaves mAvatarData as it is.
			SetProperty(CustomisedAvatarKey, JsonUtility.ToJson(value));
		}
	}

	/// <summary>
	/// Carries the avatar's appearance IDs, gender and jersey and is serialized with JsonUtility
	/// into the CustomisedAvatarKey property. Every new instance reads its jersey colour and number
	/// from the database in its field initializers.
	/// </summary>
	public class KOPlayerAvatarData {
		public string[] _BallId = null;
		public string _SkinId = string.Empty, _HairId = string.Empty, _ShirtId = string.Empty, _ShortsId = string.Empty,
		_SocksId = string.Empty, _EyewearId = string.Empty, _FacialHairId = string.Empty, _ShoesId = string.Empty,
		_FaceId = string.Empty;
		public string _Gender = "Male";

		//jersey changes
		public int JerseyColor = (int)(PlayerIOManager.Database.GetJersyColor());
		public string JerseyNumber = PlayerIOManager.Database.GetJersyNumber();

	}

	/// <summary>
	/// Only the local player is filled from local data: avatar appearance, picture and favourite
	/// ball. Players that are not local keep whatever the properties already hold.
	/// </summary>
	public override void Init() {
		base.Init();

		if (IsLocal) {
			CustomisedAvatarData = GetLocalPlayerAvatarData();

			pAvatarPicture = UserData.pPicture;

			// String Data
			if (UserData.pPlayer.publicData != null && UserData.pPlayer.publicData.ContainsKey("FAVORITE_BALL")) {
				string lFavoriteBall = (string)UserData.pPlayer.publicData["FAVORITE_BALL"];
				FavoriteBall = lFavoriteBall;
				// The inventory level is stored minus one, so a ball at inventory level 3 gives a
				// FavoriteBallLevel of 2. The favourite ball ID must be present in the inventory.
				FavoriteBallLevel = UserData.pPlayer.inventory[lFavoriteBall].level - 1;
			} else {
				// Without a public favourite, the first loadout entry is used, so the loadout must
				// be non-empty and its first ball must be in the inventory.
				string lFirstBallInLoadout = UserData.pPlayer.loadout[0];
				FavoriteBall = lFirstBallInLoadout;
				FavoriteBallLevel = UserData.pPlayer.inventory[lFirstBallInLoadout].level - 1;
			}
		}
	}
	/// <summary>
	/// Clears the per-match state before a new match. Lifetime totals, medals and tier are left
	/// untouched.
	/// </summary>
	public override void Reset() {
		base.Reset();
		ResetCurrentShotScore();

		CurrentMultiplier = 1;
		MultiplierProgressValue = 1.0f;
		GoalsScored = 0;
		TotalShots = 0;
		MaxCombo = 0;
		ShotScoringSequence = null;
	}

	public void ResetCurrentShotScore() {
		CurrentShotScore = -1;
	}

	/// <summary>
	/// Adds the shot score to Score and stores the new multiplier and progress. It records the shot
	/// as scored when shotScore is above 0, then advances the shot and goal counters.
	/// </summary>
	public void OnShotEnd(int shotScore, int multiplier, float multiplierProgressValue) {
		Score += shotScore;

		MultiplierProgressValue = multiplierProgressValue;

		if (multiplier != CurrentMultiplier) {
			CurrentMultiplier = multiplier;
		}

		// The float progress is truncated when stored: progress 2.7 against a MaxCombo of 2 passes
		// the test and stores 2 again.
		if (multiplierProgressValue > MaxCombo) {
			MaxCombo = (int)multiplierProgressValue;
		}

		CurrentShotScore = shotScore;

		int[] lSeq = null;
		bool lIsShotScored = shotScore > 0;
		if (ShotScoringSequence == null)
		{
			lSeq = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		}
		else
		{
			lSeq = ShotScoringSequence;
		}
		// TotalShots is read before it is incremented, so the first shot fills slot 0. TotalShots
		// must stay below 20, the array's length, for the index to be in range.
		lSeq[TotalShots] = lIsShotScored ? 1 : 0;
		ShotScoringSequence = lSeq;

		TotalShots++;

		if (lIsShotScored)
		{
			GoalsScored++;
		}
	}

	/// <summary>
	/// Runs for every batch of changed properties and raises each callback only when its key is in
	/// the batch and a handler is attached.
	/// </summary>
	protected override void OnPropertiesUpdated(Dictionary<string, object> updatedproperties) {
		base.OnPropertiesUpdated(updatedproperties);

		// Fires only for a real shot result (not the -1 reset value) and only once the player's
		// status has reached FINISHED or later.
		if (OnShotCompleted != null && updatedproperties.ContainsKey(CurrentShotScoreKey) && CurrentShotScore >= 0 && pStatus >= PlayerStatus.FINISHED) {
			OnShotCompleted(this, CurrentShotScore);
		}

		if (updatedproperties.ContainsKey(MedalKey)) {
			// The stored medal value must be a boxed int for this unboxing cast to succeed.
			CachedMedals = (int)updatedproperties[MedalKey];
		}

		if (updatedproperties.ContainsKey(GMNPY_PROPKEY_NewBall) && OnNewBallSelect != null) {
			OnNewBallSelect(this);
		}


		if (updatedproperties.ContainsKey(KOTournamentPlayer.ChatMessageKey) && OnChatMessageReceived != null) {
			OnChatMessageReceived(CurrentChatMessage);
		}

	}

	public float GetMultiplierProgressValue() {
		return MultiplierProgressValue;
	}

	public int GetCurrentMultiplier() {
		return CurrentMultiplier;
	}

	/// <summary>
	/// Builds avatar data from the articles the Mannequin currently wears, plus jersey and gender.
	/// </summary>
	KOPlayerAvatarData GetLocalPlayerAvatarData() {
		List<AbstractArticle> lArticleList = null;
		if (Mannequin.Instance != null) {
			// Get current dressed up articles
			lArticleList = Mannequin.Instance.GetArticleList();
		}

		KOPlayerAvatarData lAvatarData = new KOPlayerAvatarData();

		// With no Mannequin the list is null and the loop runs over an empty list, leaving every
		// ID at its default.
		foreach (var lArticle in lArticleList ?? new List<AbstractArticle>()) {
			if (lArticle == null) continue;

			switch (lArticle.slot) {
				case ArticleType.Shirt:
					lAvatarData._ShirtId = lArticle.ID;
					break;
				case ArticleType.Shorts:
					lAvatarData._ShortsId = lArticle.ID;
					break;
				case ArticleType.Socks:
					lAvatarData._SocksId = lArticle.ID;
					break;
				case ArticleType.Eyewear:
					lAvatarData._EyewearId = lArticle.ID;
					break;
				case ArticleType.FacialHair:
					lAvatarData._FacialHairId = lArticle.ID;
					break;
				case ArticleType.Hair:
					lAvatarData._HairId = lArticle.ID;
					break;
				case ArticleType.Shoes:
					lAvatarData._ShoesId = lArticle.ID;
					break;
				case ArticleType.Skin:
					lAvatarData._SkinId = lArticle.ID;
					break;
				case ArticleType.Ball:
					{
						// Any ball article fills all five slots from the first five loadout
						// entries, not from the article itself, so the loadout needs at least five
						// entries.
						if (lAvatarData._BallId == null) {
							lAvatarData._BallId = new string[5];
						}
						for (int i = 0; i < 5; i++) {
							lAvatarData._BallId[i] = UserData.pPlayer.loadout[i];
						}
					}
					break;
				case ArticleType.Face:
					lAvatarData._FaceId = lArticle.ID;
					break;
			}
		}
		// Reads the jersey values again here, after the field initializers already read them once.
		lAvatarData.JerseyColor = (int)(PlayerIOManager.Database.GetJersyColor());
		lAvatarData.JerseyNumber = PlayerIOManager.Database.GetJersyNumber();

		// Gender
		lAvatarData._Gender = SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager.GetCurrentGender();
		return lAvatarData;
	}

	public Texture GetCountry() {
		return CountryTexture;
	}

	/// <summary>
	/// Setting the property is what lets OnPropertiesUpdated raise OnChatMessageReceived. Usage is
	/// recorded only for the local player.
	/// </summary>
	public void SendChatMessage(string chatMsgKey) {
		CurrentChatMessage = chatMsgKey;

		if (IsLocal) {
			RecordChatEvents(chatMsgKey);
		}
	}

	private void RecordChatEvents(string chatMsgKey) {
		//Local count - emoji usage
		if (UserData.pInstance.EmojiUsedCount.ContainsKey(chatMsgKey)) {
			// Counts how often each message key has been used locally, starting at 1 the first
			// time a key is seen.
			UserData.pInstance.EmojiUsedCount[chatMsgKey] = UserData.pInstance.EmojiUsedCount[chatMsgKey] + 1;
		} else {
			UserData.pInstance.EmojiUsedCount.Add(chatMsgKey, 1);
		}
	
		Dictionary<string,object> lEventAttributes = new Dictionary<string, object>();
	
		if (CGMatch.pCurrentMatch == null) {
			lEventAttributes.Add("room_hash_key", "currentMatchNull");
			lEventAttributes.Add("chatMsgKey", chatMsgKey);
		} else {
			List<KOTournamentPlayer> lPlayers = CGMatch.pCurrentMatch.GetPlayersInMatch<KOTournamentPlayer>();
	
			// Builds the room value from the room's hash key property, with a fixed default if the
			// property is absent, followed by every player's UserID in match order.
			string lRoomSecret = CGMultiplayerManager.GetRoomProperty<string>("room_hash_key", "abcd1234");
			for (int i = 0; i < lPlayers.Count; i++) {
				lRoomSecret += lPlayers[i].UserID;
			}
	
			lEventAttributes.Add("room_hash_key", lRoomSecret);
			lEventAttributes.Add("chatMsgKey", chatMsgKey);


			string lPerspective = "cutScene";
			// if the game ended, won or lost
			if (pStatus > PlayerStatus.FINISHED) {
				if (CGMatch.pCurrentMatch.GetWinner() != null && CGMatch.pCurrentMatch.GetWinner().IsLocal) {
					lPerspective = "postMatchWon";
				}
				else {
					lPerspective = "postMatchLost";
				}
			}
			
			int lRealPlayers = 0;
			foreach (CGKOTournamentPlayer lPlayer in lPlayers) {
				if (!lPlayer.IsBot) {
					++lRealPlayers;
				}
			}
			
			string lRealPlayerCount = "only_bots";
			if (lRealPlayers == lPlayers.Count) {
				lRealPlayerCount = "only_realplayers";
			}
			else if (lRealPlayers > 0 && lRealPlayers < lPlayers.Count) {
				lRealPlayerCount = "bots_and_realplayers";
			}
		}
		
		// Match type attribute
		string lMatchType = "vs_global";
	
		if(BullyFSM.pInstance.current.name == "KOTournament"){
			lMatchType = "tournaments";
		} else if(BullyFSM.pInstance.current.name == "ChallengeFriends"){
			lMatchType = "vs_friends";
		}
	
		// The achievement goes up by one for each chat message the local player sends.
		CGGooglePlayAchievementManager.Instance.IncrementAchievement(GPGSIds.achievement_emoji_enthusiast, 1);
	}
}
