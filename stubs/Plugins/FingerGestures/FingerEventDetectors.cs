// Stand-in for FingerGestures: the finger down and finger up detectors, which send OnFingerDown/OnFingerUp for each finger
// that touches or leaves the screen, with the object under it.
using UnityEngine;

public abstract class FingerEvent
{
	public FingerGestures.Finger Finger { get; internal set; }
	public Vector2 Position { get; internal set; }
	public GameObject Selection { get; internal set; }
	public ScreenRaycastData Raycast { get; internal set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
	// Seconds since the finger went down.
	public float TimeHeldDown { get; internal set; }
}

public abstract class FingerEventDetector<T> : MonoBehaviour where T : FingerEvent, new()
{
	// None set means the ScreenRaycaster of this object, if any.
	public ScreenRaycaster Raycaster;
	public bool UseSendMessage = true;
	// Empty means OnFingerDown or OnFingerUp.
	public string MessageName;
	// None set means this object.
	public GameObject MessageTarget;
	public bool SendMessageToSelection = true;

	readonly FingerTracker fingers = new FingerTracker();

	internal abstract string DefaultMessageName { get; }
	internal abstract bool Happened(FingerGestures.Finger finger);

	internal virtual void Fill(T e, FingerGestures.Finger finger) { }

	void Update()
	{
		fingers.Update();
		foreach (FingerGestures.Finger finger in fingers.All.ToArray())
		{
			if (!Happened(finger)) continue;
			var e = new T { Finger = finger, Position = finger.Position };
			ScreenRaycaster raycaster = Raycaster != null ? Raycaster : GetComponent<ScreenRaycaster>();
			ScreenRaycastData data = default;
			if (raycaster != null && raycaster.Raycast(finger.Position, out data)) e.Selection = data.GameObject;
			e.Raycast = data;
			Fill(e, finger);
			if (!UseSendMessage) continue;
			string message = string.IsNullOrEmpty(MessageName) ? DefaultMessageName : MessageName;
			GameObject target = MessageTarget != null ? MessageTarget : gameObject;
			target.SendMessage(message, e, SendMessageOptions.DontRequireReceiver);
			if (SendMessageToSelection && e.Selection != null && e.Selection != target) e.Selection.SendMessage(message, e, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class FingerDownDetector : FingerEventDetector<FingerDownEvent>
{
	internal override string DefaultMessageName { get { return "OnFingerDown"; } }
	internal override bool Happened(FingerGestures.Finger finger) { return finger.Pressed; }
}

public class FingerUpDetector : FingerEventDetector<FingerUpEvent>
{
	internal override string DefaultMessageName { get { return "OnFingerUp"; } }
	internal override bool Happened(FingerGestures.Finger finger) { return finger.Released; }
	internal override void Fill(FingerUpEvent e, FingerGestures.Finger finger) { e.TimeHeldDown = Time.time - finger.StartTime; }
}
