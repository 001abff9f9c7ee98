using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for an achievement of the "achievements" data set: its tiers,
	/// ordered by rising triggerValue.
	/// </summary>
	[Serializable]
	public class Achievement
	{
		/// <summary>
		/// A tier unlocks once the player's progress value reaches triggerValue.
		/// </summary>
		[Serializable]
		public class Tier
		{
			[JsonProperty]
			public int triggerValue { get; private set; }

			[JsonProperty]
			public Rewards rewards { get; private set; }
		}

		[JsonProperty]
		public List<Tier> tiers { get; private set; }
	}
}
