// Stand-in for FingerGestures: the gesture objects a recognizer hands to its listeners (tap, swipe, drag, pinch) and their states.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended, Recognized = Ended }

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public abstract class Gesture
{
	internal List<FingerGestures.Finger> fingers = new List<FingerGestures.Finger>();

	public GestureRecognizer Recognizer { get; internal set; }
	public GestureRecognitionState State { get; internal set; }
	// When the gesture's fingers went down.
	public float StartTime { get; internal set; }
	public float ElapsedTime { get { return Time.time - StartTime; } }
	public IReadOnlyList<FingerGestures.Finger> Fingers { get { return fingers; } }
	public Vector2 StartPosition { get; internal set; }
	public Vector2 Position { get; internal set; }
	// The object under the start position, and the object the gesture is on (the start one, or for a tap where it was made).
	public GameObject StartSelection { get; internal set; }
	public GameObject Selection { get; internal set; }
	public ScreenRaycastData Raycast { get; internal set; }

	internal virtual void Reset()
	{
		fingers = new List<FingerGestures.Finger>();
		State = GestureRecognitionState.Ready;
		StartTime = 0f;
		StartPosition = Position = Vector2.zero;
		StartSelection = Selection = null;
		Raycast = default;
	}
}

// A gesture that reports while it goes on: Started, then Updated, then Ended (also when it fails after starting).
public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase
	{
		get
		{
			switch (State)
			{
				case GestureRecognitionState.Started: return ContinuousGesturePhase.Started;
				case GestureRecognitionState.InProgress: return ContinuousGesturePhase.Updated;
				case GestureRecognitionState.Ended:
				case GestureRecognitionState.Failed: return ContinuousGesturePhase.Ended;
				default: return ContinuousGesturePhase.None;
			}
		}
	}
}

public class TapGesture : Gesture
{
	public int Taps { get; internal set; }

	internal bool down;
	internal float lastTapTime;

	internal override void Reset()
	{
		base.Reset();
		Taps = 0;
		down = false;
		lastTapTime = 0f;
	}
}

public class SwipeGesture : Gesture
{
	public Vector2 Move { get; internal set; }
	// In the recognizer's distance unit per second.
	public float Velocity { get; internal set; }
	public FingerGestures.SwipeDirection Direction { get; internal set; }

	internal override void Reset()
	{
		base.Reset();
		Move = Vector2.zero;
		Velocity = 0f;
		Direction = FingerGestures.SwipeDirection.None;
	}
}

public class DragGesture : ContinuousGesture
{
	// Pixels moved since the previous event, and since the fingers went down.
	public Vector2 DeltaMove { get; internal set; }
	public Vector2 TotalMove { get; internal set; }

	internal override void Reset()
	{
		base.Reset();
		DeltaMove = TotalMove = Vector2.zero;
	}
}

public class PinchGesture : ContinuousGesture
{
	// Pixels the gap between the two fingers changed since the previous event, and the gap now.
	public float Delta { get; internal set; }
	public float Gap { get; internal set; }

	internal override void Reset()
	{
		base.Reset();
		Delta = Gap = 0f;
	}
}
