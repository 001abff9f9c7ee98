// Stand-in for NGUI (Tasharen) UIBasicSprite, UISprite, UITexture, UIAtlas and UISpriteData: the sprite name,
// atlas, texture, fill amount, flip and gradient colours are kept and read back. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected Type mType = Type.Simple;

	public Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	/// <summary>How much of a filled sprite shows, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public Flip flip
	{
		get { return mFlip; }
		set { mFlip = value; }
	}
}

/// <summary>One sprite of an atlas: its name and rectangle in pixels.</summary>
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
}

/// <summary>A sprite sheet: the list of its sprites, looked up by name.</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>The sprite of that name, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name) || spriteList == null) return null;
		for (int i = 0; i < spriteList.Count; ++i)
		{
			UISpriteData sd = spriteList[i];
			if (sd != null && sd.name == name) return sd;
		}
		return null;
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>The atlas entry of the current sprite, or null.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>Takes the size of the sprite in its atlas, when the atlas has it.</summary>
	public override void MakePixelPerfect()
	{
		UISpriteData sd = GetAtlasSprite();
		if (sd == null || sd.width <= 0 || sd.height <= 0) return;
		width = sd.width;
		height = sd.height;
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	/// <summary>Takes the size of the texture.</summary>
	public override void MakePixelPerfect()
	{
		if (mTexture == null || mTexture.width <= 0 || mTexture.height <= 0) return;
		width = Mathf.RoundToInt(mTexture.width * mRect.width);
		height = Mathf.RoundToInt(mTexture.height * mRect.height);
	}
}
