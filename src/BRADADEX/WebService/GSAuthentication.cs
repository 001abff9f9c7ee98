/*
 * Signs the player in by device id, by username and password, or by Facebook token. On success the
 * device and password paths seed ServerTime from the reply's serverTime before loading the player
 * record into UserData, and report one success flag. The device path also counts the session,
 * stamps its start time and saves the count back to the server. The Facebook path hands the raw
 * player data and reward amount to its caller instead of storing them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SelneRa;
using Facebook;

namespace BRADADEX.WebService
{
	public static class GSAuthentication
	{
		public static void DeviceLogin(Action<bool> callback)
		{
			GSRequestData segments = new GSRequestData();
			// Sent as the request's segments, tagging the player with leagueTier set to placement.
			segments.AddString("leagueTier","placement");

			// A saved Language preference wins over the device's language code.
			string deviceLanguage = PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : Utilities.GetDeviceLanguageCode();

            GSRequestData data = new GSRequestData();
            data.AddString("language", deviceLanguage);
			data.AddString("clientVersion", ProductSettings.GetProductVersion());
			data.AddString("deviceId", Utilities.GetUniqueID());

            Dictionary<string,string>	customSegments = new Dictionary<string, string>();
			data.Add("segments", customSegments);


			new DeviceAuthenticationRequest()
				.SetScriptData(data)
				.SetSegments(segments).Send(
				response =>
				{
					bool success = false;
					if (response.HasErrors)
					{
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("authentication_failed");
					}
					else
					{
						try
						{
							if (CGDebug.CanLog(CGDebug.Mask.WebService))
							{
								Debug.Log("GSAuthentication::DeviceLogin response for user : " + response.UserId);
							}

							// GetLong returns a nullable value, so a missing serverTime makes this
							// cast throw. The catch logs it and the callback gets false before any
							// player data is set.
							ServerTime.Init((long)response.ScriptData.GetLong("serverTime")); 

							bool newPlayer = false;
							// newPlayer stays false unless the top-level response JSON carries
							// that key.
							Facebook.Unity.Utilities.TryGetValue(response.JSONData, "newPlayer", out newPlayer);

							UserData.SetPlayerData(response.ScriptData.GetGSData("player"), newPlayer);
							// The save below reads SessionCountKey from publicData, so this
							// increment has to happen first for the new count to reach the server.
							UserData.pPlayer.IncrementSessionCount();
               
							UserData.pPlayer.sessionStartTime = TimeUtilities.GetEpochTime(DateTime.UtcNow);	// Only logged in users will have their session start time saved

							// Sends only the session count entry and passes no callback, so login
							// success does not wait on this save.
							GSUserData.SavePlayerData( new Dictionary<string,object>()
							{
								{"SessionCountKey", UserData.pPlayer.publicData["SessionCountKey"]},
							}, null, false);
                            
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

       

        public static void UserLogin(string userName, string password, Action<bool> callback)
        {

            

            GSRequestData data = new GSRequestData();

            new AuthenticationRequest()
                .SetUserName(userName)
				.SetPassword(password)
				.SetScriptData(data)
                .Send(
                response =>
                {
                    bool success = false;
                    // Unlike DeviceLogin, a server error shows no popup; the caller only sees
                    // false.
                    if (response.HasErrors)
                    { 
                        // Error has occurred                        
                    }
                    else
                    {
						try
						{
							if (CGDebug.CanLog(CGDebug.Mask.WebService))
							{
								Debug.Log("GSAuthentication::UserLogin response for user : " + response.UserId);
							}

							ServerTime.Init((long)response.ScriptData.GetLong("serverTime")); 
							
							bool newPlayer = false;
							Facebook.Unity.Utilities.TryGetValue(response.JSONData, "newPlayer", out newPlayer);
							
							// This path loads the player but, unlike DeviceLogin, neither counts a
							// session nor records a session start time.
							UserData.SetPlayerData(response.ScriptData.GetGSData("player"), newPlayer);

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

        public static void OnFBlogin(bool success, Action<GSData, int> OnFBSync)
        {
            // With success false nothing happens: no request is sent and OnFBSync is never called.
            if (success)
            {
                GSRequestData segments = new GSRequestData();
                segments.Add("leagueTier","placement");
                
                
              // Reads the Facebook SDK's current access token, so the Facebook login must have
              // finished before this runs.
              new FacebookConnectRequest()
                .SetAccessToken(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString)
                .SetDoNotLinkToCurrentPlayer(false)
                .SetSwitchIfPossible(true)
                .SetSyncDisplayName(true)
                .SetSegments(segments)
                .Send((response) =>
                {

                	GSData syncEntry = null;
					// On a server error the caller still gets OnFBSync, with null data and a
					// reward of 0.
					int rewardAmount = 0;

                    if(response.HasErrors)
					{	
                        // auth has failed show auth error panel
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("fb_authentication_failed");
					}
					else
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
						{
							Debug.Log("FacebookConnectRequest for user : " + response.UserId);
						}
						syncEntry = response.ScriptData.GetGSData("player");
                        // A missing FBReward counts as 0.
                        rewardAmount = response.ScriptData.GetInt("FBReward").GetValueOrDefault();
                    }

                	if (OnFBSync != null)
					{
						OnFBSync(syncEntry, rewardAmount);
					}

					// Runs after the caller's callback, whether or not the connect request failed.
					GSProfileImageInterface.UploadFBID ();
                });
            }
        }
    }
}
