using System;

namespace BRADADEX.Webservice
{
	/// <summary>
	/// An audible card that the current scenario allows, with the weight the server draws it by.
	/// </summary>
	[Serializable]
	public class AudibleCardsProbability
	{
		public AudibleManager.AudibleType CardType;

		public float Probability;
	}
}
