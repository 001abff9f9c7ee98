using UnityEngine;
using SelneRa;

/// <summary>
/// Puts a picture from the web (an achievement, message or promo image) on the UITexture of its
/// object: setting pUrl downloads the picture and shows it when it arrives.
/// </summary>
public class UITextureDownloader : MonoBehaviour
{
	/// <summary>
	/// The texture that shows the picture; the one on this object when none is assigned.
	/// </summary>
	public UITexture _Texture;

	private string mUrl = string.Empty;

	/// <summary>
	/// The address of the picture. Setting a new one starts its download; an empty one clears the
	/// texture.
	/// </summary>
	public string pUrl
	{
		get { return mUrl; }
		set
		{
			if (value == mUrl)
			{
				return;
			}

			mUrl = value;
			if (string.IsNullOrEmpty(mUrl))
			{
				SetTexture(null);
				return;
			}

			ResourceManager.LoadURL(mUrl, OnTextureLoaded, ResourceManager.ResourceType.Texture);
		}
	}

	void OnTextureLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		// An answer for an address that has since been replaced is dropped.
		if (inEvent == ResourceEvent.COMPLETE && inURL == mUrl && this != null)
		{
			SetTexture(inObject as Texture);
		}
	}

	void SetTexture(Texture inTexture)
	{
		if (_Texture == null)
		{
			_Texture = GetComponent<UITexture>();
		}
		if (_Texture != null)
		{
			_Texture.mainTexture = inTexture;
		}
	}
}
