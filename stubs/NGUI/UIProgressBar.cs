// Stand-in for NGUI (Tasharen) UIProgressBar and UISlider: a value from 0 to 1 (in steps when numberOfSteps is
// set), shown as the fill amount (filled sprite) or width of the foreground widget; a new value calls onChange
// with UIProgressBar.current set. No input is read.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	/// <summary>The bar whose onChange list is being called.</summary>
	public static UIProgressBar current;

	public UIWidget foregroundWidget;

	/// <summary>Number of steps (0 or 1 = continuous).</summary>
	public int numberOfSteps = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	int mFullWidth = -1;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { Set(value, true); }
	}

	protected void Set(float input, bool notify)
	{
		float val = Mathf.Clamp01(input);
		if (mValue == val) return;
		float before = value;
		mValue = val;
		ForceUpdate();
		if (notify && before != value && current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}

	/// <summary>Shows the value on the foreground widget.</summary>
	public void ForceUpdate()
	{
		if (foregroundWidget == null) return;
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillAmount = value;
			return;
		}
		if (mFullWidth < 0) mFullWidth = foregroundWidget.width;
		foregroundWidget.width = Mathf.RoundToInt(mFullWidth * value);
	}
}

public class UISlider : UIProgressBar
{
}
