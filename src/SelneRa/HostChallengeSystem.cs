using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SelneRa
{
	/// <summary>
	/// The one challenge the host (the game's own friend) plays with the player. It never goes to
	/// the server: it is kept on the device, and the player's answers update it there.
	/// </summary>
	public static class HostChallengeSystem
	{
		public const string HOST_CHALLENGE_KEY = "HostChallenge";

		/// <summary>
		/// The stored host challenge, or null when there is none.
		/// </summary>
		public static CGChallengeData GetHostChallenge()
		{
			string json = PlayerPrefs.GetString(HOST_CHALLENGE_KEY, string.Empty);
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			try
			{
				return JsonConvert.DeserializeObject<CGChallengeData>(json);
			}
			catch (Exception e)
			{
				CGDebug.LogException(e, CGDebug.Priority.High);
			}
			return null;
		}

		/// <summary>
		/// Keeps the player's answer (accepted, rejected, played) as the host challenge.
		/// </summary>
		public static void UpdateHostChallengeRespone(CGChallengeData challenge)
		{
			if (challenge == null)
			{
				PlayerPrefs.DeleteKey(HOST_CHALLENGE_KEY);
			}
			else
			{
				PlayerPrefs.SetString(HOST_CHALLENGE_KEY, JsonConvert.SerializeObject(challenge));
			}
			PlayerPrefs.Save();
		}
	}
}
