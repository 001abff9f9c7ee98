/*
 * Holds the local player's account state as a JSON-serialized extension of PlayerData: currencies,
 * inventory, energy and tickets, daily bag and login timers, and league and achievement data. Most
 * properties have private setters, so outside code changes them through the Set methods or
 * AddReward, which adds a reward's currencies, energy and items in place and takes item types from
 * the shared catalog. The session count lives in the inherited publicData dictionary under a fixed
 * key, and each increment after the first feeds launch-milestone analytics events.
 * UpdatePreviousLeagueRank starts a leaderboard request whose OnSuccess callback saves the
 * player's rank remotely and mirrors it into publicData.
 */
using System;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay.Achievements;
using SelneRa.SoccerHeroes.ItemsHistory;
using Newtonsoft.Json;
using UnityEngine;

namespace BRADADEX {
	[Serializable]
	public sealed class LocalPlayerData: PlayerData {

		/// <summary>
		/// Key strings for player data entries; of these, only LEAGUE_RANK_KEY is read in this
		/// class, by OnSuccess.
		/// </summary>
		[JsonIgnore] public const string FAVORITE_BALL_KEY       = "FAVORITE_BALL";
		[JsonIgnore] public const string FAVORITE_BALL_LEVEL_KEY = "favoriteBallLevel";
		[JsonIgnore] public const string FIRST_EQUIP_KEY         = "FIRST_EQUIP";
		[JsonIgnore] public const string BALLS_USE_KEY           = "BALLS_USE_KEY";
		[JsonIgnore] public const string LEAGUE_RANK_KEY         = "LEAGUE_RANK_KEY";

		/// <summary>
		/// Starts true and is changed through SetShowAds, which also notifies OnAdsPurchased
		/// subscribers with the new value.
		/// </summary>
		public bool _ShowAds = true;

		/// <summary>
		/// One inventory record keyed by item id. JSON fills the private setters through
		/// JsonProperty and the parameterless JsonConstructor, while AddReward builds new entries
		/// with the four-argument constructor.
		/// </summary>
		[Serializable]
		public class InventoryEntry {
			[JsonConstructor]
			public InventoryEntry() { }

			public InventoryEntry(string _id, int level, int owned, string itemType) {
				this._id      = _id;
				this.level    = level;
				this.owned    = owned;
				this.itemType = itemType;
			}

			[JsonProperty]
			public string _id { get; private set; }

			[JsonProperty]
			public int level { get; private set; }

			[JsonProperty]
			public int owned { get; private set; }

			[JsonProperty]
			public string itemType { get; private set; }


			/// <summary>
			/// Adds to the owned count rather than replacing it: owned 2 with number 3 gives 5, and
			/// a negative number lowers it.
			/// </summary>
			public void SetItemOwned(int number) {
				owned += number;
			}
		}

		[JsonProperty]      public int                                      softCurrency       { get; private set; }
		[JsonProperty]      public int                                      hardCurrency       { get; private set; }
		[JsonProperty]      public int                                      vipPoints          { get; private set; }
		/// <summary>
		/// Not serialized, so it holds only what SetIsNewPlayer set during the running session.
		/// </summary>
		[JsonIgnore]        public bool                                     isNewPlayer        { get; private set; }
		[JsonProperty]      public int                                      arenaTierHighest   { get; private set; }
		[JsonProperty]      public Dictionary<string, System.Object>        vipBonuses         { get; private set; }
		[JsonProperty]      public int                                      vipTier            { get; private set; }
		[JsonProperty]      public int[]                                    dailyBagsNext      { get; private set; }
		[JsonProperty]      public int[]                                    dailyBagsProgress  { get; private set; }
		[JsonProperty]      public int[]                                    dailyBagsTier      { get; private set; }
		[JsonProperty]      public int                                      dailyLoginToRedeem { get; private set; }
		[JsonProperty]      public long                                     dailyLoginNext     { get; private set; }
		[JsonProperty]      public long                                     dailySpinnerNext   { get; private set; }
		[JsonProperty]      public string                                   singlePlayerMatchId       { get; private set; }
		[JsonProperty]      public int                                      singlePlayerLevelCompleted { get; private set; }
		[JsonProperty]      public Dictionary<string, InventoryEntry>       inventory          { get; private set; }
		[JsonProperty]      public int                                      energyMax          { get; private set; }
		[JsonProperty]      public int                                      energyCurrent      { get; private set; }
		[JsonProperty]      public long                                     energyUpdateNext   { get; private set; }
		[JsonProperty]      public int                                      ticketsMax         { get; private set; }
		[JsonProperty]      public int                                      ticketsCurrent     { get; private set; }
		[JsonProperty]      public long                                     ticketsUpdateNext  { get; private set; }
		[JsonProperty]      public string[]                                 audibles           { get; set; }
		[JsonProperty]      public Dictionary<string, WebService.GSPVPResults.PVPRewards> rewardSlots       { get; private set; }   
		[JsonProperty]      public int                                      xp                 { get; set; }
		[JsonProperty]      public Dictionary<string, WebService.GSRotatingDeal.RotatingDeal> rotatingDeals    {get;set;}
		[JsonProperty]      public long                                     currentRotatingDealStartTime{get;set;}

