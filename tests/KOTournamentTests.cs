using System;
using System.Collections.Generic;
using System.Reflection;
using SelneRa.Gameplay;
using SelneRa.Networking;
using UnityEngine;
using Xunit;

/// <summary>The knock-out tournament's bracket (issue 9) on the Photon offline stand-in.</summary>
public class KOTournamentTests : IDisposable
{
	readonly string mData;

	public KOTournamentTests()
	{
		PhotonNetwork.Disconnect();
		TestGame.Reset();
		TestGame.ClearUserData();
		((List<Player>)typeof(PlayerManager).GetField("mPlayers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		mData = TestGame.CopyServerData("ko");
		TestGame.AddSkin(mData);
	}

	public void Dispose()
	{
		PhotonNetwork.Disconnect();
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	[Fact]
	public void KnockOutStageWinnerAdvancesToTheFinalAndTheLoserIsOut()
	{
		UnityEngine.Random.InitState(3);
		TestGame.Login();
		Host.SceneWiring.Create<PlayerIOManager>("PlayerIOManager").SetDatabase();
		Host.SceneWiring.Create<TutorialManager>("TutorialManager");
		Host.SceneWiring.Create<StageManager>("StageManager");
		Host.SceneWiring.Create<GuiManager>("GuiManager");
		Host.SceneWiring.Create<ChallengerMannequin>("ChallengerMannequin", null, 1);
		if (CoroutineManager.Instance == null) Host.SceneWiring.Create<CoroutineManager>("CoroutineManager", null, 0);
		MultiplayerBotManager.pInstance.Init();
		CGMultiplayerManager.Init(true, null);
		EngineLoop.Run(3);

		// Two rounds: four players, two a match, bots filling the bracket. The manager's timer brings all bots but
		// the last (it counts on the server's round trip before a bot shows up; offline the bot is there at once),
		// so the last one is added as the manager adds them.
		CGMatchArenaSettings.CGMatchAreana arena = SelneRa.ResourceManager.LoadFromResources<CGMatchArenaSettings>("tournamentsettings/KOTournament2Rounds")._Arena[0];
		KOTournamentManager manager = new GameObject("KOTournamentManager").AddComponent<KOTournamentManager>();
		manager.Init();
		manager.JoinTournament(arena);
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 3, 60 * 5));
		PlayerManager.AddBot();

		// After the pre-match wait every semi-final enters gameplay: the local player and a bot in group 1, two
		// bots in group 2.
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.TrueForAll(p => p.pStatus >= Player.Status.EnteringGamePlay), 60 * 20));
		List<KOTournamentBotPlayer> semi = PlayerManager.Players.FindAll(p => ((CGKOTournamentPlayer)p).pGroupId == 2).ConvertAll(p => (KOTournamentBotPlayer)p);
		Assert.Equal(2, semi.Count);
		Assert.All(PlayerManager.Players, p => Assert.Equal(TournamentStages.SemiFinal, ((CGKOTournamentPlayer)p).pCurrentStage));

		// Group 2's bots are made ready as the master makes bots ready (the first commit leaves that, and their
		// scoring sequence, to code it never calls); the match counts down and starts.
		foreach (KOTournamentBotPlayer bot in semi) bot.pStatus = Player.Status.ReadyToPlay;
		Assert.True(EngineLoop.RunUntil(() => semi.TrueForAll(b => b.pStatus == Player.Status.StartedPlaying), 60 * 10));
		// At time over each bot reports its score and ends, as the bots do.
		semi[0].Score = 80;
		semi[1].Score = 120;
		foreach (KOTournamentBotPlayer bot in semi) bot.pStatus = Player.Status.Ended;
		EngineLoop.RunUntil(() => semi[1].pCurrentStage == TournamentStages.Final, 60);

		// The winner moves on to the final, in group 1 (where the other semi-final's winner joins it); the loser
		// stays behind in the semi-final, out of the tournament.
		Assert.Equal(TournamentStages.Final, semi[1].pCurrentStage);
		Assert.Equal(1, semi[1].pGroupId);
		Assert.Equal(TournamentStages.SemiFinal, semi[0].pCurrentStage);
		Assert.Equal(2, semi[0].pGroupId);
		// The other semi-final is untouched.
		Assert.All(PlayerManager.Players.FindAll(p => ((CGKOTournamentPlayer)p).pGroupId == 1 && p != semi[1]), p => Assert.Equal(TournamentStages.SemiFinal, ((CGKOTournamentPlayer)p).pCurrentStage));
	}
}
