/*
 * Reports video playback as a single PLAYED event under VideoAnalytics. It combines the core
 * fields, the experience ID and the autoplay flag with playback statistics supplied by the caller.
 */
using System.Collections.Generic;

public class VideoAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsVideo
{
	public VideoAnalyticsReporter( System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush ) : base( enqueueEvent, forceFlush ) { }

	public void LogVideoPlayed( AnalyticsDefaultVideoParameters defaultVideoParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration )
	{
		var parameters = GenerateDefaultVideoEventData( defaultVideoParameters );
    parameters.Add( AnalyticsKeys.Video.Parameters.REASON_STOPPED, reasonStopped );
    parameters.Add( AnalyticsKeys.Video.Parameters.PAUSE_COUNT, pauseCount );
    parameters.Add( AnalyticsKeys.Video.Parameters.TARGET_LOSS_COUNT, targetLossCount );
    parameters.Add( AnalyticsKeys.Video.Parameters.PERCENT_PLAYED, percentPlayed );
    // The duration is rounded to whole seconds through FloatDurationToInt, so 0.2 is sent as 1 and
    // 3.5 as 4.
    parameters.Add( AnalyticsKeys.Video.Parameters.DURATION, FloatDurationToInt(duration) );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Video.Log.PLAYED, parameters, AnalyticInterface.VideoAnalytics ) );
	}

	/// <summary>
	/// eventName is forwarded to the base builder; LogVideoPlayed passes none, so the event name
	/// key is not added.
	/// </summary>
	Dictionary<string, object> GenerateDefaultVideoEventData( AnalyticsDefaultVideoParameters defaultVideoParameters, string eventName = null )
	{
		var defaultEventData = GenerateDefaultEventData( eventName );
		// The experience ID uses the Experience key, the same one the audio and experience
		// reporters use.
		defaultEventData.Add( AnalyticsKeys.Experience.Parameters.ID, defaultVideoParameters.experienceId );
    defaultEventData.Add( AnalyticsKeys.Video.Parameters.AUTO_PLAY, defaultVideoParameters.autoPlay );

		return defaultEventData;
	}
}
