// Stand-in for NGUI: UICamera, which turns the player's pointer into OnHover/OnPress/OnClick/OnDrag messages to the object under it; the host may also click an object by name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the event cameras in a static list sorted by depth, highest first; each frame the first
/// enabled one reads the pointer, raycasts for the object under it, moves the hover and passes the
/// press and release to ProcessTouch, which Click also calls directly for a named object. Only the
/// left mouse button is read: unlike NGUI's UICamera, touches, the right and middle buttons,
/// scrolling, keys and controllers send no messages here.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float clickTime;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted;
		public bool dragStarted;
	}

	public EventType eventType = EventType.UI_3D;
	public LayerMask eventReceiverMask = -1;
	public bool useMouse = true;
	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;

	public static List<UICamera> list = new List<UICamera>();
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static UICamera current;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static RaycastHit lastHit;
	public static bool isDragging;

	static readonly MouseOrTouch mouse = new MouseOrTouch();
	static GameObject mHover;
	static int mLastFrame = -1;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public static GameObject hoveredObject { get { return mHover; } set { mHover = value; } }

	// The camera that handles the events: the first enabled one.
	public static UICamera eventHandler
	{
		get { return list.FirstOrDefault(c => c != null && c.enabled && NGUITools.GetActive(c.gameObject)); }
	}

	void Awake()
	{
		if (!list.Contains(this)) list.Add(this);
		list.Sort((a, b) => (b.cachedCamera != null ? b.cachedCamera.depth : 0f).CompareTo(a.cachedCamera != null ? a.cachedCamera.depth : 0f));
	}

	void OnDestroy() { list.Remove(this); }

	// The object under a screen position: through the enabled cameras, highest depth first; for UI the top widget wins.
	static GameObject RaycastObject(Vector2 inPos)
	{
		foreach (UICamera cam in list.ToArray())
		{
			if (cam == null || !cam.enabled || !NGUITools.GetActive(cam.gameObject)) continue;
			Camera c = cam.cachedCamera;
			if (c == null || !c.enabled) continue;
			Vector3 vp = c.ScreenToViewportPoint(inPos);
			if (vp.x < 0f || vp.x > 1f || vp.y < 0f || vp.y > 1f) continue;
			Ray ray = c.ScreenPointToRay(inPos);
			int mask = c.cullingMask & cam.eventReceiverMask;
			// Every event type goes through 3D physics here; for World_2D and UI_2D, NGUI's
			// UICamera queries 2D colliders instead, so objects with only 2D colliders get no
			// events in this stub.
			IEnumerable<RaycastHit> hits = Physics.RaycastAll(ray, c.farClipPlane - c.nearClipPlane, mask);
			if (cam.eventType == EventType.UI_3D || cam.eventType == EventType.UI_2D)
				hits = hits.Where(IsVisible).OrderByDescending(h => NGUITools.CalculateRaycastDepth(h.collider.gameObject)).ThenBy(h => h.distance);
			foreach (RaycastHit h in hits)
			{
				lastHit = h;
				currentCamera = c;
				return h.collider.gameObject;
			}
		}
		return null;
	}

	// A hit inside the clip region of every panel above it.
	static bool IsVisible(RaycastHit hit)
	{
		for (Transform t = hit.collider.transform; t != null; t = t.parent)
		{
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null && !p.IsVisible(hit.point)) return false;
		}
		return true;
	}

	static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (eventHandler != this || mLastFrame == Time.frameCount) return;
		mLastFrame = Time.frameCount;
		if (useMouse) ProcessMouse();
	}

	void ProcessMouse()
	{
		Vector2 pos = Input.mousePosition;
		bool pressed = Input.GetMouseButtonDown(0);
		bool unpressed = Input.GetMouseButtonUp(0);
		MouseOrTouch m = mouse;
		m.delta = pos - m.pos;
		m.lastPos = m.pos;
		m.pos = pos;
		if (!pressed && !unpressed && m.delta.sqrMagnitude <= 0.001f) return;

		lastTouchPosition = pos;
		currentTouch = m;
		currentTouchID = -1;
		current = this;
		currentCamera = cachedCamera;
		GameObject under = RaycastObject(pos);
		// The hover moves only while nothing is pressed.
		if (m.pressed == null) SetHover(under);
		m.current = under;
		ProcessTouch(pressed, unpressed);
		if (unpressed) SetHover(under);
		m.last = m.current;
		currentTouch = null;
		currentTouchID = -100;
	}

	static void SetHover(GameObject go)
	{
		if (go == mHover) return;
		if (mHover != null) Notify(mHover, "OnHover", false);
		mHover = go;
		if (go != null) Notify(go, "OnHover", true);
	}

	// NGUI's rules for one pointer: press, drag past a threshold, release, and a click when the release is on the pressed object.
	static void ProcessTouch(bool pressed, bool unpressed)
	{
		MouseOrTouch t = currentTouch;
		UICamera cam = current;
		float drag = cam != null ? cam.mouseDragThreshold : 4f, click = cam != null ? cam.mouseClickThreshold : 10f;
		drag *= drag;
		click *= click;

		if (pressed)
		{
			t.pressStarted = true;
			if (t.pressed != null) Notify(t.pressed, "OnPress", false);
			t.pressed = t.current;
			t.dragged = t.current;
			t.pressedCam = currentCamera;
			t.clickNotification = ClickNotification.Always;
			t.totalDelta = Vector2.zero;
			t.dragStarted = false;
			Notify(t.pressed, "OnPress", true);
		}
		else if (t.pressed != null && (t.delta.sqrMagnitude != 0f || t.current != t.last))
		{
			t.totalDelta += t.delta;
			float mag = t.totalDelta.sqrMagnitude;
			bool justStarted = false;
			if (!t.dragStarted && (t.last != t.current || drag < mag))
			{
				t.dragStarted = true;
				t.delta = t.totalDelta;
				justStarted = true;
			}
			if (t.dragStarted)
			{
				isDragging = true;
				if (justStarted)
				{
					Notify(t.dragged, "OnDragStart", null);
					Notify(t.current, "OnDragOver", t.dragged);
				}
				else if (t.last != t.current)
				{
					Notify(t.last, "OnDragOut", t.dragged);
					Notify(t.current, "OnDragOver", t.dragged);
				}
				Notify(t.dragged, "OnDrag", t.delta);
				isDragging = false;
				if (t.clickNotification == ClickNotification.BasedOnDelta && click < mag) t.clickNotification = ClickNotification.None;
			}
		}

		if (unpressed)
		{
			t.pressStarted = false;
			if (t.pressed != null)
			{
				if (t.dragStarted)
				{
					Notify(t.current, "OnDragOut", t.dragged);
					Notify(t.dragged, "OnDragEnd", null);
				}
				Notify(t.pressed, "OnPress", false);
				if (t.clickNotification != ClickNotification.None && t.pressed == t.current)
				{
					float time = Time.realtimeSinceStartup;
					Notify(t.pressed, "OnClick", null);
					if (t.clickTime + 0.35f > time) Notify(t.pressed, "OnDoubleClick", null);
					t.clickTime = time;
				}
				else if (t.dragStarted) Notify(t.current, "OnDrop", t.dragged);
			}
			t.dragStarted = false;
			t.pressed = null;
			t.dragged = null;
		}
	}

	// For the host: a click on the active object of that name (one with a collider first), as a tap on it would give.
	// Nothing happens while the UI cameras that see its layer are all switched off (the input lock of a transition).
	public static bool Click(string objectName)
	{
		GameObject go = FindClickable(objectName);
		if (go == null) return false;
		int layerBit = 1 << go.layer;
		List<UICamera> seeing = list.Where(c => c != null && c.cachedCamera != null && (c.cachedCamera.cullingMask & c.eventReceiverMask & layerBit) != 0).ToList();
		UICamera cam = seeing.FirstOrDefault(c => c.enabled && NGUITools.GetActive(c.gameObject));
		if (seeing.Count > 0 && cam == null)
		{
			Debug.Log("UICamera.Click: input is switched off for '" + objectName + "'");
			return false;
		}

		Camera c = cam != null ? cam.cachedCamera : NGUITools.FindCameraForLayer(go.layer);
		Vector3 world = go.transform.position;
		Collider col = go.GetComponent<Collider>();
		if (col != null && col.enabled) world = col.bounds.center;
		Vector2 pos = c != null ? (Vector2)c.WorldToScreenPoint(world) : Vector2.zero;
		var t = new MouseOrTouch { pos = pos, lastPos = pos, current = go, last = go, pressedCam = c };

		current = cam;
		currentCamera = c;
		currentTouch = t;
		currentTouchID = -1;
		lastTouchPosition = pos;
		lastHit = new RaycastHit { hitCollider = col, point = world, normal = Vector3.back };
		ProcessTouch(true, false);
		ProcessTouch(false, true);
		currentTouch = null;
		currentTouchID = -100;
		return true;
	}

	static GameObject FindClickable(string objectName)
	{
		GameObject found = GameObject.Find(objectName);
		if (objectName.Contains("/") || found != null && HasCollider(found)) return found;
		List<GameObject> named = Player.SceneObjects.Where(g => g.name == objectName && g.activeInHierarchy).ToList();
		return named.FirstOrDefault(HasCollider) ?? found;
	}

	static bool HasCollider(GameObject go)
	{
		Collider c = go.GetComponent<Collider>();
		return c != null && c.enabled;
	}
}
