/*
 * Gathers shared counter key strings in one place, so every reader and writer uses the same
 * spelling.
 */
namespace GlobalDataKeys
{
	// PlayerPrefs keys of the analytics counters.
	public static class AnalyticKeys
	{
		/// <summary>
		/// These values are stored keys: renaming one leaves counts saved under the old string
		/// unread.
		/// </summary>
		public static readonly string SESSION_COUNT_KEY = "sessionCount";
		public static readonly string OUTSIDE_EVENT_COUNT_KEY = "outsideEventCount";
		public static readonly string SHARE_EVENT_COUNT_KEY = "shareEventCount";
		public static readonly string TARGET_ACQUISITION_COUNTER_KEY = "targetAcquisitionCounter";
		public static readonly string EXPERIENCE_COUNTER_KEY = "experienceCounter";
	}
}
