// Stand-in for FingerGestures: the library class (its Finger type and swipe directions), distance units, and the finger tracking that turns the player's touches into fingers.
using System.Collections.Generic;
using UnityEngine;

public enum DistanceUnit { Pixels, Inches, Centimeters }

// Not static, so that a class of the app may derive from it to reach the nested types under its own name.
public class FingerGestures
{
	protected FingerGestures() { }

	[System.Flags]
	public enum SwipeDirection
	{
		None = 0,
		Right = 1,
		Left = 2,
		Up = 4,
		Down = 8,
		UpperLeftDiagonal = 16,
		UpperRightDiagonal = 32,
		LowerRightDiagonal = 64,
		LowerLeftDiagonal = 128,
		Horizontal = Right | Left,
		Vertical = Up | Down,
		Cross = Horizontal | Vertical,
		UpperDiagonals = UpperLeftDiagonal | UpperRightDiagonal,
		LowerDiagonals = LowerLeftDiagonal | LowerRightDiagonal,
		Diagonals = UpperDiagonals | LowerDiagonals,
		All = Cross | Diagonals,
	}

	public class Finger
	{
		internal Finger(int index) { Index = index; }

		public int Index { get; private set; }

		internal bool IsDown;
		internal bool WasDown;
		internal Vector2 Position;
		internal Vector2 PreviousPosition;
		internal Vector2 StartPosition;
		internal Vector2 DeltaPosition;
		internal float StartTime;

		internal bool Pressed { get { return IsDown && !WasDown; } }
		internal bool Released { get { return WasDown && !IsDown; } }
		internal Vector2 MoveFromStart { get { return Position - StartPosition; } }
	}

	internal static float ToPixels(DistanceUnit unit, float distance)
	{
		switch (unit)
		{
			case DistanceUnit.Inches: return distance * Screen.dpi;
			case DistanceUnit.Centimeters: return distance * Screen.dpi / 2.54f;
			default: return distance;
		}
	}

	// The direction of a move on the screen (y up): a main direction when within maxDeviation degrees of it, else a diagonal
	// when within maxDeviation degrees of one, else None.
	internal static SwipeDirection GetSwipeDirection(Vector2 move, float maxDeviation)
	{
		if (move.sqrMagnitude <= 0f) return SwipeDirection.None;
		float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
		SwipeDirection[] main = { SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Left, SwipeDirection.Down };
		SwipeDirection[] diagonal = { SwipeDirection.UpperRightDiagonal, SwipeDirection.UpperLeftDiagonal, SwipeDirection.LowerLeftDiagonal, SwipeDirection.LowerRightDiagonal };
		for (int i = 0; i < 4; i++)
			if (Mathf.Abs(Mathf.DeltaAngle(angle, i * 90f)) <= maxDeviation) return main[i];
		for (int i = 0; i < 4; i++)
			if (Mathf.Abs(Mathf.DeltaAngle(angle, 45f + i * 90f)) <= maxDeviation) return diagonal[i];
		return SwipeDirection.None;
	}

	internal static Vector2 AveragePosition(List<Finger> fingers)
	{
		Vector2 sum = Vector2.zero;
		foreach (Finger f in fingers) sum += f.Position;
		return fingers.Count > 0 ? sum / fingers.Count : sum;
	}

	internal static Vector2 AverageStartPosition(List<Finger> fingers)
	{
		Vector2 sum = Vector2.zero;
		foreach (Finger f in fingers) sum += f.StartPosition;
		return fingers.Count > 0 ? sum / fingers.Count : sum;
	}
}

// The fingers as one component sees them, updated from the engine's touches once a frame. A component that missed frames
// (new, disabled, inactive) starts afresh: a finger already down then counts as held, not as a new press.
internal class FingerTracker
{
	readonly List<FingerGestures.Finger> fingers = new List<FingerGestures.Finger>();
	int frame = -1;

	public List<FingerGestures.Finger> All { get { return fingers; } }

	// The fingers on the screen now, by index.
	public List<FingerGestures.Finger> Touches { get { return fingers.FindAll(f => f.IsDown); } }

	public void Update()
	{
		if (frame == Time.frameCount) return;
		bool fresh = frame < 0 || Time.frameCount != frame + 1;
		frame = Time.frameCount;
		if (fresh) fingers.Clear();
		// Fingers lifted last frame are gone; the others were down and are down now only if a touch still holds them.
		fingers.RemoveAll(f => !f.IsDown);
		foreach (FingerGestures.Finger f in fingers)
		{
			f.WasDown = true;
			f.IsDown = false;
			f.PreviousPosition = f.Position;
			f.DeltaPosition = Vector2.zero;
		}
		foreach (Touch t in Input.simulatedTouches)
		{
			bool ended = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
			FingerGestures.Finger f = fingers.Find(x => x.Index == t.fingerId);
			if (f == null || t.phase == TouchPhase.Began)
			{
				if (f == null)
				{
					f = new FingerGestures.Finger(t.fingerId);
					fingers.Add(f);
				}
				// A new press; when starting afresh, a finger found already down counts as held.
				f.WasDown = fresh && t.phase != TouchPhase.Began && !ended;
				f.StartPosition = t.position;
				f.PreviousPosition = t.position;
				f.StartTime = Time.time;
			}
			f.IsDown = !ended;
			f.Position = t.position;
			f.DeltaPosition = f.Position - f.PreviousPosition;
		}
		fingers.Sort((a, b) => a.Index.CompareTo(b.Index));
	}
}
