/*
 * Fulfils the player contract with no playback: it keeps no state, every bool method reports
 * failure, every number is zero, and both status methods return REACHED_END.
 */
using UnityEngine;

public class VideoPlayerHelper_Stub : AVideoPlayerHelper
{
	public VideoPlayerHelper_Stub() {}
	
	/// <summary>
	/// SetFilename stores nothing and this returns false, so the base Load always reports failure
	/// on this player.
	/// </summary>
	protected override bool LoadPlatform(string filename, AVideoPlayerHelper.MediaType requestedType, bool playOnTextureImmediately, float seekPosition) { return false; }
	public override void SetFilename(string filename) {}
	
	public override bool Init() { return false; }
	public override bool Deinit() { return false; }
    public override bool Unload() { return false; }

	public override bool IsPlayableOnTexture() { return false; }
	public override bool IsPlayableFullscreen() { return false; }
	public override bool SetVideoTextureID(int textureID) { return false; }

	/// <summary>
	/// Polling code sees playback as already ended, not as pending or failed.
	/// </summary>
	public override AVideoPlayerHelper.MediaState GetStatus() { return AVideoPlayerHelper.MediaState.REACHED_END; }
	public override int GetVideoWidth() { return 0; }
	public override int GetVideoHeight() { return 0; }
	public override float GetLength() { return 0; }

	public override bool Play(bool fullScreen, float seekPosition) { return false; }
    public override bool Pause() { return false; }
    public override bool Stop() { return false; }
    public override AVideoPlayerHelper.MediaState UpdateVideoData() { return AVideoPlayerHelper.MediaState.REACHED_END; }

	public override bool SeekTo(float position) { return false; }
	public override float GetCurrentPosition() { return 0; }

	public override bool SetVolume(float value) { return false; }

	public override int GetCurrentBufferingPercentage() { return 0; }

    public override void OnPause() {}
}
