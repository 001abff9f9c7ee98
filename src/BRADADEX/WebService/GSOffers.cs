using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The player's special offers: starting (fetching) them on the server, and the virtual good
	/// each one sells.
	/// </summary>
	public static class GSOffers
	{
		/// <summary>
		/// Asks the server to start the offers due for the player. The offers in the reply are
		/// merged into the player's by _id; offers missing from it are kept.
		/// </summary>
		public static void StartOffer(Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("offerStart")
				.Send((response) =>
				{
					bool success = false;
					if (!response.HasErrors)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("GSOffers::StartOffer : " + response.JSONString);

						try
						{
							if (UserData.pPlayer.offers == null)
							{
								UserData.pPlayer.offers = new Dictionary<string, Offer>();
							}

							List<GSData> offers = response.ScriptData.GetGSDataList("offers");
							if (offers != null)
							{
								foreach (GSData data in offers)
								{
									Offer offer = data.JSON.FromJson<Offer>();
									UserData.pPlayer.offers[offer._id] = offer;
								}
							}
							success = true;
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}

					if (callback != null)
						callback(success);
				});
		}

		/// <summary>
		/// The virtual good the offer sells, or null when there is none.
		/// </summary>
		public static VirtualGood GetRewardForOffer(Offer offer)
		{
			if (offer == null)
			{
				return null;
			}
			return offer.GetVirtualGood(GSConfiguration.mCatalog);
		}
	}
}
