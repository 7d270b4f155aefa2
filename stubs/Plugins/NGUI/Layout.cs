// Stand-in for NGUI: layout and scrolling (UITable, UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild, SpringPanel); positions are written to the children's localPosition.
using System;
using System.Collections.Generic;
using UnityEngine;

// Lays out its active children in rows of 'columns' cells, each row as high and each column as wide as its largest child.
public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;

	[NonSerialized] public OnReposition onReposition;
	[NonSerialized] public Comparison<Transform> onCustomSort;

	[NonSerialized] bool mReposition;
	[NonSerialized] bool mStarted;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList() { return NGUIMath.SortedChildren(transform, hideInactive, (int)sorting, onCustomSort); }

	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> children = GetChildList();
		if (children.Count > 0) RepositionVariableSize(children);
		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}

	void RepositionVariableSize(List<Transform> children)
	{
		int cols = columns > 0 ? columns : children.Count;
		int rows = (children.Count + cols - 1) / cols;
		var bounds = new Bounds[children.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[rows];
		for (int i = 0; i < children.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], !hideInactive);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}

		// Each child's bounds start at its cell's top-left (bottom-left going up), padding inside every side of the cell.
		float x = 0f, y = 0f;
		for (int i = 0; i < children.Count; i++)
		{
			int col = i % cols;
			if (col == 0 && i > 0)
			{
				x = 0f;
				y += rowHeight[i / cols - 1] + padding.y * 2f;
			}
			Transform t = children[i];
			Bounds b = bounds[i];
			Vector3 pos = t.localPosition;
			pos.x = x + padding.x - b.min.x;
			pos.y = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
			t.localPosition = pos;
			x += colWidth[col] + padding.x * 2f;
		}

		if (pivot == UIWidget.Pivot.TopLeft) return;
		// The whole block moves so that the pivot sits on the table's origin.
		Bounds all = NGUIMath.CalculateRelativeWidgetBounds(transform, !hideInactive);
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float fx = Mathf.Lerp(0f, all.size.x, po.x);
		float fy = Mathf.Lerp(-all.size.y, 0f, po.y);
		if (direction == Direction.Up) fy += all.size.y;
		foreach (Transform t in children)
		{
			Vector3 pos = t.localPosition;
			pos.x -= fx;
			pos.y -= fy;
			t.localPosition = pos;
		}
	}

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate()
	{
		if (mReposition && mStarted) Reposition();
		enabled = false;
	}
}

// Puts its active children on a grid of equal cells, maxPerLine to a line.
public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;

	[NonSerialized] public OnReposition onReposition;
	[NonSerialized] public Comparison<Transform> onCustomSort;

	[NonSerialized] bool mReposition;
	[NonSerialized] bool mStarted;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	public List<Transform> GetChildList() { return NGUIMath.SortedChildren(transform, hideInactive, (int)sorting, onCustomSort); }

	// Makes the transform a child of the grid and lays the grid out again.
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> children = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in children)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx, fy;
			if (arrangement == Arrangement.Horizontal)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}
			foreach (Transform t in children)
			{
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}

		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null) sv.RestrictWithinBounds(true);
		}
		if (onReposition != null) onReposition();
	}

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		if (mReposition && mStarted) Reposition();
		enabled = false;
	}
}

