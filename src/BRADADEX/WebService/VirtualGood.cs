using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using SelneRa;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for virtual good
	/// </summary>
	[Serializable]
	public class VirtualGood
	{
		/// <summary>
		/// Parameterless constructor with private setters; Newtonsoft fills the [JsonProperty]
		/// members when the server JSON is deserialized.
		/// </summary>
		public VirtualGood() {}

		public enum VGoodTags
		{
			catOffers,		// Has sub categories like newSale, recommended, super value pack etc
			catGold,
			catCash,
			catEnergy,
			catBags,
			gacha,
			stockpile,
			hasRewards,
			isItem,			// Item like inventory item or max on deck
			isOffer,		// Offers like IAP offers mostly, specific
			catVideo,
			catCurrency,
			catSurvey
		}

		/// <summary>
		/// Setters are private, so values come only from the server payload and callers cannot
		/// change them.
		/// </summary>
		[JsonProperty]
		public string _id
		{
			get; private set;
		}

		[JsonProperty]
		public string name
		{
			get; private set;
		}

		[JsonProperty]
		public string description
		{
			get; private set;
		}

		[JsonProperty]
		public List<VGoodTags> tags
		{
			get; private set;
		}

		[JsonProperty]
		public int priority
		{
			get; private set;
		}

		[JsonProperty]
		public int hardCurrencyValue
		{
			get; private set;
		}

		[JsonProperty]
		public int numberOfRareCards
		{
			get; private set;
		}

		[JsonProperty]
		public int numberOfEpicCards
		{
			get; private set;
		}

		[JsonProperty]
		public string imgAssetId
		{
			get; private set;
		}

		[JsonProperty]
		public string flagText
		{
			get; private set;
		}

		// StoreID Network for IAP. Key Name for IAP data sent to client by prev release
		[JsonProperty]		
		public string androidProductId
		{
			get; private set;
		}

		[JsonProperty]
		public string iosProductId
		{
			get; private set;
		}

		[JsonProperty]
		public Dictionary<Currencies, int> currencyCosts
		{
			get; private set;
		}

		[JsonProperty]
		public Rewards rewards
		{
			get; private set;
		}

		/// <summary>
		/// Only the Android id is returned, so on every platform IAP detection and lookup use
		/// androidProductId and ignore iosProductId.
		/// </summary>
		public string GetProductId()
		{
			return androidProductId;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is I AP item.
		/// IsIAPItem = link with unity purchasing network.
		/// </summary>
		/// <value><c>true</c> if is I AP item; otherwise, <c>false</c>.</value>
		public bool IsIAPItem
		{
			// An item counts as IAP whenever it has a non-empty product id, regardless of its tags
			// or currency costs.
			get { return !string.IsNullOrEmpty(GetProductId()); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is discounted.
		/// To be used for discounted/sales details in store.
		/// </summary>
		/// <value><c>true</c> if this instance is discounted; otherwise, <c>false</c>.</value>
		public bool isDiscounted
		{
			get
			{
				// A missing cost table or a missing hardCurrency cost reads as not discounted.
				// Example: hardCurrencyValue 100 and cost 80 is discounted, cost 100 is not.
				if(currencyCosts != null)
				{
					return (currencyCosts.ContainsKey(Currencies.hardCurrency) && currencyCosts[Currencies.hardCurrency] < hardCurrencyValue);
				}
				return false;
			}
		}
	}
}
