// Stand-in for NGUI (Tasharen) UIGrid and UITable: they lay their children out in order (sibling order).
// UIGrid puts each child in a cell of cellWidth x cellHeight (maxPerLine cells per line); UITable puts them in
// columns sized by the children's widgets, with padding. Reposition does it at once, repositionNow on the
// next Update, DelayedReposition (this game's own call) after this frame's updates, then calls its callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells per line (0 = all on one line).</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;
	public bool repositionNow = false;
	public OnReposition onReposition;

	bool mDelayed;
	Action mDelayedCallback;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	void LateUpdate()
	{
		if (!mDelayed) return;
		mDelayed = false;
		Action cb = mDelayedCallback;
		mDelayedCallback = null;
		Reposition();
		if (cb != null) cb();
	}

	/// <summary>Repositions after this frame's updates (when children added or removed now have settled), then calls onDone.</summary>
	public void DelayedReposition(Action onDone = null)
	{
		mDelayed = true;
		if (onDone != null) mDelayedCallback += onDone;
	}

	/// <summary>The children that take a cell, in order.</summary>
	public List<Transform> GetChildList()
	{
		return NGUITools.GetChildList(transform, hideInactive);
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	/// <summary>Puts every child in its cell now, then calls onReposition.</summary>
	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			float z = t.localPosition.z;
			Vector3 pos;
			if (arrangement == Arrangement.Vertical)
				pos = new Vector3(cellWidth * line, -cellHeight * cell, z);
			else if (arrangement == Arrangement.CellSnap)
				pos = new Vector3(
					cellWidth > 0f ? Mathf.Round(t.localPosition.x / cellWidth) * cellWidth : t.localPosition.x,
					cellHeight > 0f ? Mathf.Round(t.localPosition.y / cellHeight) * cellHeight : t.localPosition.y, z);
			else
				pos = new Vector3(cellWidth * cell, -cellHeight * line, z);
			t.localPosition = pos;
		}
		if (onReposition != null) onReposition();
	}
}

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	/// <summary>Children per row (0 = all in one row).</summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	/// <summary>Space on each side of every child.</summary>
	public Vector2 padding = Vector2.zero;
	/// <summary>Inactive children take no place.</summary>
	public bool hideInactive = true;
	public bool repositionNow = false;
	public OnReposition onReposition;

	bool mDelayed;
	Action mDelayedCallback;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	void LateUpdate()
	{
		if (!mDelayed) return;
		mDelayed = false;
		Action cb = mDelayedCallback;
		mDelayedCallback = null;
		Reposition();
		if (cb != null) cb();
	}

	/// <summary>Repositions after this frame's updates (when children added or removed now have settled), then calls onDone.</summary>
	public void DelayedReposition(Action onDone = null)
	{
		mDelayed = true;
		if (onDone != null) mDelayedCallback += onDone;
	}

	public List<Transform> GetChildList()
	{
		return NGUITools.GetChildList(transform, hideInactive);
	}

	/// <summary>
	/// Lays the children out now: each column is as wide as its widest child, each row as tall as its tallest,
	/// every child has padding on each side and its top-left (bottom-left going up) at its cell's corner.
	/// Then calls onReposition.
	/// </summary>
	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		int count = list.Count;
		if (count > 0)
		{
			int cols = columns > 0 ? columns : count;
			int rows = (count + cols - 1) / cols;
			Bounds[] bounds = new Bounds[count];
			float[] colWidth = new float[cols];
			float[] rowHeight = new float[rows];

			for (int i = 0; i < count; ++i)
			{
				Transform t = list[i];
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
				Vector3 s = t.localScale;
				Vector3 a = Vector3.Scale(b.min, s);
				Vector3 c = Vector3.Scale(b.max, s);
				b.SetMinMax(Vector3.Min(a, c), Vector3.Max(a, c));
				bounds[i] = b;
				colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
				rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
			}

			for (int i = 0; i < count; ++i)
			{
				int col = i % cols;
				int row = i / cols;
				float x = padding.x;
				for (int c = 0; c < col; ++c) x += colWidth[c] + padding.x * 2f;
				float y = padding.y;
				for (int r = 0; r < row; ++r) y += rowHeight[r] + padding.y * 2f;

				Transform t = list[i];
				Bounds b = bounds[i];
				Vector3 pos = t.localPosition;
				pos.x = x - b.min.x;
				pos.y = direction == Direction.Down ? -y - b.max.y : y - b.min.y;
				t.localPosition = pos;
			}
		}
		if (onReposition != null) onReposition();
	}
}
