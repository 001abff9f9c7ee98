using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Host;
using SelneRa;
using SelneRa.SoccerHeroes.BagSlot.UI;
using UnityEngine;
using Xunit;
using BagSlot = SelneRa.SoccerHeroes.Gameplay.BagSlot.BagSlots.BagSlot;

/// <summary>
/// The plain slips mended in first-commit files (issue 13): each test shows the result the mended
/// code gives and the old code did not.
/// </summary>
public class MendTests
{
	public MendTests()
	{
		TestGame.Reset();
	}

	[Fact]
	public void FadingTransitionChecksTheFadePanelItAnimates()
	{
		GuiManager gui = new GameObject("GuiManager").AddComponent<GuiManager>();
		gui._TransitionPanel = new GameObject("Transition").AddComponent<UiTransitionPanel>();

		// No fade panel: nothing to animate and nothing thrown (the old check on the transition
		// panel went on to a null fade panel).
		GuiManager.ShowFadingTransition(true);

		gui._FadeInOutTransition = SceneWiring.Create<UiFadeInOutTransition>("Fade");
		gui._FadeInOutTransition._Duration = 0.1f;
		bool done = false;
		GuiManager.ShowFadingTransition(false, () => done = true);
		Assert.True(EngineLoop.RunUntil(() => done, 60));
		Assert.False(gui._FadeInOutTransition.gameObject.activeSelf);
	}

	[Fact]
	public void EnergyManagerIsCachedAfterTheFirstRead()
	{
		new GameObject("PlayerIOManager").AddComponent<PlayerIOManager>();
		EnergyManager first = PlayerIOManager.Energy;
		// A later GetInstance would hand out a new manager; the cached one is kept.
		TestGame.SetStatic(typeof(EnergyManager), "mInstance", null);
		Assert.Same(first, PlayerIOManager.Energy);
	}

	[Fact]
	public void BagSlotCountdownShowsTotalHours()
	{
		UIBagSlotPopup popup = SceneWiring.Create<UIBagSlotPopup>("Panel-BagSlotPopup");
		BagSlot slot = new BagSlot("Common", 26 * 3600 + 30 * 60 + 30, 10, 0);
		slot.ActivateCountDown();
		// The slot and its countdown are taken first; the bag art and rewards after them are not
		// loaded here, so the popup is then switched on as its Show ends.
		try { UIBagSlotPopup.ShowPopup(slot, true); } catch (Exception) { }
		popup.gameObject.SetActive(true);
		EngineLoop.Step();
		Assert.Equal("26h:30m", popup._TimerAfterActivation.text);
	}

	[Fact]
	public void PowerupManagerRequestsBoosterDataOnAwake()
	{
		new GameObject("FSM").AddComponent<BullyFSM>();
		new GameObject("PlayerIOManager").AddComponent<PlayerIOManager>();
		PowerupManager manager = new GameObject("PowerupManager").AddComponent<PowerupManager>();
		Assert.True(EngineLoop.RunUntil(() => manager.pBoosterData != null, 10));

		// booster_data.xml: four boosters with their cost steps and shop flags.
		Assert.Equal(4, manager.pPowerUpUsageDetails.Count);
		PowerUpUsageDetail fire = manager.pPowerUpUsageDetails.Find(p => p._Type == PowerupType.FireBall);
		Assert.Equal(new[] { 5, 10, 20 }, fire._CostDetail.ConvertAll(c => c._Cost).ToArray());
		Assert.Equal(CurrencyType.HardCurrency, fire._CostDetail[0]._CurrencyType);
		PowerUpUsageDetail freeze = manager.pPowerUpUsageDetails.Find(p => p._Type == PowerupType.FreezeBall);
		Assert.Equal(CurrencyType.SoftCurrency, freeze._CostDetail[1]._CurrencyType);
		Assert.Equal(100, freeze._CostDetail[1]._Cost);
		Assert.False(manager.pPowerUpUsageDetails.Find(p => p._Type == PowerupType.Retake)._ShowInShop);
		Assert.Equal(10f, manager.pBoosterData._CountDownHoldTime);
	}

