using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for the "tieredSpender" data set: how much the player has spent in
	/// the running period (playerValue), when the period ends (epoch seconds) and the reward tiers,
	/// ordered by rising triggerValue.
	/// </summary>
	[Serializable]
	public class TieredSpender
	{
		/// <summary>
		/// A tier is reached once playerValue is at least triggerValue.
		/// </summary>
		[Serializable]
		public class Tier
		{
			[JsonProperty]
			public float triggerValue { get; private set; }

			[JsonProperty]
			public Rewards rewards { get; private set; }
		}

		[JsonProperty]
		public List<Tier> tiers { get; private set; }

		[JsonProperty]
		public float playerValue { get; private set; }

		[JsonProperty]
		public long expires { get; private set; }
	}
}
