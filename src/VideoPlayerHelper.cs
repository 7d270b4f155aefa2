using UnityEngine;

/// <summary>
/// Platform independent controller for media playback, backed by the Android implementation.
/// </summary>

public class VideoPlayerHelper : VideoPlayerHelper_Android
{
	/// <summary>
	/// Every build uses the Android implementation; changing the base class switches platforms.
	/// </summary>
	public VideoPlayerHelper () { }
}
