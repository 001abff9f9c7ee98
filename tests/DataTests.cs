using Host;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>
/// Data files the jobs read (issue 14), each through its real reader, and the result the job that
/// rests on it gives. (Medal rule set and quality tiers: SocialTests; stage packs: CareerTests.)
/// </summary>
public class DataTests
{
	public DataTests()
	{
		TestGame.Reset();
	}

	// stage_unlock_data.xml: each career gate's balls to collect and its skip price.
	[Fact]
	public void StageUnlockDataGivesEachGateItsBallsAndPrice()
	{
		StageManager stages = SceneWiring.Create<StageManager>("StageManager");
		stages.LoadStage(null);
		Assert.True(EngineLoop.RunUntil(() => stages.Database._Stages.Count > 0, 10));

		StageData city = stages.Database.GetStageDataFromID(Stage.CityPlayground.ToString());
		Assert.Equal(4, city.RequiredBalls);
		Assert.Equal(20, city.hardCost);
		StageData snow = stages.Database.GetStageDataFromID(Stage.SnowCliff.ToString());
		Assert.Equal(28, snow.RequiredBalls);
		Assert.Equal(140, snow.hardCost);
		Assert.Equal("Over Sea", stages.Database.GetDisaplayName(Stage.OverSea));
		Assert.Null(stages.Database.GetStageDataFromID("Career"));
	}

	// configassets/ScoringSystem: the points of the three goal zones, the combo fill per goal, the
	// combo cap and the miss penalty.
	[Fact]
	public void ScoringSetupGivesZonePointsAndComboRules()
	{
		ScenarioScoreRecord._InnerGoalScore = ScenarioScoreRecord._MidGoalScore = ScenarioScoreRecord._OuterGoalScore = 0;
		ScoringSystem.LoadScoreSetup();
		Assert.True(EngineLoop.RunUntil(() => ScenarioScoreRecord._OuterGoalScore != 0, 10));
		Assert.Equal(10, ScenarioScoreRecord._InnerGoalScore);
		Assert.Equal(20, ScenarioScoreRecord._MidGoalScore);
		Assert.Equal(30, ScenarioScoreRecord._OuterGoalScore);
		Assert.Equal(5, ScoringSystem.GetMaxComboAllowed());

		// A corner goal fills a whole step; the multiplier rises one goal later and stops at 5 (a goal counts towards
		// the achievements of the configuration).
		Assert.True(TestGame.Configure());
		ScoringSystem scoring = new ScoringSystem();
		scoring.Init();
		scoring.OnGoal(3);
		Assert.Equal(1, scoring.pCurrentMultiplier);
		scoring.OnGoal(3);
		Assert.Equal(2, scoring.pCurrentMultiplier);
		for (int i = 0; i < 5; i++)
			scoring.OnGoal(3);
		Assert.Equal(5, scoring.pCurrentMultiplier);
		// A miss takes one step off; a quarter-fill goal adds 0.25.
		scoring.OnMiss();
		Assert.Equal(4, scoring.pCurrentMultiplier);
		scoring.Init();
		scoring.OnGoal(1);
		Assert.Equal(1.25f, scoring.pMultiplierInProgress);
	}

	// emoji/emojidata: emojis and quick chats; a cutscene chat slot shows an emoji key's sprite and
	// ignores a chat text key.
	[Fact]
	public void EmojiDataTellsEmojisFromChatTexts()
	{
		EmojiData.Init();
		Assert.True(EngineLoop.RunUntil(() => EmojiData.pInstance != null, 10));
		Assert.Equal(4, EmojiData.pInstance.GetEmojisByType(ChatType.Emoji).Count);
		Assert.Equal(3, EmojiData.pInstance.GetEmojisByType(ChatType.ChatText).Count);

		UiCutSceneChatBox.UiCutscenePlayerInfo slot = new UiCutSceneChatBox.UiCutscenePlayerInfo();
		slot._Emoji = SceneWiring.Create<CGWidget>("Emoji");
		slot._Emoji.gameObject.SetActive(false);
		slot.OnPlayerSentMessage("emoji_laugh");
		Assert.True(slot._Emoji.gameObject.activeSelf);
		Assert.Equal("emoji_laugh", slot._Emoji._Sprite.spriteName);
		slot.OnPlayerSentMessage("chat_nice_shot");
		Assert.Equal("emoji_laugh", slot._Emoji._Sprite.spriteName);
	}

	// Localization.csv: the English table, quoted entries kept whole, and the popup text the
	// store builds from two keys (UiMainMenu's video limit message).
	[Fact]
	public void LocalizationTableGivesEnglishTexts()
	{
		Assert.Equal("English", SelneRa.Localization.language);
		Assert.Equal("Gold", SelneRa.Localization.Get("hardcurrency"));
		Assert.Equal("Level ", SelneRa.Localization.Get("level"));
		Assert.Equal("You have watched all the videos for cash today. Come back tomorrow!",
			string.Format(SelneRa.Localization.Get("video_limit_reached"), SelneRa.Localization.Get(StorePurchaseCurrencyType.SoftCurrency.ToString().ToLower()).ToLower()));
		Assert.Equal("not_a_key", SelneRa.Localization.Get("not_a_key"));
	}

	// CGGooglePlayAchievements: the category at each index the code counts toward takes the step.
	[Fact]
	public void AchievementDataHoldsTheCategoryAtEachIndexTheCodeUses()
	{
		CGGooglePlayAchievementManager.Init();
		(int index, string category)[] used =
		{
			(CGAchievements.ID.COMBO_BUSTER, "ComboBuster"), (CGAchievements.ID.COMBO_BOOSTERS, "ComboBoosters"),
			(AchievementEnums.Achievements.ACHIEVEMENT_BARPLAY_APP_ADD_FRIENDS, "AddFriends"), (3, "OneVsOneWins"),
			(4, "PlayWithFriends"), (CGAchievements.ID.WOOZ_BALL, "WoozBall"), (CGAchievements.ID.BRR_BALL, "BrrBall"),
			(14, "OneVsThreeWins"), (16, "ThreeWinsSameOpponent"), (18, "WinAfterTie"),
			(GPGSIds.achievement_emoji_enthusiast, "EmojiEnthusiast"), (GPGSIds.achievement_just_the_two_of_us, "JustTheTwoOfUs"),
		};
		foreach (var u in used)
		{
			CGGooglePlayAchievementManager.Instance.IncrementAchievement(u.index, 1);
			Assert.True(PlayerPrefs.HasKey(Utilities.EncryptAndEncode(u.category)), u.category);
		}
		// Two-step category: the first step is done and the count carries to the second.
		Assert.Equal("ach_woozball_2;1", PlayerPrefs.GetString(Utilities.EncryptAndEncode("WoozBall")));
		// One-step category: done for good.
		Assert.Equal("ach_justthetwoofus_1;-1", PlayerPrefs.GetString(Utilities.EncryptAndEncode("JustTheTwoOfUs")));
	}
}
