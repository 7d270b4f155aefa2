/*
 * Reports audio playback as a single PLAYED event under AudioAnalytics. It combines the core
 * fields, the experience ID and the autoplay flag with playback statistics supplied by the caller.
 */
using System.Collections.Generic;

public class AudioAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsAudio
{
	public AudioAnalyticsReporter( System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush ) : base( enqueueEvent, forceFlush ) { }

	public void LogAudioPlayed( AnalyticsDefaultAudioParameters defaultAudioParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration )
	{
		var parameters = GenerateDefaultAudioEventData( defaultAudioParameters );
    parameters.Add( AnalyticsKeys.Audio.Parameters.REASON_STOPPED, reasonStopped );
    parameters.Add( AnalyticsKeys.Audio.Parameters.PAUSE_COUNT, pauseCount );
    parameters.Add( AnalyticsKeys.Audio.Parameters.TARGET_LOSS_COUNT, targetLossCount );
    parameters.Add( AnalyticsKeys.Audio.Parameters.PERCENT_PLAYED, percentPlayed );
    // The duration is rounded to whole seconds through FloatDurationToInt, so 0.4 is sent as 1 and
    // 7.6 as 8.
    parameters.Add( AnalyticsKeys.Audio.Parameters.DURATION, FloatDurationToInt(duration) );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Audio.Log.PLAYED, parameters, AnalyticInterface.AudioAnalytics ) );
	}

	/// <summary>
	/// eventName is forwarded to the base builder; LogAudioPlayed passes none, so the event name
	/// key is not added.
	/// </summary>
	Dictionary<string, object> GenerateDefaultAudioEventData( AnalyticsDefaultAudioParameters defaultAudioParameters, string eventName = null )
	{
		var defaultEventData = GenerateDefaultEventData( eventName );
		defaultEventData.Add( AnalyticsKeys.Experience.Parameters.ID, defaultAudioParameters.experienceId );
    defaultEventData.Add( AnalyticsKeys.Audio.Parameters.AUTO_PLAY, defaultAudioParameters.autoPlay );

		return defaultEventData;
	}
}
