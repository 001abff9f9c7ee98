// Stand-in for NGUI (Tasharen) UIEventListener: a component that turns the input messages an object receives
// (OnClick, OnPress, OnDoubleClick, OnHover, OnSelect, OnDrag...) into delegate calls. onClickBegin is this
// game's own event: it is called on a click, before onClick. No input is read here; the messages come from
// whoever sends them (NGUI's UICamera in the game, a test here).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	public object parameter;

	public VoidDelegate onSubmit;
	public VoidDelegate onClickBegin;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;
	public ObjectDelegate onDrop;

	public void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }

	/// <summary>The click message: onClickBegin, then onClick.</summary>
	public void OnClick()
	{
		if (onClickBegin != null) onClickBegin(gameObject);
		if (onClick != null) onClick(gameObject);
	}

	public void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	public void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	public void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	public void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	public void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
	public void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	public void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	public void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
	public void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }

	/// <summary>The listener on the object, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
