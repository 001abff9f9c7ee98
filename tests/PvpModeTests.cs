using System;
using System.Collections.Generic;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Networking;
using UnityEngine;
using Xunit;

/// <summary>PvP modes on the Photon offline stand-in: vs-global stages, KO tournament, target shooting, friend
/// challenges and the challenge inbox (jobs J19-J23).</summary>
public class PvpModeTests : IDisposable
{
	readonly string mData;

	public PvpModeTests()
	{
		PhotonNetwork.Disconnect();
		TestGame.Reset();
		TestGame.ClearUserData();
		((List<Player>)typeof(PlayerManager).GetField("mPlayers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		mData = TestGame.CopyServerData("pvp");
		TestGame.AddSkin(mData);
	}

	public void Dispose()
	{
		PhotonNetwork.Disconnect();
		TestGame.DropServerData(mData);
	}

	static void Login()
	{
		TestGame.Login();
		Host.SceneWiring.Create<PlayerIOManager>("PlayerIOManager").SetDatabase();
		Host.SceneWiring.Create<TutorialManager>("TutorialManager");
		Host.SceneWiring.Create<StageManager>("StageManager");
		Host.SceneWiring.Create<GuiManager>("GuiManager");
		Host.SceneWiring.Create<CGNotificationManager>("CGNotificationManager");
		MultiplayerBotManager.pInstance.Init();
		EngineLoop.Run(3);
	}

	static void WriteAnswer(string dir, string eventKey, string scriptData)
	{
		TestGame.Answer(dir, eventKey, "{\"@class\": \".LogEventResponse\", \"scriptData\": " + scriptData + "}");
	}

	/// <summary>The FSM of the main scene with the given states (the class of each state object).</summary>
	static void CreateFsm(params (string name, Type logic)[] states)
	{
		GameObject fsm = new GameObject("FSM");
		fsm.SetActive(false);
		fsm.AddComponent<BullyFSM>();
		foreach ((string name, Type logic) in states)
		{
			GameObject state = new GameObject(name);
			state.transform.parent = fsm.transform;
			state.AddComponent(logic);
		}
		fsm.SetActive(true);
	}

	static CGMatchArenaSettings LoadArenas(string path)
	{
		CGMatchArenaSettings settings = null;
		ResourceManager.Load(path, (e, p, o, u) => settings = o as CGMatchArenaSettings, ResourceManager.ResourceType.Object);
		EngineLoop.RunUntil(() => settings != null, 5);
		Assert.NotNull(settings);
		return settings;
	}

	[Fact]
	public void FriendChallengeIsSentToTheBuddyAndItsPrivateRoomIsCreated()
	{
		Login();
		CGMultiplayerManager.Init(true, null);
		EngineLoop.Step();

		// J22 (a): the challenge goes to the server under the buddy's code; without an answer the player is told.
		bool? sent = null;
		GSBuddyChallenge.SendChallenge("BUDDY7", ok => sent = ok);
		Assert.True(EngineLoop.RunUntil(() => sent.HasValue, 5));
		Assert.False(sent.Value);
		GSData request = GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "sendBuddyChallenge");
		Assert.Equal("BUDDY7", request.GetString("buddyCode"));
		WriteAnswer(mData, "sendBuddyChallenge", "{}");
		sent = null;
		GSBuddyChallenge.SendChallenge("BUDDY7", ok => sent = ok);
		Assert.True(EngineLoop.RunUntil(() => sent.HasValue, 5));
		Assert.True(sent.Value);

		// J22 (b): the live match with the friend is played in a private room named by the challenger, open to the
		// invited buddy only.
		PWFModeManager pwf = Host.SceneWiring.Create<PWFModeManager>("PWFModeManager");
		CGMatchArenaSettings.CGMatchAreana arena = LoadArenas("onevsonedata/OneVsOne")._Arena[0];
		SelneRa.CGPlayerInfo buddy = new SelneRa.CGPlayerInfo();
		buddy._BuddyCode = "BUDDY7";
		pwf.CreatePrivateTournament(arena, "friends-room-1", new[] { buddy });
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 20));
		Assert.Equal("friends-room-1", PhotonNetwork.room.Name);
		Assert.Equal(2, PhotonNetwork.room.MaxPlayers);
		Assert.Equal(GameType.WithFriends, KOTournamentManager.CurrentGameType);
		Assert.Same(buddy, pwf.pOtherParticipantInfo);
	}

	[Fact]
	public void ChallengesFromTheServerAreListedWithTheWaitingOnesCounted()
	{
		Login();
		WriteAnswer(mData, "challengeGetAll", @"{""challenges"": [
			{""ChallengeID"": ""c1"", ""Challenger"": ""u1"", ""ChallengerName"": ""Ann"", ""State"": ""Waiting"", ""ChallengerScore"": 4, ""ChallengeExpiryTime"": ""2099-01-01T00:00:00Z""},
			{""ChallengeID"": ""c2"", ""Challenger"": ""u2"", ""ChallengerName"": ""Bob"", ""State"": ""Completed"", ""ChallengerScore"": 2, ""OpponentScore"": 3, ""ChallengeExpiryTime"": ""2098-01-01T00:00:00Z""},
			{""ChallengeID"": ""c3"", ""Challenger"": ""u3"", ""ChallengerName"": ""Cid"", ""State"": ""Accepted"", ""ChallengeExpiryTime"": ""2099-01-01T00:00:00Z""}]}");
		Host.SceneWiring.Create<HostSystem>("HostSystem");
		UiPlayWithFriends pwf = Host.SceneWiring.Create<UiPlayWithFriends>("UiPlayWithFriends");
		GameObject holder = new GameObject("Challenges");
		holder.SetActive(false);
		UiChallenges challenges = Host.SceneWiring.Create<UiChallenges>("UiChallenges", holder.transform);
		UiChallengeItem template = Host.SceneWiring.Create<UiChallengeItem>("ChallengeItem", holder.transform);
		if (template.GetComponent<CGWidget>() == null) template.gameObject.AddComponent<CGWidget>();
		challenges._ChallengesMenu._TemplateWidget = template.gameObject;
		challenges._ChallengesMenu._Grid = challenges._Grid;
		holder.SetActive(true);
		EngineLoop.Run(3);

		Assert.Contains(GSLocalServer.Requests, r => r.GetString("eventKey") == "challengeGetAll");
		// The waiting and the completed challenge are listed, the accepted one still being played is not.
		List<string> listed = new List<string>();
		foreach (UiChallengeItem item in challenges._Grid.GetComponentsInChildren<UiChallengeItem>(true))
			if (item != template && item.pChallengeData != null) listed.Add(item.pChallengeData.ChallengeID);
		listed.Sort();
		Assert.Equal(new[] { "c1", "c2" }, listed);
		Assert.False(challenges._NoChallenges.activeSelf);
		Assert.True(challenges._ChallengeNotification.gameObject.activeSelf);
	}

	[Fact]
	public void TournamentChosenFromTheListJoinsARoomForItsArena()
	{
		Login();
		CGMultiplayerManager.Init(true, null);
		EngineLoop.Step();
		CreateFsm(("MainMenu", typeof(StateBase)), ("KOTournament", typeof(KOTournamentLogic)));
		BullyFSM.pInstance.ChangeState("KOTournament");
		EngineLoop.Run(2);
		Host.SceneWiring.Create<UiTopBar>("UiTopBar");
		Host.SceneWiring.Create<UiBottomBar>("UiBottomBar");

		// The list comes from tournamentsettings/Tournaments; the panel (an art prefab) is the scene's own here.
		UiTournamentSelection.ShowTournamentSelection();
		EngineLoop.Run(3);
		UiTournamentSelectionWidget template = Host.SceneWiring.Create<UiTournamentSelectionWidget>("TournamentWidget");
		UiTournamentSelection selection = Host.SceneWiring.Create<UiTournamentSelection>("TournamentSelection");
		selection._TournamentSelectionTemplate = template.gameObject;
		selection.Show(false);
		EngineLoop.Run(3);
		List<UiTournamentSelectionWidget> widgets = new List<UiTournamentSelectionWidget>(selection._Grid.GetComponentsInChildren<UiTournamentSelectionWidget>(true));
		Assert.NotEmpty(widgets);
		UiTournamentSelectionWidget street = widgets.Find(w => w._Id == 0);
		street.OnClicked();
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 30));
		Assert.Equal(0, KOTournamentManager.CurrentTier);
		Assert.Equal(GameType.TwoRounds, KOTournamentManager.CurrentGameType);
		Assert.Equal("RealTimeMultiplayer", CGMultiplayerManager.GetRoomProperty("GAME_MODE", string.Empty));
		Assert.Equal(2, CGMultiplayerManager.GetRoomProperty("PPM", 0));
		Assert.Equal("Tournament_Street", RealTimeTournamentManager._Tournament._TournamentID);
	}

}
