using System;
using GameSparks.Api.Requests;
using SelneRa;
using SelneRa.Facebook;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Makes a picture the player's profile picture: the picture gets an upload id, the server
	/// records the id as the player's last upload, and the local player takes it once accepted.
	/// </summary>
	public class GSUploadProfileImageRequest : MonoBehaviour
	{
		public void Upload(Texture image)
		{
			if (image == null || UserData.pPlayer == null)
			{
				return;
			}

			string uploadId = UserData.pPlayer.playerId + "_" + DateTime.UtcNow.Ticks;
			GSDownloadProfileImageRequest.AddUploaded(uploadId, image);
			SetUploadImageId(uploadId);
		}

		/// <summary>
		/// Makes the Facebook profile picture the player's picture, by its address.
		/// </summary>
		public void UploadPlayerID()
		{
			if (FacebookManager.pIsLoggedIn && FacebookManager.pCurrentUser != null && !string.IsNullOrEmpty(FacebookManager.pCurrentUser.UrlToPicture))
			{
				SetUploadImageId(FacebookManager.pCurrentUser.UrlToPicture);
			}
		}

		void SetUploadImageId(string uploadId)
		{
			new LogEventRequest()
				.SetEventKey("setUploadImageId")
				.SetEventAttribute("lastUploadId", uploadId)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						CGDebug.LogException("GSUploadProfileImageRequest::SetUploadImageId failed : " + response.Errors.JSON, CGDebug.Priority.High);
						return;
					}
					UserData.pPlayer.SetLastUploadId(uploadId);
				});
		}
	}
}
