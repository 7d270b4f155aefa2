// Settings of the behaviour tree nodes. SwipeDirection is the gestures' own enum (inherited from
// FingerGestures), so a node's direction compares with a swipe gesture's direction.
public class NodeEnumTypes : FingerGestures
{
	public enum Axis
	{
		X,
		Y,
		Z,
	}

	// Index into the experience's video list (as VideoPlayerBehaviorImpl.VideoIdentifier).
	public enum VideoIdentifier
	{
		A = 0,
		B = 1,
		C = 2,
		D = 3,
		E = 4,
		F = 5,
	}
}
