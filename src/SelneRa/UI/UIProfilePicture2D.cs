using UnityEngine;

namespace SelneRa.UI
{
	/// <summary>
	/// A profile picture shown on the NGUI texture of its object.
	/// </summary>
	public class UIProfilePicture2D : UIProfilePictureBase
	{
		private UITexture mUITexture;

		public UITexture _pUITexture
		{
			get
			{
				if (mUITexture == null)
				{
					mUITexture = GetComponent<UITexture>();
				}
				return mUITexture;
			}
		}

		public override void SetTexture(Texture inTexture)
		{
			if (_pUITexture != null)
			{
				_pUITexture.mainTexture = inTexture;
			}
		}
	}
}
