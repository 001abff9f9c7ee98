using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Fetches profile pictures, by the id of an upload or by address. Pictures this client
	/// uploaded are answered from memory.
	/// </summary>
	public class GSDownloadProfileImageRequest : MonoBehaviour
	{
		static Dictionary<string, Texture> mUploaded = new Dictionary<string, Texture>();

		/// <summary>
		/// Keeps a picture this client uploaded, so reading it back needs no download.
		/// </summary>
		public static void AddUploaded(string uploadId, Texture image)
		{
			if (!string.IsNullOrEmpty(uploadId))
			{
				mUploaded[uploadId] = image;
			}
		}

		/// <summary>
		/// An id that is already an address is loaded as it is; any other id is turned into an
		/// address by the server. The callback gets null when there is no picture.
		/// </summary>
		public void DownloadUsingUploadId(string uploadId, Action<Texture> callback)
		{
			if (string.IsNullOrEmpty(uploadId))
			{
				if (callback != null)
					callback(null);
				return;
			}

			if (mUploaded.ContainsKey(uploadId))
			{
				if (callback != null)
					callback(mUploaded[uploadId]);
				return;
			}

			if (uploadId.StartsWith("http"))
			{
				DownloadUsingUrl(uploadId, callback);
				return;
			}

			new LogEventRequest()
				.SetEventKey("getUploadedUrl")
				.SetEventAttribute("uploadId", uploadId)
				.Send((response) =>
				{
					string url = response.HasErrors ? null : response.ScriptData.GetString("url");
					if (string.IsNullOrEmpty(url))
					{
						if (callback != null)
							callback(null);
						return;
					}
					DownloadUsingUrl(url, callback);
				});
		}

		public void DownloadUsingUrl(string url, Action<Texture> callback)
		{
			if (string.IsNullOrEmpty(url))
			{
				if (callback != null)
					callback(null);
				return;
			}

			ResourceManager.LoadURL(url, (ResourceEvent inEvent, string inUrl, object inObject, object inUserData) =>
			{
				if (inEvent == ResourceEvent.COMPLETE)
				{
					if (callback != null)
						callback(inObject as Texture);
				}
				else if (inEvent == ResourceEvent.ERROR)
				{
					if (callback != null)
						callback(null);
				}
			}, ResourceManager.ResourceType.Texture);
		}
	}
}
