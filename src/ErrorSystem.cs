using System;

// Errors raised anywhere in the app. Each is logged; a hard error is also reported to analytics
// once ApplicationManager has built the instance with its AnalyticsReporter. Safe from any thread
// and before an instance exists.
public class ErrorSystem
{
	private static IAnalyticsError analyticsError;

	public ErrorSystem(AnalyticsReporter analyticsReporter)
	{
		analyticsError = analyticsReporter;
	}

	// An error the app can not work around, e.g. content that failed to download. The key is one
	// of GlobalDataKeys.ErrorKeys and is sent as the error code, the exception's message as the name.
	public static void RaiseHardError(Exception exception, string errorKey)
	{
		Utilities.Log.Error(string.Format("Error System: Hard Error: {0}: {1}: {2}", errorKey, exception.GetType().Name, exception.Message), exception.StackTrace);

		IAnalyticsError reporter = analyticsError;
		if (reporter == null)
		{
			return;
		}

		// Reporting must not raise another error where this one was raised.
		try
		{
			reporter.LogError(new AnalyticsDefaultErrorParameters(errorKey, exception.Message));
		}
		catch (Exception e)
		{
			Utilities.Log.Error(string.Format("Error System: Raise Hard Error: Could not report the error: {0}: {1}", e.GetType().Name, e.Message));
		}
	}

	// An error the app works around, e.g. a missing file it can download again: logged only.
	public static void RaiseSoftError(Exception exception)
	{
		Utilities.Log.Warning(string.Format("Error System: Soft Error: {0}: {1}", exception.GetType().Name, exception.Message));
	}
}

namespace Utilities
{
	// The same error system, for code that names it from the Utilities namespace.
	public static class ErrorSystem
	{
		public static void RaiseSoftError(Exception exception)
		{
			global::ErrorSystem.RaiseSoftError(exception);
		}
	}
}
