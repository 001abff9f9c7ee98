using System.Collections.Generic;
using SelneRa.Gameplay;
using SelneRa.Networking;
using SelneRa.SoccerHeroes.Gameplay;
using UnityEngine;
using Xunit;

/// <summary>The multiplayer manager's room properties (issue 9) on the Photon offline stand-in, from the start.</summary>
public class MultiplayerTests : System.IDisposable
{
	readonly string mData;

	public MultiplayerTests()
	{
		PhotonNetwork.Disconnect();
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		((List<Player>)typeof(PlayerManager).GetField("mPlayers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		mData = TestGame.CopyServerData("multi");
		TestGame.FinishedTutorials("Congrats", "Tutorial_Explore");
		Assert.True(Host.Boot.Run(3000));
	}

	public void Dispose()
	{
		PhotonNetwork.Disconnect();
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	[Fact]
	public void RoomPropertiesSetByOnePlayerAreSeenThroughGetRoomProperty()
	{
		// Outside a room nothing is kept and the default comes back.
		CGMultiplayerManager.SetRoomProperty("realPlayersAvgMedals", 40);
		Assert.Equal(7, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 7));

		CGMultiplayerManager.Init(true, null);
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.mIsInLobby, 30));
		CGMultiplayerManager.JoinOrCreateRoom(new Dictionary<string, object> { { "GAME_MODE", "TurnBasedMultiplayer" }, { "SI", 2 } }, 2);
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 30));
		Dictionary<string, object> heard = null;
		OnRoomPropertiesUpdated listener = changed => heard = changed;
		CGMultiplayerManager.AddCustomRoomPropertiesUpdatedListener(listener);
		CGMultiplayerManager.SetRoomProperty("realPlayersAvgMedals", 40);
		Assert.True(EngineLoop.RunUntil(() => heard != null, 30));
		Assert.Equal(40, heard["realPlayersAvgMedals"]);
		Assert.Equal(40, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 0));
		// The matchmaking filters are room properties too, read back as the callers type them.
		Assert.Equal("TurnBasedMultiplayer", CGMultiplayerManager.GetRoomProperty("GAME_MODE", string.Empty));
		Assert.Equal(Stage.National, CGMultiplayerManager.GetRoomProperty("SI", Stage.Street));
		Assert.Equal(5f, CGMultiplayerManager.GetRoomProperty("missing", 5f));

		// A player's data is kept under its own prefix and handed back to that player.
		PlayerManager.Init<SHPlayerManager>();
		KOTournamentPlayer local = null;
		Assert.True(EngineLoop.RunUntil(() => (local = PlayerManager.GetLocalPlayer<KOTournamentPlayer>()) != null, 30));
		local.GoalsScored = 3;
		Assert.Equal(3, CGMultiplayerManager.GetRoomProperty("PDATA" + local.ID.ToString("0000") + "GLSR", 0));
		Assert.Equal(3, local.GoalsScored);

		CGMultiplayerManager.RemoveCustomRoomPropertiesUpdatedListener(listener);
		CGMultiplayerManager.LeaveRoom();
		Assert.False(CGMultiplayerManager.pIsInRoom);
		Assert.Equal(0, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 0));
	}
}
