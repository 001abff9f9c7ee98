/*
 * Sends buddy challenge events to the server: one challenges a buddy by code, the other answers a
 * challenge with a response string. A server error shows a popup in both cases.
 */
using System;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;
using SelneRa;
using UnityEngine;


namespace BRADADEX.WebService
{
   public static class GSBuddyChallenge 
   {
        private static Action<LogEventResponse>			alm;

		public static void SendChallenge(string buddyCode, Action <bool> callBack = null)
		{
			new LogEventRequest().SetEventKey ("sendBuddyChallenge")
				.SetEventAttribute ("buddyCode", buddyCode)
				.Send (response => {

                    // Starts true and turns false only on a server error; the optional callback
                    // gets no other detail.
                    bool success = true;
					if(response.HasErrors)
					{
                        success = false;
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
					}
                    if(callBack != null)
                    {
                        callBack(success);
                    }

				});
		}

		public static void RespondToChallenge(string challengeResponse, string buddyCode)
		{
			// The response string is forwarded as given. There is no callback, so a caller learns
			// of a failure only through the no_net_desc popup.
			new LogEventRequest().SetEventKey ("respondBuddyChallenge")
				.SetEventAttribute ("response", challengeResponse)
				.SetEventAttribute ("buddyCode", buddyCode)
				.Send (response => 
					{
					if(response.HasErrors)
					{
                            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("no_net_desc");
					}
				} 
				);
		}
	}
}
