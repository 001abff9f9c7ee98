// Stand-in for NGUI (Tasharen) UIRect: the base of widgets and panels; keeps alpha and the four anchors.
// Nothing is drawn, so anchors are only held, never applied.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>An anchor side: what it follows (nothing when target is null) and by how much.</summary>
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>Whether any side follows a target.</summary>
	public bool isAnchored
	{
		get
		{
			return (leftAnchor != null && leftAnchor.target != null) || (rightAnchor != null && rightAnchor.target != null)
				|| (bottomAnchor != null && bottomAnchor.target != null) || (topAnchor != null && topAnchor.target != null);
		}
	}

	public abstract float alpha { get; set; }

	/// <summary>Alpha times the alpha of the nearest rect above it.</summary>
	public virtual float finalAlpha
	{
		get
		{
			Transform p = transform.parent;
			UIRect parentRect = p != null ? NGUITools.FindInParents<UIRect>(p.gameObject) : null;
			return parentRect != null ? alpha * parentRect.finalAlpha : alpha;
		}
	}

	/// <summary>Anchors are not laid out here (nothing is drawn); kept for the callers.</summary>
	public void ResetAnchors() { }

	public void ResetAndUpdateAnchors() { }

	public void UpdateAnchors() { }
}

/// <summary>Stand-in for NGUI's UIWidgetContainer: the common base of buttons, toggles, grids and tables.</summary>
public abstract class UIWidgetContainer : MonoBehaviour { }
