// Stand-in for NGUI (Tasharen) UILabel: a widget holding a text; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	/// <summary>No glyphs are measured here, so the size is left as set.</summary>
	public override void MakePixelPerfect() { }
}
