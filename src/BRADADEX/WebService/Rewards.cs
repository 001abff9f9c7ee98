using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// What the server grants in one go: currencies by kind, energy (capped and uncapped), items
	/// by id and count, and, after a match, the new state of the reward slots. Any part the
	/// server leaves out stays null.
	/// </summary>
	[Serializable]
	public class Rewards
	{
		public Rewards() {}

		/// <summary>
		/// qty copies of the game item id.
		/// </summary>
		[Serializable]
		public class Item
		{
			[JsonProperty]
			public string id { get; private set; }

			[JsonProperty]
			public int qty { get; private set; }
		}

		[JsonProperty]
		public Dictionary<Currencies, int> currencies { get; private set; }

		[JsonProperty]
		public int? energy { get; private set; }

		[JsonProperty]
		public int? unboundedEnergy { get; private set; }

		[JsonProperty]
		public Item[] items { get; private set; }

		[JsonProperty]
		public Dictionary<string, GSPVPResults.PVPRewards> rewardSlots { get; private set; }
	}
}
