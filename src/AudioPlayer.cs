/*
 * Drives audio playback through coroutines. WaitForMediaToLoad initializes the cached media, polls
 * each frame until it is loaded and then plays. UpdateMedia runs a short muted warm-up, resets
 * position and volume, then loops once per frame while the state is PLAYING, lowering volume
 * linearly near the end. The state at loop exit decides the analytics report and whether the pause
 * or reached-end event fires. SetExperienceHandler supplies the analytics interface and default
 * parameters that LogAnalyticReport uses.
 */
using System.Collections;
using System.Diagnostics;
using Utilities;
using Debug=UnityEngine.Debug;
using Object = UnityEngine.Object;

using UnityEngine;

public class AudioPlayer : MediaPlayer
{
	private IAnalyticsAudio analytics;

    private Stopwatch stopWatch = new Stopwatch();

	private AnalyticsDefaultAudioParameters defaultParams;

    public override void SetExperienceHandler(object obj)
    {
        base.SetExperienceHandler(obj);
        analytics = this.handler.analyticsAudio;
        this.defaultParams = handler.GenerateDefaultAudioParameters();
    }

	public void SetAudioLengthInSeconds(float audioLengthInSeconds)
	{
	}

	protected override IEnumerator WaitForMediaToLoad(object[] args)
	{
		if(cachedMedia != null)
		{
			// The args are positional: index 0 is full screen and index 1 is reset.
			var fullScreen = (bool)args[0];
			var reset = (bool)args[1];

			if(!cachedMedia.initialized)
			{
				cachedMedia.Init();
			}

			// Ends when the media reports loaded or FinishInit returns true, yielding a frame
			// between checks.
			while(!cachedMedia.loaded && !cachedMedia.FinishInit())
			{
				yield return new WaitForEndOfFrame();
			}

			// An error state disables this component instead of playing.
			if(cachedMedia.state == AVideoPlayerHelper.MediaState.ERROR)
			{
                ErrorSystem.RaiseSoftError(new System.Exception("Audio Player: Wait For Media To Load: Error"));
				this.enabled = false;
			}
			else
			{
                this.Play(fullScreen, reset);
			}		
		}
	}

	protected override IEnumerator UpdateMedia()
	{	
		if(cachedMedia != null)
		{
			sendAnalytics = true;
			mediaPoll = true;

			cachedMedia.volume = 0;

			//do the update cycle a number of frames to let the system become stable
			int frameIt = 0;
			// Three muted warm-up frames; the loop stops early if mediaPoll is cleared.
			while(frameIt < 3)
			{
				doMedia = true;
				if(!mediaPoll)
				{
					break;
				}
				yield return new WaitForEndOfFrame();
				frameIt++;
			}
			doMedia = false;

			mediaPoll = true;
			cachedMedia.position = 0; //In Android, when the media starts playing it jumps to the end briefly so lets make sure it is reset in the beginning
			cachedMedia.volume = 1;

			OnPlayEvent();

			//Do the actual update of the media
			float length = Length;
			// E.g. length 10 and fade 2: the fade starts after 8 seconds, and at 9 seconds volume
			// is (10 - 9) / 2 = 0.5; Clamp01 keeps it within 0 to 1.
			float timeToBeginFade = length - fadeOutSeconds;
			bool needToStartFadeOut = fadeOutSeconds > 0;
			AVideoPlayerHelper.MediaState prevState = GetState();
			while(this.enabled)
			{
				doMedia = true;

				AVideoPlayerHelper.MediaState state = GetState();

				if(needToStartFadeOut)
				{
					float currTime = cachedMedia.position;
					if(currTime > timeToBeginFade)
					{
						cachedMedia.volume = Mathf.Clamp01((length - currTime) / fadeOutSeconds);
					}
				}

				// Any state other than PLAYING ends the loop; only ERROR also disables the
				// component and stops the stopwatch.
				if(state == AVideoPlayerHelper.MediaState.PLAYING)
				{
					prevState = state;
					yield return new UnityEngine.WaitForEndOfFrame();
				}
				else
				{
					if(state == AVideoPlayerHelper.MediaState.ERROR)
					{
                        ErrorSystem.RaiseSoftError(new System.Exception(string.Format("Audio Player: Update Media: Error attempting update, (state was \"{0}\" now \"{1}\" ", prevState, state)));
                        this.enabled = false;
                        this.stopWatch.Stop();
					}

					break;
				}
			}

			AVideoPlayerHelper.MediaState endState = GetState();

			doMedia = false;

			if(sendAnalytics)
			{
				switch(endState)
				{
				case AVideoPlayerHelper.MediaState.REACHED_END:
					this.SendAnalyticReport(MediaPlayer.StoppedReason.ReachedEnd, endState);
					break;
				case AVideoPlayerHelper.MediaState.PAUSED:
					//no, we don't need to send an analytics report when the user pauses
					break;
				case AVideoPlayerHelper.MediaState.ERROR:
					this.SendAnalyticReport(MediaPlayer.StoppedReason.Error, endState);
					break;
				// States other than reached-end, paused and error are logged as unexpected, and no
				// report is sent.
				default:
					Log.Error(string.Format("Audio Player: Update Media: Unexpected end state of audio \"{0}\"", endState.ToString()));
				    break;
				}

			}

			// Reached-end resets the stopwatch and raises its event, paused raises the pause
			// event, and other end states raise nothing.
			if(endState != AVideoPlayerHelper.MediaState.PAUSED)
			{
				if(endState == AVideoPlayerHelper.MediaState.REACHED_END)
				{
					this.stopWatch.Reset();
					this.OnReachedEndEvent();
				}
			}
			else
			{
				this.OnPauseEvent();
			}
		}
	}

	protected override void LogAnalyticReport(string haltReason, int pauseCnt,
	                                int targetLostCnt, float percent, float length)
	{
		// Without an analytics interface from SetExperienceHandler, nothing is logged.
		if(this.analytics != null)
		{
			this.analytics.LogAudioPlayed(this.defaultParams, haltReason, pauseCnt, targetLostCnt, percent, length);
		}
	}
}