		[JsonProperty]      public string                                   leagueLeaderboard  {get;set;}
		[JsonProperty]      public long?                                    currentLeagueEndTime {get;set;}
		[JsonProperty]      public string[]                                 leagueReward        { get; set; }
		[JsonProperty]      public Dictionary<string, WebService.AchievementProgress>  achievementProgress { get; set; }

		public event Action<bool>							OnAdsPurchased;

		/// <summary>
		/// SetIsNewPlayer creates an empty dictionary here when it is null.
		/// </summary>
		public Dictionary<string, WebService.Offer>         offers              { get; set; }
		[JsonProperty]      public int?                                     videoRewardSCPerDay { get; set; }
		[JsonProperty]      public int?                                     videoRewardHCPerDay { get; private set; }
		[JsonProperty]      public int?                                     surveyShownPerDay { get; set; }
		[JsonProperty]      public bool?                                    canChangeDisplayName { get; private set; }
		[JsonProperty]      public long?                                    firstLoginDate { get; private set; }
		[JsonIgnore]        public long                                     sessionStartTime { get; set; }

		/// <summary>
		/// Recomputed on every read by counting inventory keys whose catalog entry has type Ball; a
		/// null inventory gives 0. Each inventory key is looked up in the catalog's gameItems, so
		/// every owned id must be present there.
		/// </summary>
		[JsonIgnore]        public override int                              totalBallsUnlocked {
			get {
				int count = 0;

				if (inventory != null) {
					foreach (string key in inventory.Keys) {
						if (WebService.GSConfiguration.mCatalog.gameItems[key].type == WebService.GameItem.ItemType.Ball) {
							count++;
						}
					}
				}

				return count;
			}
		}

		/// <summary>
		/// Stores the flag, then raises OnAdsPurchased with it; the ?. skips the call when no
		/// handler is subscribed.
		/// </summary>
		public void SetShowAds(bool showAds) {
			this._ShowAds = showAds;
			OnAdsPurchased?.Invoke(this._ShowAds);
		}
		
		/// <summary>
		/// Makes sure offers exists whatever the flag is. For a new player it sends one install
		/// analytics event carrying the display name, player id, current UTC time and country, all
		/// read from UserData.pPlayer.
		/// </summary>
		public void SetIsNewPlayer(bool isNewPlayer) {
			this.isNewPlayer = isNewPlayer;

			if (offers == null) {
				offers = new Dictionary<string, WebService.Offer>();
			}

			// new flow record install date for new player
			if (isNewPlayer) {
				var attributes = new Dictionary<string, object>();

				attributes.Add(CGAnalyticEventsData.pInstance.DisplayName, UserData.pPlayer.displayName);
				attributes.Add(CGAnalyticEventsData.pInstance.PlayerId, UserData.pPlayer.playerId);
				attributes.Add(CGAnalyticEventsData.pInstance.InstallDate, DateTime.UtcNow);
				attributes.Add(CGAnalyticEventsData.pInstance.InstallCountry, UserData.pPlayer.countryCode);

				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.InstallDate, attributes);
			}
		}

		/// <summary>
		/// Overwrites all three balances at once, unlike AddReward, which adds to them.
		/// </summary>
		public void SetCurrency(int softCurrency, int hardCurrency, int vipPoints) {
			this.softCurrency = softCurrency;
			this.hardCurrency = hardCurrency;
			this.vipPoints = vipPoints;
		}

		public void SetHardCurrency(int hardCurrency) {
			this.hardCurrency = hardCurrency;
		}
		

		public void SetInventory(Dictionary<string, InventoryEntry> inventory) {
			this.inventory = inventory;
		}

		public void SetSinglePlayerMatchId(string matchId) {
			singlePlayerMatchId = matchId;
		}

		/// <summary>
		/// The count is stored as an object, so it is read back through ToString and int.Parse, and
		/// the incremented value is written back; publicData must already exist. The first call
		/// only stores 1 and sends no event. Later calls run RecordAdjustEvents, so its
		/// first-launch branch fires only if the stored count was 0.
		/// </summary>
		public void IncrementSessionCount() {
			if (publicData.ContainsKey("SessionCountKey")) {
				int count = int.Parse(publicData["SessionCountKey"].ToString());
				count += 1;
				publicData["SessionCountKey"] = count;

				RecordAdjustEvents();
			} else {
				publicData["SessionCountKey"] = 1;
			}

		}

