using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for a bag of the "gacha" data set. Card and cash amounts grow with
	/// the arena: base value plus arena times multiplier.
	/// </summary>
	[Serializable]
	public class Gacha
	{
		public Gacha() {}

		/// <summary>
		/// An item the bag always holds, quantity copies of the game item drop.
		/// </summary>
		[Serializable]
		public class Guarantee
		{
			[JsonProperty]
			public string drop { get; private set; }

			[JsonProperty]
			public int quantity { get; private set; }
		}

		[JsonProperty]
		public string _id { get; private set; }

		[JsonProperty]
		public string name { get; private set; }

		/// <summary>
		/// The name of a Rarity value; callers parse it.
		/// </summary>
		[JsonProperty]
		public string rarity { get; private set; }

		[JsonProperty]
		public string imageAssetId { get; private set; }

		/// <summary>
		/// Minutes the bag takes to unlock.
		/// </summary>
		[JsonProperty]
		public int cooldownTime { get; private set; }

		/// <summary>
		/// Video ads that may speed this bag up.
		/// </summary>
		[JsonProperty]
		public int maxAds { get; private set; }

		/// <summary>
		/// Lowest and highest soft currency in the bag, before the arena bonus.
		/// </summary>
		[JsonProperty]
		public int[] softCurrency { get; private set; }

		[JsonProperty]
		public float scMultiplier { get; private set; }

		[JsonProperty]
		public int totalCards { get; private set; }

		[JsonProperty]
		public float cardMultiplier { get; private set; }

		/// <summary>
		/// Fewest cards of a rarity in the bag, before the arena bonus.
		/// </summary>
		[JsonProperty]
		public Dictionary<Rarity, int> minCards { get; private set; }

		[JsonProperty]
		public Dictionary<Rarity, float> minCardsMultiplier { get; private set; }

		[JsonProperty]
		public List<string> chaseItems { get; private set; }

		[JsonProperty]
		public List<Guarantee> guarantees { get; private set; }

		/// <summary>
		/// Fewest cards of the rarity a bag opened in the arena tier holds; 0 when the bag names
		/// none. Example: 2 epic cards with a multiplier of 0.5 give 3 in arena 2.
		/// </summary>
		public int GetMinCardsBasedOnRarity(Rarity cardRarity, int arenaTier)
		{
			if (minCards == null || !minCards.ContainsKey(cardRarity))
			{
				return 0;
			}

			float multiplier = 0f;
			if (minCardsMultiplier != null && minCardsMultiplier.ContainsKey(cardRarity))
			{
				multiplier = minCardsMultiplier[cardRarity];
			}

			return Mathf.FloorToInt(minCards[cardRarity] + (arenaTier * multiplier));
		}
	}
}
