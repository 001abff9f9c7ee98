/*
 * Holds serializable settings for playing one named sound; the constructor reapplies the
 * Probability, Volume and Pitch defaults.
 */
using UnityEngine;

namespace SelneRa
{
	[System.Serializable]
	public class AudioItem
	{
		public string
			Name;

		public float
			Delay;

		public bool
			Loop;

		public int
			Probability=100;

		public float
			Volume=1f;

		public float
			Pitch=1f;		

		public AudioItem()
		{
			Probability = 100;
			Volume=1f;
			Pitch=1f;
		}
	}
}
