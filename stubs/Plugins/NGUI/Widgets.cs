// Stand-in for NGUI: rects and widgets (UIRect with its anchors, UIWidget, UILabel, UISprite, UITexture, UIAtlas); they keep their state, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rects anchored to other rects update those targets first in each frame, then take their edges
/// from them; widgets find their panel through UIPanel.Find and report every change to it through
/// MarkAsChanged. Anchors here are applied in every Update, while NGUI lets a rect choose to update
/// its anchors only on enable or on start.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		// The target's left, top, right and bottom edge midpoints in the space of relativeTo; a plain transform is a point.
		internal Vector3[] GetSides(Transform relativeTo)
		{
			UIRect rect = target.GetComponent<UIRect>();
			if (rect != null) return rect.GetSides(relativeTo);
			Camera cam = target.GetComponent<Camera>();
			if (cam != null) return UIRect.SidesOf(NGUITools.GetWorldCorners(cam), relativeTo);
			Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(target.position) : target.position;
			return new[] { p, p, p, p };
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	// Bottom-left, top-left, top-right, bottom-right.
	[NonSerialized] protected Vector3[] mCorners = new Vector3[4];
	[NonSerialized] protected bool mStarted;
	[NonSerialized] int mUpdateFrame = -1;

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public abstract float alpha { get; set; }
	public abstract Vector3[] worldCorners { get; }

	// This rect's alpha times that of every rect above it.
	public float finalAlpha
	{
		get
		{
			Transform p = cachedTransform.parent;
			UIRect above = p != null ? p.GetComponentInParent<UIRect>() : null;
			return above != null ? above.finalAlpha * alpha : alpha;
		}
	}

	public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	public virtual Vector3[] GetSides(Transform relativeTo) { return SidesOf(worldCorners, relativeTo); }

	internal static Vector3[] SidesOf(Vector3[] corners, Transform relativeTo)
	{
		var c = new Vector3[4];
		for (int i = 0; i < 4; i++) c[i] = relativeTo != null ? relativeTo.InverseTransformPoint(corners[i]) : corners[i];
		return new[] { (c[0] + c[1]) * 0.5f, (c[1] + c[2]) * 0.5f, (c[2] + c[3]) * 0.5f, (c[3] + c[0]) * 0.5f };
	}

	public virtual void ParentHasChanged() { }

	protected virtual void OnEnable() { if (mStarted) OnInit(); }
	protected virtual void OnDisable() { }
	protected virtual void OnInit() { }
	protected virtual void OnStart() { }
	protected virtual void OnUpdate() { }
	protected virtual void OnAnchor() { }

	protected void Start()
	{
		mStarted = true;
		OnInit();
		OnStart();
	}

	public void Update()
	{
		int frame = Time.frameCount;
		if (mUpdateFrame == frame) return;
		mUpdateFrame = frame;
		if (isAnchored)
		{
			// What this rect is anchored to is placed first.
			foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
			{
				UIRect r = a.target ? a.target.GetComponent<UIRect>() : null;
				if (r != null && r != this && r.isActiveAndEnabled) r.Update();
			}
			OnAnchor();
		}
		OnUpdate();
	}

	// An edge of this rect in its parent's space: from the anchor when it has a target, otherwise the current one.
	protected float AnchoredEdge(AnchorPoint anchor, bool horizontal, float current)
	{
		if (!anchor.target) return current;
		Vector3[] sides = anchor.GetSides(cachedTransform.parent);
		float v = horizontal ? Mathf.Lerp(sides[0].x, sides[2].x, anchor.relative) : Mathf.Lerp(sides[3].y, sides[1].y, anchor.relative);
		return v + anchor.absolute;
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public bool autoResizeBoxCollider = false;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] Vector3 mLastCorner0, mLastCorner2;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			// The widget stays where it is on screen: the position moves with the pivot.
			Vector3 before = worldCorners[0];
			mPivot = value;
			Vector3 after = worldCorners[0];
			cachedTransform.position += before - after;
			MarkAsChanged();
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int w = Mathf.Max(value, minWidth);
			if (w == mWidth) return;
			mWidth = w;
			OnSizeChanged();
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int h = Mathf.Max(value, minHeight);
			if (h == mHeight) return;
			mHeight = h;
			OnSizeChanged();
		}
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } }
	}

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = UIPanel.Find(cachedTransform, false, gameObject.layer);
			return mPanel;
		}
		set { mPanel = value; }
	}

	// Seen: enabled in an active object, not faded out, and inside its panel's clip region.
	public bool isVisible
	{
		get
		{
			if (!NGUITools.GetActive(this) || finalAlpha <= 0.001f) return false;
			UIPanel p = panel;
			return p == null || p.IsVisible(this);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			Transform t = cachedTransform;
			mCorners[0] = t.TransformPoint(x0, y0, 0f);
			mCorners[1] = t.TransformPoint(x0, y1, 0f);
			mCorners[2] = t.TransformPoint(x1, y1, 0f);
			mCorners[3] = t.TransformPoint(x1, y0, 0f);
			return mCorners;
		}
	}

	// The rectangle in the widget's own space: x, y of the bottom-left corner, then width and height.
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public virtual void MarkAsChanged()
	{
		if (mPanel != null) mPanel.SetDirty();
	}

	public void SetDirty() { MarkAsChanged(); }

	public override void ParentHasChanged()
	{
		UIPanel p = UIPanel.Find(cachedTransform, false, gameObject.layer);
		if (p != mPanel)
		{
			if (mPanel != null) mPanel.RemoveWidget(this);
			mPanel = null;
			if (p != null && isActiveAndEnabled) p.AddWidget(this);
		}
		MarkAsChanged();
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		cachedTransform.localPosition = pos;
	}

	// The box collider takes the widget's rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}

	// A kept aspect ratio makes one side follow the other.
	protected void OnSizeChanged()
	{
		if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f) mHeight = Mathf.Max(Mathf.RoundToInt(mWidth / aspectRatio), minHeight);
		else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(Mathf.RoundToInt(mHeight * aspectRatio), minWidth);
		if (autoResizeBoxCollider) ResizeCollider();
		MarkAsChanged();
	}

	protected override void OnInit()
	{
		base.OnInit();
		UIPanel p = UIPanel.Find(cachedTransform, false, gameObject.layer);
		if (p != null) p.AddWidget(this);
		if (autoResizeBoxCollider) ResizeCollider();
		MarkAsChanged();
	}

	protected override void OnDisable()
	{
		if (mPanel != null) mPanel.RemoveWidget(this);
		mPanel = null;
		base.OnDisable();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (mPanel == null)
		{
			UIPanel p = UIPanel.Find(cachedTransform, false, gameObject.layer);
			if (p != null) p.AddWidget(this);
		}
		// The aspect ratio is a plain field: a change of it takes effect here.
		if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f && mHeight != Mathf.Max(Mathf.RoundToInt(mWidth / aspectRatio), minHeight)
			|| keepAspectRatio == AspectRatioSource.BasedOnHeight && mWidth != Mathf.Max(Mathf.RoundToInt(mHeight * aspectRatio), minWidth))
			OnSizeChanged();
		// Moving counts as a change of geometry, as a panel rebuilds moved widgets.
		Vector3[] c = worldCorners;
		if (c[0] != mLastCorner0 || c[2] != mLastCorner2)
		{
			mLastCorner0 = c[0];
			mLastCorner2 = c[2];
			MarkAsChanged();
		}
	}

	protected override void OnAnchor()
	{
		Vector3 pos = cachedTransform.localPosition;
		Vector2 pv = pivotOffset;
		float left = pos.x - pv.x * mWidth, bottom = pos.y - pv.y * mHeight;
		float l = AnchoredEdge(leftAnchor, true, left);
		float r = AnchoredEdge(rightAnchor, true, left + mWidth);
		float b = AnchoredEdge(bottomAnchor, false, bottom);
		float t = AnchoredEdge(topAnchor, false, bottom + mHeight);
		var newPos = new Vector3(Mathf.Lerp(l, r, pv.x), Mathf.Lerp(b, t, pv.y), pos.z);
		int w = Mathf.Max(Mathf.RoundToInt(r - l), minWidth), h = Mathf.Max(Mathf.RoundToInt(t - b), minHeight);
		if (newPos != pos) cachedTransform.localPosition = newPos;
		if (w != mWidth || h != mHeight)
		{
			mWidth = w;
			mHeight = h;
			OnSizeChanged();
		}
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Crispness { Never, OnDesktop, Always }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public UnityEngine.Object ambigiousFont;
	public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;
	public int spacingX;
	public int spacingY;
	public bool supportEncoding = true;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;

	public string text
	{
		get { return mText; }
		set
		{
			// The text is only stored: nothing measures it, so the label never resizes to fit its
			// text as it would under NGUI's resizing overflow modes.
			string v = value ?? "";
			if (mText == v) return;
			mText = v;
			MarkAsChanged();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { if (mFontSize != value) { mFontSize = value; MarkAsChanged(); } }
	}
}

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

// An atlas: the named rectangles of one texture.
public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	public Texture texture;

	public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		return mSprites.Find(s => s != null && s.name == name);
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
	}

	// The size of the sprite in its atlas.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		// The size is the sprite's rectangle in the atlas alone; NGUI's UISprite also adds the
		// sprite's padding and scales by the atlas pixel size.
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp == null) return;
		width = sp.width;
		height = sp.height;
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
	}

	public Shader shader
	{
		get { return mShader; }
		set { if (mShader != value) { mShader = value; MarkAsChanged(); } }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
	}

	// The size of the texture.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture == null) return;
		width = Mathf.RoundToInt(mTexture.width * mRect.width);
		height = Mathf.RoundToInt(mTexture.height * mRect.height);
	}
}
