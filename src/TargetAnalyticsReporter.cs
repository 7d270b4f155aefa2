/*
 * Reports target tracking under TargetAnalytics. The shared EventTimer times each target from
 * Acquired to Lost by hashKey, and chapter changes by a single fixed key. Lost also forces a
 * flush. Every event starts from the core fields plus the target count and the target, project and
 * content IDs.
 */
using System.Collections.Generic;

public class TargetAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsTarget
{
	AnalyticsWrapperInternal.EventTimer eventTimer;

	public TargetAnalyticsReporter( System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush, AnalyticsWrapperInternal.EventTimer eventTimer ) : base( enqueueEvent, forceFlush )
	{
		this.eventTimer = eventTimer;
	}

	public void LogTargetAcquired( AnalyticsDefaultTargetParameters defaultTargetParameters )
	{
		// Starts timing under hashKey; LogTargetLost stops it with the same key.
		eventTimer.StartEvent( defaultTargetParameters.hashKey );

		var parameters = GenerateDefaultTargetEventData( defaultTargetParameters );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Target.Log.ACQUIRED, parameters, AnalyticInterface.TargetAnalytics ) );
	}

	public void LogTargetLost( AnalyticsDefaultTargetParameters defaultTargetParameters )
	{
		// If no duration comes back for this key, the method returns before enqueueing, so no
		// flush happens either.
		var durationNullable = eventTimer.StopEvent( defaultTargetParameters.hashKey );
		if (!durationNullable.HasValue)
		{
			return;
		}

		var parameters = GenerateDefaultTargetEventData( defaultTargetParameters );
		parameters.Add( AnalyticsKeys.Target.Parameters.DURATION, FloatDurationToInt(durationNullable.Value) );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Target.Log.LOST, parameters, AnalyticInterface.TargetAnalytics ) );
		// This is the last event that we expect for the current instance, flush analytics
		forceFlush();
	}

	public void LogTargetChapterChange( AnalyticsDefaultTargetParameters defaultTargetParameters, int originChapter, int destinationChapter )
	{
		// One fixed key serves every target. Stopping and then restarting it measures the time
		// since the previous chapter change, and the first change has no duration.
		var durationNullable = eventTimer.StopEvent( "new_chapter" );
		eventTimer.StartEvent( "new_chapter" );

		var parameters = GenerateDefaultTargetEventData( defaultTargetParameters );
		// Chapters are sent as given, not shifted by one as in the experience reporter.
		parameters.Add( "origin_chapter", originChapter );
		parameters.Add( "destination_chapter", destinationChapter );

		if (durationNullable.HasValue)
		{
			parameters.Add( AnalyticsKeys.Target.Parameters.DURATION, FloatDurationToInt(durationNullable.Value) );
		}

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Target.Log.NEW_CHAPTER, parameters, AnalyticInterface.TargetAnalytics ) );
	}

	/// <summary>
	/// No event name key is added, because GenerateDefaultEventData gets none.
	/// </summary>
	Dictionary<string, object> GenerateDefaultTargetEventData( AnalyticsDefaultTargetParameters defaultTargetParameters )
	{
		var defaultEventData = GenerateDefaultEventData();
		defaultEventData.Add( AnalyticsKeys.Target.Parameters.ACQUISITION_COUNTER, defaultTargetParameters.targetCount );
		defaultEventData.Add( AnalyticsKeys.Target.Parameters.ID, defaultTargetParameters.targetId );
		defaultEventData.Add( AnalyticsKeys.Target.Parameters.PROJECT_ID, defaultTargetParameters.projectId );
    defaultEventData.Add( AnalyticsKeys.Target.Parameters.CONTENT_ID, defaultTargetParameters.contentId );

		return defaultEventData;
	}
}
