using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using UnityEngine;

/// <summary>
/// How the multiplayer bots are made and how they play (data object:
/// multiplayerbots/MultiplayerBotConfiguration, read by MultiplayerBotManager): medal bands with
/// their per-mode, per-stage profiles, profile-page figures, scoring floors per stage, ball levels,
/// ability and tactic-card use, emojis, rematch behaviour and timings.
/// </summary>
[Serializable]
public class MultiplayerBotConfiguration : ScriptableObject
{
	/// <summary>
	/// A number that applies to one stage (tier).
	/// </summary>
	[Serializable]
	public class StageData
	{
		public Stage _Tier;
		public int _Data;
	}

	/// <summary>
	/// Bonus successful shots for one stage: _BonusShots._Max when the player's win percent is at
	/// least _Data, else _BonusShots._Min.
	/// </summary>
	[Serializable]
	public class WinningScoringData
	{
		public Stage _Tier;
		public float _Data;
		public IntRange _BonusShots = new IntRange();
	}

	/// <summary>
	/// Levels of the balls a bot kicks with, by stage and ball rarity.
	/// </summary>
	[Serializable]
	public class BallLevelData
	{
		public Stage _Stage;
		public List<NonAbilityLevel> _NonAbilityLevelData = new List<NonAbilityLevel>();
		public List<AbilityLevel> _AbilityLevelData = new List<AbilityLevel>();
	}

	/// <summary>
	/// Level range (max excluded) of a ball without an ability.
	/// </summary>
	[Serializable]
	public class NonAbilityLevel
	{
		public Rarity _Rarirty;
		public IntRange _Range = new IntRange();
	}

	/// <summary>
	/// How many levels above its unlock level an ability ball may be (excluded).
	/// </summary>
	[Serializable]
	public class AbilityLevel
	{
		public Rarity _Rarirty;
		public int _MaxRange = 1;
	}

	/// <summary>
	/// Medal bands in ascending order.
	/// </summary>
	public List<MultiplayerXPLevelBotConfiguration> _BotConfiguration = new List<MultiplayerXPLevelBotConfiguration>();
	public List<BotProfileData> _BotProfileData = new List<BotProfileData>();

	public StageData[] _MinScores = new StageData[0];
	public StageData[] _MinSuccessfulShots = new StageData[0];
	public WinningScoringData[] _BotScoringAverageWinningData = new WinningScoringData[0];
	public List<BallLevelData> _BallLevelData = new List<BallLevelData>();

	public List<AbilityUsageData> _AbilityUsageData = new List<AbilityUsageData>();
	public List<AudibleUsageData> _AudibleUsageData = new List<AudibleUsageData>();

	public MultiplayerBotEmojiData[] _Emojis = new MultiplayerBotEmojiData[0];
	public FloatRange _TimeGapBetweenEmojis = new FloatRange(3, 5);

	public IntRange _MaxRematchAllowed = new IntRange(1, 3);
	public FloatRange _RematchAcceptingDuration = new FloatRange(2, 5);

	public IntRange _BotLevelRangeAroundPlayersLevel = new IntRange(-5, 5);
	public IntRange _BotMedalRangeAroundPlayersAvgMedals = new IntRange(-5, 5);

	/// <summary>
	/// Seconds a bot waits before it kicks, and before it plays a tactic card.
	/// </summary>
	public FloatRange _BotKickDelay = new FloatRange(1, 1.7f);
	public FloatRange _AudibleUsageDelay = new FloatRange(0.5f, 3);

	/// <summary>
	/// Bots' user ids start with this, so they can be told from players' ids.
	/// </summary>
	public string _BotUUIDPrefix = "BRADADEX-Bot";
}
