/// <summary>
/// Playback direction, where Stopped is a third state beside Forward and Reverse.
/// </summary>
public enum PlayDirection
{
	Forward = 0,
	Reverse = 1,
	Stopped = 2,
}
