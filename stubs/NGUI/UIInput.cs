// Stand-in for NGUI (Tasharen) UIInput: an input field's text, kept and shown on its label. No keyboard is read.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The label that shows the text.</summary>
	public UILabel label;

	[SerializeField] string mValue = string.Empty;

	/// <summary>The text; a new one is shown on the label.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? string.Empty;
			if (label != null) label.text = mValue;
		}
	}
}