		/// <summary>
		/// Returns 0 when the key is absent, which is the state before the first
		/// IncrementSessionCount.
		/// </summary>
		public int GetSessionCount() {
			if (publicData.ContainsKey("SessionCountKey")) {
				int count = int.Parse(publicData["SessionCountKey"].ToString());
				return count;
			}

			return 0;
		}

		/// <summary>
		/// Applies a reward to local state. When currencyUpdated is true the currencies are left
		/// unchanged, but energy and items are still applied.
		/// </summary>
		public void AddReward(WebService.Rewards rewards, bool currencyUpdated = false) {
			if (!currencyUpdated) {
				if (rewards.currencies != null) {
					// Only hard, soft and VIP currencies are added; any other currency key is
					// ignored.
					foreach (WebService.Currencies key in rewards.currencies.Keys) {
						if (key == WebService.Currencies.hardCurrency) {
							hardCurrency += rewards.currencies[key];
						}
						else if (key == WebService.Currencies.softCurrency) {
							softCurrency += rewards.currencies[key];
						}
						else if (key == WebService.Currencies.vipPoints) {
							vipPoints += rewards.currencies[key];
						}
					}
				}
			}

			// Energy is added as given, then EnergyManager receives the current and maximum
			// values; unboundedEnergy goes through the same two steps.
			if (rewards.energy != null) {
				energyCurrent += (int)rewards.energy;
				EnergyManager.GetInstance().EnergyUpdate(energyCurrent, energyMax);
			}

			if (rewards.unboundedEnergy != null) {
				energyCurrent += (int)rewards.unboundedEnergy;
				EnergyManager.GetInstance().EnergyUpdate(energyCurrent, energyMax);
			}

			// inv refers to the same dictionary as inventory, so entries are changed in place and
			// SetInventory reassigns the same reference. A known id gains the reward quantity, for
			// example owned 3 plus qty 2 gives 5. An unknown id gets a new level-1 entry whose
			// itemType is the catalog type name.
			if (rewards.items != null) {
				Dictionary<string, InventoryEntry> inv = inventory;

				foreach (WebService.Rewards.Item item in rewards.items) {
					InventoryEntry ent = null;
					if (inventory.ContainsKey(item.id)) {
						ent = inventory[item.id];
						ent.SetItemOwned(item.qty);
					} else {
						ent = new InventoryEntry(item.id, 1, item.qty, WebService.GSConfiguration.mCatalog.gameItems[item.id].type.ToString());
						inv.Add(item.id, ent);
					}

				}

				SetInventory(inv);
			}
		}
		public void SetAchievementProgress(Dictionary<string, WebService.AchievementProgress> achievementProgress) {
			this.achievementProgress = achievementProgress;
		}
		/// <summary>
		/// Each array is replaced whole, and a null argument is skipped, so a partial update keeps
		/// the other arrays.
		/// </summary>
		public void SetDailyBagData(int[] dailyBagsNext, int[] dailyBagsProgress, int[] dailyBagsTier) {
			if (dailyBagsNext != null) {
				this.dailyBagsNext = dailyBagsNext;
			}

			if (dailyBagsProgress != null) {
				this.dailyBagsProgress = dailyBagsProgress;
			}

			if (dailyBagsTier != null) {
				this.dailyBagsTier = dailyBagsTier;
			}
		}

		/// <summary>
		/// Inserts or overwrites, keeping one equipped value per item type.
		/// </summary>
		public void SetEquippedItem(WebService.GameItem.ItemType itemType, string itemValue) {
			if (equippedItems.ContainsKey(itemType)) {
				equippedItems[itemType] = itemValue;
			} else {
				equippedItems.Add(itemType, itemValue);
			}
		}

		/// <summary>
		/// A null list keeps the current loadout; otherwise the stored array is a copy of the list
		/// at the time of the call.
		/// </summary>
		public void SetLoadout(List<string> newLoadout) {
			if (newLoadout != null) {
				loadout = newLoadout.ToArray();
			}
		}

		/// <summary>
		/// Same null rule as SetLoadout, applied to audibles.
		/// </summary>
		public void SetAudibles(List<string> newAudibles) {
            if (newAudibles != null) {
                audibles = newAudibles.ToArray();
            }
        }

		/// <summary>
		/// A null argument keeps the existing reward slots.
		/// </summary>
		public void SetRewardSlots(Dictionary<string, WebService.GSPVPResults.PVPRewards> rewardSlots) {
			if (rewardSlots != null) {
				this.rewardSlots = rewardSlots;
			}
		}

