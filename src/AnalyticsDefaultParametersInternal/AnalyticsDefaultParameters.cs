/*
 * Value types that gather the standard parameters for audio, video, error, experience and target
 * analytics events. The experience and target constructors warn through LogAssistant about each
 * empty identifier, build a hash key by joining a prefix with several identifiers, and snapshot
 * the current values of two counters kept in player preferences. The experience struct also reads
 * the target struct's counter.
 */
using Utilities;

public struct AnalyticsDefaultAudioParameters
{

    public readonly string experienceId;
    /// <summary>
    /// Holds the text "true" or "false" rather than a bool; the constructor converts it.
    /// </summary>
    public readonly string autoPlay;

    public AnalyticsDefaultAudioParameters(string experienceId, bool autoPlay)
    {
        this.experienceId = experienceId;
        this.autoPlay = autoPlay ? "true" : "false";
    }
}

/// <summary>
/// Stores the code and name exactly as given, with no empty-value warnings.
/// </summary>
public struct AnalyticsDefaultErrorParameters
{
    public readonly string errorCode;
    public readonly string errorName;

    public AnalyticsDefaultErrorParameters(string errorCode, string errorName)
    {
        this.errorCode = errorCode;
        this.errorName = errorName;
    }
}

public struct AnalyticsDefaultExperienceParameters
{
    /// <summary>
    /// Shared by every instance; reading Count snapshots the persisted value, and nothing here
    /// increments it.
    /// </summary>
    public static Utilities.PlayerPrefCounter experienceCounter = new Utilities.PlayerPrefCounter(GlobalDataKeys.AnalyticKeys.EXPERIENCE_COUNTER_KEY);

    public readonly string experienceId;
    public readonly string experienceType;
    public readonly string experienceName;
    public readonly string experienceUrl;

    public readonly string shareTitle;

    public readonly string targetId;
    public readonly string projectId;
    public readonly string contentId;

    public readonly string hashKey;

    /// <summary>
    /// Not readonly, unlike the other fields, so callers can overwrite the snapshotted counts.
    /// </summary>
    public int experienceCount;
    public int targetCount;

    static readonly string EXPERIENCE_EVENT_PREFIX = "EXPERIENCE EVENT:";

    public AnalyticsDefaultExperienceParameters(string experienceId, string experienceType, string experienceName, string experienceUrl, string shareTitle, string targetId, string projectId, string contentId)
    {
        this.experienceId = experienceId;
        this.experienceType = experienceType;
        this.experienceName = experienceName;
        this.experienceUrl = experienceUrl;

        this.shareTitle = shareTitle;

        this.targetId = targetId;
        this.projectId = projectId;
        this.contentId = contentId;

        // Missing values only produce warnings: construction carries on and keeps the empty
        // values. experienceUrl and shareTitle are not checked.
        if (string.IsNullOrEmpty(this.experienceId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultExperienceParameters>("experienceId");
        }

        if (string.IsNullOrEmpty(this.experienceType))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultExperienceParameters>("experienceType");
        }

        if (string.IsNullOrEmpty(this.experienceName))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultExperienceParameters>("experienceName");
        }

        if (string.IsNullOrEmpty(this.targetId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultExperienceParameters>("targetId");
        }

        if (string.IsNullOrEmpty(this.projectId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultExperienceParameters>("projectId");
        }

        if (string.IsNullOrEmpty(this.contentId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultExperienceParameters>("contentId");
        }

        // No separators are added: projectId "p1", targetId "t2", type "video", id "e3" and name
        // "Intro" give "EXPERIENCE EVENT:p1t2videoe3Intro", and a null part adds nothing.
        this.hashKey = EXPERIENCE_EVENT_PREFIX + projectId + targetId + experienceType + experienceId + experienceName;
        // Both counts are copied at construction, so later counter changes do not affect this
        // instance.
        this.experienceCount = experienceCounter.Count;
        this.targetCount = AnalyticsDefaultTargetParameters.targetCounter.Count; 
    }
}

public struct AnalyticsDefaultTargetParameters
{
    /// <summary>
    /// Also read by the experience struct's constructor.
    /// </summary>
    public static Utilities.PlayerPrefCounter targetCounter = new Utilities.PlayerPrefCounter(GlobalDataKeys.AnalyticKeys.TARGET_ACQUISITION_COUNTER_KEY);

    public readonly string targetId;
    public readonly string appId;
    public readonly string projectId;
    public readonly string contentId; 

    public readonly string hashKey;

    public int targetCount;

    static readonly string TARGET_EVENT_PREFIX = "TARGET EVENT:";

    public AnalyticsDefaultTargetParameters(string targetId, string appId, string projectId, string contentId)
    {
        this.targetId = targetId;
        this.appId = appId;
        this.projectId = projectId;
        this.contentId = contentId;

        // The same warn-and-continue rule applies; here appId is checked, and the experience
        // struct has no such field.
        if (string.IsNullOrEmpty(this.appId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultTargetParameters>("appId");
        }

        if (string.IsNullOrEmpty(this.projectId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultTargetParameters>("projectId");
        }

        if (string.IsNullOrEmpty(this.targetId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultTargetParameters>("targetId");
        }

        if (string.IsNullOrEmpty(this.contentId))
        {
            AnalyticsDefaultParametersInternal.LogAssistant.ReportMissingParameter<AnalyticsDefaultTargetParameters>("contentId");
        }

        // contentId is checked but left out of the key: app "a", project "p" and target "t" give
        // "TARGET EVENT:apt".
        this.hashKey = TARGET_EVENT_PREFIX + appId + projectId + targetId;

        targetCount = targetCounter.Count; 
    }
}

/// <summary>
/// Same shape as the audio parameters struct.
/// </summary>
public struct AnalyticsDefaultVideoParameters
{

    public readonly string experienceId;
    public readonly string autoPlay;

    public AnalyticsDefaultVideoParameters(string experienceId, bool autoPlay)
    {
        this.experienceId = experienceId;
        this.autoPlay = autoPlay ? "true" : "false";
    }
}

namespace AnalyticsDefaultParametersInternal
{
    public static class LogAssistant
    {
        /// <summary>
        /// {0} receives the struct's full type name and {1} the field name.
        /// </summary>
        static readonly string ANALYTICS_WARNING_MESSAGE = "{0}: {1} in null or empty, this can cause issues with the analytics system.";
        /// <summary>
        /// The struct constraint limits T to value types such as the parameter structs above; T
        /// only supplies the name shown in the warning.
        /// </summary>
        public static void ReportMissingParameter<T>(string missingFieldName) where T : struct
        {
			Utilities.Log.Warning(string.Format( ANALYTICS_WARNING_MESSAGE, typeof(T).ToString(), missingFieldName ));
        }
    }
}
