using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRADADEX;
using GameSparks.Core;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Networking;
using UnityEngine;
using Xunit;

/// <summary>The versus modes from the start: quick play against a bot, target shooting, the stage
/// selection, the knock-out tournament from its list to its winner, a friend's challenge pushed by the server, and the
/// challenges inbox, on the shipped data.</summary>
public class PvpModeTests : IDisposable
{
	readonly string mData;

	public PvpModeTests()
	{
		PhotonNetwork.Disconnect();
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		((List<Player>)typeof(PlayerManager).GetField("mPlayers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		// The stage selection keeps the arena last chosen in a static: a new process starts with none.
		TestGame.SetStatic(typeof(UiStageSelection), "mSelectedTier", -1);
		mData = TestGame.CopyServerData("pvp");
		// A player past the first-time tutorials, the first match against a bot among them.
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, new[] { "Congrats", "Tutorial_Explore", "observer_shot2-2", "TutorialvsBot" }.ToJson());
		PlayerPrefs.Save();
		Assert.True(Host.Boot.Run(3000));
	}

	public void Dispose()
	{
		PhotonNetwork.Disconnect();
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	/// <summary>The server pushes a message: its file is put into the stand-in's messages folder.</summary>
	void Push(string extCode, string data)
	{
		string dir = Path.Combine(mData, "messages");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, extCode + ".json"), "{\"extCode\": \"" + extCode + "\", \"data\": " + data + "}");
	}

