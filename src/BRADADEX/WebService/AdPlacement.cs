using System;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for an ad placement of the "adPlacements" data set; a disabled
	/// placement shows no ads.
	/// </summary>
	[Serializable]
	public class AdPlacement
	{
		[JsonProperty]
		public string _id { get; private set; }

		[JsonProperty]
		public bool isEnabled { get; private set; }
	}
}
