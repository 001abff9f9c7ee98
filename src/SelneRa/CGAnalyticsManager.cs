using System.Collections.Generic;
using System.Text;
using BRADADEX.WebService;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SelneRa
{
	/// <summary>
	/// Where the game sends its analytics: custom events, funnel steps, purchases, currency
	/// conversions and the player's profile. No analytics service is part of this build, so every
	/// call is printed and dropped, and the analytics engine has no special offers to hand out.
	/// </summary>
	public static class CGAnalyticsManager
	{
		public static void SendCustomEvent(string inKey, Dictionary<string, object> inValues = null)
		{
			Debug.Log("[Analytics] event " + inKey + Describe(inValues));
		}

		public static void SendFunnelEvent(string inFunnelName, string inStepName)
		{
			Debug.Log("[Analytics] funnel " + inFunnelName + " step " + inStepName);
		}

		/// <summary>
		/// A real-money purchase of inItem that gave inQuantity of inVirtualCurrency.
		/// </summary>
		public static void RecordIAP(Product inItem, string inVirtualCurrency, int inQuantity)
		{
			string productId = inItem != null ? inItem.definition.id : "unknown product";
			Debug.Log("[Analytics] IAP " + productId + " gave " + inQuantity + " " + inVirtualCurrency);
		}

		/// <summary>
		/// What the player got and gave in a conversion (negative amounts given), at inLocation.
		/// </summary>
		public static void SendConvertingEvents(Dictionary<string, long> inValues, string inLocation)
		{
			StringBuilder text = new StringBuilder("[Analytics] converting at " + inLocation);
			if (inValues != null)
			{
				foreach (KeyValuePair<string, long> entry in inValues)
				{
					text.Append(" " + entry.Key + "=" + entry.Value);
				}
			}
			Debug.Log(text.ToString());
		}

		/// <summary>
		/// The player's properties sent with the profile event.
		/// </summary>
		public static Dictionary<string, object> GetUserEventProperties()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			if (UserData.pPlayer != null)
			{
				CGAnalyticEventsData names = CGAnalyticEventsData.pInstance;
				properties[names.PlayerId] = UserData.pPlayer.playerId;
				properties[names.DisplayName] = UserData.pPlayer.displayName;
				properties[names.InstallCountry] = UserData.pPlayer.countryCode;
				properties[names.HardCurrencyBalance] = UserData.pPlayer.hardCurrency;
			}
			return properties;
		}

		public static void SendPlayerProfileEvent(Dictionary<string, object> inValues)
		{
			Debug.Log("[Analytics] player profile" + Describe(inValues));
		}

		/// <summary>
		/// The special offers the analytics engines make for the item, by engine; none here.
		/// </summary>
		public static Dictionary<string, CGSpecialOffer> GetSpecialOffersFromAnalyticsEngine(string inItemId)
		{
			return new Dictionary<string, CGSpecialOffer>();
		}

		static string Describe(Dictionary<string, object> inValues)
		{
			if (inValues == null || inValues.Count == 0)
			{
				return string.Empty;
			}
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> entry in inValues)
			{
				text.Append(" " + entry.Key + "=" + entry.Value);
			}
			return text.ToString();
		}
	}
}
