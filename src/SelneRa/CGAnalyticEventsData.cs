/*
 * Keeps the analytics event and parameter names as instance fields of one shared object, reached
 * through pInstance, and builds one event from them with RecordCurrencySpentEvent. The names are
 * plain writable fields, not constants, so assigning one changes it for every later sender. The
 * text of each field is what gets sent, exactly as written.
 */
using System.Collections.Generic;

namespace SelneRa
{
	/// <summary>
	/// The names of the analytics events the game sends and of their parameters, in one place so
	/// every sender uses the same spelling.
	/// </summary>
	public class CGAnalyticEventsData
	{
		/// <summary>
		/// The instance is created on the first read of pInstance, and nothing ever replaces or
		/// resets it.
		/// </summary>
		private static CGAnalyticEventsData mInstance;

		public static CGAnalyticEventsData pInstance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new CGAnalyticEventsData();
				}
				return mInstance;
			}
		}

		#region Events
		/// <summary>
		/// Renaming a field is a code change only; editing its text changes the event name that is
		/// sent.
		/// </summary>
		public string BagDiamond = "bag_diamond";
		public string BagGold = "bag_gold";
		public string BagPlatinum = "bag_platinum";
		public string BundleStarter = "bundle_starter";
		public string CashMini = "cash_mini";
		public string CashStack = "cash_stack";
		public string CashValut = "cash_valut";
		public string Completed10Matches = "completed_10_matches";
		public string Completed1Match = "completed_1_match";
		public string Completed2Matches = "completed_2_matches";
		public string Completed5Matches = "completed_5_matches";
		public string CompletedFtue = "completed_ftue";
		public string FifthLaunch = "fifth_launch";
		public string FirstLaunch = "first_launch";
		public string FourthLaunch = "fourth_launch";
		public string GachaEvent = "gacha_event";
		public string GameProgressFunnel = "game_progress_funnel";
		public string GoldBox = "gold_box";
		public string GoldMini = "gold_mini";
		public string GoldMoutain = "gold_moutain";
		public string GoldStack = "gold_stack";
		public string GoldVault = "gold_vault";
		public string GoldWallet = "gold_wallet";
		public string InstallDate = "install_date";
		public string ItemPurchase = "item_purchase";
		public string ItemUpgrade = "item_upgrade";
		public string MatchEvent = "match_event";
		public string RateGameEvents = "rate_game_events";
		public string RewardedVideoBag = "rewarded_video_bag";
		public string RewardedVideoCash = "rewarded_video_cash";
		public string RewardedVideoGold = "rewarded_video_gold";
		public string RewardedViewMM = "rewarded_view_mm";
		public string SecondLaunch = "second_launch";
		public string StandardEvent = "standard_event";
		public string TenthLaunch = "tenth_launch";
		public string ThirdLaunch = "third_launch";
		public string TwentiethLaunch = "twentieth_launch";
		public string VideoStarted = "video_started";
		public string ViewAction = "view_action";
		#endregion

		#region Parameters
		/// <summary>
		/// Parameter names are the keys of the dictionaries passed to CGAnalyticsManager.
		/// </summary>
		public string BallsEquipped = "balls_equipped";
		public string Bot = "bot";
		public string CardUpgraded = "card_upgraded";
		public string CardsSunk = "cards_sunk";
		public string DisplayName = "display_name";
		public string FailureReason = "failure_reason";
		public string GachaAction = "gacha_action";
		public string GachaId = "gacha_id";
		public string GachaSource = "gacha_source";
		public string HardCurrencyBalance = "hard_currency_balance";
		public string HardCurrencyEarned = "hard_currency_earned";
		public string HardCurrencySunk = "hard_currency_sunk";
		public string IAPId = "iap_id";
		public string IAPItems = "iap_items";
		public string IAPSource = "iap_source";
		public string InstallCountry = "install_country";
		public string ItemCategory = "item_category";
		public string ItemRarity = "item_rarity";
		public string MatchAction = "match_action";
		public string NewLevel = "new_level";
		public string OpponentGoalScored = "opponent_goal_scored";
		public string OpponentName = "opponent_name";
		public string PlayerGoalScored = "player_goal_scored";
		public string PlayerId = "player_id";
		public string PurchaseAction = "purchase_action";
		public string Quantity = "quantity";
		public string RateAction = "rate_action";
		public string SessionTime = "session_time";
		public string SoftCurrencyEarned = "soft_currency_earned";
		public string SoftCurrencySunk = "soft_currency_sunk";
		public string UpgradeAction = "upgrade_action";
		#endregion

		/// <summary>
		/// Sends the spending of inAmount of a currency at inSource (hard or soft currency sunk).
		/// </summary>
		public void RecordCurrencySpentEvent(CurrencyType inCurrency, int inAmount, string inSource)
		{
			// The event name comes from the parameter list: HardCurrencySunk or SoftCurrencySunk.
			// Any currency other than HardCurrency counts as soft. For example, (HardCurrency, 50,
			// "shop") sends "hard_currency_sunk" with quantity 50, item_category "HardCurrency"
			// and iap_source "shop".
			string eventName = inCurrency == CurrencyType.HardCurrency ? HardCurrencySunk : SoftCurrencySunk;
			// A fresh dictionary is made on each call. Add throws on a repeated key, which can
			// happen only if two of the three key fields have been set to the same text.
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add(Quantity, inAmount);
			parameters.Add(ItemCategory, inCurrency.ToString());
			// inSource is passed on as given, null included.
			parameters.Add(IAPSource, inSource);
			CGAnalyticsManager.SendCustomEvent(eventName, parameters);
		}
	}
}
