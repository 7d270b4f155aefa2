// Stand-in for NGUI: the helper classes NGUITools (lookups, adding widgets) and NGUIMath (pivots, bounds, springs).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
	public static bool GetActive(Behaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

	// The object's own component of that type, or the nearest one above it.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// The camera that draws this layer: a UI camera's first, then the main camera, then any enabled one.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera ui in UICamera.list)
		{
			Camera c = ui != null ? ui.cachedCamera : null;
			if (c != null && (c.cullingMask & mask) != 0) return c;
		}
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		foreach (Camera c in Object.FindObjectsOfType<Camera>())
			if (c != null && c.enabled && (c.cullingMask & mask) != 0) return c;
		return null;
	}

	// The corners of what the camera sees (bottom-left, top-left, top-right, bottom-right), halfway between its clip planes.
	public static Vector3[] GetWorldCorners(Camera cam)
	{
		float depth = Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f);
		return new[]
		{
			cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)),
			cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)),
			cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)),
			cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth)),
		};
	}

	// The depth a hit on this object has: its widget's, or the lowest of the widgets below it.
	public static int CalculateRaycastDepth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null) return w.depth;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return 0;
		int depth = int.MaxValue;
		foreach (UIWidget child in widgets) if (child.enabled) depth = Mathf.Min(depth, child.depth);
		return depth == int.MaxValue ? 0 : depth;
	}

	// One more than the deepest widget under the object's root.
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.transform.root.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	// A new child object at the parent's origin, on its layer.
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		GameObject child = AddChild(go);
		string name = typeof(T).Name;
		child.name = name.StartsWith("UI") ? name.Substring(2) : name;
		T widget = child.AddComponent<T>();
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}
}

public static class NGUIMath
{
	// Where the pivot sits in a rectangle, (0, 0) bottom-left to (1, 1) top-right.
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		var v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	// The box around the corners of the widgets at and below content, in relativeTo's space; empty at the origin without any.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (relativeTo == null || content == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					min = max = p;
					any = true;
				}
				else
				{
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		if (!any) return new Bounds(Vector3.zero, Vector3.zero);
		var b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	// The offset that brings a rectangle inside an area (or, when larger, the area inside it).
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		var offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	// A spring: 'from' moves a share 'strength'/1000 of the way to 'to' for each millisecond of deltaTime (a second at most).
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	// The share of the way a spring covers in deltaTime.
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}

	// Slows a velocity down over deltaTime and returns the distance it covers meanwhile.
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float factor = 1f - strength * 0.001f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float total = Mathf.Pow(factor, ms);
		Vector3 covered = velocity * ((total - 1f) / Mathf.Log(factor));
		velocity = velocity * total;
		return covered * 0.06f;
	}

	// The children a table or grid lays out, in its sorting (UITable.Sorting and UIGrid.Sorting share their values).
	internal static List<Transform> SortedChildren(Transform t, bool hideInactive, int sorting, System.Comparison<Transform> custom)
	{
		var list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		if (sorting == 1) list.Sort(SortByName);
		else if (sorting == 2) list.Sort(SortHorizontal);
		else if (sorting == 3) list.Sort(SortVertical);
		else if (sorting == 4 && custom != null) list.Sort(custom);
		return list;
	}

	internal static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
	internal static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	internal static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }
}
