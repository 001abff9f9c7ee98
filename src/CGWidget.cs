using UnityEngine;
using SelneRa;

/// <summary>
/// One element of a screen (a button, a counter, an icon, a row of a list) with handles on its
/// NGUI label, sprite and texture, so that callers set its text, sprite or texture, enable or
/// disable it and play its animations through one component. Rows of a CGUIMenu carry their
/// index in the list.
/// </summary>
public class CGWidget : MonoBehaviour
{
	public UILabel _Label;
	public UISprite _Sprite;
	public UITexture _Texture;

	/// <summary>
	/// Tint of the label, sprite and texture while the widget is disabled with tinting.
	/// </summary>
	public Color _DisableColor = Color.gray;

	private int mIndex = -1;

	private bool mColorsCached = false;
	private Color mLabelColor = Color.white;
	private Color mSpriteColor = Color.white;
	private Color mTextureColor = Color.white;

	/// <summary>
	/// Takes the label, sprite and texture on this object when none is assigned, and remembers
	/// their colours for SetDisabled.
	/// </summary>
	public virtual void Awake()
	{
		if (_Label == null)
		{
			_Label = GetComponent<UILabel>();
		}
		if (_Sprite == null)
		{
			_Sprite = GetComponent<UISprite>();
		}
		if (_Texture == null)
		{
			_Texture = GetComponent<UITexture>();
		}
		CacheColors();
	}

	/// <summary>
	/// Sets the label's text; with inShow the label is switched on as well.
	/// </summary>
	public void SetText(string inText, bool inShow = false)
	{
		if (_Label == null)
		{
			return;
		}

		_Label.text = inText;
		if (inShow)
		{
			_Label.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Sets the sprite's name in its atlas; with inShow the sprite is switched on as well.
	/// </summary>
	public void SetSprite(string inSpriteName, bool inShow = false)
	{
		if (_Sprite == null)
		{
			return;
		}

		_Sprite.spriteName = inSpriteName;
		if (inShow)
		{
			_Sprite.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Loads the texture at inPath and puts it on the widget's texture when it arrives; a failed
	/// load leaves the texture as it was.
	/// </summary>
	public void SetTextureFromBundle(string inPath)
	{
		if (_Texture == null || string.IsNullOrEmpty(inPath))
		{
			return;
		}

		ResourceManager.Load(inPath, OnTextureLoaded, ResourceManager.ResourceType.Texture);
	}

	void OnTextureLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE && this != null && _Texture != null && inObject is Texture)
		{
			_Texture.mainTexture = inObject as Texture;
		}
	}

	public void SetVisibility(bool inVisibility)
	{
		gameObject.SetActive(inVisibility);
	}

	/// <summary>
	/// Disables or enables taps on the widget (its button and collider). With inTint the label,
	/// sprite and texture take _DisableColor while disabled and get their own colours back when
	/// enabled.
	/// </summary>
	public void SetDisabled(bool inDisabled, bool inTint = false)
	{
		UIButton lButton = GetComponent<UIButton>();
		if (lButton != null)
		{
			lButton.isEnabled = !inDisabled;
		}

		Collider lCollider = GetComponent<Collider>();
		if (lCollider != null)
		{
			lCollider.enabled = !inDisabled;
		}

		if (inTint)
		{
			CacheColors();
			if (_Label != null)
			{
				_Label.color = inDisabled ? _DisableColor : mLabelColor;
			}
			if (_Sprite != null)
			{
				_Sprite.color = inDisabled ? _DisableColor : mSpriteColor;
			}
			if (_Texture != null)
			{
				_Texture.color = inDisabled ? _DisableColor : mTextureColor;
			}
		}
	}

	/// <summary>
	/// Plays the named animation of the widget's Anim3D (or UiAnim), if it has one.
	/// </summary>
	public void PlayAnim(string inAnimName)
	{
		Anim3D lAnim = GetComponent<Anim3D>();
		if (lAnim != null)
		{
			lAnim.Play(inAnimName);
		}
	}

	/// <summary>
	/// The row of the list this widget shows (-1 when it is not a list row).
	/// </summary>
	public int GetIndex()
	{
		return mIndex;
	}

	public void SetIndex(int inIndex)
	{
		mIndex = inIndex;
	}

	void CacheColors()
	{
		if (mColorsCached)
		{
			return;
		}
		mColorsCached = true;

		if (_Label != null)
		{
			mLabelColor = _Label.color;
		}
		if (_Sprite != null)
		{
			mSpriteColor = _Sprite.color;
		}
		if (_Texture != null)
		{
			mTextureColor = _Texture.color;
		}
	}
}