        /// <summary>
        /// Requests the league leaderboard named by UserData.pPlayer.leagueLeaderboard, with a size
        /// parsed as an int from the catalog's max_league_players entry. If the catalog, its common
        /// data or that entry is missing, no request is made and OnSuccess never runs.
        /// </summary>
        public void UpdatePreviousLeagueRank() {
            WebService.PVPLeague league = new WebService.PVPLeague();

            string leg = UserData.pPlayer.leagueLeaderboard;

            if (WebService.GSConfiguration.mCatalog != null && WebService.GSConfiguration.mCatalog.common != null &&
                WebService.GSConfiguration.mCatalog.common.ContainsKey("max_league_players")) {
                league.GetPVPLeaderboard(Int32.Parse(WebService.GSConfiguration.mCatalog.common["max_league_players"].attribute), leg,
                                         OnSuccess, null);
            }
        }

        /// <summary>
        /// Finds the player by display name and takes the rank of the first match. The rank stays
        /// -1 when the player is absent, and only a positive rank is kept, so a rank of 0 is
        /// skipped too. A kept rank is sent through SavePlayerData and then written into
        /// UserData.pPlayer.publicData, added or overwritten.
        /// </summary>
        private void OnSuccess(List<WebService.LeagueLeaderboardEntry> inLeaderBoardList) {
            int league_rank = -1;
            for (int i = 0; i < inLeaderBoardList.Count; ++i) {
                if (UserData.pPlayer.displayName == inLeaderBoardList[i].playerName) {
                    league_rank = (int)inLeaderBoardList[i].rank;
                    break;
                }
            }

            if (league_rank > 0) {
                Dictionary<string, object> previousLeagueRankData = new Dictionary<string, object>
                                                                    {
                                                                        {LEAGUE_RANK_KEY, league_rank}
                                                                    };
                WebService.GSUserData.SavePlayerData(previousLeagueRankData, null, true);

                if (UserData.pPlayer.publicData.ContainsKey(LEAGUE_RANK_KEY)) {
                    UserData.pPlayer.publicData[LEAGUE_RANK_KEY] = league_rank;
                } else {
                    UserData.pPlayer.publicData.Add(LEAGUE_RANK_KEY, league_rank);
                }
            }
        }

        public void SetVideoRewardHCPerDay(int count) {
            videoRewardHCPerDay = count;
        }

		public void SetVideoRewardSCPerDay(int count) {
			videoRewardSCPerDay = count;
		}
		public void SetDisplayNameCanChange(bool canChange) {
			canChangeDisplayName = canChange;
		}

		/// <summary>
		/// Counts achievements whose next tier is reached, using progress from UserData.pPlayer and
		/// skipping achievements with no progress entry. For example, with 3 tiers and
		/// tierIndexUnlocked 1, tier 2 exists, so a playerValue of 50 against a trigger of 40
		/// counts; with tierIndexUnlocked 2 there is no further tier, so it does not count.
		/// </summary>
		public int GetNumberOfAchievementsUnlocked() {
			int achievementsLevelUp = 0;
			
			if (UserData.pPlayer.achievementProgress != null) {
				foreach (AchievementType type in WebService.GSConfiguration.mCatalog.achievements.Keys) {
					WebService.Achievement achievement = WebService.GSConfiguration.mCatalog.achievements[type];

					if (UserData.pPlayer.achievementProgress.ContainsKey(type.ToString())) {
						WebService.AchievementProgress progress = UserData.pPlayer.achievementProgress[type.ToString()];
						// The tier-count check comes first, so the && stops before indexing past
						// the last tier.
						if ((achievement.tiers.Count - 1) >= progress.tierIndexUnlocked + 1 && progress.playerValue >= achievement.tiers[progress.tierIndexUnlocked + 1].triggerValue) {
							achievementsLevelUp++;
						}
					}
				}
			}

			return achievementsLevelUp;
		}

		#region event send
		/// <summary>
		/// Sends one milestone event for session counts 1 to 5, 10 and 20, and nothing for any
		/// other count. Runs only from IncrementSessionCount, after the new count has been stored.
		/// </summary>
		private void RecordAdjustEvents() {
			var sessionCount = GetSessionCount();

			if (sessionCount == 1) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.FirstLaunch, null);
			} else if (sessionCount == 2) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.SecondLaunch, null);
			} else if (sessionCount == 3) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ThirdLaunch, null);
			} else if (sessionCount == 4) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.FourthLaunch, null);
			} else if (sessionCount == 5) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.FifthLaunch, null);
			} else if (sessionCount == 10) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.TenthLaunch, null);
			} else if (sessionCount == 20) {
				CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.TwentiethLaunch, null);
			}
		}
		#endregion
	}
}
