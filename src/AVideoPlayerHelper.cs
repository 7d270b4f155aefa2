using UnityEngine;

/// <summary>
/// Base for per-platform video players. Only Load has shared code here; each platform supplies the
/// rest.
/// </summary>
public abstract class AVideoPlayerHelper
{
	/// <summary>
	/// Valid media states reported by GetStatus()
	/// </summary>
	public enum MediaState
	{
		/// <summary>
		/// The stub player reports this state for every status query.
		/// </summary>
		REACHED_END,
		PAUSED,
		STOPPED,
		PLAYING,
		READY,
		NOT_READY,
		ERROR,
		PLAYING_FULLSCREEN
	};

	/// <summary>
	/// The requested playback target, passed unchanged to LoadPlatform.
	/// </summary>
	public enum MediaType
	{
		ON_TEXTURE,
		FULLSCREEN,
		ON_TEXTURE_FULLSCREEN
	};

	/// <summary>
	/// Filename of the current media source (if one is set). The value is an empty string if no source is set.
	/// </summary>
	protected string mFilename;
    /// <summary>
    /// Set by subclasses; this class never reads or writes it.
    /// </summary>
    protected string mFullScreenFilename;


    /// <summary>
    /// Set the filename and load the media source. Return true, if the media
    /// source can be loaded, otherwise false.
    /// </summary>
    public bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
	{
		// The filename is recorded before the platform load, so it stays set even when
		// LoadPlatform returns false.
		SetFilename(filename);
		return LoadPlatform(filename, requestedType, playOnTextureImmediately, seekPosition);
	}

	/// <summary>
	/// The platform part of Load, which receives the same arguments unchanged.
	/// </summary>
	abstract protected bool LoadPlatform(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition);

	/// <summary>
	/// Set the filename of a media asset.
	/// </summary>
	public abstract void SetFilename(string filename);

	/// <summary>
	/// Initialise the abstract video player
	/// </summary>
	public abstract bool Init();

	/// <summary>
	/// Deinitialise the abstract video player
	/// </summary>
	public abstract bool Deinit();

    /// <summary>
    /// unload the current video, so one can be played later.
    /// </summary>
    public abstract bool Unload();

    /// <summary>
    /// Return true if video playback on a texture is possible for the media currently loaded.
    /// </summary>
    public abstract bool IsPlayableOnTexture();

    /// <summary>
    /// Return true if full screen playback is possible for the media currently loaded.
    /// </summary>
    public abstract bool IsPlayableFullscreen();

	/// <summary>
	/// Set the texture identifier to use as target when playing on texture.
	/// </summary>
	public abstract bool SetVideoTextureID(int textureID);

    /// <summary>
    /// Returns the current player status
    /// </summary>
    public abstract MediaState GetStatus();

    /// <summary>
    /// Return the width and height of the video being played on texture.
    /// </summary>
    public abstract int GetVideoWidth();
	public abstract int GetVideoHeight();

    /// <summary>
    /// returns the length of the file.
    /// </summary>
    public abstract float GetLength();

    /// <summary>
    /// Start playback of a loaded video, either on the player texture or full screen, at seekPosition.
    /// </summary>
    public abstract bool Play(bool fullScreen, float seekPosition);

    /// <summary>
    /// Pause playback of a loaded video.
    /// </summary>
    public abstract bool Pause();

    /// <summary>
    /// Stop playback of a loaded video.
    /// </summary>
    public abstract bool Stop();

    /// <summary>
    /// called once for every frame. the function will update video data and return the new status.
    /// </summary>
    public abstract MediaState UpdateVideoData();

	/// <summary>
	/// jump to the new position in the video.
	/// </summary>
	public abstract bool SeekTo(float position);

    /// <summary>
    /// returns the current position in the video.
    /// </summary>
    public abstract float GetCurrentPosition();

    /// <summary>
    /// set the volume for the audio in the player, between 0 (off) and 1 (full volume). Returns true if the volume could be set.
    /// </summary>
    public abstract bool SetVolume(float value);

    /// <summary>
    /// Return the amount of video buffered.
    /// </summary>
    public abstract int GetCurrentBufferingPercentage();

    /// <summary>
    /// Called when the application is being paused
    /// </summary>
    public abstract void OnPause();
}
