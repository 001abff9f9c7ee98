/*
 * Wraps the rewarded-video flow in three server events. Request sends the chosen reward type and
 * stores the returned adRequestId in a static field. Redeem later sends that stored id and adds
 * the returned rewards to the local player, so a successful Request must come first.
 * GetVideoRewards asks for a hard or soft currency reward and writes the returned balance into the
 * local player. Each method calls its callback in every outcome, after showing a failure popup on
 * server errors.
 */
using System;
using UnityEngine;
using SelneRa;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


// Ad Video Service
namespace BRADADEX.WebService
{
	public static class GSAds
	{
		public class AdsData
		{
			public int numberOfVideoHCPlayed;
			public int hardCurrencyBalance;
			public int numberOfVideoSCPlayed;
			public int softCurrencyBalance;
		}
		
		/// <summary>
		/// Shared by Request and Redeem and holds only the latest id: a second Request before
		/// Redeem replaces the first, and Redeem before any Request sends the empty string.
		/// </summary>
		static string mAdRequestId = string.Empty;

		public enum AdRewardType
		{
			hardCurrency,
			energy,
			gachaSpeedUp
		}

		public static void Request( AdRewardType rewardType, Action<bool> callback)
		{
			GSRequestData requestData = new GSRequestData();
		    // The enum member name, such as "energy", is the value the server receives.
		    requestData.AddString("type", rewardType.ToString());

			new LogEventRequest()
				.SetEventKey("adRequest")
				.SetEventAttribute("details", requestData)
				.Send( 
				response =>
				{
					bool success = false;
					if (response.HasErrors)
					{
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
					}
					else
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
						{
							
							Debug.Log("GSAds::Request: " + response.JSONString);
						}

						try
						{
							mAdRequestId = response.ScriptData.GetString("adRequestId");
							
							success = true;
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}
					
					if (callback != null)
					{
						callback(success);
					}
				}
			);	
		}

		public static void Redeem(Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("adRedeem")
				.SetEventAttribute("adRequestId", mAdRequestId)
				.Send( 
				response =>
				{
					bool success = false;
					if (response.HasErrors)
					{
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
					}
					else
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
						{
							
							Debug.Log("GSAds::Redeem: " + response.JSONString);
						}

						try
						{
							// If the rewards can't be read or AddRewards throws, the exception is
							// logged and the callback gets false.
							Rewards	rewards = response.ScriptData.GetGSData("rewards").JSON.FromJson<Rewards>();
							UserData.pInstance.AddRewards( rewards );

							success = true;
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}
					
					if (callback != null)
					{
						callback(success);
					}
				}
			);	
		}

		public static void GetVideoRewards(bool isRewardHardCurrency, Action<AdsData, bool, bool> callback)
		{
			

			// The flag travels as the string "true" or "false".
			new LogEventRequest()
				.SetEventKey("getVideoRewards")
				.SetEventAttribute("isRewardHardCurrency",isRewardHardCurrency ? "true" : "false")
				.Send(
				response =>
				{
					AdsData data = null;
					// rewardHC is true only when a hard-currency update completed. isFailed is set
					// only by a server error, so a reply that fails to parse gives isFailed false
					// together with null data or rewardHC false.
					bool rewardHC = false;
					bool isFailed = false;
					if (response.HasErrors)
					{
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
						isFailed = true;
					}
					else
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
						{
							
							Debug.Log("GSAds::GetVideoRewards: " + response.JSONString);
						}
						isFailed = false;
						try
						{
							data = response.ScriptData.JSON.FromJson<AdsData>();
							if(isRewardHardCurrency)
							{
								// Only the requested balance comes from the reply; the other
								// currency and vipPoints are passed back unchanged from the local
								// player.
								UserData.pInstance.UpdateCurrency(UserData.pPlayer.softCurrency, data.hardCurrencyBalance, UserData.pPlayer.vipPoints);
								rewardHC = true;
							}
							else
							{
								UserData.pInstance.UpdateCurrency(data.softCurrencyBalance, UserData.pPlayer.hardCurrency, UserData.pPlayer.vipPoints);
								rewardHC = false;
							}
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}

					if (callback != null)
					{
						callback(data, rewardHC, isFailed);
					}
				}
			);
		}
	}
}
