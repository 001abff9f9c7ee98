using System;
using System.Collections.Generic;
using System.IO;
using BRADADEX.WebService;
using GameSparks.Core;
using Host;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>Economy jobs (issues 7 and 10; jobs J2, J4, J5, J28-J32, J50-J54) through the first commit's callers.</summary>
public class EconomyTests : IDisposable
{
	readonly string mData;

	public EconomyTests()
	{
		TestGame.Reset();
		mData = TestGame.CopyServerData("econ");
	}

	public void Dispose()
	{
		TestGame.DropServerData(mData);
	}

	void Answer(string name, string json)
	{
		TestGame.Answer(mData, name, json);
	}

	/// <summary>The start-up scene's monitor and GUI, then device login, configuration and user data, as the start does.</summary>
	static GuiManager StartSession()
	{
		SceneWiring.Create<ConnectivityMonitor>("ConnectivityMonitor");
		GuiManager lGui = TestGame.Gui();
		EngineLoop.Step();
		TestGame.Login();
		return lGui;
	}

	/// <summary>Adds an entry to a data set of the configuration the test's server answers with.</summary>
	void AddToConfiguration(string dataSet, string key, string json)
	{
		TestGame.Configuration(mData, c => c[dataSet][key] = Newtonsoft.Json.Linq.JToken.Parse(json));
	}

	static string PopupText(GuiManager gui)
	{
		EngineLoop.Run(2);
		return gui.popupPanel.isShown ? gui.popupPanel.lblInfo.text : null;
	}

