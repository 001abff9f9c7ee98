// Stand-in for NGUI (Tasharen) UIScrollView, UIDragScrollView, UICenterOnChild and SpringPanel. A scroll view
// moves its content by moving its panel's transform and shifting the panel's clip offset the other way; press
// and drag (the messages UIDragScrollView forwards) move it and leave momentum that dies down in LateUpdate;
// SpringPanel eases a panel to a target position on the stand-in clock and calls onFinished when there;
// UICenterOnChild springs the scroll view so a child sits in the middle of the clip region. No input is read.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement = new Vector2(1f, 0f);
	/// <summary>How fast momentum dies down (per second).</summary>
	public float dampenStrength = 9f;
	/// <summary>Whether the content is pulled back inside the panel after a drag.</summary>
	public bool restrictWithinPanel = true;
	/// <summary>Which point of the content ResetPosition lines up with the same point of the panel.</summary>
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	/// <summary>Velocity of the content (units per second) after a drag.</summary>
	public Vector3 currentMomentum = Vector3.zero;
	public UICenterOnChild centerOnChild;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	UIPanel mPanel;
	bool mPressed;
	bool mDragStarted;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool isDragging { get { return mPressed && mDragStarted; } }

	public bool canMoveHorizontally
	{
		get
		{
			return movement == Movement.Horizontal || movement == Movement.Unrestricted
				|| (movement == Movement.Custom && customMovement.x != 0f);
		}
	}

	public bool canMoveVertically
	{
		get
		{
			return movement == Movement.Vertical || movement == Movement.Unrestricted
				|| (movement == Movement.Custom && customMovement.y != 0f);
		}
	}

	/// <summary>Box around the content's widgets, in the scroll view's own space.</summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	/// <summary>Moves the content by that much (the panel's clip offset moves the other way).</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	/// <summary>Lines the content's contentPivot point up with the same point of the clip region.</summary>
	public void ResetPosition()
	{
		if (!HasContent()) return;
		currentMomentum = Vector3.zero;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;

		Bounds b = bounds;
		Vector4 cr = panel != null ? panel.finalClipRegion : Vector4.zero;
		Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
		float contentX = b.min.x + b.size.x * po.x;
		float contentY = b.min.y + b.size.y * po.y;
		float clipX = cr.x - cr.z * 0.5f + cr.z * po.x;
		float clipY = cr.y - cr.w * 0.5f + cr.w * po.y;
		Vector3 move = new Vector3(canMoveHorizontally ? clipX - contentX : 0f, canMoveVertically ? clipY - contentY : 0f, 0f);
		if (move.x != 0f || move.y != 0f) MoveRelative(move);
	}

	/// <summary>
	/// Brings the content back inside the clip region (or the clip region inside the content, when the content is
	/// the larger). Instantly, or by a spring. True when it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null || !HasContent()) return false;
		Bounds b = bounds;
		Vector4 cr = panel.finalClipRegion;
		float dx = canMoveHorizontally ? Constrain(b.min.x, b.max.x, cr.x - cr.z * 0.5f, cr.x + cr.z * 0.5f) : 0f;
		float dy = canMoveVertically ? Constrain(b.min.y, b.max.y, cr.y - cr.w * 0.5f, cr.y + cr.w * 0.5f) : 0f;
		if (Mathf.Abs(dx) < 0.001f && Mathf.Abs(dy) < 0.001f) return false;
		Vector3 move = new Vector3(dx, dy, 0f);
		currentMomentum = Vector3.zero;
		if (instant) MoveRelative(move);
		else SpringPanel.Begin(gameObject, transform.localPosition + move, 13f);
		return true;
	}

	/// <summary>How far the content (min..max) must move so it is in clip (or clip in it, when larger).</summary>
	static float Constrain(float min, float max, float clipMin, float clipMax)
	{
		if (max - min <= clipMax - clipMin)
		{
			if (min < clipMin) return clipMin - min;
			if (max > clipMax) return clipMax - max;
		}
		else
		{
			if (min > clipMin) return clipMin - min;
			if (max < clipMax) return clipMax - max;
		}
		return 0f;
	}

	bool HasContent()
	{
		return GetComponentsInChildren<UIWidget>().Length > 0;
	}

	/// <summary>A press on the content begins (true) or ends (false) a drag.</summary>
	public void Press(bool pressed)
	{
		if (!enabled) return;
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			currentMomentum = Vector3.zero;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
		}
		else
		{
			bool wasDragging = mDragStarted;
			mPressed = false;
			mDragStarted = false;
			if (restrictWithinPanel && currentMomentum.sqrMagnitude < 0.0001f) RestrictWithinBounds(false);
			if (wasDragging && onDragFinished != null) onDragFinished();
		}
	}

	/// <summary>A drag on the content by that many units: moves it along the allowed axes and sets momentum.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 offset = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		if (movement == Movement.Custom) offset = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
		MoveRelative(offset);
		float dt = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : 1f / 60f;
		currentMomentum = offset / dt;
	}

	void LateUpdate()
	{
		if (mPressed || currentMomentum.sqrMagnitude < 0.0001f) return;
		float dt = Time.unscaledDeltaTime;
		if (dt <= 0f) return;
		MoveRelative(currentMomentum * dt);
		currentMomentum *= Mathf.Exp(-dampenStrength * dt);
		if (onMomentumMove != null) onMomentumMove();
		if (currentMomentum.magnitude < 1f)
		{
			currentMomentum = Vector3.zero;
			if (restrictWithinPanel) RestrictWithinBounds(false);
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}
}

