using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa.Gameplay;
using SelneRa.Networking;
using SelneRa.SoccerHeroes.Gameplay;
using UnityEngine;
using Xunit;

/// <summary>Multiplayer, tournaments and bots (issue 9; jobs J17-J26) on the Photon offline stand-in.</summary>
public class MultiplayerTests : IDisposable
{
	readonly string mData;

	public MultiplayerTests()
	{
		PhotonNetwork.Disconnect();
		EngineLoop.Reset();
		GSLocalServer.Reset();
		PlayerPrefs.DeleteAll();
		typeof(UserData).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		((List<Player>)typeof(PlayerManager).GetField("mPlayers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		mData = Path.Combine(Path.GetTempPath(), "multi-gs-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(mData);
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameSparks", "data"), "*.json"))
			File.Copy(f, Path.Combine(mData, Path.GetFileName(f)));
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, mData);
		string file = Path.Combine(mData, "systemGetConfiguration.json");
		JObject answer = JObject.Parse(File.ReadAllText(file));
		answer["scriptData"]["gameItems"]["skin_01"] = JObject.Parse(@"{""_id"": ""skin_01"", ""type"": ""SkinType"", ""previewImgId"": ""skin_01"", ""maleAssetId"": ""skin_01_m"", ""femaleAssetId"": ""skin_01_f"", ""rarity"": ""Common""}");
		File.WriteAllText(file, answer.ToString());
	}

	public void Dispose()
	{
		PhotonNetwork.Disconnect();
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, null);
		try { Directory.Delete(mData, true); } catch (IOException) { }
	}

	static void Login()
	{
		bool? lDone = null;
		GSAuthentication.DeviceLogin(ok =>
		{
			if (!ok) { lDone = false; return; }
			GSConfiguration.GetConfiguration(configured => lDone = configured);
		});
		Assert.True(EngineLoop.RunUntil(() => lDone.HasValue, 20));
		Assert.True(lDone.Value);
		ArticleCatalogue.Load();
		UserData.Load();
		Assert.NotNull(UserData.pInstance);
		Host.SceneWiring.Create<PlayerIOManager>("PlayerIOManager").SetDatabase();
		Host.SceneWiring.Create<TutorialManager>("TutorialManager");
		Host.SceneWiring.Create<StageManager>("StageManager");
		MultiplayerBotManager.pInstance.Init();
		EngineLoop.Run(3);
		Assert.True(MultiplayerBotManager.pIsReady);
	}

	/// <summary>Connects through the game's manager and enters a matchmaking room with these filters.</summary>
	static void EnterRoom(Dictionary<string, object> filters, int players)
	{
		List<CGNetworkEventCode> events = new List<CGNetworkEventCode>();
		CGMultiplayerManager.Init(true, (code, args) => events.Add(code));
		Assert.True(CGMultiplayerManager.mIsInLobby);
		CGMultiplayerManager.JoinOrCreateRoom(filters, players);
		EngineLoop.Step();
		Assert.True(CGMultiplayerManager.pIsInRoom);
		Assert.Contains(CGNetworkEventCode.JoinedRoom, events);
	}

	[Fact]
	public void RoomPropertiesSetByOnePlayerAreSeenThroughGetRoomProperty()
	{
		Login();
		// Outside a room nothing is kept and the default comes back.
		CGMultiplayerManager.SetRoomProperty("realPlayersAvgMedals", 40);
		Assert.Equal(7, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 7));

