/*
 * Forwards log messages, events and crash reports to the native plugin bindings, filtered by
 * IOManager.LoggingLevel. Errors always pass, warnings need a level above 0, and debug and verbose
 * messages need a level above 1, so at level 1 only warnings and errors are sent.
 */
using UnityEngine;

namespace Utilities
{
	public static class Log
	{
		// Bindings to native code
  		static INativePluginBindings plugins = PluginFactory.UtilityPlugins;
		
		public static void Verbose(string message)
		{
			if (IOManager.LoggingLevel > 1) {
				plugins.Log(GlobalDataKeys.LogLevel.VERBOSE, message, null);
			}
		}

		public static void Debug(string message)
		{
			if (plugins != null && IOManager.LoggingLevel > 1) {
				plugins.Log(GlobalDataKeys.LogLevel.DEBUG, message, null);
			}
		}

		public static void Error(string message, string stackTrace = null)
		{
			if (plugins != null) {
				plugins.Log(GlobalDataKeys.LogLevel.ERROR, message, stackTrace);
			}
		}

		public static void Warning(string message)
		{
			if (plugins != null && IOManager.LoggingLevel > 0) {
				plugins.Log(GlobalDataKeys.LogLevel.WARNING, message, null);
			}
		}

		public static void DeadLock(string message)
		{
		}

		public static void ReportEvent(string eventType, string eventData = null)
		{
			plugins.ReportEvent(eventType, eventData);
		}

		public static void ReportCrash()
		{
			plugins.ReportCrash();
		}
	}
}
