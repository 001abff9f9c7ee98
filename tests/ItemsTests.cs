using System;
using System.Collections.Generic;
using System.IO;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.ItemsHistory;
using SelneRa.SoccerHeroes.UI.Bag;
using UnityEngine;
using SelneRa.UI.Locker.Customisation;
using Xunit;
using Item = SelneRa.SoccerHeroes.XML.Bag.Rewards.Item;

/// <summary>Bags, locker room, achievements, gacha, inventory, loadouts and avatar (issue 11; jobs J33-J38, J44).</summary>
public class ItemsTests : IDisposable
{
	readonly string mData;

	public ItemsTests()
	{
		TestGame.Reset();
		// A new player's default outfit is drawn at random: the same draw (a white shirt) every run.
		UnityEngine.Random.InitState(4);
		TestGame.ClearUserData();
		mData = TestGame.CopyServerData("items");
		TestGame.AddSkin(mData);
	}

	public void Dispose()
	{
		TestGame.DropServerData(mData);
	}

	void Answer(string name, string json)
	{
		TestGame.Answer(mData, name, json);
	}

	void Config(Action<JObject> change)
	{
		TestGame.Configuration(mData, change);
	}

	static void Tap(Component button)
	{
		UIEventListener.Get(button.gameObject).onClick(button.gameObject);
	}

	[Fact]
	public void SagaBagIsDrawnByTheXmlRulesAndAwardedToThePlayer()
	{
		TestGame.Login();
		new GameObject("TutorialManager").AddComponent<TutorialManager>();
		new GameObject("ItemsHistory").AddComponent<CGItemsHistoryManager>();
		UIBagController controller = Host.SceneWiring.Create<UIBagController>("BagController");
		EngineLoop.Step();

		// Levels 3 and 6 drop a bag, level 4 none.
		Assert.Equal("Common", BagManager.GetSagaBagFor(3));
		Assert.Equal("Rare", BagManager.GetSagaBagFor(6));
		Assert.Null(BagManager.GetSagaBagFor(4));

		// The career stage asks for the level's bag: the panel is requested once; its prefab is not there.
		UIBagController.ShowSagaBagForLeve(3);
		Assert.True(UIBagController.pIsBagShowing);
		EngineLoop.Run(3);
		UIBagController.ShowSagaBagForLeve(6);
		Assert.Equal(1, UIBagController.GetNumberOfBagsOpened());

		// The rolls the panel makes: a new player (no medals) gets no energy; seeded draws repeat.
		UnityEngine.Random.InitState(7);
		List<BagManager.Reward> rewards = BagManager.GetRewardsFor("Normal", "Common", new string[] { "ENERGY" });
		UnityEngine.Random.InitState(7);
		List<BagManager.Reward> again = BagManager.GetRewardsFor("Normal", "Common", new string[] { "ENERGY" });
		Assert.Equal(rewards.ConvertAll(r => r.ToString()), again.ConvertAll(r => r.ToString()));
		Assert.InRange(rewards.Count, 3, 4);
		Assert.Equal(Item.Type.Cash, rewards[0].Type);
		Assert.DoesNotContain(rewards, r => r.ID == "ENERGY");

		int soft = UserData.pPlayer.softCurrency;
		int hard = UserData.pPlayer.hardCurrency;
		int cash = 0, gold = 0;
		rewards.ForEach(r => { if (r.Type == Item.Type.Cash) cash += r.Quantity; if (r.Type == Item.Type.Gold) gold += r.Quantity; });

		UiRewardsBagScreen screen = Host.SceneWiring.Create<UiRewardsBagScreen>("Panel - BagTap");
		screen.UpdateRewardsListForBag(rewards, "Common");

		Assert.Equal(soft + cash, UserData.pPlayer.softCurrency);
		Assert.Equal(hard + gold, UserData.pPlayer.hardCurrency);
		Assert.Equal(rewards.Count.ToString(), screen._RemainingRewardsCount.text);
		Assert.Equal(cash, CGItemsHistoryManager.GetCountForType(CGItemsHistoryManager._CashID));
		foreach (BagManager.Reward r in rewards)
		{
			if (r.Type == Item.Type.Booster)
				Assert.True(UserData.GetInt(r.ID, 0) >= r.Quantity);
			if (r.Type == Item.Type.BallCard)
				Assert.True(SelneRa.SoccerHeroes.Gameplay.Cards.CardManager.GetOwnedForItem(r.ID) > 0);
		}
	}

