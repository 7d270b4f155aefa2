/*
 * Logs an error as one ERROR event under ErrorAnalytics, carrying the core fields plus the error
 * code and name.
 */
using System.Collections.Generic;

public class ErrorAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsError
{
	public ErrorAnalyticsReporter(System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush) : base( enqueueEvent, forceFlush ) { }

	public void LogError( AnalyticsDefaultErrorParameters defaultErrorParameters )
	{
		// Called without an event name, so only the core fields come first.
		Dictionary<string, object> errorBody = GenerateDefaultEventData();
    errorBody.Add( AnalyticsKeys.Error.Parameters.CODE, defaultErrorParameters.errorCode );
    errorBody.Add( AnalyticsKeys.Error.Parameters.NAME, defaultErrorParameters.errorName );

		enqueueEvent( new AnalyticEvent( AnalyticsKeys.Error.Log.ERROR, errorBody, AnalyticInterface.ErrorAnalytics ) );
	}
}