		EnterRoom(new Dictionary<string, object> { { "GAME_MODE", "TurnBasedMultiplayer" }, { "SI", 2 } }, 2);
		Dictionary<string, object> heard = null;
		OnRoomPropertiesUpdated listener = changed => heard = changed;
		CGMultiplayerManager.AddCustomRoomPropertiesUpdatedListener(listener);
		CGMultiplayerManager.SetRoomProperty("realPlayersAvgMedals", 40);
		Assert.Equal(40, heard["realPlayersAvgMedals"]);
		Assert.Equal(40, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 0));
		// The matchmaking filters are room properties too, read back as the callers type them.
		Assert.Equal("TurnBasedMultiplayer", CGMultiplayerManager.GetRoomProperty("GAME_MODE", string.Empty));
		Assert.Equal(Stage.National, CGMultiplayerManager.GetRoomProperty("SI", Stage.Street));
		Assert.Equal(5f, CGMultiplayerManager.GetRoomProperty("missing", 5f));

		// A player's data is kept under its own prefix and handed back to that player.
		PlayerManager.Init<SHPlayerManager>();
		EngineLoop.Run(2);
		KOTournamentPlayer local = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
		string chat = null;
		local.OnChatMessageReceived += m => chat = m;
		local.GoalsScored = 3;
		Assert.Equal(3, CGMultiplayerManager.GetRoomProperty("PDATA" + local.ID.ToString("0000") + "GLSR", 0));
		Assert.Equal(3, local.GoalsScored);

		// J24: a quick-chat message picked in the emoji panel reaches the player object and is counted.
		GameObject fsm = new GameObject("FSM");
		fsm.SetActive(false);
		fsm.AddComponent<BullyFSM>();
		GameObject state = new GameObject("TurnBased");
		state.transform.parent = fsm.transform;
		state.AddComponent<StateBase>();
		fsm.SetActive(true);
		BullyFSM.pInstance.ChangeState("TurnBased");
		EngineLoop.Run(2);
		UiEmoji emoji = Host.SceneWiring.Create<UiEmoji>("UiEmoji");
		emoji.OnEmojiOrMessageClick("emoji_happy");
		Assert.Equal("emoji_happy", chat);
		Assert.Equal(1, UserData.pInstance.EmojiUsedCount["emoji_happy"]);

		CGMultiplayerManager.RemoveCustomRoomPropertiesUpdatedListener(listener);
		CGMultiplayerManager.LeaveRoom();
		Assert.False(CGMultiplayerManager.pIsInRoom);
		Assert.Equal(0, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 0));
	}

	/// <summary>The match scene the turn-based manager works in: match logic, HUD, transition, recap and cameras.</summary>
	static TurnBasedReferences CreateMatchScene()
	{
		Host.SceneWiring.Create<GuiManager>("GuiManager");
		MatchLogic logic = Host.SceneWiring.Create<MatchLogic>("MatchLogic", null, 4);
		TurnBasedReferences refs = new TurnBasedReferences();
		refs._MatchLogic = logic;
		refs._Hud = Host.SceneWiring.Create<UITurnbased>("UITurnbased");
		refs._TurnbasedTransition = Host.SceneWiring.Create<TalmeVia.GamePlay.Transition.TurnbasedTransition>("TurnbasedTransition");
		refs._GoalRecap = Host.SceneWiring.Create<TalmeVia.GamePlay.RecapCapture.GoalRecap>("GoalRecap");
		refs._CinemachineCamSettings = new TurnbasedCinemachineCameraSettings();
		PrototypePlayer kicker = logic.scenarioLogic.player;
		if (kicker.ballRigidbody == null) kicker.ballRigidbody = new GameObject("Ball").AddComponent<Rigidbody>();
		if (kicker.ballRigidbody.GetComponent<CollisionAnnouncer>() == null) kicker.ballRigidbody.gameObject.AddComponent<CollisionAnnouncer>();
		Transform camParent = logic.scenarioLogic.cam.transform.parent;
		if (camParent == null) { camParent = new GameObject("Cams").transform; logic.scenarioLogic.cam.transform.parent = camParent; }
		Host.SceneWiring.Create<SelneRa.Gameplay.SpectatorCamera.PlayerPerspectiveSpectatorCamera>("SpecCam", camParent);
		typeof(TurnBasedReferences).GetField("mPlayerCineMachineBrain", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(refs, Host.SceneWiring.Create<Cinemachine.CinemachineBrain>("Brain"));
		typeof(TurnBasedReferences).GetField("mPlayerVirtualCamera", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(refs, Host.SceneWiring.Create<Cinemachine.CinemachineVirtualCamera>("VCam"));
		return refs;
	}

	[Fact]
	public void TurnBasedQuickPlayFillsTheRoomWithABotAfterTheWait()
	{
		Login();
		TurnBasedReferences refs = CreateMatchScene();
		CGMultiplayerManager.Init(true, null);
		EngineLoop.Step();
		// The arena TurnBasedStateLogic builds for quick play.
		CGMatchArenaSettings.CGMatchAreana arena = new CGMatchArenaSettings.CGMatchAreana();
		arena._Name = "CityPlayground";
		arena._BotJoinFrequency = new FloatRange(6, 7);
		arena._PreMatchDuration = 8;
		arena._MatchType = MatchData.Type.TurnBasedMultiplayer;
		TalmeVia.GamePlay.TurnBased.TurnbasedMatchManager manager = new GameObject("TurnbasedMatchManager").AddComponent<TalmeVia.GamePlay.TurnBased.TurnbasedMatchManager>();
		manager._PlayerCineMachineBrain = refs.pPlayerCineMachineBrain;
		manager._PlayerVirtualCamera = refs.pPlayerVirtualCamera;
		manager.Init(new object[] { arena, refs });
		manager.JoinTournament(arena);
		EngineLoop.Run(2);

		// In the room alone: the local player is in the final of a one-match tournament.
		Assert.True(CGMultiplayerManager.pIsInRoom);
		Assert.Single(PlayerManager.Players);
		Assert.Equal(TournamentStages.Final, ((CGKOTournamentStageMatch)CGMatch.pCurrentMatch).pStage);
		Assert.Contains(GSLocalServer.Requests, r => r.GetString("eventKey") == "startGame");

		// Before the first-match tutorial the bot joins after a tenth of a second, under the tutorial name, and
		// the full room is closed to others.
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 2, 30));
		KOTournamentBotPlayer bot = PlayerManager.Players.Find(p => p.IsBot) as KOTournamentBotPlayer;
		Assert.NotNull(bot);
		Assert.Equal("Jordan", bot.Name);
		Assert.Equal(1, bot.pGroupId);
		Assert.False(PhotonNetwork.room.IsOpen);
		Assert.False(PhotonNetwork.room.IsVisible);

		// After the pre-match wait the tournament starts: both players are set up and enter gameplay.
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.BeginningMatch, 60 * 12));
		Assert.All(PlayerManager.Players, p => Assert.True(p.pStatus >= Player.Status.EnteringGamePlay));
		// The bot plans its kicks (the regular turns plus the tie-break one) with the player's own loadout balls.
		KOBotKickStatuses[] kicks = bot.pBotKickStatus;
		Assert.Equal(6, kicks.Length);
		Assert.All(kicks, k => Assert.Contains(k.ballToUse, UserData.pPlayer.loadout));
		Assert.All(kicks, k => Assert.InRange(k.shot, 0, 1));
	}

	[Fact]
	public void TacticCardsPlayedAreWrittenToTheRoomAndDefenderCardsAreConsumedAtOnce()
	{
		Login();
		EnterRoom(new Dictionary<string, object> { { "GAME_MODE", "TurnBasedMultiplayer" }, { "SI", 1 } }, 2);
		AudibleManager cards = Host.SceneWiring.Create<AudibleManager>("AudibleManager", null, 3);
		cards.Init();
		List<AudibleManager.AudibleType> consumed = new List<AudibleManager.AudibleType>();
		AudibleManager.OnAudibleConsumed = consumed.Add;
		try
		{
			// Rain cuts the opponent's accuracy by 40 %, a deflated ball the speed by 80 %: the card and its effect go
			// to the room for the other side to apply.
			cards.TriggerAudible(AudibleManager.AudibleType.Rain);
			Assert.Equal("Rain", CGMultiplayerManager.GetRoomProperty("CurrentAudibleKey", string.Empty));
			Assert.Equal(40f, CGMultiplayerManager.GetRoomProperty("Accuracy_Changed", 0f));
			cards.TriggerAudible(AudibleManager.AudibleType.DeflateBall);
			Assert.Equal(80f, CGMultiplayerManager.GetRoomProperty("Speed_Changed", 0f));
			cards.TriggerAudible(AudibleManager.AudibleType.Goalie);
			Assert.Equal(10f, CGMultiplayerManager.GetRoomProperty("Buff_Goalie_Speed", 0f));
			Assert.Empty(consumed);
			// A defender card is consumed on the spot; a silent one is broadcast but not counted.
			cards.TriggerAudible(AudibleManager.AudibleType.Wall);
			Assert.Equal(new[] { AudibleManager.AudibleType.Wall }, consumed);
			cards.TriggerAudible(AudibleManager.AudibleType.Guard, true);
			Assert.Equal("Guard", CGMultiplayerManager.GetRoomProperty("CurrentAudibleKey", string.Empty));
			Assert.Single(consumed);
		}
		finally
		{
			AudibleManager.OnAudibleConsumed = null;
			cards.DeInit();
		}
	}
}