/// <summary>Forwards the press and drag messages of a piece of content to its scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	[SerializeField] UIScrollView mScroll;

	/// <summary>The scroll view to drag: when not set, the nearest one above this object.</summary>
	public UIScrollView scrollView
	{
		get
		{
			if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
			return mScroll;
		}
		set { mScroll = value; }
	}

	public void OnPress(bool pressed)
	{
		UIScrollView sv = scrollView;
		if (sv != null && enabled && gameObject.activeInHierarchy) sv.Press(pressed);
	}

	public void OnDrag(Vector2 delta)
	{
		UIScrollView sv = scrollView;
		if (sv != null && enabled && gameObject.activeInHierarchy) sv.Drag(delta);
	}
}

/// <summary>Springs the scroll view above it so a chosen child sits in the middle of the clip region.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	/// <summary>Called when the spring reaches the child.</summary>
	public SpringPanel.OnFinished onFinished;
	/// <summary>Called with the child when centring on it begins.</summary>
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	public void CenterOn(Transform target)
	{
		if (target == null) return;
		mCenteredObject = target.gameObject;
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel panel = sv != null ? sv.panel : null;
		if (panel != null)
		{
			Transform pt = panel.transform;
			Vector4 cr = panel.finalClipRegion;
			Vector3 local = pt.InverseTransformPoint(target.position);
			Vector3 offset = new Vector3(sv.canMoveHorizontally ? local.x - cr.x : 0f, sv.canMoveVertically ? local.y - cr.y : 0f, 0f);
			sv.currentMomentum = Vector3.zero;
			SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		}
		else if (onFinished != null)
		{
			onFinished();
		}
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	/// <summary>The spring whose onFinished is being called.</summary>
	public static SpringPanel current;

	/// <summary>Local position to reach.</summary>
	public Vector3 target = Vector3.zero;
	/// <summary>How fast it gets there (per second; the higher, the faster).</summary>
	public float strength = 10f;
	public OnFinished onFinished;

	void Update()
	{
		AdvanceTowardsPosition();
	}

	/// <summary>One step towards the target on the unscaled clock; on arrival disables itself and calls onFinished.</summary>
	protected virtual void AdvanceTowardsPosition()
	{
		float delta = Time.unscaledDeltaTime;
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool arrived = false;
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			arrived = true;
		}
		transform.localPosition = after;

		Vector3 offset = after - before;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			panel.clipOffset = co;
		}

		if (arrived && onFinished != null)
		{
			current = this;
			try
			{
				onFinished();
			}
			finally
			{
				current = null;
			}
		}
	}

	/// <summary>Starts (or retargets) the spring on the object; its onFinished is cleared.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
