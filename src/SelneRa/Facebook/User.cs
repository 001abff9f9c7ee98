using System;
using UnityEngine;

namespace SelneRa.Facebook
{
	/// <summary>
	/// A Facebook user as the game knows one: id, names, the address of the profile picture and,
	/// once loaded, the picture itself.
	/// </summary>
	[Serializable]
	public class User
	{
		public string ID;
		public string FirstName;
		public string LastName;
		public string UrlToPicture;

		[NonSerialized]
		public Texture Picture;
	}
}
