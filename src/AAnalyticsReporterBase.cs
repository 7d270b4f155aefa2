/*
 * Base class for analytics reporters. It keeps the single-event enqueue and flush delegates passed
 * to a subclass constructor, and it rounds float durations to whole seconds. It also builds the
 * shared dictionary of core fields that each subclass extends before enqueueing an AnalyticEvent.
 * RegisterEnqueueMethods replaces only the single-event delegate; the batch and flush arguments
 * are not stored.
 */
using System.Collections.Generic;

public abstract class AAnalyticsReporterBase : IAnalyticsReporter
{
	protected System.Action<AnalyticEvent> enqueueEvent;
	protected System.Action forceFlush;

	protected AAnalyticsReporterBase( System.Action<AnalyticEvent> enqueueEvent, System.Action forceFlush )
	{
		this.enqueueEvent = enqueueEvent;
		this.forceFlush = forceFlush;
	}

	public void RegisterEnqueueMethods( System.Action<AnalyticEvent> enqueueEvent, System.Action<AnalyticEvent[]> enqueueEvents, System.Action forceFlush )
	{
		this.enqueueEvent = enqueueEvent;
	}

	/// <summary>
	/// Positive durations under one second are raised to 1, then 0.5 is added and the result
	/// truncated: 0.3 gives 1, 2.4 gives 2, 2.5 gives 3, and 0 stays 0.
	/// </summary>
	protected int FloatDurationToInt( float duration )
	{
		// We need a minimum duration of one second for the analytics pipeline
		if (duration < 1.0 && duration > 0)
		{
			duration = 1;
		}

		return (int)(duration + 0.5F);
	}

	/// <summary>
	/// Builds a new dictionary on every call, so each value is read at call time. System.Uri throws
	/// if BaseRequestURL is not a valid absolute URI, and only its host is sent as the environment.
	/// </summary>
	protected Dictionary<string, object> GenerateDefaultEventData( string eventName = null )
	{
		var identity = ConfigurationManager.CurrentIdentity;
		var request = new System.Uri(identity.BaseRequestURL);

	  // The UTC time is written with two fractional-second digits in the invariant culture. The
	  // time zone name is the daylight or standard name, depending on whether daylight saving
	  // applies at the current local time.
	  Dictionary<string, object> timestamp = new Dictionary<string, object>()
	  {
			{ AnalyticsKeys.Core.EVENT_TIME, System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ff", System.Globalization.CultureInfo.InvariantCulture) },
			{ AnalyticsKeys.Core.TIME_ZONE, System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(System.DateTime.Now) ? System.TimeZone.CurrentTimeZone.DaylightName : System.TimeZone.CurrentTimeZone.StandardName },
			{ AnalyticsKeys.Core.ENVIRONMENT, request.Host },

			{ AnalyticsKeys.Core.GALDARIX_APP_ID, identity.AppID },
	    { AnalyticsKeys.Core.GALDARIX_APP_BRAND, identity.AppBrand },
			{ AnalyticsKeys.Core.GALDARIX_CORE_VERSION, App.Main.Configuration.CoreIdentity.CORE_VERSION.ToString() },
	    { AnalyticsKeys.Core.GALDARIX_APP_VERSION, identity.AppVersion },
	    { AnalyticsKeys.Core.ANALYTICS_VERSION, App.Main.Configuration.CoreIdentity.ANALYTICS_VERSION.ToString() },

			{ AnalyticsKeys.Core.DISTINCT_ID, Utilities.UniqueIDs.VendorID },
	    { AnalyticsKeys.Core.SESSION_COUNTER, ApplicationManager.Session.Count },
	    { AnalyticsKeys.Core.SESSION_ID, ApplicationManager.Session.SessionId },

			{ AnalyticsKeys.Core.DEVICE_TYPE, App.Main.Configuration.CoreIdentity.DeviceType },
	    { AnalyticsKeys.Core.DEVICE_OS_VERSION, App.Main.Configuration.CoreIdentity.OSVersion },
	  };

    // Optional on purpose
		if (!string.IsNullOrEmpty( eventName ))
		{
	    // The event name key is present only when a non-empty name is passed; the reporters in
	    // this document call without one.
	    timestamp.Add( AnalyticsKeys.EVENT_NAME, eventName );
		}

		return timestamp;
	}
}
