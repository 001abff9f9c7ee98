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

/// <summary>The versus modes from the start (issue 22; jobs J19-J23): the stage selection, the knock-out tournament's
/// list and bracket, a friend's challenge pushed by the server, and the challenges inbox, on the shipped data.</summary>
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
		mData = TestGame.CopyServerData("pvp");
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, new[] { "Congrats", "Tutorial_Explore" }.ToJson());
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
		Assert.Equal("win 100", city._MedalsRequired.text);
	}

	[Fact]
	public void KOTournamentListsTheTournamentsAndTheOneChosenOpensItsBracketInARoom()
	{
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect(States.KOTournament);
		Assert.True(EngineLoop.RunUntil(() => UiTournamentSelection.Instance != null && UiTournamentSelection.Instance.isShown, 60));
		EngineLoop.Run(5);
		List<UiTournamentSelectionWidget> list = UiTournamentSelection.Instance._Grid.GetComponentsInChildren<UiTournamentSelectionWidget>(true).Where(w => w._Id >= 0).ToList();
		Assert.Equal(4, list.Count);
		Assert.Equal(("250", "6", false), (list[0]._Fee.text, list[0]._WinMedalCount.text, list[0]._LockedTier.activeSelf));

		list[0].OnClicked();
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
	}

	[Fact]
	public void FriendsChallengeFromTheServerShowsItsBannerWhoseButtonAcceptsIt()
	{
		Push("BuddyChallengeMessage", @"{""Message"": ""Ann challenges you!"", ""BuddyCode"": ""ANN1"", ""Priority"": ""1"", ""Duration"": ""10""}");
		UiBannerNotification banner = Resources.FindObjectsOfTypeAll<UiBannerNotification>()[0];
		Assert.True(EngineLoop.RunUntil(() => banner.isShown, 600));
		Assert.Contains(banner.GetComponentsInChildren<UILabel>(true), l => l.text == "Ann challenges you!" && l.gameObject.activeInHierarchy);

		banner.OnButtonClick();
		EngineLoop.Run(3);
		GSData answer = Sent("respondBuddyChallenge");
		Assert.Equal(("Approved", "ANN1"), (answer.GetString("response"), answer.GetString("buddyCode")));
		Assert.Null(Host.Boot.Popup);

		// The server then tells the challenger the room of the match: it makes the private room and waits for the buddy.
		Push("BuddyChallengeAccepted", @"{""arenaTier"": 2, ""roomName"": ""room-player1-ann1"", ""challengerBuddyCode"": """ + UserData.pPlayer.buddyCode + @"""}");
		Assert.True(EngineLoop.RunUntil(() => BullyFSM.pInstance.current.name == States.PlayWithFriends, 30));
		// (the room: waits on the match rig)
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
		Assert.Equal(("5", "3", "you_win"), (result._MyScore.text, result._OtherPlayerScore.text, result._ChallengeCompleteGroupResult.text));
		// (the stake paid: waits on UserData.AddSoftCurrency, issue 20)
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
}
