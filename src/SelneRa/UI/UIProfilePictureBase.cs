using System;
using UnityEngine;

namespace SelneRa.UI
{
	/// <summary>
	/// A player's profile picture. Setting UserID fetches that player's picture: the local player's
	/// own picture, a picture address as it is, a Facebook id's picture from Facebook; a guest's
	/// id keeps the default picture. OnPicLoaded is raised each time a fetch has ended, with or
	/// without a picture. A fetch that ends after UserID has changed again is dropped.
	/// </summary>
	public abstract class UIProfilePictureBase : MonoBehaviour
	{
		/// <summary>
		/// Addresses of Facebook profile pictures.
		/// </summary>
		public static class Facebook
		{
			public enum PictureType
			{
				normal,
				large
			}

			/// <summary>
			/// The address of the profile picture of the Facebook user inUserID.
			/// </summary>
			public static string GetQuery(string inUserID, PictureType inType)
			{
				return "https://graph.facebook.com/" + inUserID + "/picture?type=" + inType.ToString();
			}
		}

		public Facebook.PictureType _PictureType = Facebook.PictureType.normal;

		/// <summary>
		/// Shown until a picture arrives, and for guests.
		/// </summary>
		public Texture _DefaultTexture;

		public event Action OnPicLoaded;

		private string mUserID;

		public string UserID
		{
			get { return mUserID; }
			set
			{
				if (mUserID == value)
				{
					return;
				}
				mUserID = value;
				UpdatePicture();
			}
		}

		/// <summary>
		/// Fetches the picture of UserID again.
		/// </summary>
		public virtual void UpdatePicture()
		{
			string userID = mUserID;
			if (string.IsNullOrEmpty(userID))
			{
				SetPictureLoaded(_DefaultTexture);
				return;
			}

			if (IsLocalPlayer(userID))
			{
				SetPictureLoaded(UserData.pInstance != null ? UserData.pPicture : _DefaultTexture);
				return;
			}

			string url = null;
			if (userID.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			{
				url = userID;
			}
			else if (!Utilities.IsGuestUser(userID))
			{
				url = Facebook.GetQuery(userID, _PictureType);
			}

			if (url == null)
			{
				SetPictureLoaded(_DefaultTexture);
				return;
			}

			GSProfileImageInterface.DownloadUsingURL(url, (Texture inPicture) =>
			{
				// The id changed while this picture was on its way.
				if (this == null || userID != mUserID)
				{
					return;
				}
				SetPictureLoaded(inPicture != null ? inPicture : _DefaultTexture);
			});
		}

		public abstract void SetTexture(Texture inTexture);

		void SetPictureLoaded(Texture inTexture)
		{
			if (inTexture != null)
			{
				SetTexture(inTexture);
			}
			if (OnPicLoaded != null)
			{
				OnPicLoaded();
			}
		}

		static bool IsLocalPlayer(string inUserID)
		{
			if (UserData.pPlayer == null)
			{
				return false;
			}
			return inUserID == UserData.GetPlayerID() || inUserID == UserData.PlayerID;
		}
	}
}