	static GSData Sent(string eventKey)
	{
		return GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == eventKey);
	}

	static List<KOTournamentPlayer> Players()
	{
		return PlayerManager.Players.ConvertAll(p => (KOTournamentPlayer)p);
	}

	/// <summary>A swipe from the ball up to the goal (as CareerTests.Swipe), then the ball's flight; a real-time match's clock
	/// may end the match before the ball arrives.</summary>
	static void Kick(ScenarioLogic scenario)
	{
		CareerTests.Drag(scenario.ball.position, new Vector3(0.5f, 1.2f, 0f));
		Assert.True(EngineLoop.RunUntil(() => Goal.goal || Goal.miss || CGMatch.pCurrentMatch.GetStatus() != CGMatch.Status.Started, 300));
	}

	/// <summary>The player kicks whenever the ball is theirs to kick (in a turn-based match, on their turn), until done.
	/// A real-time match's minute runs on the wall clock, which the stepped engine outruns: the player kicks at most ten
	/// times a match (the player's record of a match holds twenty shots), and the wait lasts its frames and as many
	/// seconds of the wall clock as they would take at 60 frames a second.</summary>
	static bool PlayUntil(Func<bool> done, int frames)
	{
		ScenarioLogic scenario = UnityEngine.Object.FindObjectOfType<ScenarioLogic>();
		DateTime wall = DateTime.UtcNow.AddSeconds(frames / 60.0);
		int frame = 0;
		EngineLoop.RunUntil(() =>
		{
			if (!done() && scenario.AcceptingSwipes && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started && PlayerManager.GetLocalPlayer<KOTournamentPlayer>().TotalShots < 10
				&& (CGMatch.pCurrentMatch.pGameMode != CGMatch.GameMode.TurnBased || PlayerManager.GetLocalPlayer<Player>().pIsCurrentTurn))
				Kick(scenario);
			return done() || (++frame >= frames && DateTime.UtcNow >= wall);
		}, int.MaxValue);
		return done();
	}

	/// <summary>The street arena of the game type that the stage selection shows.</summary>
	static CGMatchArenaSettings.CGMatchAreana StreetArena()
	{
		return ((CGMatchArenaSettings)typeof(UiStageSelection).GetField("mSelectedSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(UiStageSelection.Instance))._Arena[0];
	}

	/// <summary>The stage selection's 1v3 toggle is tapped; the arenas of the 1v3 game type are shown.</summary>
	static void SetOneVsThree()
	{
		UiStageSelection.Instance._RightSelection._Toggle.OnClick();
		UiStageSelection.Instance.OnUpdatingToggle();
		Assert.True(EngineLoop.RunUntil(() => KOTournamentManager.CurrentGameType == GameType.OneVsThree && UiStageSelection.Instance.isShown, 60 * 5));
		EngineLoop.Run(10);
	}

	[Fact]
	public void QuickPlayAgainstABotTakesTurnsWithEmojisAndCardsToTheResultAndANewMatch()
	{
		GuiSingleton<MainScreen>.Instance.OnClickPlay();
		Assert.True(EngineLoop.RunUntil(() => GuiSingleton<UiOneVsOnePreMatch>.Instance != null && GuiSingleton<UiOneVsOnePreMatch>.Instance.isShown, 120));
		// After the bot-join wait a bot from the bots' data joins, and the turns begin.
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 30));
		KOTournamentPlayer bot = Players().Find(p => p.IsBot);
		Assert.True(MultiplayerBotManager.pInstance.GetBotUUIDPrefix().Length > 0 && bot.UserID.StartsWith(MultiplayerBotManager.pInstance.GetBotUUIDPrefix()));

		// An emoji picked in the HUD's panel shows over the player's picture.
		UITurnbased hud = UnityEngine.Object.FindObjectOfType<UITurnbased>();
		hud._UIEmoji.OnEmojiOrMessageClick("emoji_laugh");
		EngineLoop.Step();
		Assert.True(hud._PlayerEmoji.gameObject.activeSelf);
		Assert.Equal("emoji_laugh", hud._PlayerEmoji._Sprite.spriteName);

		// On the bot's turn the tactic cards show; the rain card cuts the bot's accuracy (its aim's reticle grows).
		TalmeVia.UI.Audibles.UIAudible cards = Resources.FindObjectsOfTypeAll<TalmeVia.UI.Audibles.UIAudible>()[0];
		Assert.True(PlayUntil(() => cards.isShown, 60 * 60));
		Transform reticle = UnityEngine.Object.FindObjectOfType<TalmeVia.GamePlay.AimControlSystem.AimControlManager>()._Reticle3d;
		float before = reticle.localScale.x;
		TalmeVia.UI.Audibles.Audible rain = cards.GetComponentsInChildren<TalmeVia.UI.Audibles.Audible>(true)[0];
		Assert.Equal(AudibleManager.AudibleType.Rain, rain.pType);
		UIEventListener.Get(rain.gameObject).onClick(rain.gameObject);
		EngineLoop.Step();
		Assert.Equal(40f, CGMultiplayerManager.GetRoomProperty("Accuracy_Changed", 0f));
		Assert.True(reticle.localScale.x > before);
		Assert.Contains(cards.GetComponentsInChildren<UILabel>(true), l => l.text == "Rain makes the kick less accurate");

		// The turns go on to the result, sent to the server; the post-match shows its medals, XP and bag.
		Assert.True(PlayUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended, 60 * 300));
		GSData result = Sent("gameResult");
		Assert.Equal(Players().Find(p => p.IsLocal).GoalsScored, result.GetInt("goalsScored"));
		UiOneVsOnePostMatch post = null;
		Assert.True(EngineLoop.RunUntil(() => (post = GuiSingleton<UiOneVsOnePostMatch>.Instance) != null && post.isShown, 60 * 30));
		// The server's medal count is taken for a decided match only (a draw keeps the player's).
		Assert.Equal((result.GetString("won") == string.Empty ? 0 : 12, 120, 2), (UserData.pPlayer.medals, UserData.pPlayer.xp, UserData.pPlayer.level));
		Assert.True(EngineLoop.RunUntil(() => post._BagContainer.activeSelf, 60 * 30));
		Assert.Equal("Bronze Bag", post._LblBagName.text);

		// A new match: the pre-match again, another bot, and the turns again.
		post.OnNewMatchClicked();
		Assert.True(EngineLoop.RunUntil(() => GuiSingleton<UiOneVsOnePreMatch>.Instance.isShown, 60));
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 2 && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
		Assert.NotEqual(bot.UserID, Players().Find(p => p.IsBot).UserID);
		Assert.True(PlayUntil(() => Players().Find(p => p.IsLocal).TotalShots > 0, 60 * 60));
	}

	[Fact]
	public void ABotInATurnBasedMatchMissesItsPlannedMisses()
	{
		GuiSingleton<MainScreen>.Instance.OnClickPlay();
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started && PlayerManager.Players.Count == 2, 60 * 40));
		KOTournamentBotPlayer bot = (KOTournamentBotPlayer)Players().Find(p => p.IsBot);
		// The bot's plan: its second shot a miss, the others goals (the third past a wall across the middle).
		for (int i = 0; i < bot.pBotKickStatus.Length; i++)
			bot.pBotKickStatus[i].shot = i == 1 ? 0 : 1;
		// Each of the bot's kicks, as it ends: goal or not, against its plan for the scenario.
		List<(int planned, bool goal)> kicks = new List<(int, bool)>();
		int shots = 0, goals = 0, planned = -1;
		Assert.True(PlayUntil(() =>
		{
			if (!PlayerManager.GetLocalPlayer<Player>().pIsCurrentTurn && StageManager.matchStateData.currentScenario >= 0 && StageManager.matchStateData.currentScenario < bot.pBotKickStatus.Length)
				planned = bot.pBotKickStatus[StageManager.matchStateData.currentScenario].shot;
			if (bot.TotalShots > shots)
			{
				kicks.Add((planned, bot.GoalsScored > goals));
				(shots, goals) = (bot.TotalShots, bot.GoalsScored);
			}
			return CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended;
		}, 60 * 300));
		// A planned miss misses and a planned goal scores; the ball's random accuracy spread may carry one goal astray.
		Assert.True(kicks.Count >= 3);
		Assert.All(kicks.FindAll(k => k.planned != 1), k => Assert.False(k.goal));
		Assert.True(kicks.FindAll(k => k.planned == 1 && !k.goal).Count <= 1);
	}

	[Fact]
	public void TargetShootingPlaysItsTurnsAtTheFloatingTargetsToTheResult()
	{
		// Play, with the debug "SHOW STAGES" setting, shows the mode picker; its target shooting button enters the mode.
		PlayerPrefs.SetInt("Show_Stages", 1);
		GuiSingleton<MainScreen>.Instance.OnClickPlay();
		UIModeSelect picker = GuiSingleton<UiMainMenu>.Instance._ModeSelect;
		Assert.True(EngineLoop.RunUntil(() => picker.isShown, 30));
		picker.transform.Find("TurnbasedTargetShooting").GetComponent<UIButton>().OnClick();
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
		Assert.Equal(Stage.National, StageManager.currentStage);
		Assert.True(PlayUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended, 60 * 300));
		// A hit is worth 10 points, more where the shot has gone through the round's floating targets.
		KOTournamentPlayer local = Players().Find(p => p.IsLocal);
		Assert.True(local.GoalsScored > 0 && local.Score >= 10 * local.GoalsScored);
		Assert.True(EngineLoop.RunUntil(() => GuiSingleton<UiOneVsOnePostMatch>.Instance != null && GuiSingleton<UiOneVsOnePostMatch>.Instance.isShown, 60 * 30));
	}

	[Fact]
	public void OneVsOneShowsEveryArenaWithItsFeeMedalStakesAndLock()
	{
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.OneVsOne);
		Assert.True(EngineLoop.RunUntil(() => UiStageSelection.Instance != null && UiStageSelection.Instance.isShown, 60));
		EngineLoop.Run(10);

		List<UiStageInfo> stages = UiStageSelection.Instance._Grid.GetComponentsInChildren<UiStageInfo>(true).Where(s => s._Id >= 0).ToList();
		Assert.Equal(new[] { "STREET", "CITYPLAYGROUND", "NATIONAL", "NATIONAL_II", "INTERNATIONAL", "INTERNATIONAL_II", "OVERSEA", "SNOWCLIFF" }, stages.Select(s => s.name));
		UiStageInfo street = stages[0], city = stages[1];
		Assert.Equal(("100", "10", "-5", "200"), (street._Fee.text, street._Win.text, street._Loss.text, street._Reward.text));
		Assert.Equal(("200", "12", "-6"), (city._Fee.text, city._Win.text, city._Loss.text));
		// A new player (no medals) plays the first arena only; the next one asks for its medals.
		Assert.False(street._LockedState.activeSelf);
		Assert.True(city._LockedState.activeSelf);
		Assert.Equal("Win 100", city._MedalsRequired.text);
	}

	[Fact]
	public void OneVsOneArenaChosenIsPlayedAgainstABotToItsPostMatchWithItsFeeAndMedalsSettled()
	{
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.OneVsOne);
		Assert.True(EngineLoop.RunUntil(() => UiStageSelection.Instance != null && UiStageSelection.Instance.isShown, 60));
		EngineLoop.Run(10);
		List<UiStageInfo> stages = UiStageSelection.Instance._Grid.GetComponentsInChildren<UiStageInfo>(true).Where(s => s._Id >= 0).ToList();
		// The arena locked by medals is refused: nothing starts.
		UiStageSelection.Instance.OnSelectingMode(stages[1].gameObject);
		EngineLoop.Run(30);
		Assert.False(CGMultiplayerManager.pIsInRoom);

		// The street arena: its match is played on the match clock (the wall clock), cut short here.
		CGMatchArenaSettings.CGMatchAreana street = StreetArena();
		street._PlayDuration = 4;
		street._ExtraTimeOnMatchTie = 3;
		int coins = UserData.pPlayer.softCurrency;
		UiStageSelection.Instance.OnSelectingMode(stages[0].gameObject);
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 60));
		Assert.Equal(GameType.OneVsOne, KOTournamentManager.CurrentGameType);
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 2 && CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
		Assert.True(Players().Find(p => p.IsBot) != null);
		// The fee is taken once the match has its players.
		Assert.Equal(coins - street._BetAmount, UserData.pPlayer.softCurrency);
		Assert.True(PlayUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended && CGMatch.pCurrentMatch.GetWinner() != null, 60 * 300));
		UiOneVsOnePostMatch post = null;
		Assert.True(EngineLoop.RunUntil(() => (post = GuiSingleton<UiOneVsOnePostMatch>.Instance) != null && post.isShown, 60 * 30));
		bool won = CGMatch.pCurrentMatch.GetWinner().IsLocal;
		Assert.Equal(coins - street._BetAmount + (won ? street._WinnerAmount : 0), UserData.pPlayer.softCurrency);
		// The medal stake: won, or lost (no more than the player holds).
		Assert.True(EngineLoop.RunUntil(() => SelneRa.SoccerHeroes.Gameplay.MedalSystem.MedalSystemManager.GetCurrentMedalCount() == (won ? 10 : 0), 60 * 5));
		// Once its count has run (the animator is switched off), the post-match shows the player's medals.
		Assert.True(EngineLoop.RunUntil(() => post._2PlayersMatchInfo._Players[0]._Medal.countLabel.text == (won ? "10" : "0") && !post._2PlayersMatchInfo._Players[0]._Medal.enabled, 60 * 10));

		// Back shows the arenas again; with the 1v3 toggle set there, the street arena is played against three bots to its
		// post-match, which shows the four players and the player's medals.
		post.OnBackButtonClicked();
		Assert.True(EngineLoop.RunUntil(() => UiStageSelection.Instance.isShown, 60 * 5));
		EngineLoop.Run(10);
		SetOneVsThree();
		street = StreetArena();
		street._PlayDuration = 4;
		street._ExtraTimeOnMatchTie = 3;
		coins = UserData.pPlayer.softCurrency;
		string log = MenuTests.Log(() =>
		{
			UiStageSelection.Instance.OnSelectingMode(stages[0].gameObject);
			Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 4 && CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
			Assert.Equal(3, Players().Count(p => p.IsBot));
			Assert.Equal(coins - street._BetAmount, UserData.pPlayer.softCurrency);
			Assert.True(PlayUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended && CGMatch.pCurrentMatch.GetWinner() != null, 60 * 300));
			Assert.True(EngineLoop.RunUntil(() => (post = GuiSingleton<UiOneVsOnePostMatch>.Instance) != null && post.isShown, 60 * 30));
			UiOneVsOnePostMatch.UiPostMatchPlayerInfo[] rows = post._4PlayersMatchInfo._Players;
			Assert.Equal(Players().Select(p => p.IsLocal ? UserData.pPlayer.displayName.Split(' ')[0] : p.Name.Split(' ')[0]).OrderBy(n => n), rows.Select(r => r._Name.text).OrderBy(n => n));
			string medals = SelneRa.SoccerHeroes.Gameplay.MedalSystem.MedalSystemManager.GetCurrentMedalCount().ToString();
			Assert.True(EngineLoop.RunUntil(() => rows.Any(r => r._StatsRank.text == UserData.pPlayer.displayName.Split(' ')[0] && r._Medal.countLabel.text == medals && !r._Medal.enabled), 60 * 10));
		});
		Assert.DoesNotContain("Exception:", log);
	}

	[Fact]
	public void OneVsThreeTiedBetweenTwoBotsAboveThePlayerShowsTheTiePopupWhoseNewMatchStartsTheArenaAgain()
	{
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.OneVsOne);
		Assert.True(EngineLoop.RunUntil(() => UiStageSelection.Instance != null && UiStageSelection.Instance.isShown, 60));
		EngineLoop.Run(10);
		SetOneVsThree();
		CGMatchArenaSettings.CGMatchAreana street = StreetArena();
		street._PlayDuration = 4;
		UiStageInfo stage = UiStageSelection.Instance._Grid.GetComponentsInChildren<UiStageInfo>(true).First(s => s._Id >= 0);
		int coins = UserData.pPlayer.softCurrency;
		string log = MenuTests.Log(() =>
		{
			UiStageSelection.Instance.OnSelectingMode(stage.gameObject);
			Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 4 && CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
			// The player takes no kick; once the bots have ended (the player ends after the time-up is shown), the two best
			// bots are set level above the player, the third between them and the player.
			List<KOTournamentPlayer> bots = Players().Where(p => p.IsBot).ToList();
			DateTime wall = DateTime.UtcNow.AddSeconds(30);
			Assert.True(EngineLoop.RunUntil(() => bots.All(b => b.pStatus == Player.Status.Ended) || DateTime.UtcNow > wall, int.MaxValue) && DateTime.UtcNow <= wall);
			Assert.NotEqual(Player.Status.Ended, PlayerManager.GetLocalPlayer<Player>().pStatus);
			bots = bots.OrderByDescending(b => b.Score).ToList();
			bots[0].Score = bots[1].Score = Math.Max(2, bots[0].Score);
			bots[2].Score = 1;
			int[] scores = Players().Select(p => p.Score).OrderByDescending(x => x).ToArray();
			FourPlayersMatchTie tie = null;
			Assert.True(EngineLoop.RunUntil(() => (tie = UnityEngine.Object.FindObjectOfType<FourPlayersMatchTie>()) != null && tie.isShown, 60 * 30));
			EngineLoop.Run(5);
			Assert.Equal(scores.Select(x => x.ToString()), tie._PlayerInfo.Select(r => r._Score.text));
			Assert.Equal(new[] { "1", "1", "3", "4" }, tie._PlayerInfo.Select(r => r._Rank.text));
			Assert.Equal("0", tie._PlayerInfo.Single(r => r._PlayerBase[0].color == tie._LocalPlayerIndicator)._Score.text);
			tie.OnNewMatchClicked();
			Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 4 && CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
			Assert.Equal(coins - 2 * street._BetAmount, UserData.pPlayer.softCurrency);
		});
		Assert.DoesNotContain("Exception:", log);
	}

	[Fact]
	public void OneVsOneArenaDearerThanThePlayersCoinsIsRefused()
	{
		// The game started again for a player with 50 coins, less than the street arena's fee of 100.
		TestGame.Answer(mData, "DeviceAuthenticationRequest", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameSparks", "data", "DeviceAuthenticationRequest.json")).Replace("\"softCurrency\": 500", "\"softCurrency\": 50"));
		EngineLoop.Reset();
		TestGame.ClearUserData();
		Assert.True(Host.Boot.Run(3000));
		Assert.Equal(50, UserData.pPlayer.softCurrency);
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.OneVsOne);
		Assert.True(EngineLoop.RunUntil(() => UiStageSelection.Instance != null && UiStageSelection.Instance.isShown, 60));
		EngineLoop.Run(10);
		UiStageInfo street = UiStageSelection.Instance._Grid.GetComponentsInChildren<UiStageInfo>(true).First(s => s._Id >= 0);
		UiStageSelection.Instance.OnSelectingMode(street.gameObject);
		EngineLoop.Run(30);
		Assert.False(CGMultiplayerManager.pIsInRoom);
		Assert.Equal(50, UserData.pPlayer.softCurrency);
	}

	[Fact]
	public void KOTournamentFromItsListToTheBracketAndItsMatchesToAWinner()
	{
		UserData.pInstance.CurrentMedals = 10;
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.KOTournament);
		Assert.True(EngineLoop.RunUntil(() => UiTournamentSelection.Instance != null && UiTournamentSelection.Instance.isShown, 60));
		EngineLoop.Run(5);
		List<UiTournamentSelectionWidget> list = UiTournamentSelection.Instance._Grid.GetComponentsInChildren<UiTournamentSelectionWidget>(true).Where(w => w._Id >= 0).ToList();
		Assert.Equal(4, list.Count);
		Assert.Equal(("250", "6", false), (list[0]._Fee.text, list[0]._WinMedalCount.text, list[0]._LockedTier.activeSelf));

		list[0].OnClicked();
		// Its matches are played on the match clock (the wall clock, which the stepped engine outruns): their minute, and
		// the extra time of a tie, are cut short here.
		RealTimeTournamentManager._Tournament._PlayDuration = 3;
		RealTimeTournamentManager._Tournament._ExtraTimeOnMatchTie = 3;
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 60));
		EngineLoop.Run(10);
		Assert.Equal("Tournament_Street", RealTimeTournamentManager._Tournament._TournamentID);
		Assert.Equal(GameType.TwoRounds, KOTournamentManager.CurrentGameType);
		Assert.Equal("RealTimeMultiplayer", CGMultiplayerManager.GetRoomProperty("GAME_MODE", string.Empty));
		UIKOTournamentTree tree = GuiSingleton<UIKOTournamentTree>.Instance;
		Assert.True(tree.isShown);
		Assert.Equal("250", tree._PlayerBetAmount.text);
		// Two rounds: no quarter-finals; the player waits in the first semi-final.
		Assert.False(tree._QuarterFinalSet.gameObject.activeSelf);
		Assert.Equal(UserData.pPlayer.displayName, tree._KOTournamentStageInfo.Find(m => m.Stage == TournamentStages.SemiFinal && m._Group == 1)._Player1._ParentWidget._Label.text);

		// Bots fill the room; the semi-finals are played at once, then the final.
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 4 && PlayerManager.Players.TrueForAll(p => p.pStatus == Player.Status.StartedPlaying), 60 * 40));
		// The entry's medals are paid once the player's match has its players.
		Assert.Equal(10 - RealTimeTournamentManager._Tournament.pLoseMedals, UserData.pInstance.CurrentMedals);
		Assert.True(PlayUntil(() => Players().FindAll(p => p.pCurrentStage == TournamentStages.Final).Count == 2, 60 * 120));
		List<KOTournamentPlayer> finalists = Players().FindAll(p => p.pCurrentStage == TournamentStages.Final);
		int coins = UserData.pPlayer.softCurrency;
		Assert.True(PlayUntil(() => finalists.TrueForAll(p => p.pStatus == Player.Status.Ended), 60 * 120));
		EngineLoop.Run(10);
		KOTournamentPlayer winner = Assert.Single(Players(), p => p.pTournamentsWonInSession == 1);
		Assert.Contains(winner, finalists);
		Assert.Equal(finalists.Max(p => p.Score), winner.Score);
		// The player's own record of the tournament: won, or lost on the way.
		Dictionary<string, int> record = winner.IsLocal ? UserData.pInstance.TournamentsWon : UserData.pInstance.TournamentsLost;
		Assert.Equal(1, record["Tournament_Street"]);
		// The server counts every live match started, and a tournament won.
		List<GSData> progress = GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "achievementUpdateProgress").ConvertAll(r => r.GetGSData("progress"));
		Assert.Contains(progress, p => p.GetInt("PlayLiveMatch") == 1);
		Assert.Equal(winner.IsLocal, progress.Exists(p => p.GetInt("WinTournaments") == 1));
		// Once the final's end cutscene plays, the player is paid as its winner or its runner-up, and a win is counted.
		EngineLoop.Run(60);
		int paid = winner.IsLocal ? RealTimeTournamentManager._Tournament._WinnerAmount : finalists.Exists(p => p.IsLocal) ? RealTimeTournamentManager._Tournament._RunnerUpAmount : 0;
		Assert.Equal(coins + paid, UserData.pPlayer.softCurrency);
		Assert.Equal(winner.IsLocal, GSLocalServer.Requests.Exists(r => r.GetString("eventKey") == "achievementUpdateProgress" && r.GetGSData("progress").GetInt("FirstWin") == 1));
		// After the player's final the bracket is its post-match: the post-match kitty in place of the pre-match one.
		Assert.True(!finalists.Exists(p => p.IsLocal) || (tree.isShown && tree._PostMatchKitty.gameObject.activeSelf && !tree._PreMatchKitty.gameObject.activeSelf));
	}

	[Fact]
	public void FriendsChallengeFromTheServerShowsItsBannerWhoseButtonAcceptsIt()
	{
		// Kofi's challenge: its banner stays up for its duration, then goes untapped.
		Push("BuddyChallengeMessage", @"{""Message"": ""Kofi challenges you!"", ""BuddyCode"": ""KOFI7"", ""Priority"": ""1"", ""Duration"": ""2""}");
		UiBannerNotification banner = Resources.FindObjectsOfTypeAll<UiBannerNotification>()[0];
		Assert.True(EngineLoop.RunUntil(() => banner.isShown, 600));
		EngineLoop.Run(60);
		Assert.True(banner.isShown);
		Assert.True(EngineLoop.RunUntil(() => !banner.isShown, 60 * 5));

		// Ann's challenge shows next; tapped once it has been up, it answers hers alone.
		Push("BuddyChallengeMessage", @"{""Message"": ""Ann challenges you!"", ""BuddyCode"": ""ANN1"", ""Priority"": ""1"", ""Duration"": ""10""}");
		Assert.True(EngineLoop.RunUntil(() => banner.isShown, 600));
		Assert.Contains(banner.GetComponentsInChildren<UILabel>(true), l => l.text == "Ann challenges you!" && l.gameObject.activeInHierarchy);
		EngineLoop.Run(60);
		Assert.True(banner.isShown);
		banner.OnButtonClick();
		EngineLoop.Run(3);
		Assert.DoesNotContain(GSLocalServer.Requests, r => r.GetString("eventKey") == "respondBuddyChallenge" && r.GetString("buddyCode") == "KOFI7");
		GSData answer = Sent("respondBuddyChallenge");
		Assert.Equal(("Approved", "ANN1"), (answer.GetString("response"), answer.GetString("buddyCode")));
		Assert.Null(Host.Boot.Popup);

		// The server then tells the challenger the room of the match: it makes the private room and waits for the buddy.
		Push("BuddyChallengeAccepted", @"{""arenaTier"": 2, ""roomName"": ""room-player1-ann1"", ""challengerBuddyCode"": """ + UserData.pPlayer.buddyCode + @"""}");
		Assert.True(EngineLoop.RunUntil(() => BullyFSM.pInstance.current.name == States.PlayWithFriends, 30));
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 60));
		Assert.Equal("room-player1-ann1", PhotonNetwork.room.Name);
		Assert.Equal(Stage.CityPlayground, StageManager.currentStage);
		Assert.Equal("Waiting for your buddy...", Host.Boot.Popup);
	}

	static Dictionary<string, UiChallengeItem> Rows(UiPlayWithFriends screen)
	{
		return screen._ChallengesUI._Grid.GetComponentsInChildren<UiChallengeItem>(true).Where(i => i.pChallengeData != null).ToDictionary(i => i.pChallengeData.ChallengeID);
	}

	[Fact]
	public void ChallengeFriendsListsTheServersChallengesAnswersOneAndSettlesTheOthersResult()
	{
		// Besides the shipped challenge (Ann's, waiting for an answer) the server has the player's finished one to Bob.
		string shipped = File.ReadAllText(Path.Combine(mData, "challengeGetAll.json"));
		TestGame.Answer(mData, "challengeGetAll", shipped.Replace("\"challenges\": [", @"""challenges"": [ {""ChallengeID"": ""challenge_bob_1"",
			""ChallengeOwnerUUID"": ""5c0000000000000000000001"", ""Challenger"": ""5c0000000000000000000001"", ""ChallengerName"": ""Player"",
			""OpponentName"": ""Bob"", ""Receivers"": [""5c0000000000000000000003""], ""State"": ""Completed"", ""ChallengerScore"": 5,
			""OpponentScore"": 3, ""BetAmount"": 100, ""RewardAmount"": 200, ""ChallengeExpiryTime"": ""2023-11-15T09:00:00Z"", ""MatchData"": {""_Stage"": 1}},"));
		int cash = UserData.pPlayer.softCurrency;
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.ChallengeFriends);
		EngineLoop.Run(30);
		UiPlayWithFriends screen = GuiSingleton<UiPlayWithFriends>.Instance;
		Assert.True(screen.isShown);
		Assert.Equal(UiPlayWithFriends.TabInbox, screen.pTab);
		Dictionary<string, UiChallengeItem> rows = Rows(screen);
		Assert.Equal(new[] { "challenge_ann_1", "challenge_bob_1" }, rows.Keys.OrderBy(k => k));
		Assert.True(rows["challenge_ann_1"]._ReplyBtn.gameObject.activeSelf);
		Assert.True(rows["challenge_bob_1"]._ResultBtn.gameObject.activeSelf);

		// Bob's finished challenge: the player won 5-3, and the stake is won.
		rows["challenge_bob_1"].OnClickResult();
		EngineLoop.Run(3);
		UiChallengeResult result = UnityEngine.Object.FindObjectOfType<UiChallengeResult>();
		Assert.Equal(("5", "3", "YOU WIN!"), (result._MyScore.text, result._OtherPlayerScore.text, result._ChallengeCompleteGroupResult.text));
		// (the stake paid: waits on UserData.AddSoftCurrency)
		result.OnClickBack();
		EngineLoop.Run(3);
		Assert.Equal("challenge_bob_1", Sent("challengeDelete").GetString("challengeId"));

		// Ann's waiting challenge is answered: refused, it goes back to her as refused.
		rows = Rows(screen);
		Assert.Single(rows);
		rows["challenge_ann_1"].OnClickReply();
		EngineLoop.Run(3);
		result = UnityEngine.Object.FindObjectOfType<UiChallengeResult>();
		Assert.True(result._ReplyGroup.activeSelf);
		result.OnClickReject();
		EngineLoop.Run(3);
		GSData sent = Sent("challengeSend").GetGSData("challenge");
		Assert.Equal((int)CGChallengeData.ChallengeState.Rejected, (int)sent.GetInt("State"));
		Assert.Equal(new List<string> { "5c0000000000000000000002" }, sent.GetStringList("Receivers"));
		Assert.True(screen._ChallengesUI._NoChallenges.activeSelf);
	}

	[Fact]
	public void AnAcceptedChallengeIsPlayedWithKicksAndItsScoreAndStakeSettle()
	{
		int before = UserData.pPlayer.softCurrency;
		// Ann's challenge, her score one the player does not reach here; and the player's to Bob, which Bob refused.
		const int ann = 100000;
		TestGame.Answer(mData, "challengeGetAll", File.ReadAllText(Path.Combine(mData, "challengeGetAll.json")).Replace("\"ChallengerScore\": 4", "\"ChallengerScore\": " + ann)
			.Replace("\"challenges\": [", @"""challenges"": [ {""ChallengeID"": ""challenge_bob_3"", ""ChallengeOwnerUUID"": ""5c0000000000000000000001"",
			""Challenger"": ""5c0000000000000000000001"", ""ChallengerName"": ""Player"", ""OpponentName"": ""Bob"", ""Receivers"": [""5c0000000000000000000003""],
			""State"": ""Rejected"", ""BetAmount"": 100, ""RewardAmount"": 200, ""ChallengeExpiryTime"": ""2099-11-15T09:00:00Z"", ""MatchData"": {""_Stage"": 0}},"));
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.ChallengeFriends);
		EngineLoop.Run(30);
		// The refusal's stake comes back.
		int cash = UserData.pPlayer.softCurrency;
		Assert.Equal(before + 100, cash);
		Rows(GuiSingleton<UiPlayWithFriends>.Instance)["challenge_ann_1"].OnClickReply();
		EngineLoop.Run(3);
		// The match is played on the match clock (the wall clock): its minute is cut short here.
		CGMatchArenaSettings.CGMatchAreana street = PWFModeManager.pInstance.pArenaInfo._Arena[0];
		(street._PlayDuration, street._ExtraTimeOnMatchTie) = (4, 3);
		UnityEngine.Object.FindObjectOfType<UiChallengeResult>().OnClickAccept();
		EngineLoop.Run(3);
		// The stake is taken and the challenge goes back to Ann as accepted; the player plays it alone, with kicks.
		Assert.Equal((int)CGChallengeData.ChallengeState.Accepted, (int)Sent("challengeSend").GetGSData("challenge").GetInt("State"));
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
		Assert.Equal(cash - 100, UserData.pPlayer.softCurrency);
		Assert.True(PlayUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended, 60 * 300));
		KOTournamentPlayer local = Players().Find(p => p.IsLocal);
		Assert.True(local.TotalShots > 0);

		// After the end cutscene the score goes back to Ann, and the result settles the stake.
		UiChallengeResult result = null;
		Assert.True(EngineLoop.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<UiChallengeResult>()) != null && result.isShown, 60 * 30));
		GSData sent = Sent("challengeSend").GetGSData("challenge");
		Assert.Equal(((int)CGChallengeData.ChallengeState.Completed, local.Score), ((int)sent.GetInt("State"), (int)sent.GetInt("OpponentScore")));
		Assert.True(local.Score < ann);
		Assert.Equal(cash - 100, UserData.pPlayer.softCurrency);
		// The header has told the player of the loss.
		HeaderTextManager header = Resources.FindObjectsOfTypeAll<HeaderTextManager>()[0];
		Assert.Equal((false, true, false), (header._Win.gameObject.activeSelf, header._Lose.gameObject.activeSelf, header._Tie.gameObject.activeSelf));

		// Closed, the result leads back to the friends' screen, which lists the refusal again and pays nothing more for it.
		result.OnClickBack();
		Assert.True(EngineLoop.RunUntil(() => GuiSingleton<UiPlayWithFriends>.Instance.isShown, 60 * 5));
		EngineLoop.Run(30);
		Assert.True(Rows(GuiSingleton<UiPlayWithFriends>.Instance)["challenge_bob_3"]._RefundText.gameObject.activeSelf);
		Assert.Equal(cash - 100, UserData.pPlayer.softCurrency);
	}

	[Fact]
	public void ARemindedSentChallengeIsSentToItsReceiverAndTheLoadingCursorGoes()
	{
		// The server lists the player's challenge to Bob, still waiting for his answer.
		string shipped = File.ReadAllText(Path.Combine(mData, "challengeGetAll.json"));
		TestGame.Answer(mData, "challengeGetAll", shipped.Replace("\"challenges\": [", @"""challenges"": [ {""ChallengeID"": ""challenge_bob_2"",
			""ChallengeOwnerUUID"": ""5c0000000000000000000001"", ""Challenger"": ""5c0000000000000000000001"", ""ChallengerName"": ""Player"",
			""OpponentName"": ""Bob"", ""Receivers"": [""5c0000000000000000000003""], ""State"": ""Waiting"", ""ChallengerScore"": 5, ""BetAmount"": 100,
			""RewardAmount"": 200, ""ChallengeExpiryTime"": ""2099-11-15T09:00:00Z"", ""BuzzExpireTime"": ""2020-01-01T00:00:00Z"", ""MatchData"": {""_Stage"": 0}},"));
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.ChallengeFriends);
		EngineLoop.Run(30);
		UiChallengeItem bob = Rows(GuiSingleton<UiPlayWithFriends>.Instance)["challenge_bob_2"];
		Assert.True(bob._NudgeBtn.gameObject.activeInHierarchy && bob._NudgeBtn.isEnabled);
		// Remind: the loading cursor shows until the server has the challenge again.
		bob.NudgeFriend();
		Assert.True(EngineLoop.RunUntil(() => !UiLoadingCursor.IsActive(), 30));
		GSData sent = Sent("challengeSend").GetGSData("challenge");
		Assert.Equal("challenge_bob_2", sent.GetString("ChallengeID"));
		Assert.Equal(new List<string> { "5c0000000000000000000003" }, sent.GetStringList("Receivers"));
	}

	[Fact]
	public void TheWallCardPlayedOnTheBotsTurnMakesItsWallDefendersJump()
	{
		GuiSingleton<MainScreen>.Instance.OnClickPlay();
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started && PlayerManager.Players.Count == 2, 60 * 40));
		TalmeVia.UI.Audibles.UIAudible cards = Resources.FindObjectsOfTypeAll<TalmeVia.UI.Audibles.UIAudible>()[0];
		// The bot's turn in a scenario with a wall: the cards show.
		Assert.True(PlayUntil(() => cards.isShown && StageManager.Instance.GetScenarioData() != null && StageManager.Instance.GetScenarioData().obstacles.Exists(o => o.type == ObstacleType.WallDefender), 60 * 120));
		int walls = StageManager.Instance.GetScenarioData().obstacles.Count(o => o.type == ObstacleType.WallDefender);
		// The cards were drawn from those the scenario allows, the wall's among them.
		Assert.Equal(10L, Sent("equipmentGetObserverModeCards").GetGSData("currentAudibleStates").GetNumber("Wall"));
		List<Defender> reacting = new List<Defender>();
		Action<Defender> react = d => reacting.Add(d);
		Defender.OnDefenderReactingToBall += react;
		try
		{
			TalmeVia.UI.Audibles.Audible wall = cards.GetComponentsInChildren<TalmeVia.UI.Audibles.Audible>(true).First(c => c.pType == AudibleManager.AudibleType.Wall);
			UIEventListener.Get(wall.gameObject).onClick(wall.gameObject);
			EngineLoop.Run(20);
		}
		finally
		{
			Defender.OnDefenderReactingToBall -= react;
		}
		Assert.Equal(walls, reacting.Distinct().Count(d => d.pType == ObstacleType.WallDefender));
	}
}