	static GSData LastRequest(string eventKey)
	{
		return GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == eventKey);
	}

	[Fact]
	public void ConfigurationIsParsedIntoTheCatalog()
	{
		Answer("systemGetConfiguration", @"{""scriptData"": {""dailyLBReset"": 111, ""weeklyLBReset"": 222,
			""gameItems"": {""ball_test"": {""_id"": ""ball_test"", ""type"": ""Ball"", ""displayName"": ""Test Ball"", ""abilityType"": ""Ghost"",
				""levels"": [{""speed"": 40, ""accuracy"": 60, ""curve"": 70}]},
				""hair_test"": {""_id"": ""hair_test"", ""type"": ""Hair""}},
			""virtualGoods"": {""gold_1"": {""_id"": ""gold_1"", ""hardCurrencyValue"": 100}}}}");
		Assert.True(TestGame.Configure());

		GSData lRequest = GSLocalServer.Requests.Find(r => r.GetString("eventKey") == "systemGetConfiguration");
		Assert.Contains("gameItems", lRequest.GetStringList("dataSets"));
		GameItem lBall = GSConfiguration.GetItem("ball_test");
		Assert.Equal("Test Ball", lBall.displayName);
		Assert.Equal(GameItem.AbilityType.Ghost, lBall.abilityType);
		Assert.Equal(70f, lBall.levels[0].curve);
		Assert.Null(GSConfiguration.GetItem("unknown"));
		Assert.Equal(GameItem.ItemType.Hair, GSConfiguration.GetGameItemType("hair_test"));
		Assert.Equal(GameItem.ItemType.None, GSConfiguration.GetGameItemType("unknown"));
		Assert.Equal(111, GSConfiguration.pDailyLBReset);
		Assert.Equal(222, GSConfiguration.pWeeklyLBReset);
		Assert.True(GSConfiguration.pVirtualGoods.ContainsKey("gold_1"));

		// A reply that cannot be parsed reports failure and keeps the catalog.
		Answer("systemGetConfiguration", @"{""scriptData"": {""gameItems"": {""x"": {""type"": ""NoSuchType""}}}}");
		Assert.False(TestGame.Configure());
		Assert.NotNull(GSConfiguration.GetItem("ball_test"));
	}

	[Fact]
	public void UserDataIsSavedAndLoadedThroughPlayerPrefs()
	{
		StartSession();
		UserData.AddData("coinsStreak", 3);
		UserData.pInstance.PlayerOwnedItems["ball_curver"] = "2";
		UserData.UpdateBlockedList("rival", true);
		UserData.Save();
		Assert.Contains("coinsStreak", PlayerPrefs.GetString("playerData.json"));

		// What is in memory is dropped; the next load reads the saved copy back.
		UserData.RemoveKey("coinsStreak");
		UserData.pInstance.PlayerOwnedItems.Remove("ball_curver");
		UserData.Load();
		Assert.Equal(3, UserData.GetInt("coinsStreak", 0));
		Assert.Equal("2", UserData.pInstance.PlayerOwnedItems["ball_curver"]);
		Assert.True(UserData.IsBlocked("rival"));
	}

	[Fact]
	public void VirtualGoodPurchaseTakesTheBalancesFromTheReply()
	{
		StartSession();
		Answer("buyVirtualGoodsExt", @"{""scriptData"": {""hardCurrencyBalance"": 7, ""softCurrencyBalance"": 1234, ""vipPointsBalance"": 2,
			""rewards"": {""items"": [{""id"": ""ball_curver"", ""qty"": 3}]}}}");
		GSPurchasing.PurchaseResponse lReply = null;
		GSPurchasing.BuyVirtualGoods("ball_curver", Currencies.hardCurrency, 1, (id, r) => lReply = r);
		Assert.True(EngineLoop.RunUntil(() => lReply != null, 10));

		GSData lRequest = LastRequest("buyVirtualGoodsExt");
		Assert.Equal("ball_curver", lRequest.GetString("itemShortCode"));
		Assert.Equal("hardCurrency", lRequest.GetString("currencyShortCode"));
		Assert.Equal("1", lRequest.GetString("quantity"));
		Assert.True(lRequest.GetGSData("scriptData").GetBoolean("noOffer"));
		Assert.Null(lReply.error);
		Assert.Equal(7, UserData.GetHardcurrency());
		Assert.Equal(1234, UserData.GetSoftcurrency());
		Assert.True(UserData.pPlayer.inventory.ContainsKey("ball_curver"));

		// A refused purchase reports the error and leaves the balances alone.
		File.Delete(Path.Combine(mData, "buyVirtualGoodsExt.json"));
		lReply = null;
		GSPurchasing.BuyVirtualGoods("sc_pack_small", Currencies.hardCurrency, 1, (id, r) => lReply = r);
		Assert.True(EngineLoop.RunUntil(() => lReply != null, 10));
		Assert.NotNull(lReply.error);
		Assert.Equal(7, UserData.GetHardcurrency());
		Assert.Equal(1234, UserData.GetSoftcurrency());
	}

	[Fact]
	public void EnergyIsSpentAndRefilled()
	{
		StartSession();
		EnergyManager lEnergy = EnergyManager.GetInstance();
		lEnergy.SetEnergyData(UserData.pPlayer);
		int lStart = UserData.pPlayer.energyCurrent;
		int lMax = UserData.pPlayer.energyMax;
		Assert.Equal(lStart, lEnergy.EnergyCount);
		int lTold = -1;
		Action<int, int> lListener = (current, max) => lTold = current;
		lEnergy.OnEnergyUpdate += lListener;
		try
		{
			// A try costs lives; spending more than there are empties the lives but never goes below 0.
			lEnergy.AddEnergy(-1);
			Assert.Equal(lStart - 1, UserData.pPlayer.energyCurrent);
			Assert.Equal(lStart - 1, lTold);
			lEnergy.AddEnergy(-(lStart + 5));
			Assert.Equal(0, lEnergy.EnergyCount);
			Assert.False(lEnergy.HasEnergy(1));
			Assert.True(lEnergy.CanShowVideoAd());

			// A refill by video counts against today's ad limit and is saved.
			lEnergy.AddEnergyViaAd(lMax);
			Assert.Equal(lMax, lEnergy.EnergyCount);
			Assert.True(lEnergy.pHasFullEnergy);
			Assert.True(lEnergy.HasEnergy(lMax));
			Assert.False(lEnergy.CanShowVideoAd());
		}
		finally
		{
			lEnergy.OnEnergyUpdate -= lListener;
		}
	}

	[Fact]
	public void UnpaidLivesPurchaseShowsFailedAndGrantsNothing()
	{
		AddToConfiguration("virtualGoods", "hearts_unlimited", @"{""_id"": ""hearts_unlimited"", ""name"": ""Unlimited Hearts"",
			""androidProductId"": ""hearts_unlimited"", ""iosProductId"": ""hearts_unlimited"", ""rewards"": {""unboundedEnergy"": 200}}");
		GuiManager lGui = StartSession();
		EnergyManager lEnergy = EnergyManager.GetInstance();
		lEnergy.SetEnergyData(UserData.pPlayer);
		int lLives = lEnergy.EnergyCount;
		LivesRefillPanel lPanel = SceneWiring.Create<LivesRefillPanel>("BuyLives");
		lPanel.Show(false);
		EngineLoop.Step();

		lPanel.OnUnlimitedLivesClick();
		Assert.Equal(global::Localization.Get("purchase_failed"), PopupText(lGui));
		Assert.Equal(lLives, lEnergy.EnergyCount);
		Assert.False(lEnergy.pIsUnlimitedEnergyOn);
		Assert.False(UserData.IsItemPurchased("hearts_unlimited"));
		lPanel.Hide(false);
	}

	[Fact]
	public void RewardedVideoWithNoAdLoadedGrantsNothing()
	{
		StartSession();
		SceneWiring.Create<CoroutineManager>("CoroutineManager");
		CGAdManager.Init();
		EnergyManager lEnergy = EnergyManager.GetInstance();
		lEnergy.SetEnergyData(UserData.pPlayer);
		lEnergy.AddEnergy(-1);
		int lLives = lEnergy.EnergyCount;
		LivesRefillPanel lPanel = SceneWiring.Create<LivesRefillPanel>("BuyLives");
		lPanel.Show(false);
		EngineLoop.Step();

		lPanel.OnFreeLiveClick();
		EngineLoop.Run(5);
		Assert.Equal(lLives, lEnergy.EnergyCount);
		Assert.Null(LastRequest("adRedeem"));
		Assert.Null(LastRequest("getVideoRewards"));
		// No video was watched, so none counts against the daily limit.
		Assert.False(RenbevikAdManager.HasReachedAdLimit(VideoRewardTypes.Energy, "t", "c"));
		lPanel.Hide(false);
	}

	[Fact]
	public void FacebookConnectFromSettingsLeavesAGuest()
	{
		GuiManager lGui = StartSession();
		BRADADEX.UI.SettingsPanel lSettings = SceneWiring.Create<BRADADEX.UI.SettingsPanel>("Settings");
		EngineLoop.Step();

		lSettings.HandleOnFacebookPressed();
		EngineLoop.Run(10);
		Assert.False(SelneRa.Facebook.FacebookManager.pIsLoggedIn);
		Assert.Equal(global::Localization.Get("fb_conn_failed"), PopupText(lGui));
		Assert.False(UserData.pPlayer.useFBAvatar.GetValueOrDefault());
		Assert.Null(GSLocalServer.Requests.Find(r => r.GetString("@class") == ".FacebookConnectRequest"));
		Assert.Null(LastRequest("playerChangeDetails"));
	}

	static List<string> CardIds(Component table)
	{
		List<string> lIds = new List<string>();
		foreach (UICard lCard in table.GetComponentsInChildren<UICard>(true))
			lIds.Add(lCard.pCardId);
		return lIds;
	}

	static UIStore OpenStore(StoreType type)
	{
		SceneWiring.Create<TutorialManager>("TutorialManager");
		SceneWiring.Create<SpecialOfferPopupManager>("SpecialOfferPopupManager");
		UIStore lStore = SceneWiring.Create<UIStore>("Store", null, 4);
		// The card prefab holds one layout per kind of card and a colour per rarity, as set in the editor.
		if (lStore._CardPrefab == null)
			lStore._CardPrefab = SceneWiring.Create<UICard>("CardPrefab", lStore.transform, 3);
		if (lStore._CardPrefab._SliderCardLevelProgress == null)
			lStore._CardPrefab._SliderCardLevelProgress = SceneWiring.Create<UIProgressBar>("Progress", lStore._CardPrefab.transform);
		foreach (UICard.CardName lName in new[] { UICard.CardName.CURRENCY, UICard.CardName.STOREGACHA, UICard.CardName.STOREDEALS })
			lStore._CardPrefab._CardData.Add(new UICard.CardData { _Name = lName, _ScaleValue = 1f, _ShowPurchaseButton = true });
		foreach (Rarity lRarity in Enum.GetValues(typeof(Rarity)))
			lStore._CardPrefab._CardColorData.Add(new UICard.CardColorData { _Rarity = lRarity, _BadgeColor = Color.white });
		EngineLoop.Step();
		lStore.LoadStoreWithType(type);
		EngineLoop.Run(3);
		return lStore;
	}

	static UICard Card(Component table, string id)
	{
		return Array.Find(table.GetComponentsInChildren<UICard>(true), c => c.pCardId == id);
	}

	[Fact]
	public void StoreShowsTheCatalogAndTheRotatingDeals()
	{
		Answer("getRotatingDeal", @"{""scriptData"": {""currentRotatingDealStartTime"": 1700000000000,
			""RotatingDeal"": {""slot1"": {""item"": ""ball_curver"", ""amount"": 120, ""maxPurchase"": 1, ""numOfPurchase"": 0, ""priceScaler"": 1.0}}}}");
		StartSession();
		UIStore lStore = OpenStore(StoreType.ROTATINGDEALS);

		Assert.NotNull(LastRequest("getRotatingDeal"));
		Assert.Equal(120, UserData.pPlayer.rotatingDeals["slot1"].amount);
		Assert.Equal(new List<string> { "ball_curver" }, CardIds(lStore._DealsGrid));
		Assert.Equal("120", Card(lStore._DealsGrid, "ball_curver")._ActualPrice.text);
		Assert.NotNull(Card(lStore._GoldTable, "hc_pack_small"));
		Assert.Equal("10", Card(lStore._CashTable, "sc_pack_small")._ActualPrice.text);
	}

	[Fact]
	public void SurveyCardWithNoSurveyReadyShowsNotAvailable()
	{
		AddToConfiguration("virtualGoods", "survey_gold", @"{""_id"": ""survey_gold"", ""name"": ""Survey"", ""tags"": [""catGold"", ""catSurvey""],
			""imgAssetId"": ""survey_gold"", ""rewards"": {""currencies"": {""hardCurrency"": 20}}}");
		GuiManager lGui = StartSession();
		UIStore lStore = OpenStore(StoreType.HARDCURRENCY);
		int lGold = UserData.GetHardcurrency();

		Card(lStore._GoldTable, "survey_gold").OnPurchaseClick(null);
		Assert.Equal(global::Localization.Get("survey_not_available"), PopupText(lGui));
		Assert.Equal(lGold, UserData.GetHardcurrency());
	}

	[Fact]
	public void SalePromotionOffersTheSaleRunningNow()
	{
		StartSession();
		SalePromoManager lManager = SceneWiring.Create<SalePromoManager>("SalePromoManager");
		EngineLoop.Step();
		List<bool> lTold = new List<bool>();
		Action<bool> lListener = available => lTold.Add(available);
		SalePromoManager.AddListener(lListener);
		try
		{
			// Server time is mid-November 2023: only the November-December sale runs.
			Assert.Equal(new List<bool> { true }, lTold);
			Assert.Equal("starter_pack_sale", SalePromoManager.pSalePromoItem._SaleId);
			long lLeft = (long)(new DateTime(2023, 12, 31, 23, 59, 0) - ServerTime.pCurrentTime).TotalSeconds;
			Assert.Equal(lLeft, lManager.pTimeRemaining);

			// Once bought it is not offered again.
			SalePromoManager.SalePromoPurchased("starter_pack_sale");
			Assert.Equal(new List<bool> { true, false }, lTold);
			Assert.Null(SalePromoManager.pSalePromoItem);
		}
		finally
		{
			SalePromoManager.RemoveListener(lListener);
			UserData.RemoveKey("SalePromoPurchased-starter_pack_sale");
		}
	}

	[Fact]
	public void AccountLinkFetchesTheSpecialOffers()
	{
		Answer("offerStart", @"{""scriptData"": {""offers"": [{""_id"": ""starter_pack"", ""type"": ""playerTimer"",
			""offerStatus"": {""status"": ""active"", ""expires"": 1700086400}}]}}");
		StartSession();
		// Managers of earlier scenes stay subscribed to the static link event; this scene's is the one under test.
		TestGame.SetStatic(typeof(UserData), "OnFacebookLinkedWithGamesparks", null);
		SceneWiring.Create<TutorialManager>("TutorialManager");
		SceneWiring.Create<UserNotifyManager>("UserNotifyManager");
		SpecialOfferPopupManager lOffers = SceneWiring.Create<SpecialOfferPopupManager>("SpecialOfferPopupManager");
		bool? lFetched = null;
		lOffers.OnActiveOffersFetched = ok => lFetched = ok;
		EngineLoop.Step();

		// Linking the account raises the link event, which asks the server for the offers again.
		Newtonsoft.Json.Linq.JObject lLogin = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(mData, "DeviceAuthenticationRequest.json")));
		UserData.SetPlayerData(new GSData(lLogin["scriptData"]["player"].ToString().FromJson<Dictionary<string, object>>()), false, true);
		Assert.True(EngineLoop.RunUntil(() => lFetched.HasValue, 10));
		Assert.True(lFetched);
		Assert.NotNull(LastRequest("offerStart"));
		Assert.Equal(Offer.Status.active, UserData.pPlayer.offers["starter_pack"].offerStatus.status);
	}

	[Fact]
	public void PurchaseReplyCarriesTheTieredSpender()
	{
		StartSession();
		Answer("buyVirtualGoodsExt", @"{""scriptData"": {""hardCurrencyBalance"": 10, ""softCurrencyBalance"": 1500, ""vipPointsBalance"": 0,
			""tieredSpender"": {""playerValue"": 30, ""expires"": 1700600000, ""tiers"": [
				{""triggerValue"": 100, ""rewards"": {""currencies"": {""softCurrency"": 200}}}, {""triggerValue"": 500, ""rewards"": {""energy"": 5}}]}}}");
		GSPurchasing.PurchaseResponse lReply = null;
		GSPurchasing.BuyVirtualGoods("sc_pack_small", Currencies.hardCurrency, 1, (id, r) => lReply = r);
		Assert.True(EngineLoop.RunUntil(() => lReply != null, 10));

		// The tiers are not part of the configuration the start loads: they come with a purchase.
		TieredSpender lSpender = GSConfiguration.mCatalog.tieredSpender;
		Assert.Equal(30f, lSpender.playerValue);
		Assert.Equal(new[] { 100f, 500f }, lSpender.tiers.ConvertAll(t => t.triggerValue));
		Assert.Equal(5, lSpender.tiers[1].rewards.energy);

		// A reply without them keeps the ones the player has.
		Answer("buyVirtualGoodsExt", @"{""scriptData"": {""hardCurrencyBalance"": 0, ""softCurrencyBalance"": 2000, ""vipPointsBalance"": 0}}");
		lReply = null;
		GSPurchasing.BuyVirtualGoods("sc_pack_small", Currencies.hardCurrency, 1, (id, r) => lReply = r);
		Assert.True(EngineLoop.RunUntil(() => lReply != null, 10));
		Assert.Same(lSpender, GSConfiguration.mCatalog.tieredSpender);
		Assert.Equal(2000, UserData.GetSoftcurrency());
	}
}
