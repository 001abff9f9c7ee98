using System;
using GameSparks.Core;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>The core the jobs rest on, from the start: server time, connectivity, content
/// loading.</summary>
public class CoreTests : IDisposable
{
	readonly string mData;

	public CoreTests()
	{
		TestGame.Reset();
		TestGame.NewProcess();
		// A match left under way by an earlier test turned the no-internet notice off; a new process has it on.
		TestGame.SetStatic(typeof(GuiManager), "mCanShowNoInternetPopup", true);
		mData = TestGame.CopyServerData("core");
		TestGame.FinishedTutorials("Congrats");
	}

	public void Dispose()
	{
		GSLocalServer.SetAvailable(true);
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	[Fact]
	public void ServerTimeCountsWholeSecondsFromTheLoginAndResyncsOnResume()
	{
		Assert.True(Host.Boot.Run(3000));
		// The login's server time (1700000000) plus the whole seconds since.
		long now = ServerTime.pEpochTime;
		Assert.Equal(1700000000 + (long)ServerTime.realtimeSinceStartup, now);
		// From a second's start, 2.5 s of frames count two.
		Assert.True(EngineLoop.RunUntil(() => ServerTime.pEpochTime != now, 70));
		now = ServerTime.pEpochTime;
		EngineLoop.Run(150);
		Assert.Equal(now + 2, ServerTime.pEpochTime);

		// Coming back from the background asks the server again; its answer wins.
		TestGame.Answer(mData, "getServerTime", "{\"scriptData\": {\"serverTime\": 1700005000}}");
		// (The phone sends OnApplicationPause to every object along with the focus.)
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (root.parent == null)
				root.BroadcastMessage("OnApplicationPause", false, SendMessageOptions.DontRequireReceiver);
		EngineLoop.Step();
		Assert.Equal(1700005000, ServerTime.pEpochTime);
	}

	[Fact]
	public void LostConnectionShowsTheNoInternetNoticeAndItGoesWhenBack()
	{
		Assert.True(Host.Boot.Run(3000));
		GuiManager gui = Singleton<GuiManager>.Instance;
		Assert.Equal(ConnectivityMonitor.Status.Online, ConnectivityMonitor.pStatus);

		GSLocalServer.SetAvailable(false);
		EngineLoop.Step();
		Assert.False(ConnectivityMonitor.pIsInternetAvailable);
		// Outside the start-up level the notice is the transition panel.
		Assert.True(gui._TransitionPanel.gameObject.activeSelf);
		Assert.Equal(Localization.Get("no_internet"), gui._TransitionPanel._Title.text);

		GSLocalServer.SetAvailable(true);
		EngineLoop.Step();
		Assert.Equal(ConnectivityMonitor.Status.Online, ConnectivityMonitor.pStatus);
		Assert.False(gui._TransitionPanel.gameObject.activeSelf);
	}

	// A start finds every article and picture it asks for: the catalogue's default facial hair, the store's video
	// card and the gear bag's shirt (given at the start to a device that played the onboarding to its third match).
	[Fact]
	public void StartFindsTheDefaultArticlesAndTheCardPreviewsItAsksFor()
	{
		TestGame.FinishedTutorials("Congrats", "gacha_slot_instruction_description", "go_to_inventory", "PlayerNameChange", "observer_shot2-2",
			"gacha_slot_instruction", "go_to_inventory2", "match3_second_shot");
		string log = MenuTests.Log(() =>
		{
			Assert.True(Host.Boot.Run(3000));
			EngineLoop.Run(600);
		});
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "gachaDrop");
		Assert.DoesNotContain("No item found", log);
		Assert.DoesNotContain("is not in the game's data", log);
	}

	[Fact]
	public void InfoButtonLoadsItsPanelFromTheShippedPrefabOnce()
	{
		Assert.True(Host.Boot.Run(3000));
		GuiSingleton<UiMainMenu>.Instance._MainMenu.OnInfoButtonClicked();
		Assert.True(EngineLoop.RunUntil(() => UIGameInfo.HasInstance() && UIGameInfo.Instance.isShown, 10));
		UIGameInfo info = UIGameInfo.Instance;
		Assert.Same(Singleton<GuiManager>.Instance._Root.transform, info.transform.parent);
		Assert.False(UiLoadingCursor.IsActive());

		info.OnCloseClicked();
		EngineLoop.Run(30);
		GuiSingleton<UiMainMenu>.Instance._MainMenu.OnInfoButtonClicked();
		EngineLoop.Run(2);
		Assert.Same(info, UIGameInfo.Instance);
		Assert.True(info.isShown);
	}
}
