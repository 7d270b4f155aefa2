// Stand-in for FingerGestures: the tap, drag, swipe and pinch recognizers. Distances are in the recognizer's DistanceUnit;
// positions and moves of the gestures are in pixels.
using System.Collections.Generic;
using UnityEngine;

// A press and release of the required fingers without moving, RequiredTaps times in a row.
public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
	public int RequiredTaps = 1;
	public float MoveTolerance = 0.5f;
	// Longest press; 0 for no limit.
	public float MaxDuration;
	// Seconds allowed between the taps of a multiple tap.
	public float MaxDelayBetweenTaps = 0.5f;

	internal override string DefaultEventMessageName { get { return "OnTap"; } }

	internal override bool CanBegin(TapGesture gesture, List<FingerGestures.Finger> touches)
	{
		return touches.Exists(f => f.Pressed);
	}

	internal override void OnBegin(TapGesture gesture, List<FingerGestures.Finger> touches)
	{
		gesture.StartPosition = FingerGestures.AverageStartPosition(touches);
		gesture.Position = FingerGestures.AveragePosition(touches);
		gesture.Taps = 0;
		gesture.down = true;
	}

	internal override GestureRecognitionState OnRecognize(TapGesture gesture, List<FingerGestures.Finger> touches)
	{
		float tolerance = ToPixels(MoveTolerance);
		if (gesture.down)
		{
			if (touches.Count > RequiredFingerCount) return GestureRecognitionState.Failed;
			if (gesture.fingers.Exists(f => f.MoveFromStart.magnitude > tolerance)) return GestureRecognitionState.Failed;
			if (MaxDuration > 0f && gesture.fingers.Exists(f => Time.time - f.StartTime > MaxDuration)) return GestureRecognitionState.Failed;
			if (gesture.fingers.Exists(f => f.IsDown)) return GestureRecognitionState.InProgress;
			gesture.Taps++;
			gesture.Position = FingerGestures.AveragePosition(gesture.fingers);
			if (gesture.Taps >= RequiredTaps)
			{
				UpdateSelection(gesture);
				return GestureRecognitionState.Recognized;
			}
			gesture.down = false;
			gesture.lastTapTime = Time.time;
			return GestureRecognitionState.InProgress;
		}
		if (Time.time - gesture.lastTapTime > MaxDelayBetweenTaps) return GestureRecognitionState.Failed;
		if (touches.Count > RequiredFingerCount) return GestureRecognitionState.Failed;
		if (touches.Count < RequiredFingerCount || !touches.Exists(f => f.Pressed)) return GestureRecognitionState.InProgress;
		if ((FingerGestures.AveragePosition(touches) - gesture.StartPosition).magnitude > tolerance) return GestureRecognitionState.Failed;
		gesture.fingers = new List<FingerGestures.Finger>(touches);
		gesture.down = true;
		return GestureRecognitionState.InProgress;
	}
}

// The required fingers moving together: Started once they moved MoveTolerance, Updated on each move, Ended when they lift.
public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
	public float MoveTolerance = 0.25f;

	internal override string DefaultEventMessageName { get { return "OnDrag"; } }

	internal override bool CanBegin(DragGesture gesture, List<FingerGestures.Finger> touches)
	{
		if (!touches.TrueForAll(f => f.DeltaPosition.sqrMagnitude > 0f)) return false;
		return (FingerGestures.AveragePosition(touches) - FingerGestures.AverageStartPosition(touches)).magnitude >= ToPixels(MoveTolerance);
	}

	internal override void OnBegin(DragGesture gesture, List<FingerGestures.Finger> touches)
	{
		gesture.StartPosition = FingerGestures.AverageStartPosition(touches);
		gesture.Position = FingerGestures.AveragePosition(touches);
		gesture.DeltaMove = gesture.Position - gesture.StartPosition;
		gesture.TotalMove = gesture.DeltaMove;
	}

	internal override GestureRecognitionState OnRecognize(DragGesture gesture, List<FingerGestures.Finger> touches)
	{
		bool held = touches.Count == RequiredFingerCount && gesture.fingers.TrueForAll(f => f.IsDown);
		Vector2 position = FingerGestures.AveragePosition(gesture.fingers);
		gesture.DeltaMove = position - gesture.Position;
		gesture.Position = position;
		gesture.TotalMove = position - gesture.StartPosition;
		if (!held) return touches.Count < RequiredFingerCount ? GestureRecognitionState.Recognized : GestureRecognitionState.Failed;
		if (gesture.DeltaMove.sqrMagnitude > 0f) RaiseEvent(gesture);
		return GestureRecognitionState.InProgress;
	}
}

