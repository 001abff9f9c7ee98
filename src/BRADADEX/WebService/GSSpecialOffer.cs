using System;
using GameSparks.Api.Requests;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Hands a personal offer from the analytics engine to the server, which prices the offer
	/// packs by it.
	/// </summary>
	public static class GSSpecialOffer
	{
		public static void UpdateSpecialOffer(CGSpecialOffer specialOffer, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("updateSpecialOffer")
				.SetEventAttribute("priceFactor", specialOffer != null ? specialOffer.PriceFactor.ToString() : string.Empty)
				.SetEventAttribute("countFactor", specialOffer != null ? specialOffer.CountFactor.ToString() : string.Empty)
				.SetEventAttribute("payload", specialOffer != null && specialOffer.Payload != null ? specialOffer.Payload : string.Empty)
				.Send((response) =>
				{
					if (response.HasErrors)
						CGDebug.LogException("GSSpecialOffer::UpdateSpecialOffer failed : " + response.Errors.JSON, CGDebug.Priority.High);

					if (callback != null)
						callback(!response.HasErrors);
				});
		}
	}
}
