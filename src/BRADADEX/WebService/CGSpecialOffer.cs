using System;

namespace BRADADEX.WebService
{
	/// <summary>
	/// A personal offer from the analytics engine: a price and a count factor, both in percent,
	/// and the engine's payload, which the server needs to honour the offer.
	/// </summary>
	[Serializable]
	public class CGSpecialOffer
	{
		public float PriceFactor { get; set; }

		public float CountFactor { get; set; }

		public string Payload { get; set; }
	}
}
