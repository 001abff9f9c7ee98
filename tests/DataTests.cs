using Host;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>
/// Data files the jobs read, each through its real reader, and the result the job that
/// rests on it gives. (Quality tiers: SocialTests; stage packs: CareerTests.)
/// </summary>
public class DataTests
{
	public DataTests()
	{
		TestGame.Reset();
	}

	// stage_unlock_data.xml, read when the career map opens from the start: each career gate's balls to collect and its
	// skip price.
	[Fact]
	public void StageUnlockDataGivesEachGateItsBallsAndPrice()
	{
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
		StageDatabase stages = null;
		Assert.True(EngineLoop.RunUntil(() => (stages = StageManager.Instance.Database) != null && stages._Stages.Count > 0, 120));

		StageData city = stages.GetStageDataFromID(Stage.CityPlayground.ToString());
		Assert.Equal(4, city.RequiredBalls);
		Assert.Equal(20, city.hardCost);
		StageData snow = stages.GetStageDataFromID(Stage.SnowCliff.ToString());
		Assert.Equal(28, snow.RequiredBalls);
		Assert.Equal(140, snow.hardCost);
		Assert.Equal("Over Sea", stages.GetDisaplayName(Stage.OverSea));
		Assert.Null(stages.GetStageDataFromID("Career"));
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