// A quick straight move of the required fingers, recognized when they lift: at least MinDistance long (at most MaxDistance
// unless 0), at least MinVelocity fast, within MaxDeviation degrees of a direction.
public class SwipeRecognizer : GestureRecognizerTS<SwipeGesture>
{
	public float MinDistance = 1f;
	public float MaxDistance;
	public float MinVelocity = 2f;
	public float MaxDeviation = 25f;

	internal override string DefaultEventMessageName { get { return "OnSwipe"; } }

	internal override bool CanBegin(SwipeGesture gesture, List<FingerGestures.Finger> touches)
	{
		return true;
	}

	internal override void OnBegin(SwipeGesture gesture, List<FingerGestures.Finger> touches)
	{
		gesture.StartPosition = FingerGestures.AverageStartPosition(touches);
		gesture.Position = FingerGestures.AveragePosition(touches);
		gesture.Move = gesture.Position - gesture.StartPosition;
	}

	internal override GestureRecognitionState OnRecognize(SwipeGesture gesture, List<FingerGestures.Finger> touches)
	{
		gesture.Position = FingerGestures.AveragePosition(gesture.fingers);
		gesture.Move = gesture.Position - gesture.StartPosition;
		float distance = gesture.Move.magnitude;
		if (MaxDistance > 0f && distance > ToPixels(MaxDistance)) return GestureRecognitionState.Failed;
		if (touches.Count == RequiredFingerCount && gesture.fingers.TrueForAll(f => f.IsDown)) return GestureRecognitionState.InProgress;
		if (touches.Count > RequiredFingerCount) return GestureRecognitionState.Failed;
		if (distance < ToPixels(MinDistance)) return GestureRecognitionState.Failed;
		float elapsed = gesture.ElapsedTime;
		float velocity = elapsed > 0f ? distance / elapsed : float.PositiveInfinity;
		if (velocity < ToPixels(MinVelocity)) return GestureRecognitionState.Failed;
		FingerGestures.SwipeDirection direction = FingerGestures.GetSwipeDirection(gesture.Move, MaxDeviation);
		if (direction == FingerGestures.SwipeDirection.None) return GestureRecognitionState.Failed;
		gesture.Velocity = velocity / ToPixels(1f);
		gesture.Direction = direction;
		return GestureRecognitionState.Recognized;
	}
}

// Two fingers moving apart or together (their moves at most MinDOT alike): Started once the gap changed MinDistance,
// Updated on each change, Ended when a finger lifts. The host's one pointer never makes one.
public class PinchRecognizer : GestureRecognizerTS<PinchGesture>
{
	public float MinDOT = -0.7f;
	public float MinDistance = 0.25f;

	public PinchRecognizer()
	{
		RequiredFingerCount = 2;
	}

	internal override string DefaultEventMessageName { get { return "OnPinch"; } }

	internal override bool CanBegin(PinchGesture gesture, List<FingerGestures.Finger> touches)
	{
		FingerGestures.Finger a = touches[0], b = touches[1];
		if (a.MoveFromStart.sqrMagnitude <= 0f || b.MoveFromStart.sqrMagnitude <= 0f) return false;
		if (Vector2.Dot(a.MoveFromStart.normalized, b.MoveFromStart.normalized) > MinDOT) return false;
		float startGap = (a.StartPosition - b.StartPosition).magnitude, gap = (a.Position - b.Position).magnitude;
		return Mathf.Abs(gap - startGap) >= ToPixels(MinDistance);
	}

	internal override void OnBegin(PinchGesture gesture, List<FingerGestures.Finger> touches)
	{
		FingerGestures.Finger a = touches[0], b = touches[1];
		gesture.StartPosition = FingerGestures.AverageStartPosition(touches);
		gesture.Position = FingerGestures.AveragePosition(touches);
		gesture.Gap = (a.Position - b.Position).magnitude;
		gesture.Delta = gesture.Gap - (a.StartPosition - b.StartPosition).magnitude;
	}

	internal override GestureRecognitionState OnRecognize(PinchGesture gesture, List<FingerGestures.Finger> touches)
	{
		bool held = touches.Count == RequiredFingerCount && gesture.fingers.TrueForAll(f => f.IsDown);
		float gap = (gesture.fingers[0].Position - gesture.fingers[1].Position).magnitude;
		gesture.Delta = gap - gesture.Gap;
		gesture.Gap = gap;
		gesture.Position = FingerGestures.AveragePosition(gesture.fingers);
		if (!held) return touches.Count < RequiredFingerCount ? GestureRecognitionState.Recognized : GestureRecognitionState.Failed;
		if (gesture.Delta != 0f) RaiseEvent(gesture);
		return GestureRecognitionState.InProgress;
	}
}
