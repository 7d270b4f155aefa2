/*
 * Describes an audio experience whose downloads are the audio file plus an optional keyframe
 * image. Create passes its URL and media options to AudioExperienceFactory, or reports null when
 * there is no audio URL.
 */
using System;


using UnityEngine;

public class AudioExperience : MediaExperience
{
	/// <summary>
	/// Defaults to float.MaxValue unless set, and is passed unchanged through the factory to the
	/// player.
	/// </summary>
	public float audioLengthInSeconds = float.MaxValue;

	public AudioExperience()
	{
	}

	public AudioExperience(string audioURL, Vector4 region, StartOptions startOptions, TouchOptions touchOptions, EndOptions endOptions) : base(audioURL, region, startOptions, touchOptions, endOptions)
	{
	}

	public AudioExperience(AudioExperienceFactory data)
	{
	}

	public override string[] Downloads 
	{
		// An empty keyframe URL gives [audio]; otherwise the result is [audio, keyframe].
		get { return String.IsNullOrEmpty(this.startOptions.keyframeURL) ? new string[] { this.audioURL } : new string[] { this.audioURL, this.startOptions.keyframeURL }; }
	}

	protected override void Create()
	{
		if(!string.IsNullOrEmpty(this.audioURL))
		{
			AudioExperienceFactory.CreateExperience(this.targetGameObject.transform, this.TargetSize, this.audioURL, this.region, this.startOptions, this.touchOptions, this.endOptions, this.audioLengthInSeconds, this.HandleExperienceCreated);
		}
		else
		{
			this.HandleExperienceCreated(null);
		}
	}
}
