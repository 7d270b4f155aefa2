/*
 * Reports the life of an experience under ExperienceAnalytics. Started and Ended share the
 * EventTimer, keyed by the experience's hashKey, so Ended can report how long it ran.
 * Instantiation and custom events are enqueued at once, without the timer. Every event starts from
 * the same block of experience and target fields.
 */
using System.Collections.Generic;

public class ExperienceAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsExperience
{
	/// <summary>
	/// Timer given by the caller; other reporters may hold the same one.
	/// </summary>
	AnalyticsWrapperInternal.EventTimer eventTimer;

	public ExperienceAnalyticsReporter( System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush, AnalyticsWrapperInternal.EventTimer eventTimer ) : base( enqueueEvent, forceFlush )
	{
		this.eventTimer = eventTimer;
	}

	public void LogExperienceInstantiationFinished( AnalyticsDefaultExperienceParameters defaultExperienceParameters, string bundleName, float duration )
	{
		var parameters = GenerateDefaultExperienceEventData( defaultExperienceParameters );
		parameters.Add( AnalyticsKeys.Experience.Parameters.BUNDLE_NAME, bundleName );
		// The duration is sent as a string with four decimals in the current culture, e.g. 1.23456
		// becomes "1.2346", unlike the rounded integer sent on Ended.
		parameters.Add( AnalyticsKeys.Experience.Parameters.DURATION, string.Format("{0:F4}", duration) );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Experience.Log.INSTANTIATION, parameters, AnalyticInterface.ExperienceAnalytics ) );
	}

	public void LogExperienceStarted( AnalyticsDefaultExperienceParameters defaultExperienceParameters, int initiatingChapter )
	{
		// Starts timing under hashKey; LogExperienceEnded stops the timer under the same key.
		eventTimer.StartEvent( defaultExperienceParameters.hashKey );

		var parameters = GenerateDefaultExperienceEventData( defaultExperienceParameters );
		// The chapter arrives zero-based and is sent one-based as a string: 0 becomes "1".
		parameters.Add( AnalyticsKeys.Experience.Parameters.INITIATING_CHAPTER, (initiatingChapter + 1).ToString() );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Experience.Log.STARTED, parameters, AnalyticInterface.ExperienceAnalytics ) );
	}

	public void LogExperienceEnded( AnalyticsDefaultExperienceParameters defaultExperienceParameters, int destinationChapter, string reasonEnded )
	{
		// If StopEvent returns no value for this key, such as when no start was logged, nothing is
		// enqueued.
		var durationNullable = eventTimer.StopEvent( defaultExperienceParameters.hashKey );
		if (!durationNullable.HasValue)
		{
			return;
		}

		var parameters = GenerateDefaultExperienceEventData( defaultExperienceParameters );
		// One-based like the initiating chapter, but sent as an int rather than a string.
		parameters.Add( AnalyticsKeys.Experience.Parameters.DESTINATION_CHAPTER, destinationChapter + 1 );
    parameters.Add( AnalyticsKeys.Experience.Parameters.REASON_ENDED, reasonEnded );
    // The elapsed time is rounded to whole seconds: 12.6 becomes 13, and anything between 0 and 1
    // becomes 1.
    parameters.Add( AnalyticsKeys.Experience.Parameters.DURATION, FloatDurationToInt(durationNullable.Value) );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Experience.Log.ENDED, parameters, AnalyticInterface.ExperienceAnalytics ) );
	}

	public void LogExperienceCustomEvent( string eventName, AnalyticsDefaultExperienceParameters defaultExperienceParameters, Dictionary<string, object> customParameters )
	{
		var parameters = GenerateDefaultExperienceEventData( defaultExperienceParameters );

		// The caller's event name is used as given, and the custom parameters are added through
		// AddData after the default fields.
		var customEvent = new AnalyticEvent( eventName, parameters, AnalyticInterface.ExperienceAnalytics );
		customEvent.AddData( customParameters );

		enqueueEvent( customEvent );
	}

	/// <summary>
	/// Adds ten experience and target fields to the core set; the target count goes under the
	/// Target acquisition-counter key.
	/// </summary>
	Dictionary<string, object> GenerateDefaultExperienceEventData( AnalyticsDefaultExperienceParameters defaultExperienceParameters )
	{
    var defaultEventData = GenerateDefaultEventData();
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.COUNTER, defaultExperienceParameters.experienceCount );
		defaultEventData.Add( AnalyticsKeys.Experience.Parameters.ID, defaultExperienceParameters.experienceId );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.TYPE, defaultExperienceParameters.experienceType );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.NAME, defaultExperienceParameters.experienceName );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.SHARE_TITLE, defaultExperienceParameters.shareTitle );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.URL, defaultExperienceParameters.experienceUrl );
    defaultEventData.Add( AnalyticsKeys.Target.Parameters.ACQUISITION_COUNTER, defaultExperienceParameters.targetCount );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.TARGET_ID, defaultExperienceParameters.targetId );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.PROJECT_ID, defaultExperienceParameters.projectId );
    defaultEventData.Add( AnalyticsKeys.Experience.Parameters.CONTENT_ID, defaultExperienceParameters.contentId );

		return defaultEventData;
	}
}
