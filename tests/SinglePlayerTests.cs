using System;
using UnityEngine;
using Xunit;
using static CareerTests;

/// <summary>Single-player jobs from the start (J9, J15, J16, J26, J55): boosters and the retake in a career match,
/// the first-time tutorial match, blitz, the free-kick mini game, the goal's replay in slow motion.</summary>
public class SinglePlayerTests : IDisposable
{
	public SinglePlayerTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		CareerMapAudioManager._FadeBGStarted = false;
		BRADADEX.UI.SettingsPanel.isBlockingInput = false;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	static void Start()
	{
		TestGame.FinishedTutorials("Congrats", "Tutorial_Explore");
		Assert.True(Host.Boot.Run(3000));
	}

	[Fact]
	public void RetakeReplaysAMissAndAFireBallGoesThroughTheKeeper()
	{
		Start();
		ScenarioLogic scenario = PlayFirstMatch();
		Swipe(scenario, Wide);
		Assert.True(NextShotOr(scenario, () => false));
		Assert.Equal(1, StageManager.matchStateData.currentScenario);
		Hud hud = Find<Hud>();
		Assert.True(hud.mulliganPanel.gameObject.activeInHierarchy);
		hud.mulliganPanel.SendMessage("OnClick");
		Assert.Equal(0, StageManager.matchStateData.currentScenario);
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 1200));

		PowerupSlot fire = hud.powerUpPanel._PowerUpSlots.Find(s => s._PowerupType == PowerupType.FireBall);
		fire.SendMessage("OnClick");
		Assert.True(PowerupManager.PowerupIsActive(PowerupType.FireBall));
		Swipe(scenario, new Vector3(0f, 1f, 0f));
		Assert.True(Goal.goal);
	}
}
