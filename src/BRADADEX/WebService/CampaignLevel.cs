using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for a career level of the "campaignLevels" data set: the energy a
	/// try costs and the leaderboard its scores go to.
	/// </summary>
	[Serializable]
	public class CampaignLevel
	{
		[JsonProperty]
		public int energyCost;

		[JsonProperty]
		public string leaderboard;

		/// <summary>
		/// What the level pays the first time it is won.
		/// </summary>
		[JsonProperty]
		public Rewards rewards;

		/// <summary>
		/// Reads the top entryCount scores of the level's leaderboard, only friends' when
		/// socialOnly; onFailure runs on a server error.
		/// </summary>
		public void GetGlobalLeaderboardEntries(int entryCount, bool socialOnly, Action<GSEnumerable<LeaderboardDataResponse._LeaderboardData>> onSuccess, Action onFailure)
		{
			new LeaderboardDataRequest()
				.SetDontErrorOnNotSocial(true)
				.SetSocial(socialOnly)
				.SetLeaderboardShortCode(leaderboard)
				.SetEntryCount(entryCount)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("CampaignLevel::GetGlobalLeaderboardEntries failed : " + response.Errors.JSON);
						if (onFailure != null)
							onFailure();
					}
					else if (onSuccess != null)
					{
						onSuccess(response.Data);
					}
				});
		}
	}
}
