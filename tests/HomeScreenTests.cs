using System;
using System.IO;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>The home screen as a user meets it after the first-time tutorial match: the onboarding chain
/// and the bag slot strip.</summary>
public class HomeScreenTests : IDisposable
{
	string mData;

	public HomeScreenTests()
	{
		TestGame.Reset();
		PlayerPrefs.Save();
		TestGame.NewProcess();
	}

	public void Dispose()
	{
		// A bot match played leaves its room and players behind, which a new process starts without.
		PhotonNetwork.Disconnect();
		((System.Collections.Generic.List<SelneRa.Gameplay.Player>)typeof(SelneRa.Gameplay.PlayerManager).GetField("mPlayers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		EngineLoop.Reset();
		if (mData != null)
			TestGame.DropServerData(mData);
	}

	/// <summary>Waits for the tutorial step named to show, then taps on to the next.</summary>
	static void Tap(string step)
	{
		Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.pActiveTutorialName == step, 600), "waited for " + step + ", shown: " + TutorialManager.Instance.pActiveTutorialName);
		TutorialManager.Instance.FinishTutorial();
	}

	static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	[Fact]
	public void TheStripShowsTheServersBagsATappedSlotUnlocksAndABagWonLaterDropsIn()
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		EngineLoop.Run(60);

		// The strip's four slots show the server's slots: the first holds the bronze bag, which starts the chain.
		UIBagSlotContainer strip = GuiSingleton<UiMainMenu>.Instance._MainMenu.GetComponentInChildren<UIBagSlotContainer>();
		Assert.Equal(UIBagSlotContainer._NumberOfBagSlots, strip._BagSlots.Length);
		UIBagSlot slot = strip._BagSlots[0];
		Assert.Equal("bag_bronze", slot.pGachaContent.gachaId);
		Assert.True(Field<GameObject>(slot, "mFilledState").activeInHierarchy);
		Assert.True(Field<GameObject>(strip._BagSlots[1], "mEmptyState").activeInHierarchy);
		Assert.Equal("gacha_slot_instruction_description", TutorialManager.Instance.pActiveTutorialName);

