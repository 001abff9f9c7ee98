using System;
using System.Collections.Generic;
using System.IO;
using BRADADEX.WebService;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>The start: the host's start-up run in-process against a data folder of the test's own.</summary>
public class StartTests : IDisposable
{
	readonly string mData;

	public StartTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		mData = TestGame.CopyServerData("start");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	static List<string> Sent()
	{
		List<string> names = new List<string>();
		foreach (GSData request in GSLocalServer.Requests)
			names.Add(GSLocalServer.AnswerName(request));
		return names;
	}

	[Fact]
	public void StartReachesMainMenuThroughLoginConfigurationAndTheLevelLoad()
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));

		Assert.Null(Host.Boot.Failure);
		Assert.Equal(States.MainMenu, BullyFSM.pInstance.current.name);
		Assert.Equal(States.Home, BullyFSM.pInstance.pPreviousState.name);
		Assert.Equal("mainscene", SelneRa.ResourceManager.pCurrentLevel);
		// Login before configuration, the answers read into the player and the catalog.
		List<string> sent = Sent();
		Assert.True(sent.IndexOf("DeviceAuthenticationRequest") < sent.IndexOf("systemGetConfiguration"));
		Assert.Equal("5c0000000000000000000001", UserData.pPlayer.playerId);
		Assert.True(GSConfiguration.mCatalog.gameItems.ContainsKey("ball_classic"));
		// The new player's default outfit was drawn from the article catalogue and saved.
		Assert.NotEmpty(LockerRoomLogic.articleCat.skins);
		Assert.True(PlayerPrefs.HasKey("playerData.json"));
		// The server clock started at login.
		Assert.NotNull(GameObject.Find("TimeManager"));
	}

	[Fact]
	public void StartWithoutAuthenticationAnswerEndsInTheFailurePopup()
	{
		File.Delete(Path.Combine(mData, "DeviceAuthenticationRequest.json"));

		Assert.False(Host.Boot.Run(600));

		Assert.Equal("authentication_failed", Host.Boot.Failure);
		Assert.Equal(Localization.Get("authentication_failed"), Host.Boot.Popup);
		// Nothing goes on: no configuration asked for, no level loaded.
		Assert.DoesNotContain("systemGetConfiguration", Sent());
		Assert.Null(BullyFSM.pInstance);
		Assert.Equal("Startup", SelneRa.ResourceManager.pCurrentLevel);
	}
}
