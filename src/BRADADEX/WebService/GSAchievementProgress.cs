/*
 * Asks the server to claim every pending achievement reward. It then turns each entry of the
 * reply's achievementReward list into an AchievementClaimData holding the id, the deserialised
 * Rewards and the unlocked tier index.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using SelneRa;
using BRADADEX.WebService;

namespace BRADADEX.WebService
{
	internal class AchievementClaimData 
	{
		public string Id;
		public Rewards Rewards;
		public int	   TierIndexUnlocked;
	}


	internal class GSAchievementProgress
	{
		/// <summary>
		/// Claims all rewards for achievements.
		/// The callback includes a list of all reward data claimed so additional UI can show what rewards were claimed.
		/// </summary>
		public static void ClaimRewards(Action<List<AchievementClaimData>> callback)
		{
			new LogEventRequest().SetEventKey("achievementClaimAllRewards")
				.SetEventAttribute("code", "confirmed")
				.Send(response =>
						{
							// Stays null on a server error or when the reward list can't be read;
							// if a later entry fails to parse, the callback gets the entries read
							// before it, because the exception is swallowed.
							List<AchievementClaimData>	rewardsClaimedData = null;
							if (response.HasErrors)
							{
	                               Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
							}
							else
							{
							try
							{
								List<GameSparks.Core.GSData> Rewards = response.ScriptData.GetGSDataList("achievementReward");
								rewardsClaimedData = new List<AchievementClaimData>();

								foreach(GameSparks.Core.GSData reward in Rewards)
								{
									AchievementClaimData data = new AchievementClaimData();

									data.Id = reward.GetString("_id");
									data.Rewards = reward.GetGSData("rewards").JSON.FromJson<Rewards>();
									// A missing tierIndexUnlocked becomes 0.
									data.TierIndexUnlocked = reward.GetInt("tierIndexUnlocked").GetValueOrDefault();

									rewardsClaimedData.Add(data);
								}
							}
							catch(Exception)
							{
							}
						}

						// Reached in every outcome, so the callback always runs once.
						if(callback != null) 
						{
							callback(rewardsClaimedData);
						}
					});
		}
	}
}
