/*
 * Declares the analytics calls the app makes, one interface per area, each taking plain values or
 * a default-parameters object. ErrorSystem stores an AnalyticsReporter in its IAnalyticsError
 * field, so that reporter implements at least the error interface. Once ErrorSystem has been
 * built, every hard error reaches LogError with its error key and the exception's message.
 */
using System.Collections.Generic;

// The analytics events of each area of the app.

public interface IAnalyticsApp
{
	void LogAppInstalled();

	void LogAppUpgraded(string oldVersion, string newVersion);

	void LogSessionStarted();

	void LogSessionEnded();

	void LogUrlVisited(string url, string experienceId, string targetId, string appId, string projectId, string contentId);

	/// <summary>
	/// IAnalyticsVideo also declares LogVideoPlayed with other parameters, so a class implementing
	/// both interfaces has two overloads, told apart only by their parameter lists.
	/// </summary>
	void LogVideoPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration, string videoService);

	/// <summary>
	/// Like the video call, but without a videoService argument.
	/// </summary>
	void LogAudioPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration);

	// eventId identifies the share until LogShareEventEnded or RemoveShareEvent; -1 when none
	// was started.
	void TrackShareEventStarted(string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId, out int eventId);

	void LogShareEventEnded(int eventId, string shareService);

	void RemoveShareEvent(int eventId);

	void LogMenuButtonPressed(string buttonType, string buttonName);

	void LogFavorite(string card_id, string card_url, string target_id, string experience_id, string project_id, string content_id);

	void LogDebugIdentify(string deviceName, string department, string deviceCategory, string specialEventName);
}

public interface IAnalyticsTarget
{
	void LogTargetAcquired(AnalyticsDefaultTargetParameters defaultTargetParameters);

	void LogTargetLost(AnalyticsDefaultTargetParameters defaultTargetParameters);

	void LogTargetChapterChange(AnalyticsDefaultTargetParameters defaultTargetParameters, int originChapter, int destinationChapter);
}

public interface IAnalyticsExperience
{
	void LogExperienceInstantiationFinished(AnalyticsDefaultExperienceParameters defaultExperienceParameters, string bundleName, float duration);

	void LogExperienceStarted(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int initiatingChapter);

	void LogExperienceEnded(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int destinationChapter, string reasonEnded);

	void LogExperienceCustomEvent(string eventName, AnalyticsDefaultExperienceParameters defaultExperienceParameters, Dictionary<string, object> customParameters);
}

public interface IAnalyticsVideo
{
	/// <summary>
	/// Unlike the app-level call, this one takes the ids as a parameters object, plus counts and a
	/// percentage describing the playback.
	/// </summary>
	void LogVideoPlayed(AnalyticsDefaultVideoParameters defaultVideoParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration);
}

public interface IAnalyticsAudio
{
	void LogAudioPlayed(AnalyticsDefaultAudioParameters defaultAudioParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration);
}

public interface IAnalyticsError
{
	/// <summary>
	/// ErrorSystem.RaiseHardError calls this inside a try, so an exception thrown here is only
	/// logged and does not reach the code that raised the error.
	/// </summary>
	void LogError(AnalyticsDefaultErrorParameters defaultErrorParameters);
}
