using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelneRa.Gameplay.Achievements;
using GameSparks.Api.Responses;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The game's configuration as the server sends it: one member per data set that
	/// GSConfiguration asks for, filled by Json.NET from the reply's script data, where each data
	/// set travels under its own name.
	/// </summary>
	[Serializable]
	public class Catalog
	{
		/// <summary>
		/// One entry of the "common" data set: a loose setting whose text callers parse themselves.
		/// </summary>
		[Serializable]
		public class CommonValue
		{
			[JsonProperty]
			public string attribute { get; private set; }
		}

		/// <summary>
		/// One player level of the "levelData" data set, keyed by the level number.
		/// </summary>
		[Serializable]
		public class PlayerLevel
		{
			[JsonProperty]
			public int xpRequired { get; private set; }

			[JsonProperty]
			public int hcAwarded { get; private set; }
		}

		/// <summary>
		/// One stadium of the "pvpMedals" data set, keyed by the 1-based stage.
		/// </summary>
		[Serializable]
		public class PVPMedals
		{
			[JsonProperty]
			public string stadiumName { get; private set; }

			[JsonProperty]
			public int promoteMedals { get; private set; }

			[JsonProperty]
			public int victoryMedals { get; private set; }

			[JsonProperty]
			public int loseMedals { get; private set; }
		}

		/// <summary>
		/// One step of an upgrade path: the copies and the soft currency it takes to go from one
		/// level to the next.
		/// </summary>
		[Serializable]
		public class UpgradeLevel
		{
			[JsonProperty]
			public int quantity { get; private set; }

			[JsonProperty]
			public int softCurrency { get; private set; }
		}

		[JsonProperty]
		public Dictionary<AchievementType, Achievement> achievements { get; private set; }

		[JsonProperty]
		public Dictionary<string, AssetBundleConfig> assetBundles { get; private set; }

		[JsonProperty]
		public List<CampaignLevel> campaignLevels { get; private set; }

		[JsonProperty]
		public DailySpinner dailySpinner { get; private set; }

		[JsonProperty]
		public Dictionary<string, Gacha> gacha { get; private set; }

		[JsonProperty]
		public Dictionary<string, GameItem> gameItems { get; private set; }

		[JsonProperty]
		public TieredSpender tieredSpender { get; private set; }

		/// <summary>
		/// Upgrade path id to its steps; step 0 takes an item from level 1 to level 2.
		/// </summary>
		[JsonProperty]
		public Dictionary<string, List<UpgradeLevel>> upgradePaths { get; private set; }

		[JsonProperty]
		public Dictionary<string, VirtualGood> virtualGoods { get; private set; }

		[JsonProperty]
		public Dictionary<int, PlayerLevel> levelData { get; private set; }

		[JsonProperty]
		public Dictionary<string, FaceItem> faceItems { get; private set; }

		[JsonProperty]
		public Dictionary<string, CommonValue> common { get; private set; }

		[JsonProperty]
		public Dictionary<int, PVPMedals> pvpMedals { get; private set; }

		/// <summary>
		/// Sent as the "league" data set, keyed by leaderboard.
		/// </summary>
		[JsonProperty("league")]
		public Dictionary<string, Leagues> leagues { get; private set; }

		[JsonProperty]
		public Dictionary<string, LeagueReward> leagueRewards { get; private set; }

		[JsonProperty]
		public Dictionary<string, AdPlacement> adPlacements { get; private set; }

		[JsonProperty]
		public long dailyLBReset { get; private set; }

		[JsonProperty]
		public long weeklyLBReset { get; private set; }

		/// <summary>
		/// Not a server data set: the names the bots play under, filled by SetBotNames.
		/// </summary>
		[JsonIgnore]
		public Dictionary<string, string[]> botNames { get; private set; }

		public const string BOT_NAMES_KEY = "BotNames";

		public void SetBotNames(string[] names)
		{
			if (botNames == null)
			{
				botNames = new Dictionary<string, string[]>();
			}
			botNames[BOT_NAMES_KEY] = names;
		}

		/// <summary>
		/// Replaces one data set with the copy found in the reply's script data under the data
		/// set's name; a reply without it leaves the catalog unchanged. Listeners of
		/// GSConfiguration's update event are told only when something was replaced.
		/// </summary>
		public void UpdateDataSet(GSConfiguration.DataSet dataSet, LogEventResponse response)
		{
			if (response == null || response.ScriptData == null)
			{
				return;
			}

			JObject root = JObject.Parse(response.ScriptData.JSON);
			JToken token = root[dataSet.ToString()];
			if (token == null)
			{
				return;
			}

			JObject part = new JObject();
			part[dataSet.ToString()] = token;

			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
			JsonConvert.PopulateObject(part.ToString(), this, settings);

			GSConfiguration.TriggerConfigUpdate(dataSet);
		}
	}
}
