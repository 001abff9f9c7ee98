// Stand-in for NGUI (Tasharen) UIButtonColor and UIButton. A button keeps its enabled state and colours,
// shows them on its target widget (colour, normal/disabled sprite), and when clicked (the OnClick message,
// as NGUI's input sends it) calls its onClick list with UIButton.current set. No input is read here.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>The object whose widget shows the state (this object when not set).</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	[SerializeField] protected Color mDefaultColor = Color.white;
	[SerializeField] protected bool mDefaultColorSet;
	protected State mState = State.Normal;

	/// <summary>Colour in the normal state; at first the target widget's own colour.</summary>
	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			mDefaultColor = value;
			mDefaultColorSet = true;
			if (mState == State.Normal) ApplyColor(value);
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, true); }
	}

	protected UIWidget targetWidget
	{
		get
		{
			GameObject go = tweenTarget != null ? tweenTarget : gameObject;
			return go.GetComponent<UIWidget>();
		}
	}

	protected virtual void Init()
	{
		if (mDefaultColorSet) return;
		mDefaultColorSet = true;
		UIWidget w = targetWidget;
		if (w != null) mDefaultColor = w.color;
	}

	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		switch (state)
		{
			case State.Hover: ApplyColor(hover); break;
			case State.Pressed: ApplyColor(pressed); break;
			case State.Disabled: ApplyColor(disabledColor); break;
			default: ApplyColor(mDefaultColor); break;
		}
	}

	protected void ApplyColor(Color c)
	{
		UIWidget w = targetWidget;
		if (w != null) w.color = c;
	}

	/// <summary>The press message: pressed colour while held, back to normal on release.</summary>
	public virtual void OnPress(bool isPressed)
	{
		if (mState == State.Disabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is being called.</summary>
	public static UIButton current;

	/// <summary>While true, buttons ignore clicks (the game raises and lowers it).</summary>
	public static bool pBlockEvents;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string hoverSprite;
	public string pressedSprite;
	[SerializeField] protected string mNormalSprite;
	[SerializeField] protected string mDisabledSprite;
	[SerializeField] protected bool mIsEnabled = true;

	/// <summary>Sprite in the normal state; at first the target sprite's own one.</summary>
	public string normalSprite
	{
		get
		{
			if (string.IsNullOrEmpty(mNormalSprite))
			{
				UISprite sp = targetWidget as UISprite;
				if (sp != null) mNormalSprite = sp.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			if (mState == State.Normal) ApplySprite(value);
		}
	}

	public string disabledSprite
	{
		get { return mDisabledSprite; }
		set
		{
			mDisabledSprite = value;
			if (mState == State.Disabled) ApplySprite(value);
		}
	}

	/// <summary>Whether the button takes clicks; a disabled button shows its disabled colour and sprite.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled || !mIsEnabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			string normal = normalSprite;
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Disabled: ApplySprite(string.IsNullOrEmpty(mDisabledSprite) ? normalSprite : mDisabledSprite); break;
			case State.Pressed: ApplySprite(string.IsNullOrEmpty(pressedSprite) ? normalSprite : pressedSprite); break;
			case State.Hover: ApplySprite(string.IsNullOrEmpty(hoverSprite) ? normalSprite : hoverSprite); break;
			default: ApplySprite(normalSprite); break;
		}
	}

	void ApplySprite(string sprite)
	{
		UISprite sp = targetWidget as UISprite;
		if (sp != null && !string.IsNullOrEmpty(sprite)) sp.spriteName = sprite;
	}

	/// <summary>The click message: calls onClick (UIButton.current is this button meanwhile).</summary>
	public virtual void OnClick()
	{
		if (pBlockEvents || !isEnabled || current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
