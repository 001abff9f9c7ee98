// Stand-in for NGUI (Tasharen) UIPanel, UIRoot and UICamera. A panel keeps its alpha, depth and clip region and
// answers visibility against that region; the root keeps its design height; the camera keeps the event
// camera and the last touch position. Nothing is drawn and no input is read.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>The clip rectangle as (centre x, centre y, width, height) in the panel's space.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>How far the content has been scrolled inside the clip rectangle.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>The clip rectangle moved by the scroll offset; without clipping, the screen around the panel.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	/// <summary>Size of the clip rectangle, or of the screen when the panel does not clip.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>Whether a world point falls inside the clip rectangle (always, without clipping).</summary>
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f) return false;
		if (mClipping == Clipping.None || mClipping == Clipping.ConstrainButDontClip) return true;
		Vector4 cr = finalClipRegion;
		Vector3 p = transform.InverseTransformPoint(worldPos);
		return p.x >= cr.x - cr.z * 0.5f && p.x <= cr.x + cr.z * 0.5f
			&& p.y >= cr.y - cr.w * 0.5f && p.y <= cr.y + cr.w * 0.5f;
	}

	/// <summary>Whether any part of the widget's rectangle overlaps the clip rectangle.</summary>
	public bool IsVisible(UIWidget w)
	{
		if (w == null || mAlpha < 0.001f) return false;
		if (mClipping == Clipping.None || mClipping == Clipping.ConstrainButDontClip) return true;
		Vector4 cr = finalClipRegion;
		Vector3[] corners = w.worldCorners;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < 4; ++i)
		{
			Vector3 p = transform.InverseTransformPoint(corners[i]);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return maxX >= cr.x - cr.z * 0.5f && minX <= cr.x + cr.z * 0.5f
			&& maxY >= cr.y - cr.w * 0.5f && minY <= cr.y + cr.w * 0.5f;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The height of the virtual screen that the UI is laid out for.</summary>
	public int activeHeight
	{
		get { return manualHeight; }
	}
}

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> mList = new List<UICamera>();

	/// <summary>The camera that saw the last event.</summary>
	public static Camera currentCamera;

	/// <summary>Screen position of the last touch or click.</summary>
	public static Vector2 lastEventPosition;

	/// <summary>The camera of the first enabled UICamera, or the main camera.</summary>
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				UICamera uc = mList[i];
				if (uc == null) continue;
				Camera cam = uc.GetComponent<Camera>();
				if (cam != null) return cam;
			}
			return Camera.main;
		}
	}

	void OnEnable()
	{
		if (!mList.Contains(this)) mList.Add(this);
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}

	void OnDisable()
	{
		mList.Remove(this);
	}
}
