/*
 * Holds the game's configuration catalog fetched from the GameSparks backend as a single static
 * cache and tells listeners when it arrives or changes. GetConfiguration sends one
 * "systemGetConfiguration" event for a fixed list of data sets, parses the reply into mCatalog and
 * then fires the loaded listeners. GetDataSetConfiguration refreshes one data set inside that
 * existing catalog. The item lookups and the leaderboard reset properties read from mCatalog, so
 * the item lookups need a loaded catalog first.
 */
using System.Collections.Generic;

namespace BRADADEX.WebService
{
	using SelneRa;
	using GameSparks.Api.Messages;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using UnityEngine;
	using UnityEngine.UI;

	public static class GSConfiguration  {
		public enum DataSet {
			achievements,
			assetBundles,
			campaignLevels,
			dailyBags,
			dailyLogin,
			dailySpinner,
			eventSystem,
			gacha,
			gameItems,
			localization,
			offers,
			supportedLanguages,
			tieredSpender,
			upgradePaths,
			vipSystem,
			virtualGoods,
			pvpRewards,
			levelData,
			faceItems,
			common,
			localNotification,
			pvpMedals,
			league,
			leagueRewards,
			adPlacements,
			adRewards,
		}

		/// <summary>
		/// Stays null until a GetConfiguration reply parses; the whole object is replaced on each
		/// full load.
		/// </summary>
		public static Catalog mCatalog { get; private set; }
		public static Dictionary<string, VirtualGood> pVirtualGoods { get { return mCatalog.virtualGoods; } }

		/// <summary>
		/// Fired once per successful GetConfiguration parse; subscribers stay attached, so a second
		/// full load calls them again.
		/// </summary>
		static System.Action<Catalog> OnConfigLoaded = null;

		static System.Action<Catalog, GSConfiguration.DataSet> OnConfigUpdated;

		/// <summary>
		/// If the catalog is already loaded the callback runs at once and is not subscribed, so a
		/// late caller still gets the data but will not hear about later full reloads.
		/// </summary>
		public static void AddConfigLoadedListener(System.Action<Catalog> callback) {
			if (callback != null) {
				if(mCatalog == null)
					OnConfigLoaded += callback;
				else
					callback(mCatalog);
			}
		}

		public static void RemoveConfigLoadedListener(System.Action<Catalog> callback) {
			if (callback != null) {
				OnConfigLoaded -= callback;
			}
		}

		public static void AddConfigUpdatedListener(System.Action<Catalog, GSConfiguration.DataSet> callback) {
			if (callback != null) {
				OnConfigUpdated += callback;
			}
		}

		public static void RemoveConfigUpdatedListener(System.Action<Catalog, GSConfiguration.DataSet> callback) {
			if (callback != null) {
				OnConfigUpdated -= callback;
			}
		}

		/// <summary>
		/// Nothing calls this from the fetch methods here; callers decide when a data set refresh
		/// should be announced.
		/// </summary>
		public static void TriggerConfigUpdate(GSConfiguration.DataSet dataSet) {
			if (OnConfigUpdated != null)
				OnConfigUpdated(mCatalog, dataSet);
		}

		/// <summary>
		/// Needs a loaded mCatalog; an unknown id returns null rather than throwing.
		/// </summary>
		public static GameItem GetItem(string id) {
			if (mCatalog.gameItems.ContainsKey(id))
				return mCatalog.gameItems[id];
			return null;
		}

		/// <summary>
		/// Scans every key linearly instead of indexing; an id that is not present returns
		/// ItemType.None.
		/// </summary>
		public static GameItem.ItemType GetGameItemType(string id) {
			GameItem.ItemType itemType = GameItem.ItemType.None;
			foreach (string key in mCatalog.gameItems.Keys) {
				if (key == id)
					return itemType = mCatalog.gameItems[key].type;
			}
			return itemType;
		}

		public static long pDailyLBReset {
			get {
				if (mCatalog != null)
					return mCatalog.dailyLBReset;
				// With no catalog loaded this fixed fallback timestamp is returned, and
				// pWeeklyLBReset does the same.
				return 1527724800;
			}
		}

