// Stand-in for NGUI (Tasharen) NGUITools and NGUIMath: helpers on the object tree (add a child from a prefab,
// destroy, activate, find in parents, child lists), widget bounds computed from the widgets' corners, and the
// spring and pivot maths. Sounds are not played.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Plays no sound (nothing is heard here); answers null.</summary>
	public static AudioSource PlaySound(AudioClip clip)
	{
		return null;
	}

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return null;
	}

	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		return null;
	}

	/// <summary>A new empty child of the parent, on its layer, at its origin.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab made a child of the parent, on its layer, with an identity local transform.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go == null) return null;
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent, Transform prefab)
	{
		return prefab != null ? AddChild(parent, prefab.gameObject) : null;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>Takes the object out of its parent at once (so layouts no longer see it) and destroys it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>Destroys every child of the transform; they leave it at once.</summary>
	public static void DestroyChildren(Transform t)
	{
		if (t == null) return;
		for (int i = t.childCount - 1; i >= 0; --i)
		{
			Transform child = t.GetChild(i);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	public static void DestroyChildren(GameObject go)
	{
		if (go != null) DestroyChildren(go.transform);
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	/// <summary>The component T on the object or its nearest parent that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		return trans != null ? FindInParents<T>(trans.gameObject) : null;
	}

	/// <summary>The children of the transform in order, without the inactive ones when asked.</summary>
	public static List<Transform> GetChildList(Transform t, bool skipInactive)
	{
		List<Transform> list = new List<Transform>();
		if (t == null) return list;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!skipInactive || child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	/// <summary>Gives the object a BoxCollider (when it has none) sized to its widgets.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
		{
			if (go.GetComponent<Collider>() != null) return null;
			box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
		}
		UpdateWidgetCollider(box);
		return box;
	}

	/// <summary>Fits the collider to the box around the object's widgets.</summary>
	public static void UpdateWidgetCollider(BoxCollider box)
	{
		if (box == null) return;
		UIWidget w = box.GetComponent<UIWidget>();
		if (w != null)
		{
			w.ResizeCollider();
			return;
		}
		Transform t = box.transform;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}
}

public static class NGUIMath
{
	/// <summary>Where a pivot sits in a rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>A step of an exponential spring from 'from' to 'to' over deltaTime seconds.</summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerpFactor(strength, deltaTime));
	}

	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringLerpFactor(strength, deltaTime));
	}

	static float SpringLerpFactor(float strength, float deltaTime)
	{
		if (deltaTime <= 0f || strength <= 0f) return 0f;
		return 1f - Mathf.Exp(-strength * deltaTime);
	}

	/// <summary>World-space box around the active widgets on and under the transform (a point at it when none).</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				if (!any) { min = corners[j]; max = corners[j]; any = true; }
				else { min = Vector3.Min(min, corners[j]); max = Vector3.Max(max, corners[j]); }
			}
		}
		if (!any) return new Bounds(trans.position, Vector3.zero);
		Bounds b = new Bounds();
		b.SetMinMax(min, max);
		return b;
	}

	/// <summary>Box around the active widgets on and under 'content', in the space of 'relativeTo'.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (relativeTo == null || content == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corners[j]);
				if (!any) { min = p; max = p; any = true; }
				else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
			}
		}
		if (!any) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		Bounds b = new Bounds();
		b.SetMinMax(min, max);
		return b;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}
}