	[Fact]
	public void ArticleBoughtAndEquippedInTheLockerRoomIsKeptInUserData()
	{
		Config(c =>
		{
			c["gameItems"]["tshirt_red"] = JObject.Parse(@"{""_id"": ""tshirt_red"", ""type"": ""TShirt"", ""previewImgId"": ""tshirt_red"", ""rarity"": ""Rare"", ""subcategory"": ""TShirt""}");
			c["gameItems"]["tshirt_blue"] = JObject.Parse(@"{""_id"": ""tshirt_blue"", ""type"": ""TShirt"", ""previewImgId"": ""tshirt_blue"", ""rarity"": ""Rare"", ""subcategory"": ""TShirt""}");
		});
		TestGame.Login();
		TestGame.Gui();
		new GameObject("TutorialManager").AddComponent<TutorialManager>();
		Host.SceneWiring.Create<SelneRa.Facebook.FacebookManager>("FacebookManager");
		Host.SceneWiring.Create<JerseyManager>("JerseyManager");
		Host.SceneWiring.Create<Mannequin>("Mannequin");
		LockerRoomPanel panel = Host.SceneWiring.Create<LockerRoomPanel>("Panel - LockerRoom");
		Host.SceneWiring.Create<UiMainMenu>("UiMainMenu");
		GameObject fsmObject = new GameObject("FSM");
		fsmObject.SetActive(false);
		BullyFSM fsm = fsmObject.AddComponent<BullyFSM>();
		fsm._InitialState = "";
		GameObject state = new GameObject(States.LockerRoom);
		state.transform.SetParent(fsmObject.transform, false);
		Host.SceneWiring.Wire(state.AddComponent<LockerRoomLogic>(), 1);
		fsmObject.SetActive(true);
		EngineLoop.Step();

		// The store's answer puts the bought shirt in the inventory.
		UserData.pInstance.AddRewards(@"{""items"": [{""id"": ""tshirt_red"", ""qty"": 1}]}".FromJson<Rewards>());
		panel.itemPanel.itemSlotPrefab.AddComponent<ItemSlot>();
		fsm.ChangeState(States.LockerRoom);
		EngineLoop.Step();
		panel.SelectArticleTab(ArticleType.Shirt, GameItem.Subcategory.None);
		EngineLoop.Step();

		// A shirt not owned is only previewed; the bought one is equipped and saved.
		Tap(panel.itemPanel.GetItemWithID("tshirt_blue"));
		Assert.NotEqual("tshirt_blue", UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY));
		Tap(panel.itemPanel.GetItemWithID("tshirt_red"));
		Assert.Equal("tshirt_red", UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY));

		// What was saved is what the next start reads.
		TestGame.ClearUserData();
		UserData.Load();
		Assert.Equal("tshirt_red", UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY));
	}

	[Fact]
	public void AchievementReachingItsTierThroughTheManagerBecomesClaimable()
	{
		Config(c =>
		{
			c["achievements"]["SurpriseLoot"] = JObject.Parse(@"{""_id"": ""SurpriseLoot"", ""tiers"": [{""triggerValue"": 3, ""rewards"": {}}, {""triggerValue"": 10, ""rewards"": {}}]}");
			c["achievements"]["CornerShots"] = JObject.Parse(@"{""_id"": ""CornerShots"", ""tiers"": [{""triggerValue"": 5, ""rewards"": {}}]}");
		});
		// The server adds the progress and answers with every achievement's value.
		Answer("achievementUpdateProgress", @"{""scriptData"": {""achievementProgress"": {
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

		GSData request = GSLocalServer.Requests.Find(r => r.GetString("eventKey") == "achievementUpdateProgress");
		Assert.Equal(3, request.GetGSData("progress").GetInt("SurpriseLoot"));
		Assert.Contains(GSLocalServer.Requests, r => r.GetString("eventKey") == "playerSaveData" && r.GetGSData("publicData") != null && r.GetGSData("publicData").GetInt("NumberOfBagsOpened") == 3);
		Assert.Equal(new List<SelneRa.Gameplay.Achievements.AchievementType> { SelneRa.Gameplay.Achievements.AchievementType.SurpriseLoot }, UiAchievements.GetClaimableAchievements());
		Assert.Equal(1, UserData.pPlayer.GetNumberOfAchievementsUnlocked());
	}

	[Fact]
	public void PvpRewardSlotUnlocksOnItsTimerAndOpensThroughGachaPull()
	{
		Answer("getRemainingUnlockTimeForAllGachas", @"{""scriptData"": {""rewardSlots"": {
			""slot_0"": {""gachaId"": ""bag_bronze"", ""unlockStartTime"": 1700000000, ""timeRemainingToUnlock"": 0.02},
			""slot_1"": {""gachaId"": ""bag_silver"", ""unlockStartTime"": 0, ""timeRemainingToUnlock"": 180},
			""slot_2"": {""gachaId"": """", ""unlockStartTime"": 0, ""timeRemainingToUnlock"": 0}}}}");
		Answer("gachaPull", @"{""scriptData"": {""softCurrencyBalance"": 575, ""hardCurrencyBalance"": 20, ""vipPointsBalance"": 0,
			""rewards"": {""items"": [{""id"": ""ball_curver"", ""qty"": 3}]},
			""rewardSlots"": {""slot_0"": {""gachaId"": """"}, ""slot_1"": {""gachaId"": ""bag_silver""}, ""slot_2"": {""gachaId"": """"}}}}");
		TestGame.Login();
		TestGame.Gui();
		new GameObject("TutorialManager").AddComponent<TutorialManager>();
		Host.SceneWiring.Create<SelneRa.UserNotifyManager>("UserNotifyManager");
		GachaManager gacha = Host.SceneWiring.Create<GachaManager>("GachaManager");
		EngineLoop.Run(3);

		// The slots as the server keeps them: one unlocking, one locked, one empty.
		List<GachaContent> slots = gacha.pGachaContentList;
		Assert.Equal(3, slots.Count);
		Assert.Equal(BagSlotState.Unlocking, slots[0].bagSlotState);
		Assert.Equal(BagSlotState.Filled, slots[1].bagSlotState);
		Assert.Equal(BagSlotState.Empty, slots[2].bagSlotState);

		// The unlocking bag counts down each second and becomes ready to open.
		EngineLoop.Run(180);
		Assert.Equal(BagSlotState.ReadyToOpen, slots[0].bagSlotState);
		Assert.Equal(BagSlotState.Filled, slots[1].bagSlotState);

		gacha.HandleOnClickBag(slots[0]);
		EngineLoop.Run(3);
		GSData pull = GSLocalServer.Requests.Find(r => r.GetString("eventKey") == "gachaPull");
		Assert.Equal("bag_bronze", pull.GetString("gachaId"));
		Assert.Equal("slot_0", pull.GetString("slotId"));
		Assert.Equal(575, UserData.pPlayer.softCurrency);
		Assert.Equal(3, UserData.pPlayer.inventory["ball_curver"].owned);
		Assert.Equal(BagSlotState.Empty, slots[0].bagSlotState);
		Assert.Equal("ball_curver", slots[0].reward.items[0].id);
	}

	[Fact]
	public void BallUpgradeIsPricedByItsPathAndTakesTheServersBalances()
	{
		Answer("equipmentUpgrade", @"{""scriptData"": {""softCurrencyBalance"": 480, ""hardCurrencyBalance"": 20, ""vipPointsBalance"": 0,
			""inventory"": {""ball_classic"": {""_id"": ""ball_classic"", ""level"": 2, ""owned"": 0, ""itemType"": ""Ball""}}}}");
		TestGame.Login();
		TestGame.Gui();
		// Level 1 to 2 of the common path takes 2 cards and 20 cash; past its end the last step holds.
		Assert.Equal(2, GSEquipment.GetReqQuantityToUpgrade("ball_common", 1, GSConfiguration.mCatalog));
		Assert.Equal(20, GSEquipment.GetSoftCurrencyCostRequiredToUpgrate("ball_common", 1, GSConfiguration.mCatalog));
		Assert.Equal(50, GSEquipment.GetSoftCurrencyCostRequiredToUpgrate("ball_common", 5, GSConfiguration.mCatalog));
		Assert.Equal(0, GSEquipment.GetReqQuantityToUpgrade("no_path", 1, GSConfiguration.mCatalog));

		bool? upgraded = null;
		GSEquipment.EquipmentUpgrade("ball_classic", ok => upgraded = ok);
		EngineLoop.Run(2);
		Assert.True(upgraded);
		Assert.Equal("ball_classic", GSLocalServer.Requests.Find(r => r.GetString("eventKey") == "equipmentUpgrade").GetString("itemId"));
		Assert.Equal(480, UserData.pPlayer.softCurrency);
		Assert.Equal(2, UserData.pPlayer.inventory["ball_classic"].level);

		// A refused upgrade changes nothing.
		File.Delete(Path.Combine(mData, "equipmentUpgrade.json"));
		GSEquipment.EquipmentUpgrade("ball_classic", ok => upgraded = ok);
		EngineLoop.Run(2);
		Assert.False(upgraded);
		Assert.Equal(480, UserData.pPlayer.softCurrency);
		Assert.Equal(2, UserData.pPlayer.inventory["ball_classic"].level);
	}

	[Fact]
	public void LoadoutIsSavedAsTheServerKeepsIt()
	{
		Answer("equipmentSaveLoadout", @"{""scriptData"": {""loadout"": [""ball_curver"", ""ball_classic""]}}");
		TestGame.Login();
		List<string> saved = null;
		GSEquipment.SaveLoadout(new List<string> { "ball_curver", "ball_classic", "ball_unknown" }, l => saved = l);
		EngineLoop.Run(2);
		Assert.Equal(new List<string> { "ball_curver", "ball_classic", "ball_unknown" }, GSLocalServer.Requests.Find(r => r.GetString("eventKey") == "equipmentSaveLoadout").GetStringList("loadout"));
		Assert.Equal(new List<string> { "ball_curver", "ball_classic" }, saved);

		File.Delete(Path.Combine(mData, "equipmentSaveLoadout.json"));
		saved = new List<string>();
		GSEquipment.SaveLoadout(new List<string> { "ball_classic" }, l => saved = l);
		EngineLoop.Run(2);
		Assert.Null(saved);
	}
}