// Moves the panel on its object (and the clip offset the other way, so the region stays put) to scroll its content.
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public float momentumAmount = 35f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	[NonSerialized] public OnDragNotification onDragStarted;
	[NonSerialized] public OnDragNotification onDragFinished;
	[NonSerialized] public OnDragNotification onMomentumMove;
	[NonSerialized] public OnDragNotification onStoppedMoving;
	[NonSerialized] public UICenterOnChild centerOnChild;

	[NonSerialized] UIPanel mPanel;
	[NonSerialized] Plane mPlane;
	[NonSerialized] Vector3 mLastPos;
	[NonSerialized] bool mPressed;
	[NonSerialized] Vector3 mMomentum = Vector3.zero;
	[NonSerialized] bool mShouldMove;
	[NonSerialized] bool mDragStarted;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
	public bool isDragging { get { return mPressed && mDragStarted; } }
	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; mShouldMove = true; } }

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom && customMovement.x != 0f; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom && customMovement.y != 0f; }
	}

	// The widgets under the panel, in the panel's space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			Vector4 clip = panel.finalClipRegion;
			Bounds b = bounds;
			float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
			if (canMoveHorizontally && (b.min.x < clip.x - hx || b.max.x > clip.x + hx)) return true;
			if (canMoveVertically && (b.min.y < clip.y - hy || b.max.y > clip.y + hy)) return true;
			return false;
		}
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		UpdateScrollbars(false);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	// Scrolls so that the content's point (x, y) of 0..1 (0, 0 the top-left) is at the same point of the view.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = panel.baseClipRegion;
		panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	// Back to the start: the content's pivot corner at the view's.
	[ContextMenu("Reset Clipping Position")]
	public void ResetPosition()
	{
		if (!NGUITools.GetActive(this)) return;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	// There are no scroll bars.
	public void UpdateScrollbars(bool recalculateBounds) { }

	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal || !canMoveHorizontally) constraint.x = 0f;
		if (!vertical || !canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring)
		{
			SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f).strength = 8f;
		}
		else
		{
			MoveRelative(constraint);
			if (Mathf.Abs(constraint.x) > 0.01f) mMomentum.x = 0f;
			if (Mathf.Abs(constraint.y) > 0.01f) mMomentum.y = 0f;
		}
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	// A press on the content (from UIDragScrollView).
	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		mShouldMove = shouldMove;
		if (!mShouldMove) return;
		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			DisableSpring();
			mLastPos = UICamera.lastHit.point;
			mPlane = new Plane(transform.rotation * Vector3.back, mLastPos);
			mDragStarted = false;
		}
		else
		{
			if (centerOnChild != null && NGUITools.GetActive(centerOnChild)) centerOnChild.Recenter();
			else if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
			if (mDragStarted && onDragFinished != null) onDragFinished();
			mDragStarted = false;
		}
	}

	// A drag of the content: it follows the touch on the plane of the panel, along the axes it may move on.
	public void Drag()
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !mShouldMove || UICamera.currentTouch == null || UICamera.currentCamera == null) return;
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
		if (!mPlane.Raycast(ray, out float dist)) return;
		Vector3 current = ray.GetPoint(dist);
		Vector3 offset = current - mLastPos;
		mLastPos = current;
		if (offset != Vector3.zero)
		{
			offset = transform.InverseTransformDirection(offset);
			if (movement == Movement.Horizontal) { offset.y = 0f; offset.z = 0f; }
			else if (movement == Movement.Vertical) { offset.x = 0f; offset.z = 0f; }
			else if (movement == Movement.Unrestricted) offset.z = 0f;
			else offset = new Vector3(offset.x * customMovement.x, offset.y * customMovement.y, 0f);
			offset = transform.TransformDirection(offset);
		}
		mMomentum = dragEffect == DragEffect.None ? Vector3.zero : Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		// Here the content always moves by the full offset. NGUI's UIScrollView, with
		// iOSDragEmulation on and the spring effect, moves only half the offset and halves the
		// momentum while the content lies past its bounds.
		MoveAbsolute(offset);
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring)
			RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
	}

	// After a release the content glides on and slows down; once it rests, onStoppedMoving.
	void LateUpdate()
	{
		if (!mShouldMove) return;
		float delta = Time.deltaTime;
		if (mPressed)
		{
			NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
			return;
		}
		if (mMomentum.magnitude > 0.0001f)
		{
			MoveAbsolute(NGUIMath.SpringDampen(ref mMomentum, 9f, delta));
			if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None)
			{
				if (centerOnChild != null && NGUITools.GetActive(centerOnChild)) centerOnChild.Recenter();
				else RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
			}
			if (onMomentumMove != null) onMomentumMove();
			return;
		}
		mMomentum = Vector3.zero;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null && sp.enabled) return;
		mShouldMove = false;
		if (onStoppedMoving != null) onStoppedMoving();
	}
}

// Hands presses and drags on its object to a scroll view.
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	/// <summary>
	/// Only presses and drags are passed on here; NGUI's UIDragScrollView also passes mouse-wheel
	/// scrolling to its scroll view.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
	}
}

// Springs its scroll view so that one child (the one nearest the view's centre, or the one asked) is in the middle.
public class UICenterOnChild : MonoBehaviour
{
	/// <summary>
	/// Recenter here always picks the child nearest the view's centre. NGUI's UICenterOnChild can
	/// also move on to the next child after a quick drag past its nextPageThreshold.
	/// </summary>
	public float springStrength = 8f;
	[NonSerialized] public SpringPanel.OnFinished onFinished;

	[NonSerialized] UIScrollView mScrollView;
	[NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { Recenter(); }

	void OnEnable()
	{
		if (mScrollView != null)
		{
			mScrollView.centerOnChild = this;
			Recenter();
		}
	}

	public void Recenter()
	{
		if (!FindScrollView()) return;
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 center = (corners[2] + corners[0]) * 0.5f;
		Transform closest = null;
		float best = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeInHierarchy) continue;
			float d = (child.position - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = child;
			}
		}
		if (closest != null) CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		if (target == null || !FindScrollView() || mScrollView.panel == null) return;
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Transform panelTrans = mScrollView.panel.cachedTransform;
		mCenteredObject = target.gameObject;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
		if (!mScrollView.canMoveHorizontally) offset.x = 0f;
		if (!mScrollView.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
	}

	bool FindScrollView()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView != null) mScrollView.centerOnChild = this;
		}
		return mScrollView != null;
	}
}

// Moves a panel towards a target position frame by frame, moving its clip offset the other way; onFinished when there.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	[NonSerialized] public OnFinished onFinished;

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

	void Update()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool arrived = (after - target).sqrMagnitude < 0.01f;
		if (arrived) after = target;
		t.localPosition = after;
		if (panel != null)
		{
			Vector3 moved = after - before;
			Vector2 co = panel.clipOffset;
			co.x -= moved.x;
			co.y -= moved.y;
			panel.clipOffset = co;
		}
		if (!arrived) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
