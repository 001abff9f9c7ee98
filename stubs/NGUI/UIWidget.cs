// Stand-in for NGUI (Tasharen) UIWidget: a rectangle of width x height around its pivot, with colour, alpha and
// depth. What is set is kept and read back; corners are computed from the transform. Nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	public delegate void OnRenderCallback(Material mat);

	/// <summary>Called when the widget's material is drawn; nothing is drawn here, so never called.</summary>
	public OnRenderCallback onRender;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;
	public bool autoResizeBoxCollider = false;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Width in pixels; with keepAspectRatio BasedOnWidth the height follows.</summary>
	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Mathf.Max(value, 2);
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f)
				mHeight = Mathf.Max(Mathf.RoundToInt(mWidth / aspectRatio), 2);
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	/// <summary>Height in pixels; with keepAspectRatio BasedOnHeight the width follows.</summary>
	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(value, 2);
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
				mWidth = Mathf.Max(Mathf.RoundToInt(mHeight * aspectRatio), 2);
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	/// <summary>Enabled, active in the hierarchy and not fully transparent.</summary>
	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	/// <summary>Bottom-left, top-left, top-right, bottom-right in the widget's own space.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	/// <summary>The corners (bottom-left, top-left, top-right, bottom-right) in world space.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	/// <summary>Sets the rectangle from its bottom-left corner and size, in the parent's space.</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		mWidth = Mathf.Max(Mathf.RoundToInt(width), 2);
		mHeight = Mathf.Max(Mathf.RoundToInt(height), 2);
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x + po.x * width, y + po.y * height, pos.z);
		if (autoResizeBoxCollider) ResizeCollider();
	}

	/// <summary>Fits a BoxCollider on this object to the rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector3[] c = localCorners;
		box.center = (c[0] + c[2]) * 0.5f;
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}

	/// <summary>Sets the size to the natural size of the content; a plain widget has none.</summary>
	public virtual void MakePixelPerfect() { }
}