		// A tap on it opens the bag's details, whose unlock starts the bag's timer.
		slot.SendMessage("OnClick");
		UiBagDetail detail = null;
		Assert.True(EngineLoop.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<UiBagDetail>()) != null, 120));
		detail.OnClickPurchase();
		Assert.True(EngineLoop.RunUntil(() => slot.pGachaContent.bagSlotState == BagSlotState.Unlocking, 120));
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "startGachaUnlock");
		Assert.True(Field<GameObject>(slot, "mUnlockingState").activeInHierarchy);

		// Back from the background, the slots are fetched again: a bag won meanwhile drops into the second slot.
		mData = TestGame.CopyServerData("home");
		TestGame.Answer(mData, "getRemainingUnlockTimeForAllGachas", File.ReadAllText(Path.Combine(mData, "getRemainingUnlockTimeForAllGachas.json"))
			.Replace("\"slot2\": { \"gachaId\": \"\"", "\"slot2\": { \"gachaId\": \"bag_silver\""));
		EngineLoop.SetFocus(false);
		EngineLoop.SetFocus(true);
		Assert.True(EngineLoop.RunUntil(() => strip._BagSlots[1].pGachaContent.gachaId == "bag_silver", 120));
		Assert.True(EngineLoop.RunUntil(() => Field<GameObject>(strip._BagSlots[1], "mFilledState").activeInHierarchy, 240));
	}

	[Fact]
	public void BackFromTheBackgroundTheHomeScreenAsksTheServersTimeAgain()
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		EngineLoop.SetFocus(false);
		int asked = GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "getServerTime").Count;
		EngineLoop.SetFocus(true);
		EngineLoop.Run(3);
		Assert.Equal(asked + 1, GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "getServerTime").Count);
	}

	[Fact]
	public void TheOnboardingChainAfterTheTutorialMatchRunsThroughTheBagsTheNameAndTheBotMatchesToExploreOnce()
	{
		mData = TestGame.CopyServerData("home");
		PlayOnboarding(mData);
		// The server keeps the last set of steps done, which counts the whole chain (its stand-in keeps nothing: the
		// login answers with it).
		Assert.True(EngineLoop.RunUntil(() => "Tutorial_Explore".Equals(UserData.pPlayer.publicData["CompletedTutSet"]), 60));
		Newtonsoft.Json.Linq.JObject login = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(mData, "DeviceAuthenticationRequest.json")));
		login["scriptData"]["player"]["publicData"]["CompletedTutSet"] = "Tutorial_Explore";
		TestGame.Answer(mData, "DeviceAuthenticationRequest", login.ToString());

		// Restarted, the onboarded device goes home with no step of the chain shown again and no bag given again.
		TestGame.NewProcess();
		int given = GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "gachaDrop").Count;
		Assert.True(Host.Boot.Run(3000));
		EngineLoop.Run(300);
		Assert.Equal(string.Empty, TutorialManager.Instance.pActiveTutorialName);
		Assert.Equal(given, GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "gachaDrop").Count);
		Assert.True(Host.Boot.MenuShown);
	}

	[Fact]
	public void AfterTheOnboardingTheQueueShowsTheOfferThenTheRateMePopupWhichSubmitsAndCloses()
	{
		// At the rules' match count, with show_rateus on, the game queues the special offer (priority 100) and the
		// rate-me popup (40).
		mData = TestGame.CopyServerData("home");
		TestGame.Configuration(mData, c => c["common"]["show_rateus"]["attribute"] = "true");
		Newtonsoft.Json.Linq.JObject login = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(mData, "DeviceAuthenticationRequest.json")));
		login["scriptData"]["player"]["totalMatches"] = 5;
		TestGame.Answer(mData, "DeviceAuthenticationRequest", login.ToString());
		PlayOnboarding(mData);
		Assert.True(Host.Boot.Run(3000));

		Offerpopup offer = null;
		Assert.True(EngineLoop.RunUntil(() => (offer = UnityEngine.Object.FindObjectOfType<Offerpopup>()) != null, 600));
		EngineLoop.Run(300);
		Assert.Null(UnityEngine.Object.FindObjectOfType<UIRateMe>());
		// The next one only once the shown popup is closed.
		offer.OnClickClose();
		UIRateMe rateMe = null;
		Assert.True(EngineLoop.RunUntil(() => (rateMe = UnityEngine.Object.FindObjectOfType<UIRateMe>()) != null, 600));
		Assert.Equal(5, PlayerPrefs.GetInt("LastRateMePopupShowedAt"));
		// Five stars submitted: the review is sent, the popup closes and the store page opens.
		string log = MenuTests.Log(() =>
		{
			rateMe.OnStarButtonPressOrDragOver(Array.Find(rateMe.GetComponentsInChildren<UITexture>(true), t => t.name == "Star5"));
			rateMe.OnStarSubmitButtonClicked();
			EngineLoop.Run(120);
		});
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "saveUserReviews");
		Assert.True(rateMe == null);
		Assert.Contains("Application.OpenURL: market://", log);
		Assert.DoesNotContain("Exception:", log);
	}

	/// <summary>A returning device, from the start, through the onboarding chain to its last step: the strip's bag, the
	/// inventory, the name, the bot match, the second bag and the ball's upgrade, the third match, the gear bag and the
	/// locker room.</summary>
	static void PlayOnboarding(string data)
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));

		// The bag in the strip: its details, its unlock, the wait, then the pull that opens it.
		Tap("gacha_slot_instruction_description");
		Tap("unlock_gacha_description");
		Tap("gacha_wait_for_timer");
		Tap("gacha_open_reward_description");
		// (The server's slot is empty once the bag is pulled.)
		TestGame.Answer(data, "getRemainingUnlockTimeForAllGachas", File.ReadAllText(Path.Combine(data, "getRemainingUnlockTimeForAllGachas.json")).Replace("\"bag_bronze\"", "\"\""));
		Tap("gacha_click_fisrt_time_description");
		// Each tap on the bag shows one card, then the summary, which the last step shows.
		UiBagOpen bag = GachaManager.pInstance.pCurrentBagOpen;
		for (int taps = 0; taps < 12 && TutorialManager.Instance.pActiveTutorialName == string.Empty && bag.pGachaPull >= 0; taps++)
		{
			bag.OnBagButtonClick();
			EngineLoop.Run(60);
		}
		Tap("gacha_show_final_reward_description");
		// Its "Out" animation ends by closing the panel.
		Assert.True(EngineLoop.RunUntil(() => !bag.gameObject.activeInHierarchy, 120));

		// The inventory's tutorials, then the name.
		foreach (string step in new[] { "go_to_inventory", "equip_new_balls1", "equip_new_balls2", "equip_new_balls3", "exit_inventory" })
			Tap(step);
		Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.pActiveTutorialName == "PlayerNameChange", 600));
		UiPlayerNamePopup name = null;
		Assert.True(EngineLoop.RunUntil(() => (name = UnityEngine.Object.FindObjectOfType<UiPlayerNamePopup>()) != null, 120));
		// A name taken, the next step points at the first match against a bot.
		name.OnNameChange("Captain");
		name.OnOKClicked();
		Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.pActiveTutorialName == "TutorialvsBot", 120));
		Assert.Equal("Captain", UserData.pPlayer.displayName);

		// The match against the bot, its lessons shown in turn; its end leads home, where the next bag's steps start.
		Tap("TutorialvsBot");
		PlayBotMatchUntil("match_2_end");
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "gameResult");
		Tap("match_2_end");
		Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.pActiveTutorialName == "gacha_slot_instruction", 600));
		Assert.Equal("MainMenu", BullyFSM.pInstance.current.name);
		// The result's slots fill the strip again, one for each of its slots.
		Assert.Equal(UIBagSlotContainer._NumberOfBagSlots, GachaManager.pInstance.pGachaContentList.Count);

		// The match's bag: its details and unlock, then the wait shows until its timer runs out.
		Tap("gacha_slot_instruction");
		Tap("unlock_gacha");
		Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.pActiveTutorialName == "gacha_wait_for_timer", 120));
		Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.pActiveTutorialName == "gacha_open_reward", 60 * 70));
		Tap("gacha_open_reward");
		Tap("gacha_click_fisrt_time");
		bag = GachaManager.pInstance.pCurrentBagOpen;
		for (int taps = 0; taps < 12 && TutorialManager.Instance.pActiveTutorialName == string.Empty && bag.pGachaPull >= 0; taps++)
		{
			bag.OnBagButtonClick();
			EngineLoop.Run(60);
		}
		Tap("gacha_show_final_reward");
		// Then the inventory again, for a ball's upgrade.
		foreach (string step in new[] { "go_to_inventory2", "upgrade_balls1", "upgrade_balls2" })
			Tap(step);
		// The ball the steps open, a common one, takes the bags' cards for its upgrade; then the steps point at the loadout and the way home.
		Tap("upgrade_balls4");
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "equipmentUpgrade" && r.GetString("itemId") == "ball_classic");
		Tap("equip_upgraded_ball");
		Tap("equip_upgraded_ball1");
		EngineLoop.Run(60);
		Assert.Contains("ball_classic", GSLocalServer.Requests.FindLast(r => GSLocalServer.AnswerName(r) == "equipmentSaveLoadout").GetStringList("loadout"));
		Tap("exit_inventory2");

		// The third match, with its ability lesson; home again, the gear bag.
		Tap("match3_start");
		PlayBotMatchUntil("GearGachaTut");
		// Its shirt counts toward the outfit achievement with the player's six other pieces (the balls are counted apart).
		Assert.Equal(7, (int)GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "achievementUpdateProgress").GetGSData("progress").GetInt("GottoLookGood"));
		// The gear bag, tapped open to its end; then the way to the locker room.
		bag = GachaManager.pInstance.pCurrentBagOpen;
		for (int taps = 0; taps < 12 && TutorialManager.Instance.pActiveTutorialName != "Tut_GoToLockerRoom"; taps++)
		{
			bag.OnBagButtonClick();
			EngineLoop.Run(60);
		}
		Tap("Tut_GoToLockerRoom");
		Assert.True(EngineLoop.RunUntil(() => BullyFSM.pInstance.current.name == "Locker Room", 120));
		// Home again, the last step lets the player explore.
		EconomyTests.Tab(bar => bar.OnShoeClick());
		Tap("Tutorial_Explore");
		Assert.True(TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"));
	}

	/// <summary>Plays the onboarding's match against a bot until the step named shows: each lesson shown is tapped on
	/// (the wait for the bot goes by itself), each shot is a swipe at the goal.</summary>
	static void PlayBotMatchUntil(string step)
	{
		int results = GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "gameResult").Count;
		Assert.True(EngineLoop.RunUntil(() =>
		{
			string shown = TutorialManager.Instance.pActiveTutorialName;
			if (shown == step)
				return true;
			// (The first watched shot points at nothing: it shows until the player's turn; the second points at a card.)
			if (shown == "observer_shot2-2")
				CareerTests.Click(TutorialManager.Instance.GetTutorial(shown).target.gameObject);
			else if (shown != string.Empty && shown != "WaitTut" && shown != "observer_shot1")
			{
				EngineLoop.Run(30);
				if (TutorialManager.Instance.pActiveTutorialName == shown)
					TutorialManager.Instance.FinishTutorial();
			}
			// (A shot is swiped once the kicker has run up to the ball.)
			ScenarioLogic scenario = UnityEngine.Object.FindObjectOfType<ScenarioLogic>();
			if (scenario != null && scenario.AcceptingSwipes && Field<bool>(scenario, "approachComplete"))
			{
				CareerTests.Drag(scenario.ball.position, new Vector3(0.5f, 1.2f, 0f));
				EngineLoop.Run(20);
			}
			// (The match's post-match, with no lesson on it, is left by its back button.)
			UiOneVsOnePostMatch post = GuiSingleton<UiOneVsOnePostMatch>.Instance;
			if (shown == string.Empty && post != null && post.isShown && GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "gameResult").Count > results)
			{
				post.Invoke("OnBackButtonClicked", 0f);
				EngineLoop.Step();
			}
			return false;
		}, 60 * 300), "waited for " + step + ", shown: " + TutorialManager.Instance.pActiveTutorialName + " in " + BullyFSM.pInstance.current.name);
	}

	[Fact]
	public void TheAddFriendsTabListsRandomPlayers()
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		GuiSingleton<UiMainMenu>.Instance._MainMenu.OnFriendsButtonClick();
		BRADADEX.PlayWithFriends.UI.UIFriends friends = null;
		Assert.True(EngineLoop.RunUntil(() => (friends = UnityEngine.Object.FindObjectOfType<BRADADEX.PlayWithFriends.UI.UIFriends>()) != null, 120));
		// (It opens on the friends list once the server has named the buddies.)
		EngineLoop.Run(30);

		friends.OnAddFriendsTabClick();
		EngineLoop.Run(10);
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "playerGetRandom");
		Assert.Contains(friends.GetComponentsInChildren<UILabel>(), l => l.text == "Marco");
	}

	[Fact]
	public void TheHomeScreenFindsItsCardArtAndFadesInItsMusic()
	{
		TestGame.FinishedTutorials("Congrats");
		string log = MenuTests.Log(() =>
		{
			Assert.True(Host.Boot.Run(3000));
			EngineLoop.Run(90);
			// The friends tab, with each buddy's picture.
			GuiSingleton<UiMainMenu>.Instance._MainMenu.OnFriendsButtonClick();
			EngineLoop.Run(60);
		});
		// The cards' previews (the store's, the deals', the balls'), the keeper's gloves and the buddy's picture are found.
		Assert.DoesNotContain("ball_curver is not in the game's data", log);
		Assert.DoesNotContain("survey_gold is not in the game's data", log);
		Assert.DoesNotContain("goaliegloves/", log);
		Assert.DoesNotContain("avatar/", log);
		Assert.DoesNotContain("avatars/", log);
		Assert.DoesNotContain("Exception:", log);
		Assert.Equal(0.25f, AudioGameplayController.pInstance._BackGroundMusicObj.GetComponent<AudioSource>().volume, 3);
	}

	[Fact]
	public void AcceptingGroupedFriendRequestsAcceptsEachOfThem()
	{
		mData = TestGame.CopyServerData("home");
		TestGame.Answer(mData, "buddyGetAll", @"{""@class"": "".LogEventResponse"", ""scriptData"": {""players"": [
			{""playerId"": ""p2"", ""displayName"": ""Ana"", ""buddyCode"": ""ANA2"", ""buddyStatus"": ""Pending""},
			{""playerId"": ""p3"", ""displayName"": ""Cid"", ""buddyCode"": ""CID3"", ""buddyStatus"": ""Pending""}]}}");
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		SelneRa.UiFriendRequestNotification notice = null;
		Assert.True(EngineLoop.RunUntil(() => (notice = UnityEngine.Object.FindObjectOfType<SelneRa.UiFriendRequestNotification>()) != null, 1200));

		notice.OnClickAccept();
		EngineLoop.Run(5);
		Assert.Equal(new[] { "ANA2", "CID3" }, GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "buddyAdd").ConvertAll(r => r.GetString("buddyCode")).ToArray());
	}

	[Fact]
	public void AnUnlockTheServerRefusesInTheBagTutorialIsToldOnce()
	{
		mData = TestGame.CopyServerData("home");
		File.Delete(Path.Combine(mData, "startGachaUnlock.json"));
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		Tap("gacha_slot_instruction_description");
		Tap("unlock_gacha_description");
		EngineLoop.Run(60);

		Assert.Single(GSLocalServer.Requests.FindAll(r => GSLocalServer.AnswerName(r) == "startGachaUnlock"));
		Assert.False(UiLoadingCursor.IsActive());
		Assert.NotNull(Host.Boot.Popup);
	}
}
