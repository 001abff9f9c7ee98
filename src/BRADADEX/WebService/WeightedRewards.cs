using System;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Simple object to represent reward weighting and the associated rewards so they can be returned from the cloudcode
	/// </summary>
	[Serializable]
	public class WeightedRewards
	{
		/// <summary>
		/// Deserialized from cloud code JSON; weight and rewards are set only by the serializer.
		/// </summary>
		public WeightedRewards() {}

		[JsonProperty]
		public int weight
		{
			get;private set;
		}

		[JsonProperty]
		public Rewards rewards
		{
			get;private set;
		}
	}
}