	[Fact]
	public void TargetObjectiveIgnoresGoalsWhileDisabled()
	{
		// Goal's events are static: handlers left by earlier tests' objects go.
		TestGame.SetStatic(typeof(Goal), "OnGoal", null);
		SceneWiring.Create<QuestManager>("QuestManager");
		SceneWiring.Create<StageManager>("StageManager");
		StageManager.matchStateData = new MatchStateData(0, MatchData.Type.Career);
		Goal goal = SceneWiring.Create<Goal>("Goal");
		GameObject net = new GameObject("Net");
		net.transform.SetParent(goal._GoalTriggerParent.transform, false);
		net.AddComponent<BoxCollider>();
		CollisionAnnouncer netTrigger = net.AddComponent<CollisionAnnouncer>();
		GameObject ball = new GameObject("Ball");
		ball.AddComponent<Rigidbody>();
		Collider ballCollider = ball.AddComponent<SphereCollider>();
		Action kickIntoNet = () =>
		{
			goal.Initialize();
			goal.SetKickedState(true);
			netTrigger.Reset();
			netTrigger.SendMessage("OnTriggerEnter", ballCollider);
		};

		UiTargetObjective panel = SceneWiring.Create<UiTargetObjective>("TargetObjective");
		CGWidget goalsRow = SceneWiring.Create<CGWidget>("GoalsRow");
		goalsRow._Label = new GameObject("Count").AddComponent<UILabel>();
		panel._TableObjectives._Objectives.Add(goalsRow);
		panel._TableObjectives._ObjectiveComplete.Add(SceneWiring.Create<CGWidget>("GoalsDone"));
		EngineLoop.Step();
		panel.SetObjectives(2, 0, 0, null);
		string before = goalsRow._Label.text;

		// Shown and hidden twice: a goal while hidden leaves the row as it is.
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		panel.gameObject.SetActive(false);
		StageManager.matchStateData.GoalKickResult(1f, Vector2.zero);
		kickIntoNet();
		Assert.True(Goal.goal);
		Assert.Equal(before, goalsRow._Label.text);

		// Shown again, the next goal updates the goals left.
		panel.gameObject.SetActive(true);
		StageManager.matchStateData.GoalKickResult(1f, Vector2.zero);
		kickIntoNet();
		Assert.Equal((QuestManager.Instance.GetGoalsToMake() - 2).ToString(), goalsRow._Label.text);
	}

	/// <summary>The views' ownership, asked back from the room, arrives when the test hands it over.</summary>
	class HeldOwnershipListener : TalmeVia.GamePlay.TurnBased.TurnbasedPunListener
	{
		protected override void RevokeOwnershipForViews(List<PhotonView> views) { }
	}

	[Fact]
	public void TurnWaitsUntilEveryViewIsOwnedAgain()
	{
		HeldOwnershipListener listener = new GameObject("TurnbasedPunListener").AddComponent<HeldOwnershipListener>();
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
		typeof(TalmeVia.GamePlay.TurnBased.BradaDexPunTurnManagerBase).GetField("mOpponentPlayer", flags)
			.SetValue(listener, new GameObject("Opponent").AddComponent<SelneRa.Gameplay.Player>());
		List<PhotonView> views = (List<PhotonView>)typeof(TalmeVia.GamePlay.TurnBased.TurnbasedPunListener).GetField("mNetworkViews", flags).GetValue(listener);
		MonoBehaviour[] observed = new MonoBehaviour[2];
		for (int i = 0; i < 2; i++)
		{
			PhotonView view = new GameObject("View" + i).AddComponent<PhotonView>();
			observed[i] = view.gameObject.AddComponent<StickToPosition>();
			view.ObservedComponents.Add(observed[i]);
			view.ownerId = 2;
			views.Add(view);
		}
		listener.StartCoroutine((IEnumerator)typeof(TalmeVia.GamePlay.TurnBased.TurnbasedPunListener)
			.GetMethod("WaitAndRequestForControl", flags).Invoke(listener, new object[] { false }));

		// One view owned for three frames: still waiting (the views keep sending).
		views[0].ownerId = PhotonNetwork.player.ID;
		EngineLoop.Run(3);
		Assert.True(observed[0].enabled);
		// Both owned: the wait ends and the views stop sending for the turn.
		views[1].ownerId = PhotonNetwork.player.ID;
		EngineLoop.Run(2);
		Assert.False(observed[0].enabled);
		Assert.False(observed[1].enabled);
	}
}
