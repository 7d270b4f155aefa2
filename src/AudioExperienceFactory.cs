/*
 * Builds an audio player object for a region of the target. CreateExperience turns the normalized
 * region into a size and position. The constructor then creates the player at once, and the
 * player's load callback DoneLoading, from the base class, completes creation.
 */
using System;


using Object = UnityEngine.Object;
using UnityEngine;

public class AudioExperienceFactory : MediaExperienceFactory
{
	protected AudioExperienceFactory(Transform parent, Vector3 positionOverride, Vector2 targetSize, string mediaURL, Vector4 region, Vector3 size, MediaExperience.StartOptions startOptions, MediaExperience.TouchOptions touchOption, MediaExperience.EndOptions endOptions, float audioLengthInSeconds, Action<GameObject> callback) : base(parent, positionOverride, targetSize, mediaURL, region, size, startOptions, touchOption, endOptions, callback)
	{
		this.CreateAudioPlayer(audioLengthInSeconds);
	}
	
	public static void CreateExperience(Transform parent, Vector2 targetSize, string audioURL, UnityEngine.Vector4 region, MediaExperience.StartOptions startOptions, MediaExperience.TouchOptions touchOption, MediaExperience.EndOptions endOptions, float audioLengthInSeconds, Action<GameObject> callback) 
	{
		// Region z and w scale the target size; e.g. region (0, 0, 0.5, 0.25) on a 2 by 4 target
		// gives size (1, 1, 0).
		Vector3 size = new Vector3(region.z * targetSize.x, region.w * targetSize.y, 0);
		new AudioExperienceFactory(parent, GeneratePositionFromRegion(targetSize, region, parent.lossyScale), targetSize, audioURL, region, size, startOptions, touchOption, endOptions, audioLengthInSeconds, callback);
	}

	private void CreateAudioPlayer(float audioLengthInSeconds)
	{
		string localPath = IOManager.GetLocalPath(this.mediaURL);
		// Removes the cache downloads prefix so the GameObject name shows only the relative path.
		string nameToDisplay = localPath.Replace(Utilities.DeviceData.ApplicationCachePath + "/downloads/", string.Empty);

		GameObject go = this.CreateMediaPlayerGameObject(string.Format("Audio Player \"{0}\"", nameToDisplay));
		AudioPlayer player = go.AddComponent<AudioPlayer>();
        // Autoplay is true only for StartOptions.Option.AutoPlay; fade-in comes from the start
        // options and fade-out from the end options.
        player.Init(localPath, this.startOptions.option == MediaExperience.StartOptions.Option.AutoPlay, this.startOptions.fadeInSeconds, this.endOptions.fadeOutSeconds, DoneLoading);
	    player.SetAudioLengthInSeconds(audioLengthInSeconds);
	}
}
