using System;
using System.Collections.Generic;
using System.IO;
using BRADADEX.WebService;
using GameSparks.Core;
using SelneRa;
using SelneRa.UI.Locker.Customisation;
using UnityEngine;
using Xunit;

/// <summary>Economy jobs from the start: the store tab, purchases, deals, offers, the sale
/// promotion, videos, surveys and VIP; then the rules they rest on.</summary>
public class EconomyTests : IDisposable
{
	/// <summary>The onboarding steps of a player who has played through them (the store, the balls, the bags and the
	/// locker room are then open and no step waits on a tap).</summary>
	internal static readonly string[] Onboarded = { "Congrats", "Tutorial_Explore", "gacha_slot_instruction_description", "go_to_inventory",
		"PlayerNameChange", "observer_shot2-2", "gacha_slot_instruction", "go_to_inventory2", "match3_second_shot", "GearGachaTut",
		"Tut_GoToLockerRoom", "upgrade_balls4", "equip_upgraded_ball", "equip_upgraded_ball1", "equip_new_balls3", "exit_inventory",
		"TutorialIntroduceLockerRoom", "TutorialEquipItem", "TutorialEquipShirt", "TutorialLeaveLocker" };

	readonly string mData;

	public EconomyTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		mData = TestGame.CopyServerData("econ");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	/// <summary>Starts the game for an onboarded player and waits on the home screen.</summary>
	internal static UiMainMenu Boot()
	{
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, Onboarded.ToJson());
		PlayerPrefs.Save();
		Assert.True(Host.Boot.Run(3000));
		UiMainMenu menu = GuiSingleton<UiMainMenu>.Instance;
		EngineLoop.Run(10);
		return menu;
	}

	/// <summary>Switches the menu to a screen with a bottom bar button (the bar is off until the menu's slide-in). The
	/// first switch after the start ends on the home screen (the menu's set-up, queued until a switch ends, moves it
	/// back), so the button is pressed again.</summary>
	internal static void Tab(Action<UiBottomBar> press)
	{
		UiBottomBar bar = (UiBottomBar)Resources.FindObjectsOfTypeAll(typeof(UiBottomBar))[0];
		press(bar);
		EngineLoop.Run(60);
		press(bar);
		EngineLoop.Run(60);
	}

	internal static void Tap(Component button)
	{
		button.gameObject.SendMessage("OnClick");
	}

	internal static T Panel<T>(Component under) where T : Component
	{
		return under.GetComponentInChildren<T>(true);
	}

	static GuiManager Gui
	{
		get { return Singleton<GuiManager>.Instance; }
	}

	static UIStore OpenStore()
	{
		Tab(bar => bar.OnClickStore());
		return GuiSingleton<UiMainMenu>.Instance._Store;
	}

	static UICard Card(UIStore store, string id)
	{
		return Array.Find(store.GetComponentsInChildren<UICard>(true), c => c.pCardId == id);
	}

	static string Popup()
	{
		EngineLoop.Run(3);
		return Gui.popupPanel.isShown ? Gui.popupPanel.lblInfo.text : null;
	}

	static void ClosePopup()
	{
		Gui.popupPanel.Hide(false);
		EngineLoop.Run(3);
	}

	static GSData LastRequest(string eventKey)
	{
		return GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == eventKey);
	}

	[Fact]
	public void StoreTabShowsTheCatalogueAndTheRotatingDealsWithTheirTimer()
	{
		Boot();
		UIStore store = OpenStore();

		Assert.Equal(UiMainMenu.MainScreenType.STORE, GuiSingleton<UiMainMenu>.Instance.pEndScreenType);
		Assert.True(store.gameObject.activeInHierarchy);
		Assert.Equal("10", Card(store, "sc_pack_small")._ActualPrice.text);
		Assert.Equal("20", Card(store, "bag_bronze")._ActualPrice.text);
		Assert.NotNull(Card(store, "hc_pack_small"));
		// The deal of the day and its time left (a day from the rotation's start).
		Assert.NotNull(LastRequest("getRotatingDeal"));
		Assert.Equal("15", Card(store, "ball_curver")._ActualPrice.text);
		Assert.Equal(store._DealsGrid.transform, Card(store, "ball_curver").transform.parent);
		Assert.Equal("23h 59m", store._TimerText.text);
		// Both offers: the starter pack in its section, the other cloned from the template.
		Assert.Equal("starter_pack", store._StarterPackOffer.pCurrentOffer._id);
		Assert.True(store._StarterPackOffer.gameObject.activeInHierarchy);
		Assert.Equal("cash_offer", Array.Find(store.GetComponentsInChildren<Offerpopup>(), o => o != store._StarterPackOffer).pCurrentOffer._id);
		// When the offers run out, their section goes and the store stays.
		SpecialOfferPopupManager.pInstance.OnOfferTimeExpiredCalled("starter_pack");
		SpecialOfferPopupManager.pInstance.OnOfferTimeExpiredCalled("cash_offer");
		Assert.False(store._StarterPackOffer.gameObject.activeInHierarchy);
		Assert.True(store.gameObject.activeInHierarchy);

		// A cloned card's buttons call its own handlers, not the template's (which has no card data).
		UICard card = Card(store, "sc_pack_small");
		Tap(card._InfoButton);
		Tap(card._UseButton);
		Assert.True(card._Animator.GetBool("Click_Info") && card._Animator.GetBool("Click_Use"));
		Assert.False(store._CardPrefab._Animator.GetBool("Click_Info") || store._CardPrefab._Animator.GetBool("Click_Use"));
	}

	[Fact]
	public void GoldForRealMoneyAnswersFailedGrantsNothingAndHidesTheLoadingCursor()
	{
		Boot();
		UIStore store = OpenStore();
		int gold = UserData.GetHardcurrency();

		Tap(Card(store, "hc_pack_small")._ButtonPurchase);
		Assert.True(UiLoadingCursor.IsActive());
		Assert.Equal(Localization.Get("purchase_failed"), Popup());
		Assert.Equal(gold, UserData.GetHardcurrency());
		Assert.False(UiLoadingCursor.IsActive());
		Assert.Null(GSLocalServer.Requests.Find(r => r.GetString("@class") == ".GooglePlayBuyGoodsRequest"));
	}

	[Fact]
	public void CashBoughtWithGoldTakesTheBalancesFromTheReplyAndTooLittleGoldOpensTheMiniStore()
	{
		Boot();
		UIStore store = OpenStore();

		Tap(Card(store, "sc_pack_small")._ButtonPurchase);
		Assert.Equal(Localization.Get("purchase_successful"), Popup());
		Assert.Equal("sc_pack_small", LastRequest("buyVirtualGoodsExt").GetString("itemShortCode"));
		Assert.Equal(10, UserData.GetHardcurrency());
		Assert.Equal(1000, UserData.GetSoftcurrency());
		// Closing the popup plays the cash effect of the card, and the balance counts up for as long as it runs.
		float countUp = -1f;
		UserData.pInstance.OnCurrencyUpdateWithAnimation += time => countUp = time;
		ClosePopup();
		Assert.True(store._CashParticle.gameObject.activeSelf);
		Assert.Equal(store._GoldPartilce.GetComponent<ParticleSystem>().main.startLifetime.constant, countUp);

		// 50 gold is more than the player has: the mini store asks to go to the gold.
		int requests = GSLocalServer.Requests.Count;
		Tap(Card(store, "sc_pack_large")._ButtonPurchase);
		EngineLoop.Run(3);
		UiMiniStore mini = Panel<UiMiniStore>(Gui._Root.transform);
		Assert.True(mini.gameObject.activeSelf);
		Assert.Equal(Localization.Get("out_of_gold_desc"), mini._Description.text);
		Assert.Null(GSLocalServer.Requests.GetRange(requests, GSLocalServer.Requests.Count - requests).Find(r => r.GetString("eventKey") == "buyVirtualGoodsExt"));
	}

	[Fact]
	public void DealOpensTheBallDetailsAndBuysTheBall()
	{
		Boot();
		UIStore store = OpenStore();
		int owned = UserData.pPlayer.inventory["ball_curver"].owned;

		Tap(Card(store, "ball_curver")._CardClick);
		EngineLoop.Run(3);
		UIBallDetailPopup details = Panel<UIBallDetailPopup>(Gui._StatePanels);
		Assert.True(details.gameObject.activeSelf);
		Assert.Equal("15", details._UpgradeButton._Label.text);

		details.OnClickUpgrade();
		EngineLoop.Run(3);
		GSData request = LastRequest("buyRotatingItem");
		Assert.Equal("ball_curver", request.GetString("itemId"));
		Assert.Equal("Slot0", request.GetString("slotId"));
		Assert.Equal(5, UserData.GetHardcurrency());
		Assert.Equal(owned + 1, UserData.pPlayer.inventory["ball_curver"].owned);
		// The deal's next price, on the popup and on the card.
		Assert.Equal("23", details._UpgradeButton._Label.text);
		Assert.Equal("23", Card(store, "ball_curver")._ActualPrice.text);
	}

	[Fact]
	public void SpecialOfferOfTheConfigurationShowsItsPopupOnTheHomeScreen()
	{
		Boot();
		// Queued when the menu came up; shown once the home screen has been up a while.
		EngineLoop.Run(300);

		Assert.NotNull(LastRequest("offerStart"));
		Offerpopup popup = Panel<Offerpopup>(Gui._StatePanels);
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("starter_pack", popup.pCurrentOffer._id);
		Assert.Equal(Localization.Get("starter_pack_name"), popup._OfferName.text);
		// Its rewards as cards (gold, cash and the ball) and its time left.
		Assert.Equal(3, popup._TableReward.transform.childCount);
		Assert.StartsWith("23:59:", popup._TimerText.text);

		// Sold for real money: unpaid.
		popup.OnClickBuy();
		Assert.Equal(Localization.Get("purchase_failed"), Popup());
		Assert.True(UserData.pPlayer.offers.ContainsKey("starter_pack"));
	}

	[Fact]
	public void StoreOffersBoughtWithGoldOneAfterTheOtherCloseTheirPopupsAndLeaveTheOthersOnSale()
	{
		// A second gold offer on sale beside cash_offer.
		TestGame.Configuration(mData, c =>
		{
			c["virtualGoods"]["tiny_offer"] = c["virtualGoods"]["cash_offer"].DeepClone();
			c["virtualGoods"]["tiny_offer"]["_id"] = "tiny_offer";
			c["virtualGoods"]["tiny_offer"]["currencyCosts"]["hardCurrency"] = 3;
		});
		TestGame.Answer(mData, "offerStart", @"{""scriptData"": {""offers"": [
			{""_id"": ""cash_offer"", ""type"": ""player"", ""offerStatus"": {""status"": ""active"", ""expires"": 1700043200}},
			{""_id"": ""tiny_offer"", ""type"": ""player"", ""offerStatus"": {""status"": ""active"", ""expires"": 1700043200}}]}}");
		Boot();
		UIStore store = OpenStore();
		Func<string[]> shown = () => Array.ConvertAll(store.GetComponentsInChildren<Offerpopup>(), o => o.pCurrentOffer._id);
		Assert.Equal(new[] { "cash_offer", "tiny_offer" }, shown());

		foreach (string id in new[] { "cash_offer", "tiny_offer" })
		{
			Offerpopup offer = Array.Find(store.GetComponentsInChildren<Offerpopup>(), o => o.pCurrentOffer._id == id);
			UIButton buy = offer._ContainerPurchaseButtonWidget.GetComponentInChildren<UIButton>();
			// A live button; the host does not wire it, so its handler is called.
			Assert.True(buy.isEnabled);
			offer.OnClickBuy();
			Assert.Equal("Purchase Successful", Popup());
			Assert.False(UserData.pPlayer.offers.ContainsKey(id));
			ClosePopup();
			Assert.False(buy.isEnabled);
			// Once the cash effect has run, the store drops the offer and shows the others once each.
			Assert.True(EngineLoop.RunUntil(() => Array.IndexOf(shown(), id) < 0, 300));
			Assert.Equal(id == "cash_offer" ? new[] { "tiny_offer" } : new string[0], shown());
		}
	}

	[Fact]
	public void StoreBagCardsShowTheBagsContents()
	{
		Boot();
		UIStore store = OpenStore();

		foreach (string bag in new[] { "bag_bronze", "bag_silver" })
		{
			Tap(Card(store, bag)._CardClick);
			UiBagDetail detail = null;
			Assert.True(EngineLoop.RunUntil(() => (detail = Array.Find(Gui._Root.GetComponentsInChildren<UiBagDetail>(), d => d._LabelBagName.text == Localization.Get(bag))) != null, 300));
			Gacha gacha = GSConfiguration.mCatalog.gacha[bag];
			Assert.Equal(gacha.totalCards.ToString(), detail._LabelCards.text);
			Assert.Equal(gacha.softCurrency[0] + " - " + gacha.softCurrency[1], detail._labelCash.text);
			Assert.Equal(gacha.guarantees.Count, detail._GridGurantee.transform.childCount);
		}
	}

	/// <summary>Starts with a second shirt owned beside the first; returns the locker room's panel.</summary>
	LockerRoomPanel BootOwningASecondShirt()
	{
		string login = Path.Combine(mData, "DeviceAuthenticationRequest.json");
		Newtonsoft.Json.Linq.JObject answer = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(login));
		answer["scriptData"]["player"]["inventory"]["tshirt_blue"] = Newtonsoft.Json.Linq.JObject.Parse(@"{""_id"": ""tshirt_blue"", ""level"": 1, ""owned"": 1, ""itemType"": ""HalfSleeve""}");
		File.WriteAllText(login, answer.ToString());
		Boot();
		return GuiSingleton<UiMainMenu>.Instance._LockerRoomPanel;
	}

	[Fact]
	public void OutfitChangedInTheLockerRoomAndLeftByHomeReachesTheServer()
	{
		LockerRoomPanel panel = BootOwningASecondShirt();
		// A new device wears one of the owned shirts; each visit changes to the other.
		string worn = Mannequin.Instance.shirt.ID;
		for (int visit = 0; visit < 2; visit++)
		{
			string shirt = worn == "tshirt_white" ? "tshirt_blue" : "tshirt_white";
			int sent = GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "equipmentSaveEquipped").Count;
			Tab(bar => bar.OnClickLockerRoom());
			panel.SelectArticleTab(ArticleType.Shirt, GameItem.Subcategory.None);
			EngineLoop.Run(3);
			Tap(panel.itemPanel.GetItemWithID(shirt));
			Tab(bar => bar.OnShoeClick());
			Assert.Equal(sent + 1, GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "equipmentSaveEquipped").Count);
			Assert.Equal(shirt, LastRequest("equipmentSaveEquipped").GetGSData("equippedItems").GetString("HalfSleeve"));
			worn = shirt;
		}
	}

	[Fact]
	public void OkThatClosesTheJerseyPanelLeavesTheNextOkToLeaveTheLockerRoom()
	{
		LockerRoomPanel panel = BootOwningASecondShirt();
		string shirt = Mannequin.Instance.shirt.ID == "tshirt_white" ? "tshirt_blue" : "tshirt_white";
		int sent = GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "equipmentSaveEquipped").Count;
		Tab(bar => bar.OnClickLockerRoom());
		panel.SelectArticleTab(ArticleType.Shirt, GameItem.Subcategory.None);
		EngineLoop.Run(3);
		Tap(panel.itemPanel.GetItemWithID(shirt));

		// The jersey's print panel is opened; the first OK closes it, the second leaves with the new shirt.
		panel.customJerseyPanel.OnClickOpen();
		panel.OnClickOk();
		EngineLoop.Run(3);
		Assert.False(panel.customJerseyPanel._isOpen);
		panel.OnClickOk();
		EngineLoop.Run(60);
		Assert.Equal(sent + 1, GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "equipmentSaveEquipped").Count);
		Assert.Equal(shirt, LastRequest("equipmentSaveEquipped").GetGSData("equippedItems").GetString("HalfSleeve"));
	}

	[Fact]
	public void BagClosedAfterALockerRoomVisitStillRefreshesTheNotifications()
	{
		Boot();
		Tab(bar => bar.OnClickLockerRoom());
		Tab(bar => bar.OnShoeClick());
		int asked = GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "buddyGetAll").Count;

		// As a bag screen raises it when it closes.
		SelneRa.SoccerHeroes.UI.Bag.UiRewardsBagScreen.OnOpenBagPanelClosed("Common");
		EngineLoop.Run(3);
		Assert.Equal(asked + 1, GSLocalServer.Requests.FindAll(r => r.GetString("eventKey") == "buddyGetAll").Count);
	}

	[Fact]
	public void SalePromoIconOpensThePanelOfTheSaleRunningNow()
	{
		UiMainMenu menu = Boot();
		// The sale's icon is on the career map's bar while a sale runs.
		menu.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => CareerTests.State == States.CareerMap, 60));
		UIButton icon = CareerTests.Find<CareerMapHUD>()._SalePromoButton;
		Assert.True(icon.gameObject.activeInHierarchy);

		CareerTests.Click(icon.gameObject);
		EngineLoop.Run(10);
		SalePromoPanel panel = Panel<SalePromoPanel>(Gui._OverlayPanels);
		Assert.True(panel.gameObject.activeSelf);
		// Server time is mid-November 2023: the November-December sale.
		Assert.Equal("Starter Pack", panel._Title.text);
		Assert.Equal("60%", panel._Discount.text);
		Assert.True(panel._3ItemSet.activeSelf);
		Assert.True(panel._3ItemSet.transform.Find("2/Bag").gameObject.activeSelf);
		Assert.False(UiLoadingCursor.IsActive());
	}

	[Fact]
	public void FreeCashVideoPaysItsCoinsUntilTheDailyLimit()
	{
		UiMainMenu menu = Boot();
		VideoAdRewardPopup reward = Gui._VideoRewardPopupPanel;

		// Two a day (video_reward_hc_per_day).
		for (int watched = 0; watched < 2; watched++)
		{
			int cash = UserData.GetSoftcurrency();
			menu.OnFreeCashClicked();
			Assert.True(EngineLoop.RunUntil(() => reward.isShown, 10));
			reward.OnCollectClicked();
			Assert.Equal(cash + 50, UserData.GetSoftcurrency());
			EngineLoop.Run(3);
		}
		menu.OnFreeCashClicked();
		Assert.Equal(string.Format(Localization.Get("video_limit_reached"), Localization.Get("softcurrency").ToLower()), Popup());
		Assert.False(reward.isShown);
	}

	[Fact]
	public void StoreVideoCardsReportTheGoldTheServerGrantsForEachWatchedVideo()
	{
		Boot();
		UIStore store = OpenStore();
		int gold = UserData.GetHardcurrency();

		Tap(Card(store, "video_gold")._ButtonPurchase);
		Assert.True(EngineLoop.RunUntil(() => LastRequest("getVideoRewards") != null, 10));
		Assert.Equal(string.Format(Localization.Get("video_ads_message_gold"), 25 - gold), Popup());
		Assert.Equal(25, UserData.GetHardcurrency());
		ClosePopup();
		// The second video of the day pays 7, watched at once (the top bar still counts the first one up).
		TestGame.Answer(mData, "getVideoRewards", @"{""scriptData"": {""hardCurrencyBalance"": 32, ""numberOfVideoHCPlayed"": 2,
			""softCurrencyBalance"": 500, ""numberOfVideoSCPlayed"": 0}}");
		Tap(Card(store, "video_gold")._ButtonPurchase);
		Assert.True(EngineLoop.RunUntil(() => Gui.popupPanel.isShown, 10));
		Assert.Equal(string.Format(Localization.Get("video_ads_message_gold"), 7), Popup());
		Assert.Equal(32, UserData.GetHardcurrency());
	}

	// A placement that the configuration marks disabled shows no interstitial.
	[Theory]
	[InlineData(true, 1)]
	[InlineData(false, 0)]
	public void InterstitialOnReturningHomeIsShownToItsEndAndCounted(bool enabled, int shown)
	{
		TestGame.Configuration(mData, c =>
		{
			c["common"]["interstitial_status"] = Newtonsoft.Json.Linq.JObject.Parse(@"{""_id"": ""interstitial_status"", ""attribute"": ""true""}");
			c["common"]["max_interstitials_per_session"] = Newtonsoft.Json.Linq.JObject.Parse(@"{""_id"": ""max_interstitials_per_session"", ""attribute"": ""3""}");
			c["common"]["max_interstitials_per_day"] = Newtonsoft.Json.Linq.JObject.Parse(@"{""_id"": ""max_interstitials_per_day"", ""attribute"": ""3""}");
			c["adPlacements"] = Newtonsoft.Json.Linq.JObject.Parse(@"{""MainMenu"": {""_id"": ""MainMenu"", ""isEnabled"": " + (enabled ? "true" : "false") + "}}");
		});
		Boot();
		OpenStore();
		int watched = CGAdManager.pAdsWatchedInSession;

		Tab(bar => bar.OnShoeClick());
		Assert.Equal(watched + shown, CGAdManager.pAdsWatchedInSession);
		Assert.Equal(watched + shown, PlayerPrefs.GetInt(CGAdManager.AdsCountInSessionKey, 0));
	}

	[Fact]
	public void SurveyCardSaysNotAvailable()
	{
		Boot();
		UIStore store = OpenStore();
		int gold = UserData.GetHardcurrency();

		Tap(Card(store, "survey_gold")._ButtonPurchase);
		Assert.Equal(Localization.Get("survey_not_available"), Popup());
		Assert.Equal(gold, UserData.GetHardcurrency());
	}

	[Fact]
	public void VipButtonOpensItsPanel()
	{
		UiMainMenu menu = Boot();

		menu.OnClickVIP();
		EngineLoop.Run(3);
		Assert.True(Panel<VIPPurchase>(Gui._Root.transform).gameObject.activeSelf);
	}

	[Fact]
	public void UnpaidLivesPurchaseShowsFailedAndGrantsNothing()
	{
		TestGame.Configuration(mData, c => c["virtualGoods"]["hearts_unlimited"] = Newtonsoft.Json.Linq.JToken.Parse(@"{""_id"": ""hearts_unlimited"",
			""name"": ""Unlimited Hearts"", ""androidProductId"": ""hearts_unlimited"", ""iosProductId"": ""hearts_unlimited"", ""tags"": [],
			""rewards"": {""unboundedEnergy"": 200}}"));
		Boot();
		EnergyManager energy = EnergyManager.GetInstance();
		int lives = energy.EnergyCount;
		LivesRefillPanel.ShowEnergyPanel();
		EngineLoop.Run(3);

		Panel<LivesRefillPanel>(Gui._StatePanels).OnUnlimitedLivesClick();
		Assert.Equal(Localization.Get("purchase_failed"), Popup());
		Assert.Equal(lives, energy.EnergyCount);
		Assert.False(energy.pIsUnlimitedEnergyOn);
		Assert.False(UserData.IsItemPurchased("hearts_unlimited"));
	}

	[Fact]
	public void AccountLinkFetchesTheSpecialOffersAgain()
	{
		Boot();
		TestGame.Answer(mData, "offerStart", @"{""scriptData"": {""offers"": [{""_id"": ""cash_offer"", ""type"": ""player"",
			""offerStatus"": {""status"": ""active"", ""expires"": 1700043200}}]}}");
		bool? fetched = null;
		SpecialOfferPopupManager.pInstance.OnActiveOffersFetched = ok => fetched = ok;

		// Linking the account raises the link event: the offers are dropped and asked for again.
		Newtonsoft.Json.Linq.JObject login = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(mData, "DeviceAuthenticationRequest.json")));
		UserData.SetPlayerData(new GSData(login["scriptData"]["player"].ToString().FromJson<Dictionary<string, object>>()), false, true);
		Assert.True(EngineLoop.RunUntil(() => fetched.HasValue, 10));
		Assert.True(fetched);
		Assert.Equal(new[] { "cash_offer" }, new List<string>(UserData.pPlayer.offers.Keys));
	}

	[Fact]
	public void SaleOnceBoughtIsNoLongerOffered()
	{
		Boot();
		List<bool> told = new List<bool>();
		SalePromoManager.AddListener(told.Add);
		Assert.Equal(new List<bool> { true }, told);
		long left = (long)(new DateTime(2023, 12, 31, 23, 59, 0) - ServerTime.pCurrentTime).TotalSeconds;
		Assert.InRange(left - UnityEngine.Object.FindObjectOfType<SalePromoManager>().pTimeRemaining, -2, 2);

		SalePromoManager.SalePromoPurchased("starter_pack_sale");
		Assert.Equal(new List<bool> { true, false }, told);
		Assert.Null(SalePromoManager.pSalePromoItem);
		SalePromoManager.RemoveListener(told.Add);
	}

	[Fact]
	public void ConfigurationIsParsedIntoTheCatalog()
	{
		TestGame.Answer(mData, "systemGetConfiguration", @"{""scriptData"": {""dailyLBReset"": 111, ""weeklyLBReset"": 222,
			""gameItems"": {""ball_test"": {""_id"": ""ball_test"", ""type"": ""Ball"", ""displayName"": ""Test Ball"", ""abilityType"": ""Ghost"",
				""levels"": [{""speed"": 40, ""accuracy"": 60, ""curve"": 70}]},
				""hair_test"": {""_id"": ""hair_test"", ""type"": ""Hair""}},
			""virtualGoods"": {""gold_1"": {""_id"": ""gold_1"", ""hardCurrencyValue"": 100}}}}");
		Assert.True(TestGame.Configure());

		GSData request = GSLocalServer.Requests.Find(r => r.GetString("eventKey") == "systemGetConfiguration");
		Assert.Contains("gameItems", request.GetStringList("dataSets"));
		GameItem ball = GSConfiguration.GetItem("ball_test");
		Assert.Equal("Test Ball", ball.displayName);
		Assert.Equal(GameItem.AbilityType.Ghost, ball.abilityType);
		Assert.Equal(70f, ball.levels[0].curve);
		Assert.Null(GSConfiguration.GetItem("unknown"));
		Assert.Equal(GameItem.ItemType.Hair, GSConfiguration.GetGameItemType("hair_test"));
		Assert.Equal(GameItem.ItemType.None, GSConfiguration.GetGameItemType("unknown"));
		Assert.Equal(111, GSConfiguration.pDailyLBReset);
		Assert.Equal(222, GSConfiguration.pWeeklyLBReset);
		Assert.True(GSConfiguration.pVirtualGoods.ContainsKey("gold_1"));

		// A reply that cannot be parsed reports failure and keeps the catalog.
		TestGame.Answer(mData, "systemGetConfiguration", @"{""scriptData"": {""gameItems"": {""x"": {""type"": ""NoSuchType""}}}}");
		Assert.False(TestGame.Configure());
		Assert.NotNull(GSConfiguration.GetItem("ball_test"));
	}

	[Fact]
	public void UserDataIsSavedAndLoadedThroughPlayerPrefs()
	{
		TestGame.Login();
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
	public void RefusedPurchaseReportsTheErrorAndKeepsTheBalances()
	{
		TestGame.Login();
		File.Delete(Path.Combine(mData, "buyVirtualGoodsExt.json"));
		GSPurchasing.PurchaseResponse reply = null;
		GSPurchasing.BuyVirtualGoods("sc_pack_small", Currencies.hardCurrency, 1, (id, r) => reply = r);
		Assert.True(EngineLoop.RunUntil(() => reply != null, 10));

		Assert.True(LastRequest("buyVirtualGoodsExt").GetGSData("scriptData").GetBoolean("noOffer"));
		Assert.NotNull(reply.error);
		Assert.Equal(20, UserData.GetHardcurrency());
		Assert.Equal(500, UserData.GetSoftcurrency());
	}

	[Fact]
	public void EnergyIsSpentAndRefilled()
	{
		TestGame.Login();
		EnergyManager energy = EnergyManager.GetInstance();
		energy.SetEnergyData(UserData.pPlayer);
		int start = UserData.pPlayer.energyCurrent;
		int max = UserData.pPlayer.energyMax;
		int told = -1;
		Action<int, int> listener = (current, most) => told = current;
		energy.OnEnergyUpdate += listener;
		try
		{
			// A try costs lives; spending more than there are empties the lives but never goes below 0.
			energy.AddEnergy(-1);
			Assert.Equal(start - 1, UserData.pPlayer.energyCurrent);
			Assert.Equal(start - 1, told);
			energy.AddEnergy(-(start + 5));
			Assert.Equal(0, energy.EnergyCount);
			Assert.False(energy.HasEnergy(1));
			Assert.True(energy.CanShowVideoAd());

			// A refill by video counts against today's ad limit and is saved.
			energy.AddEnergyViaAd(max);
			Assert.Equal(max, energy.EnergyCount);
			Assert.True(energy.pHasFullEnergy);
			Assert.False(energy.CanShowVideoAd());
		}
		finally
		{
			energy.OnEnergyUpdate -= listener;
		}
	}

	[Fact]
	public void PurchaseReplyCarriesTheTieredSpender()
	{
		TestGame.Login();
		TestGame.Answer(mData, "buyVirtualGoodsExt", @"{""scriptData"": {""hardCurrencyBalance"": 10, ""softCurrencyBalance"": 1500, ""vipPointsBalance"": 0,
			""tieredSpender"": {""playerValue"": 30, ""expires"": 1700600000, ""tiers"": [
				{""triggerValue"": 100, ""rewards"": {""currencies"": {""softCurrency"": 200}}}, {""triggerValue"": 500, ""rewards"": {""energy"": 5}}]}}}");
		GSPurchasing.PurchaseResponse reply = null;
		GSPurchasing.BuyVirtualGoods("sc_pack_small", Currencies.hardCurrency, 1, (id, r) => reply = r);
		Assert.True(EngineLoop.RunUntil(() => reply != null, 10));

		// The tiers are not part of the configuration the start loads: they come with a purchase.
		TieredSpender spender = GSConfiguration.mCatalog.tieredSpender;
		Assert.Equal(30f, spender.playerValue);
		Assert.Equal(new[] { 100f, 500f }, spender.tiers.ConvertAll(t => t.triggerValue));
		Assert.Equal(5, spender.tiers[1].rewards.energy);

		// A reply without them keeps the ones the player has.
		TestGame.Answer(mData, "buyVirtualGoodsExt", @"{""scriptData"": {""hardCurrencyBalance"": 0, ""softCurrencyBalance"": 2000, ""vipPointsBalance"": 0}}");
		reply = null;
		GSPurchasing.BuyVirtualGoods("sc_pack_small", Currencies.hardCurrency, 1, (id, r) => reply = r);
		Assert.True(EngineLoop.RunUntil(() => reply != null, 10));
		Assert.Same(spender, GSConfiguration.mCatalog.tieredSpender);
		Assert.Equal(2000, UserData.GetSoftcurrency());
	}
}
