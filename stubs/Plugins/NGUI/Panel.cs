// Stand-in for NGUI: panels (UIPanel with its alpha, clip region and widgets) and UIDrawCall's clipping kinds; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
	public delegate void OnGeometryUpdated();

	[NonSerialized] public OnGeometryUpdated onGeometryUpdated;
	public bool cullWhileDragging = true;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	// Centre x, y and size of the clip region in the panel's space, before the clip offset.
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] int mDepth = 0;

	[NonSerialized] public List<UIWidget> widgets = new List<UIWidget>();
	[NonSerialized] bool mRebuild = true;

	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float a = Mathf.Clamp01(value);
			if (mAlpha != a) { mAlpha = a; SetDirty(); }
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; SetDirty(); } }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { if (mClipping != value) { mClipping = value; SetDirty(); } }
	}

	public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { if (mClipRange != value) { mClipRange = value; SetDirty(); } }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { if (mClipOffset != value) { mClipOffset = value; SetDirty(); } }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; SetDirty(); }
	}

	// The region in the panel's space; without clipping it is the screen around the offset.
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None) return new Vector4(mClipOffset.x, mClipOffset.y, Screen.width, Screen.height);
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
				if (cam != null)
				{
					Vector3[] c = NGUITools.GetWorldCorners(cam);
					for (int i = 0; i < 4; i++) mCorners[i] = c[i];
					return mCorners;
				}
			}
			Vector4 r = finalClipRegion;
			float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
			Transform t = cachedTransform;
			mCorners[0] = t.TransformPoint(x0, y0, 0f);
			mCorners[1] = t.TransformPoint(x0, y1, 0f);
			mCorners[2] = t.TransformPoint(x1, y1, 0f);
			mCorners[3] = t.TransformPoint(x1, y0, 0f);
			return mCorners;
		}
	}

	// The nearest panel at or above the transform; with createIfMissing the root gets one.
	public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null) return p;
		}
		if (!createIfMissing || trans == null) return null;
		GameObject root = trans.root.gameObject;
		if (layer >= 0) root.layer = layer;
		return root.AddComponent<UIPanel>();
	}

	public static UIPanel Find(Transform trans) { return Find(trans, false, -1); }

	public void AddWidget(UIWidget w)
	{
		if (w == null) return;
		if (!widgets.Contains(w)) widgets.Add(w);
		w.panel = this;
		SetDirty();
	}

	public void RemoveWidget(UIWidget w)
	{
		if (w != null && widgets.Remove(w)) SetDirty();
	}

	// Something under the panel changed; the geometry is updated at the end of the frame.
	public void SetDirty() { mRebuild = true; }

	public void Invalidate(bool includeChildren)
	{
		if (includeChildren)
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
				if (w.panel == this) w.MarkAsChanged();
		SetDirty();
	}

	// Whether a widget overlaps the clip region (always, for a panel that does not clip).
	public bool IsVisible(UIWidget w)
	{
		if (!hasClipping) return true;
		Vector4 r = finalClipRegion;
		float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Vector3 c in w.worldCorners)
		{
			Vector3 p = cachedTransform.InverseTransformPoint(c);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return maxX >= x0 && minX <= x1 && maxY >= y0 && minY <= y1;
	}

	// Whether a world point is inside the clip region (always, for a panel that does not clip).
	public bool IsVisible(Vector3 worldPos)
	{
		if (!hasClipping) return true;
		Vector4 r = finalClipRegion;
		Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
		return Mathf.Abs(p.x - r.x) <= 0.5f * r.z && Mathf.Abs(p.y - r.y) <= 0.5f * r.w;
	}

	// How far content with these panel-space bounds must move to sit within the clip region.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 r = finalClipRegion;
		float hx = r.z * 0.5f, hy = r.w * 0.5f;
		var minArea = new Vector2(r.x - hx, r.y - hy);
		var maxArea = new Vector2(r.x + hx, r.y + hy);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea += mClipSoftness;
			maxArea -= mClipSoftness;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	protected override void OnAnchor()
	{
		if (mClipping == UIDrawCall.Clipping.None) return;
		// The clip region follows the anchors; they are measured in this panel's own space.
		Vector4 r = finalClipRegion;
		float left = r.x - 0.5f * r.z, bottom = r.y - 0.5f * r.w;
		float l = Edge(leftAnchor, true, left), rt = Edge(rightAnchor, true, left + r.z);
		float b = Edge(bottomAnchor, false, bottom), t = Edge(topAnchor, false, bottom + r.w);
		float w = Mathf.Max(rt - l, Mathf.Max(2f, mClipSoftness.x)), h = Mathf.Max(t - b, Mathf.Max(2f, mClipSoftness.y));
		baseClipRegion = new Vector4((l + rt) * 0.5f - mClipOffset.x, (b + t) * 0.5f - mClipOffset.y, w, h);
	}

	float Edge(AnchorPoint anchor, bool horizontal, float current)
	{
		if (!anchor.target) return current;
		Vector3[] sides = anchor.GetSides(cachedTransform);
		float v = horizontal ? Mathf.Lerp(sides[0].x, sides[2].x, anchor.relative) : Mathf.Lerp(sides[3].y, sides[1].y, anchor.relative);
		return v + anchor.absolute;
	}

	protected override void OnInit()
	{
		base.OnInit();
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			if (UIPanel.Find(w.cachedTransform) == this) AddWidget(w);
	}

	protected override void OnDisable()
	{
		foreach (UIWidget w in widgets.ToArray()) if (w != null) w.panel = null;
		widgets.Clear();
		base.OnDisable();
	}

	void LateUpdate()
	{
		if (!mRebuild) return;
		mRebuild = false;
		if (onGeometryUpdated != null) onGeometryUpdated();
	}
}
