using System;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// One tier of the VIP system: the extra gold granted per 100 VIP points.
	/// </summary>
	[Serializable]
	public class VIPSystemTiers
	{
		[JsonProperty]
		public int goldPer100VIP { get; private set; }
	}
}
