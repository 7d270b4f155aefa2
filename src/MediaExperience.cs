/*
 * Shared base for audio and video experiences: it holds the media URL, target region and start,
 * touch and end options, and takes its MediaPlayer from the object a factory built. Player events
 * come back through the registration methods. Playing points Redirect at the touch target.
 * Reaching the end points it at the end target and, for the Redirect end option, calls the
 * handler's redirect. DoActivate plays on AutoPlay, so a player must have been found in
 * DoHandleExperienceCreated by then.
 */
using System;


using UnityEngine;

public abstract class MediaExperience : AExperience
{
	public string videoURL;
	public string audioURL;
	public Vector4 region;

	public StartOptions startOptions;
	public TouchOptions touchOptions;
	public EndOptions endOptions;

    // MediaPlayer created in associated Factory
	private MediaPlayer player;

	public struct StartOptions
	{
		public enum Option
		{
			Paused,
			AutoPlay,
		}

		public Option option;
		public string keyframeURL;
		public float fadeInSeconds;

		public StartOptions(Option option, string keyframeURL, float fadeInSeconds)
		{
			this.option = option;
			this.keyframeURL = keyframeURL;
			this.fadeInSeconds = fadeInSeconds;
		}
	}

	public struct TouchOptions
	{
		public enum Option
		{
			None,
			Redirect,
			PlayPause
		}

		public Option option;
		public string redirect;
		public bool closeButton;

		public TouchOptions(Option option, string redirect, bool closeButton)
		{
			this.option = option;
			this.redirect = redirect;
			this.closeButton = closeButton;
		}
	}

	public struct EndOptions
	{
		public enum Option
		{
			Redirect,
			Menu,
			Replay,
			None
		}

		/// <summary>
		/// Powers of two so entries combine, e.g. Exit | Redirect is 5.
		/// </summary>
		[Flags]
		public enum MenuOptions
		{
			Exit = 1,
			Replay = 2,
			Redirect = 4
		}

		public Option option;
		public MenuOptions menuOptions;
		public string redirect;
		public float fadeOutSeconds;

		public EndOptions(Option option, MenuOptions menuOptions, string redirect, float fadeOutSeconds)
		{
			this.option = option;
			this.menuOptions = menuOptions;
			this.redirect = redirect;
			this.fadeOutSeconds = fadeOutSeconds;
		}
	}

	/// <summary>
	/// Starts true, so before any end event Redirect returns the touch redirect.
	/// </summary>
	private bool doTouchRedirect = true;

	public MediaExperience()
	{
	}

	public MediaExperience(string mediaURL, Vector4 region, StartOptions startOptions, TouchOptions touchOptions, EndOptions endOptions)
	{
		// One URL fills both fields; each subclass reads the one it uses.
		this.videoURL = mediaURL;
		this.audioURL = mediaURL;
		this.region = region;
		this.startOptions = startOptions;
		this.touchOptions = touchOptions;
		this.endOptions = endOptions;
	}

	public override string Redirect 
	{
		get { return doTouchRedirect ? this.touchOptions.redirect : this.endOptions.redirect; }
	}

	public override string[] Downloads
	{
		get { return String.IsNullOrEmpty(this.startOptions.keyframeURL) ? new string[0] : new string[] {this.startOptions.keyframeURL}; }
	}

	/// <summary>
	/// The caller supplies the subscribe method, so the private handlers are registered without
	/// being exposed.
	/// </summary>
	public void RegisterForPlayEvent(Action<Action> registerMethod)
	{
		registerMethod(this.OnPlay);
	}

	public void RegisterForReachedEndEvent(Action<Action<MediaPlayer>> registerMethod)
	{
		registerMethod(this.OnReachedEnd);
	}

	protected override void DoActivate()
	{
		base.DoActivate();

		// Only AutoPlay starts playback on activation; Paused waits.
		if(this.startOptions.option == StartOptions.Option.AutoPlay)
		{
			this.player.Play(false);
		}
	}

	protected override void DoHandleExperienceCreated(GameObject gameObject)
	{
		if(gameObject != null)
		{
			this.player = gameObject.GetComponent<MediaPlayer>();
		}
		else
		{
			// A null object is only logged, and the player field is not assigned.
			Utilities.Log.Error(string.Format("MediaExperience: DoHandleExperienceCreated: GameObject parameter passed was null on MediaExperience \"{0}\".", this.name));
		}
    }

	private void OnPlay()
	{
		this.doTouchRedirect = true;
	}

	private void OnReachedEnd(MediaPlayer mediaPlayer)
	{
		this.doTouchRedirect = false; 

		// Only the Redirect end option acts here; Menu, Replay and None do nothing in this method.
		switch(this.endOptions.option)
		{
            case EndOptions.Option.Redirect:
			    this.Handler.Redirect();
		        break;
		}
	}
}
