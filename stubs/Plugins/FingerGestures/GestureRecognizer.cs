// Stand-in for FingerGestures: the gesture recognizer components. Each frame a recognizer reads the fingers, runs its
// gesture's states and sends the gesture as a message (to EventMessageTarget, or its own object, and to the selection)
// and to its OnGesture listeners.
using System.Collections.Generic;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
	public enum SelectionType { Default = 0, StartSelection, CurrentSelection, None }

	public int RequiredFingerCount = 1;
	public DistanceUnit DistanceUnit = DistanceUnit.Centimeters;
	// None set means the ScreenRaycaster of this object, if any.
	public ScreenRaycaster Raycaster;
	public bool UseSendMessage = true;
	// Empty means the recognizer's own message name (OnTap, OnSwipe, OnDrag, OnPinch).
	public string EventMessageName;
	// None set means this object.
	public GameObject EventMessageTarget;
	public SelectionType SendMessageToSelection = SelectionType.Default;

	internal readonly FingerTracker fingers = new FingerTracker();

	internal abstract string DefaultEventMessageName { get; }

	internal float ToPixels(float distance) { return FingerGestures.ToPixels(DistanceUnit, distance); }

	// The object under a screen point, through the raycaster.
	internal GameObject Pick(Vector2 screenPos, out ScreenRaycastData data)
	{
		data = default;
		ScreenRaycaster raycaster = Raycaster != null ? Raycaster : GetComponent<ScreenRaycaster>();
		return raycaster != null && raycaster.Raycast(screenPos, out data) ? data.GameObject : null;
	}

	internal void SendGestureMessage(Gesture gesture, GameObject selection)
	{
		if (!UseSendMessage) return;
		string message = string.IsNullOrEmpty(EventMessageName) ? DefaultEventMessageName : EventMessageName;
		GameObject target = EventMessageTarget != null ? EventMessageTarget : gameObject;
		target.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
		if (selection != null && selection != target) selection.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
	}
}

// The state machine of one gesture at a time: Ready until the required fingers are down and the gesture can begin, then
// in progress until it is recognized or fails; after that Ready again once its fingers are up. The selection is the object
// under the start position; a tap takes the one under the place it is recognized at.
public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
	public delegate void GestureEventHandler(T gesture);
	public event GestureEventHandler OnGesture;

	readonly T gesture = new T();

	internal abstract bool CanBegin(T gesture, List<FingerGestures.Finger> touches);
	// Sets the positions and the gesture's own values.
	internal abstract void OnBegin(T gesture, List<FingerGestures.Finger> touches);
	// Returns InProgress, Recognized or Failed; raises Updated events of a continuous gesture itself.
	internal abstract GestureRecognitionState OnRecognize(T gesture, List<FingerGestures.Finger> touches);

	void Update()
	{
		fingers.Update();
		List<FingerGestures.Finger> touches = fingers.Touches;
		if (gesture.State == GestureRecognitionState.Failed || gesture.State == GestureRecognitionState.Ended)
		{
			if (gesture.fingers.Exists(f => f.IsDown)) return;
			gesture.Reset();
		}
		if (gesture.State == GestureRecognitionState.Ready)
		{
			if (touches.Count != RequiredFingerCount || !CanBegin(gesture, touches)) return;
			gesture.Recognizer = this;
			gesture.fingers = new List<FingerGestures.Finger>(touches);
			gesture.StartTime = Time.time;
			foreach (FingerGestures.Finger f in touches) gesture.StartTime = Mathf.Min(gesture.StartTime, f.StartTime);
			OnBegin(gesture, touches);
			ScreenRaycastData data;
			gesture.StartSelection = Pick(gesture.StartPosition, out data);
			gesture.Selection = gesture.StartSelection;
			gesture.Raycast = data;
			gesture.State = GestureRecognitionState.Started;
			if (gesture is ContinuousGesture) RaiseEvent(gesture);
			// A listener may have disabled the recognizer, which resets the gesture.
			if (gesture.State == GestureRecognitionState.Started) gesture.State = GestureRecognitionState.InProgress;
			return;
		}
		GestureRecognitionState next = OnRecognize(gesture, touches);
		if (next == GestureRecognitionState.InProgress) return;
		gesture.State = next;
		if (next == GestureRecognitionState.Recognized || gesture is ContinuousGesture) RaiseEvent(gesture);
	}

	void OnDisable()
	{
		gesture.Reset();
	}

	// The object under the gesture's position now.
	internal void UpdateSelection(T gesture)
	{
		ScreenRaycastData data;
		gesture.Selection = Pick(gesture.Position, out data);
		gesture.Raycast = data;
	}

	internal void RaiseEvent(T gesture)
	{
		GameObject selection = null;
		switch (SendMessageToSelection)
		{
			case SelectionType.StartSelection: selection = gesture.StartSelection; break;
			case SelectionType.Default:
			case SelectionType.CurrentSelection: selection = gesture.Selection; break;
		}
		SendGestureMessage(gesture, selection);
		if (OnGesture != null) OnGesture(gesture);
	}
}
