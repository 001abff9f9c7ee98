using System;
using UnityEngine;

namespace SelneRa
{
	/// <summary>
	/// The host: a friend built into the game who challenges new players, with its own id,
	/// country and pictures (one per host name, from the "hosticons" folder).
	/// </summary>
	public class HostSystem : Singleton<HostSystem>
	{
		void Awake()
		{
			RegisterSingleton(this);
		}

		public static string GetHostUserID()
		{
			return GameDataConfig.GetString("HostUserID", "host");
		}

		public static string GetHostCountry()
		{
			return GameDataConfig.GetString("HostCountry", "US");
		}

		public static Texture GetHostIcon(string hostName)
		{
			return Resources.Load<Texture>("hosticons/" + hostName);
		}

		/// <summary>
		/// Makes a new host challenge for the player when there is none, or the last one ended
		/// (finished, refused or expired). The host has played first; the player answers it.
		/// </summary>
		public void InitiateHostChallenge()
		{
			CGChallengeData current = HostChallengeSystem.GetHostChallenge();
			if (current != null && !current.CanDelete())
			{
				return;
			}

			string hostId = GetHostUserID();
			CGChallengeData challenge = new CGChallengeData();
			challenge.ChallengeID = Guid.NewGuid().ToString();
			challenge.ChallengeOwnerUUID = hostId;
			challenge.ChallengeOwnerCountry = GetHostCountry();
			challenge.Challenger = hostId;
			challenge.ChallengerName = GameDataConfig.GetString("HostName", "Host");
			challenge.OpponentName = UserData.GetName();
			challenge.Receivers = new string[] { UserData.GetPlayerID() };
			challenge.State = CGChallengeData.ChallengeState.New;
			challenge.ChallengerScore = GameDataConfig.GetInt("HostChallengeScore", 3);
			challenge.MatchData = new MultiplayerMatchData();
			challenge.ChallengeExpiryTime = ServerTime.pCurrentTime.AddMinutes(GameDataConfig.GetInt("ChallengeExpiryTime", 1440));
			challenge.BuzzExpireTime = ServerTime.pCurrentTime;

			HostChallengeSystem.UpdateHostChallengeRespone(challenge);
		}
	}
}
