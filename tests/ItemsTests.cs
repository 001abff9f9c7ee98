using System;
using System.Collections.Generic;
using System.IO;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.UI.Bag;
using SelneRa.UI.Locker.Customisation;
using UnityEngine;
using Xunit;
using Item = SelneRa.SoccerHeroes.XML.Bag.Rewards.Item;

/// <summary>Bags, balls, loadouts and the locker room from the start; then the rules they rest
/// on.</summary>
public class ItemsTests : IDisposable
{
	readonly string mData;

	public ItemsTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		mData = TestGame.CopyServerData("items");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	static GuiManager Gui
	{
		get { return Singleton<GuiManager>.Instance; }
	}

	static GSData LastRequest(string eventKey)
	{
		return GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == eventKey);
	}

	[Fact]
	public void RewardSlotBagShowsItsDetailUnlocksOnItsTimerAndOpensThroughGachaPull()
	{
		EconomyTests.Boot();
		// The home screen's strip: its first slot holds the server's bag.
		UIBagSlot slotButton = GuiSingleton<UiMainMenu>.Instance._MainMenu.GetComponentInChildren<UIBagSlotContainer>()._BagSlots[0];
		GachaContent slot = slotButton.pGachaContent;
		Assert.Equal(BagSlotState.Filled, slot.bagSlotState);

		// A tap on the slot: its detail panel offers to start the unlock.
		slotButton.SendMessage("OnClick");
		EngineLoop.Run(60);
		UiBagDetail detail = EconomyTests.Panel<UiBagDetail>(Gui._Root.transform);
		Assert.True(detail.gameObject.activeSelf);
		Assert.Equal(Localization.Get("unlock"), detail._LabelUnlock.text);
		detail.OnClickPurchase();
		EngineLoop.Run(3);
		Assert.Equal("slot1", LastRequest("startGachaUnlock").GetString("slotId"));
		Assert.Equal(BagSlotState.Unlocking, slot.bagSlotState);

		// A minute later it is ready; a tap pulls it and the bag-open panel shows what it gave.
		EngineLoop.Run(250, 0.25f);
		Assert.Equal(BagSlotState.ReadyToOpen, slot.bagSlotState);
		slotButton.SendMessage("OnClick");
		EngineLoop.Run(60);
		GSData pull = LastRequest("gachaPull");
		Assert.Equal("bag_bronze", pull.GetString("gachaId"));
		Assert.Equal("slot1", pull.GetString("slotId"));
		Assert.Equal(575, UserData.GetSoftcurrency());
		Assert.Equal(6, UserData.pPlayer.inventory["ball_curver"].owned);
		UiBagOpen open = GachaManager.pInstance.pCurrentBagOpen;
		Assert.True(open.gameObject.activeSelf);
		Assert.Equal(Localization.Get("softcurrency"), open._CardName.text);
		Assert.False(UiLoadingCursor.IsActive());
		// Each tap on the bag shows the next card, then the summary; the next tap plays its "Out", which closes it.
		for (int taps = 0; taps < 12 && open.pGachaPull >= -1; taps++)
		{
			open.OnBagButtonClick();
			EngineLoop.Run(30);
		}
		Assert.True(EngineLoop.RunUntil(() => !open.gameObject.activeInHierarchy, 120));
	}

	/// <summary>The career level's slot on the map, Play on its pre-level panel, top-corner kicks until it is won and its
	/// results show.</summary>
	static void WinCareerLevel(int level)
	{
		CareerMap.MapSlots[level].SendMessage("OnClick");
		EngineLoop.Run(3);
		UnlockGatePanel gate = Array.Find(CareerTests.Find<CareerMap>().GetComponentsInChildren<UnlockGatePanel>(true), p => p.isShown);
		if (level == 2)
		{
			// The next city's gate: the stage before it is played and its balls are collected; Continue opens it.
			Assert.True(gate._ContinueButton.activeSelf);
			gate.OnUnlockedGate();
			EngineLoop.Run(3);
		}
		PreLevelPanel pre = Assert.Single(Gui._StatePanels.GetComponentsInChildren<PreLevelPanel>(), p => p.isShown);
		pre.OnClickPlay();
		ScenarioLogic scenario = CareerTests.Find<ScenarioLogic>();
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 1200));
		for (int kicks = 0; kicks < 12 && CareerTests.State != States.PostMatch; kicks++)
		{
			CareerTests.Swipe(scenario, CareerTests.TopCorner);
			Assert.True(CareerTests.NextShotOr(scenario, () => CareerTests.State == States.PostMatch));
		}
		PostMatchPanel results = CareerTests.Find<PostMatchPanel>();
		Assert.True(EngineLoop.RunUntil(() => results.isShown, 300));
	}

	static void NextOnResults()
	{
		CareerTests.Click(CareerTests.Find<PostMatchPanel>().nextMatchButton.gameObject);
		EngineLoop.Run(5);
	}

	[Fact]
	public void CareerLevelsBagOnTheMapOpensOnceTheLevelIsWonAndItsRevealRunsToItsEnd()
	{
		// The map's music starts once per run of the game.
		CareerMapAudioManager._FadeBGStarted = false;
		EconomyTests.Boot();
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => CareerTests.State == States.CareerMap, 60));
		// Level 3 rewards a common bag: its bag stands on the map, shut until the level is won.
		MapTileBagItem bag = Array.Find(CareerTests.Find<CareerMap>().GetComponentsInChildren<MapTileBagItem>(), b => b._LevelIdx == 2);
		Assert.Equal("Common", bag.pBagID);
		int cash = 0;
		string log = MenuTests.Log(() =>
		{
			for (int level = 0; level < 3; level++)
			{
				WinCareerLevel(level);
				Assert.Null(EconomyTests.Panel<UiRewardsBagScreen>(Gui._Root.transform));
				cash = UserData.GetSoftcurrency();
				NextOnResults();
			}
		});
		// The bag level's results list its bag and finish their update.
		Assert.DoesNotContain("Exception:", log);
		// Level 3 won, and back on the map: its bag opens.
		Assert.Equal(States.CareerMap, CareerTests.State);
		UiRewardsBagScreen screen = EconomyTests.Panel<UiRewardsBagScreen>(Gui._Root.transform);
		Assert.True(screen.gameObject.activeSelf);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UiBagBehaviour>());
		int count = int.Parse(screen._RemainingRewardsCount.text);
		Assert.InRange(count, 3, 4);
		// The rewards are the player's at once: the common bag always gives cash first.
		Assert.True(UserData.GetSoftcurrency() > cash);
		Assert.Equal(1, UIBagController.GetNumberOfBagsOpened());
		Assert.False(UiLoadingCursor.IsActive());
		// Each tap reveals the next reward, one more lays them out on the table, the next one closes the screen.
		int taps = 0;
		for (; taps < 12 && screen; taps++)
		{
			screen.OnClicking();
			EngineLoop.Run(120);
			if (taps < count)
				Assert.Equal((count - taps - 1).ToString(), screen._RemainingRewardsCount.text);
		}
		Assert.False(screen);
		Assert.Equal(count + 2, taps);
		Assert.False(UIBagController.pIsBagShowing);
		// The bag is the player's: it leaves the map.
		Assert.True(UserData.pInstance.pCareerProgress.Find(m => m.index == 2).bagAwarded);
		Assert.False(bag.gameObject.activeSelf);
	}

	[Fact]
	public void CareerLevelsBagAlreadyOpenedIsNotListedAgainWhenTheLevelIsWonOnceMore()
	{
		CareerMapAudioManager._FadeBGStarted = false;
		EconomyTests.Boot();
		// The first three levels were won with all their balls, and level 3's bag was opened.
		for (int level = 0; level < 3; level++)
			UserData.pInstance.pCareerProgress.Add(new MatchInfo { index = level, matchBalls = new[] { true, true, true }, bagAwarded = level == 2 });
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => CareerTests.State == States.CareerMap, 60));

		WinCareerLevel(2);
		Assert.Null(CareerTests.Find<PostMatchPanel>()._ItemListTable.transform.Find("Bag Reward"));
	}

	[Fact]
	public void BallsTabShowsTheOwnedBallsAndABallsDetailsUpgradeIt()
	{
		EconomyTests.Boot();
		EconomyTests.Tab(bar => bar.OnClickBallIcon());
		UIInventory inventory = GuiSingleton<UiMainMenu>.Instance._Inventory;

		Assert.True(inventory.gameObject.activeInHierarchy);
		Assert.Equal(new[] { "ball_classic", "ball_speed", "ball_knuckle", "ball_power", "ball_spin" }, Array.ConvertAll(inventory._BagTable.GetComponentsInChildren<UICard>(), c => c.pCardId));
		UICard curver = inventory._CollectionTable.GetComponentInChildren<UICard>();
		Assert.Equal("ball_curver", curver.pCardId);
		Assert.Equal("3/2", curver._LabelProgressValue.text);
		// Every ball is owned: the section of locked balls is hidden.
		Assert.False(inventory._LockedGrid.transform.parent.gameObject.activeSelf);

		EconomyTests.Tap(curver._InfoButton);
		EngineLoop.Run(3);
		UIBallDetailPopup details = EconomyTests.Panel<UIBallDetailPopup>(Gui._StatePanels);
		Assert.Equal("50", details._UpgradeButton._Label.text);
		details.OnClickUpgrade();
		EngineLoop.Run(90);
		Assert.Equal("ball_curver", LastRequest("equipmentUpgrade").GetString("itemId"));
		Assert.Equal(450, UserData.GetSoftcurrency());
		Assert.Equal(2, UserData.pPlayer.inventory["ball_curver"].level);
		Assert.Equal("2", details._ItemLevel.text);
		Assert.Equal("2", curver._LabelCardLevel.text);
	}

	[Fact]
	public void LoadoutChangeIsSavedAsTheServerAnswers()
	{
		EconomyTests.Boot();
		EconomyTests.Tab(bar => bar.OnClickBallIcon());
		UIInventory inventory = GuiSingleton<UiMainMenu>.Instance._Inventory;

		// The collected ball takes the place of the first in the bag.
		EconomyTests.Tap(inventory._CollectionTable.GetComponentInChildren<UICard>()._UseButton);
		EngineLoop.Run(3);
		EconomyTests.Tap(inventory._BagTable.GetComponentInChildren<UICard>()._CardClick);
		EngineLoop.Run(60);

		string[] loadout = { "ball_speed", "ball_knuckle", "ball_power", "ball_spin", "ball_curver" };
		Assert.Equal(new List<string>(loadout), LastRequest("equipmentSaveLoadout").GetStringList("loadout"));
		Assert.Equal(loadout, UserData.pPlayer.loadout);
		Assert.Equal(loadout, Array.ConvertAll(inventory._BagTable.GetComponentsInChildren<UICard>(), c => c.pCardId));
		Assert.False(UICard._IsLoadoutMode);
	}

	[Fact]
	public void LockerRoomArticleIsTriedOnBoughtAndKeptAfterARestart()
	{
		// The store's bag (bought with gold) gives the red shirt.
		TestGame.Answer(mData, "buyVirtualGoodsExt", @"{""scriptData"": {""hardCurrencyBalance"": 0, ""softCurrencyBalance"": 500, ""vipPointsBalance"": 0,
			""rewards"": {""currencies"": {""softCurrency"": 100}, ""items"": [{""id"": ""tshirt_red"", ""qty"": 1}]}}}");
		EconomyTests.Boot();
		EconomyTests.Tab(bar => bar.OnClickLockerRoom());
		Assert.Equal(States.LockerRoom, BullyFSM.pInstance.current.name);
		LockerRoomPanel panel = GuiSingleton<UiMainMenu>.Instance._LockerRoomPanel;

		// Not owned: tried on, not kept.
		panel.SelectArticleTab(ArticleType.Shirt, GameItem.Subcategory.None);
		EngineLoop.Run(3);
		ItemSlot red = panel.itemPanel.GetItemWithID("tshirt_red");
		Assert.True(red.Locked);
		// (A new device saves a default outfit drawn from the catalogue's shirts; the server's is worn.)
		object saved = UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY);
		EconomyTests.Tap(red);
		Assert.True(Mannequin.Instance.pShirtDirty);
		Assert.Equal(saved, UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY));
		Assert.Equal("tshirt_white", UserData.pPlayer.equippedItems[GameItem.ItemType.HalfSleeve]);

		EconomyTests.Tab(bar => bar.OnClickStore());
		EconomyTests.Tap(Array.Find(GuiSingleton<UiMainMenu>.Instance._Store.GetComponentsInChildren<UICard>(), c => c.pCardId == "bag_bronze")._CardClick);
		EngineLoop.Run(60);
		EconomyTests.Panel<UiBagDetail>(Gui._Root.transform).OnClickPurchase();
		EngineLoop.Run(60);
		Assert.True(UserData.pInstance.IsItemOwned("tshirt_red"));

		// Owned now: worn and saved; leaving the locker room tells the server.
		EconomyTests.Tab(bar => bar.OnClickLockerRoom());
		panel.SelectArticleTab(ArticleType.Shirt, GameItem.Subcategory.None);
		EngineLoop.Run(3);
		EconomyTests.Tap(panel.itemPanel.GetItemWithID("tshirt_red"));
		Assert.Equal("tshirt_red", Mannequin.Instance.shirt.ID);
		panel.OnClickOk();
		EngineLoop.Run(60);
		Assert.Equal("tshirt_red", LastRequest("equipmentSaveEquipped").GetGSData("equippedItems").GetString("HalfSleeve"));

		// The next start reads what was saved.
		TestGame.ClearUserData();
		Assert.True(Host.Boot.Run(3000));
		Assert.Equal("tshirt_red", UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY));
	}

	[Fact]
	public void XmlBagsAreDrawnByTheirRules()
	{
		TestGame.Login();
		// Levels 3 and 6 drop a bag, level 4 none.
		Assert.Equal("Common", BagManager.GetSagaBagFor(3));
		Assert.Equal("Rare", BagManager.GetSagaBagFor(6));
		Assert.Null(BagManager.GetSagaBagFor(4));

		// A new player (no medals) gets no energy; seeded draws repeat.
		UnityEngine.Random.InitState(7);
		List<BagManager.Reward> rewards = BagManager.GetRewardsFor("Normal", "Common", new string[] { "ENERGY" });
		UnityEngine.Random.InitState(7);
		List<BagManager.Reward> again = BagManager.GetRewardsFor("Normal", "Common", new string[] { "ENERGY" });
		Assert.Equal(rewards.ConvertAll(r => r.ToString()), again.ConvertAll(r => r.ToString()));
		Assert.InRange(rewards.Count, 3, 4);
		Assert.Equal(Item.Type.Cash, rewards[0].Type);
		Assert.DoesNotContain(rewards, r => r.ID == "ENERGY");
	}

	[Fact]
	public void BallCardsABagGivesAreAllCountedUpToTheBallsNeed()
	{
		EconomyTests.Boot();
		// A bag's two cards of a ball count as two; one more reaches the three the ball needs.
		BagManager.AwardPlayersReward(new List<BagManager.Reward> { new BagManager.Reward("ball_curver", Item.Type.BallCard, 2, "Common") });
		Assert.Equal(2, SelneRa.SoccerHeroes.Gameplay.Cards.CardManager.GetOwnedForItem("ball_curver"));
		BagManager.AwardPlayersReward(new List<BagManager.Reward> { new BagManager.Reward("ball_curver", Item.Type.BallCard, 1, "Common") });
		Assert.Equal(3, SelneRa.SoccerHeroes.Gameplay.Cards.CardManager.GetOwnedForItem("ball_curver"));
	}

	[Fact]
	public void AchievementReachingItsTierThroughTheManagerBecomesClaimable()
	{
		TestGame.Configuration(mData, c =>
		{
			c["achievements"]["SurpriseLoot"] = JObject.Parse(@"{""_id"": ""SurpriseLoot"", ""tiers"": [{""triggerValue"": 3, ""rewards"": {}}, {""triggerValue"": 10, ""rewards"": {}}]}");
			c["achievements"]["CornerShots"] = JObject.Parse(@"{""_id"": ""CornerShots"", ""tiers"": [{""triggerValue"": 5, ""rewards"": {}}]}");
		});
		// The server adds the progress and answers with every achievement's value.
		TestGame.Answer(mData, "achievementUpdateProgress", @"{""scriptData"": {""achievementProgress"": {
			""SurpriseLoot"": {""playerValue"": 3, ""tierIndexUnlocked"": -1}, ""CornerShots"": {""playerValue"": 1, ""tierIndexUnlocked"": -1}}}}");
		TestGame.Login();
		UiBagOpen.OnBagOpen = null;
		TestGame.SetStatic(typeof(SelneRa.Gameplay.Achievements.CGAchievementManager), "mInstance", null);
		SelneRa.Gameplay.Achievements.CGAchievementManager manager = SelneRa.Gameplay.Achievements.CGAchievementManager.pInstance;
		manager.OnGetPlayerData(new Dictionary<string, object> { { "NumberOfBagsOpened", 2 } });
		Assert.Equal(0, UserData.pPlayer.GetNumberOfAchievementsUnlocked());

		// The bag screen reveals its last card: the third bag opened.
		UiBagOpen.OnBagOpen();
		EngineLoop.Run(3);

		GSData request = LastRequest("achievementUpdateProgress");
		Assert.Equal(3, request.GetGSData("progress").GetInt("SurpriseLoot"));
		Assert.Contains(GSLocalServer.Requests, r => r.GetString("eventKey") == "playerSaveData" && r.GetGSData("publicData") != null && r.GetGSData("publicData").GetInt("NumberOfBagsOpened") == 3);
		Assert.Equal(new List<SelneRa.Gameplay.Achievements.AchievementType> { SelneRa.Gameplay.Achievements.AchievementType.SurpriseLoot }, UiAchievements.GetClaimableAchievements());
		Assert.Equal(1, UserData.pPlayer.GetNumberOfAchievementsUnlocked());
	}

	[Fact]
	public void UpgradesArePricedByTheirPath()
	{
		TestGame.Login();
		// Level 1 to 2 of the common path takes 2 cards and 20 cash; past its end the last step holds.
		Assert.Equal(2, GSEquipment.GetReqQuantityToUpgrade("ball_common", 1, GSConfiguration.mCatalog));
		Assert.Equal(20, GSEquipment.GetSoftCurrencyCostRequiredToUpgrate("ball_common", 1, GSConfiguration.mCatalog));
		Assert.Equal(50, GSEquipment.GetSoftCurrencyCostRequiredToUpgrate("ball_common", 5, GSConfiguration.mCatalog));
		Assert.Equal(0, GSEquipment.GetReqQuantityToUpgrade("no_path", 1, GSConfiguration.mCatalog));
	}

	[Fact]
	public void RefusedLoadoutIsNotSaved()
	{
		TestGame.Login();
		File.Delete(Path.Combine(mData, "equipmentSaveLoadout.json"));
		List<string> saved = new List<string>();
		GSEquipment.SaveLoadout(new List<string> { "ball_classic" }, l => saved = l);
		EngineLoop.Run(2);
		Assert.Null(saved);
	}
}
