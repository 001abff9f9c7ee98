using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for a special offer of the player: its _id is also the short code
	/// of the virtual good it sells.
	/// </summary>
	[Serializable]
	public class Offer
	{
		public Offer() {}

		/// <summary>
		/// How the offer runs out: on a player timer, at a global end time, at once, or never.
		/// </summary>
		public enum Types
		{
			none,
			instant,
			player,
			playerTimer,
			globalExpires,
			localOnly
		}

		public enum Status
		{
			inactive,
			active,
			expired
		}

		/// <summary>
		/// The player's state of the offer; expires is an epoch time in seconds and is absent for
		/// offers that do not run out.
		/// </summary>
		[Serializable]
		public class OfferStatus
		{
			[JsonProperty]
			public Status status { get; private set; }

			[JsonProperty]
			public long? expires { get; private set; }
		}

		[JsonProperty]
		public string _id { get; private set; }

		[JsonProperty]
		public Types type { get; private set; }

		[JsonProperty]
		public OfferStatus offerStatus { get; private set; }

		/// <summary>
		/// The rules for showing the offer, such as "maxTimesPerDay"; null when it may always be
		/// shown.
		/// </summary>
		[JsonProperty]
		public Dictionary<string, object> triggerData { get; private set; }

		/// <summary>
		/// The virtual good sold by this offer, or null when the catalog has none under its id.
		/// </summary>
		public VirtualGood GetVirtualGood(Catalog catalog)
		{
			if (catalog != null && catalog.virtualGoods != null && _id != null && catalog.virtualGoods.ContainsKey(_id))
			{
				return catalog.virtualGoods[_id];
			}
			return null;
		}
	}
}