		public static long pWeeklyLBReset {
			get {
				if (mCatalog != null)
					return mCatalog.weeklyLBReset;
				return 1527724800;
			}
		}

		//trigger a configuration update
		public static void GetConfiguration(System.Action<bool> callback) {
			// Asks for the listed data sets in one request, tagged with the client version; the
			// list does not include every DataSet member, for example dailySpinner and vipSystem.
			new LogEventRequest().SetEventKey("systemGetConfiguration")
				.SetEventAttribute("clientVersion", ProductSettings.GetProductVersion())
			.SetEventAttribute("dataSets", new List<string>(new string[]{
				DataSet.achievements.ToString(),
				DataSet.assetBundles.ToString(),
				DataSet.campaignLevels.ToString(),
				DataSet.faceItems.ToString(),
				DataSet.dailyBags.ToString(),
				DataSet.dailyLogin.ToString(),
				DataSet.gacha.ToString(),
				DataSet.gameItems.ToString(),
				DataSet.localization.ToString(),
				DataSet.offers.ToString(),
				DataSet.supportedLanguages.ToString(),
				DataSet.upgradePaths.ToString(),
				DataSet.virtualGoods.ToString(),
				DataSet.levelData.ToString(),
				DataSet.common.ToString(),
				DataSet.localNotification.ToString(),
				DataSet.pvpMedals.ToString(),
				DataSet.league.ToString(),
				DataSet.leagueRewards.ToString(),
				DataSet.adRewards.ToString(),
				DataSet.adPlacements.ToString()
			}))
			.Send((response) => {
				bool hasConfigData = false;
				if (!response.HasErrors) {
					if(CGDebug.CanLog(CGDebug.Mask.WebService))
						Debug.Log("GSConfiguration::GetConfiguration : " + response.JSONString);
                
					try {
						mCatalog = response.ScriptData.JSON.FromJson<Catalog>();
						// The flag is set before the listeners run, so an exception thrown by a
						// listener is logged but the callback still receives true.
						hasConfigData = true;
						
						if (OnConfigLoaded != null)
							OnConfigLoaded(mCatalog);
					} catch (System.Exception e) {
						CGDebug.LogException(e, CGDebug.Priority.High);
					}
				}
				// Receives false on a server error or when the JSON fails to parse into a Catalog.
				if (callback != null)
					callback(hasConfigData);

			});
		}

		//Sometimes we want to update only a small chunk of config datasets
		//Callback will return the complete updated catalogue so that data migration can take place
		public static void GetDataSetConfiguration(DataSet dataSet, System.Action<bool, Catalog, DataSet> callback) {
			new LogEventRequest().SetEventKey("systemGetConfiguration")
				.SetEventAttribute("clientVersion", ProductSettings.GetProductVersion())
			.SetEventAttribute("dataSets", new List<string>(new string[]{ dataSet.ToString() }))
			.Send((response) => {
				bool isSuccess = false;
				if (!response.HasErrors) {
					if(CGDebug.CanLog(CGDebug.Mask.WebService))
						Debug.LogFormat("GSConfiguration::GetDataSetConfiguration complete for {0} \n {1}", dataSet, response.JSONString);
                
					// Merges into the existing mCatalog, so GetConfiguration must have loaded it
					// first.
					mCatalog.UpdateDataSet(dataSet, response);

					isSuccess = true;
				} 
				
				if (callback != null)
					callback(isSuccess, mCatalog, dataSet);
			});
		}


		public static void GetServerTime(System.Action<long> callback) {
			// The callback runs only on success; on an error or an exception it is never invoked,
			// and a missing "serverTime" yields 0.
			new LogEventRequest().SetEventKey("getServerTime")
			.Send((response) => {
				if (!response.HasErrors) {
					try {
						if(callback != null)
							callback(response.ScriptData.GetLong("serverTime").GetValueOrDefault());
					} catch (System.Exception) {
						
					}
				} 
			});
		}

	}
}
