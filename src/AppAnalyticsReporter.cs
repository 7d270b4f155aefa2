/*
 * Builds the application-level analytics events. Each method fills a dictionary from
 * GenerateDefaultEventData with its own fields and hands an AnalyticEvent to the enqueueEvent
 * delegate passed to the base constructor. Two pieces of state tie calls together. timeStart marks
 * an open session, so starts and ends must alternate. The shared share-event queue holds at most
 * one pending share, opened by TrackShareEventStarted and closed by LogShareEventEnded or
 * RemoveShareEvent. Session ends and debug identification call forceFlush right after enqueueing.
 */
using AnalyticsWrapperInternal;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppAnalyticsReporter : AAnalyticsReporterBase, IAnalyticsApp { 
    /// <summary>
    /// Time.time at the last accepted session start, or null when no session is open. Time.time is
    /// scaled game time, unlike Timer.
    /// </summary>
    private float? timeStart = null;
    /// <summary>
    /// Shared with the AnalyticsReporter that created this object; holds at most one pending share.
    /// </summary>
    private readonly TrackedEventQueue<ShareEvent> shareEvents;
    /// <summary>
    /// Called once per accepted session start, before the start event is built.
    /// </summary>
    private readonly Func<int> incrementSession;

    public AppAnalyticsReporter(Action<AnalyticEvent> enqueueEvent, Action forceFlush, TrackedEventQueue<ShareEvent> shareEvents, Func<int> incrementSession) : base(enqueueEvent, forceFlush) {
        this.shareEvents = shareEvents;
        this.incrementSession = incrementSession;
    }

    public void LogAppInstalled() {
        Dictionary<string, object> data = GetAppInstalledProperties();
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.INSTALLED, data, AnalyticInterface.ApplicationAnalytics));
    }

    /// <summary>
    /// key is passed on to GenerateDefaultEventData: LogAppInstalled and LogDebugIdentify pass
    /// none, and LogAppUpgraded passes UPGRADED. The resolution and memory size are stored as
    /// values, and the language as a string.
    /// </summary>
    private Dictionary<string, object> GetAppInstalledProperties(string key = null) {
        Dictionary<string, object> data = GenerateDefaultEventData(key);
        data.Add(AnalyticsKeys.App.Parameters.DEVICE_MODEL, SystemInfo.deviceModel);
        data.Add(AnalyticsKeys.App.Parameters.RESOLUTION, Screen.currentResolution);
        data.Add(AnalyticsKeys.App.Parameters.CARRIER_NAME, Utilities.DeviceData.CarrierName);
        data.Add(AnalyticsKeys.App.Parameters.LANGUAGE, Application.systemLanguage.ToString());
        data.Add(AnalyticsKeys.App.Parameters.VENDOR_ID, Utilities.UniqueIDs.VendorID);
        data.Add(AnalyticsKeys.App.Parameters.PROCESSOR_TYPE, SystemInfo.processorType);
        data.Add(AnalyticsKeys.App.Parameters.SYSTEM_MEMORY_SIZE, SystemInfo.systemMemorySize);
        data.Add(AnalyticsKeys.App.Parameters.GRAPHICS_DEVICE_NAME, SystemInfo.graphicsDeviceName);
        return data;
    }

    public void LogAppUpgraded(string oldVersion, string newVersion) {
        Dictionary<string, object> data = GetAppInstalledProperties(AnalyticsKeys.App.Log.UPGRADED);
        data.Add(AnalyticsKeys.App.Parameters.OLD_VERSION, oldVersion);
        data.Add(AnalyticsKeys.App.Parameters.NEW_VERSION, newVersion);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.UPGRADED, data, AnalyticInterface.ApplicationAnalytics));
    }

    public void LogSessionStarted() {
        // A second start without an end logs and returns before incrementSession, so the session
        // count rises only once per open session.
        if (timeStart != null) {
            Utilities.Log.Error("Analytics Wrapper: Log Session Started: We have already recorded a session has started without recording that the session ended.");
            return;
        }

        incrementSession();
        Dictionary<string, object> data = GenerateDefaultEventData(AnalyticsKeys.App.Log.SESSION_STARTED);
        data.Add(AnalyticsKeys.App.Parameters.NETWORK, Utilities.Network.ActiveNetworkType);
        data.Add(AnalyticsKeys.App.Parameters.DEVICE_MODEL, SystemInfo.deviceModel);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.SESSION_STARTED, data, AnalyticInterface.ApplicationAnalytics));
        // Set last, after the event is enqueued, which marks the session open for LogSessionEnded.
        timeStart = Time.time;
    }

    public void LogSessionEnded() {
        if (this == null || timeStart == null) {
            return; // This function can be called more than once. Most likely both pause and quit.
        }

        Dictionary<string, object> data = GenerateDefaultEventData(); // Not using a key to allow for the proper level of ending.
        // Duration is Time.time minus the start, converted by FloatDurationToInt. For example, a
        // start of 12.0 and a current time of 72.5 give 60.5 seconds before conversion.
        data.Add(AnalyticsKeys.App.Parameters.DURATION, FloatDurationToInt(Time.time - timeStart.Value));
        // Cleared before enqueueing and flushing, so any further end call returns early and the
        // next start is accepted.
        timeStart = null;
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.SESSION_ENDED, data, AnalyticInterface.ApplicationAnalytics));
        // Flushes so the end event leaves promptly; through AnalyticsReporter the flush waits
        // until queued events are completed with IP and location.
        forceFlush();
    }

    public void LogUrlVisited(string url, string experienceId, string targetId, string appId, string projectId, string contentId) {
        Dictionary<string, object> data = GenerateDefaultEventData();
        // A null or empty experienceId marks the event as app-level; any other value marks it as
        // experience-level.
        string type = string.IsNullOrEmpty(experienceId) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
        data.Add(AnalyticsKeys.App.Parameters.EVENT_TYPE, type);
        data.Add(AnalyticsKeys.App.Parameters.URL, url);
        data.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experienceId);
        data.Add(AnalyticsKeys.App.Parameters.TARGET_ID, targetId);
        data.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, contentId);
        data.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, projectId);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.URL_VISITED, data, AnalyticInterface.ApplicationAnalytics));
    }

    public void LogVideoPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration, string video_service) {
        Dictionary<string, object> data = GenerateDefaultEventData();
        string type = string.IsNullOrEmpty(experienceId) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
        data.Add(AnalyticsKeys.App.Parameters.EVENT_TYPE, type);
        data.Add(AnalyticsKeys.App.Parameters.URL, url);
        data.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experienceId);
        data.Add(AnalyticsKeys.App.Parameters.TARGET_ID, targetId);
        data.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, projectId);
        data.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, contentId);
        // fullscreen picks VIDEO_FULLSCREEN, otherwise VIDEO_4D. duration is already an int and
        // goes in unchanged.
        data.Add(AnalyticsKeys.App.Parameters.VIDEO_TYPE, fullscreen ? AnalyticsKeys.App.Parameters.VIDEO_FULLSCREEN : AnalyticsKeys.App.Parameters.VIDEO_4D);
        data.Add(AnalyticsKeys.App.Parameters.DURATION, duration);
        data.Add(AnalyticsKeys.App.Parameters.VIDEO_SERVICE, video_service);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.VIDEO_PLAYED, data, AnalyticInterface.ApplicationAnalytics));
    }

    /// <summary>
    /// Same fields as LogVideoPlayed without the video service, sent as AUDIO_PLAYED.
    /// </summary>
    public void LogAudioPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration) {
        Dictionary<string, object> data = GenerateDefaultEventData();
        string type = string.IsNullOrEmpty(experienceId) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
        data.Add(AnalyticsKeys.App.Parameters.EVENT_TYPE, type);
        data.Add(AnalyticsKeys.App.Parameters.URL, url);
        data.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experienceId);
        data.Add(AnalyticsKeys.App.Parameters.TARGET_ID, targetId);
        data.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, projectId);
        data.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, contentId);
        data.Add(AnalyticsKeys.App.Parameters.VIDEO_TYPE, fullscreen ? AnalyticsKeys.App.Parameters.VIDEO_FULLSCREEN : AnalyticsKeys.App.Parameters.VIDEO_4D);
        data.Add(AnalyticsKeys.App.Parameters.DURATION, duration);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.AUDIO_PLAYED, data, AnalyticInterface.ApplicationAnalytics));
    }

    public void TrackShareEventStarted(string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId, out int eventId) {
        // Only one share may be pending. While the queue holds one, eventId is -1, the pending
        // share is logged and nothing is added, so that share's id must reach LogShareEventEnded
        // or RemoveShareEvent before another share can start.
        if (!shareEvents.IsEmpty) {
            eventId = -1;
            Utilities.Log.Error("Analytics Wrapper: Track Share Event Started: There is already an active event we are waiting to handle. Make sure we responded to it: " + shareEvents.Peek.ToString());
            return;
        }

        // IncrementId is read once here. The ShareEvent's timer starts at construction, so its
        // Duration at the end measures the share's length.
        eventId = shareEvents.Add(new ShareEvent(shareEvents.IncrementId, shareType, cardId, cardUrl, experienceId, targetId, contentId, projectId));
    }

    public void LogShareEventEnded(int eventId, string shareService) {
        // GetTrackedEvent also removes the event, so a second end call with the same id finds
        // nothing and only logs.
        ShareEvent shareEvent = shareEvents.GetTrackedEvent(eventId);
        if (shareEvent == null) {
            Utilities.Log.Error(string.Format("Analytics Wrapper: Log Share Event Ended: Could not locate the event with the id \"{0}\". Tracked events: {1}", eventId, shareEvents.ToString()));
            return;
        }

        Dictionary<string, object> data = GenerateDefaultEventData();
        // SHARE_COUNTER carries the id taken from the counter at start; DURATION is the real time
        // elapsed since TrackShareEventStarted.
        data.Add(AnalyticsKeys.App.Parameters.SHARE_COUNTER, shareEvent.id);
        data.Add(AnalyticsKeys.App.Parameters.SHARE_TYPE, shareEvent.shareType);
        data.Add(AnalyticsKeys.App.Parameters.SHARE_SERVICE, shareService);
        data.Add(AnalyticsKeys.App.Parameters.CARD_ID, shareEvent.cardId);
        data.Add(AnalyticsKeys.App.Parameters.CARD_URL, shareEvent.cardUrl);
        // The card type follows the same null-or-empty experienceId rule as URL events, using the
        // stored experienceId.
        string cardType = string.IsNullOrEmpty(shareEvent.experienceId) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
        data.Add(AnalyticsKeys.App.Parameters.CARD_TYPE, cardType);
        data.Add(AnalyticsKeys.App.Parameters.DURATION, FloatDurationToInt(shareEvent.Duration));
        data.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, shareEvent.experienceId);
        data.Add(AnalyticsKeys.App.Parameters.TARGET_ID, shareEvent.targetId);
        data.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, shareEvent.contentId);
        data.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, shareEvent.projectId);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.SHARE_EVENT, data, AnalyticInterface.ApplicationAnalytics));
    }

    public void RemoveShareEvent(int eventId) {
        // Removal happens inside GetTrackedEvent, and the rest only reports an unknown id. Call
        // this when a share is abandoned, so the next TrackShareEventStarted is accepted.
        ShareEvent shareEvent = shareEvents.GetTrackedEvent(eventId);
        if (shareEvent == null) {
            Utilities.Log.Error(string.Format("Analytics Wrapper: Log Share Event Ended: Could not locate the event with the id \"{0}\". Tracked events: {1}", eventId, shareEvents.ToString()));
            return;
        }
    }

    public void LogMenuButtonPressed(string buttonType, string buttonName) {
        Dictionary<string, object> data = GenerateDefaultEventData();
        data.Add(AnalyticsKeys.App.Parameters.BUTTON_TYPE, buttonType);
        data.Add(AnalyticsKeys.App.Parameters.BUTTON_NAME, buttonName);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.MENU_BUTTON_PRESSED, data, AnalyticInterface.ApplicationAnalytics));
    }

    public void LogFavorite(string card_id, string card_url, string target_id, string experience_id, string project_id, string content_id) {
        Dictionary<string, object> data = GenerateDefaultEventData();
        data.Add(AnalyticsKeys.App.Parameters.CARD_ID, card_id);
        data.Add(AnalyticsKeys.App.Parameters.CARD_URL, card_url);
        // experience_id selects the app or experience card type by the same rule as the other
        // events.
        string cardType = string.IsNullOrEmpty(experience_id) ? AnalyticsKeys.App.Parameters.TYPE_APP : AnalyticsKeys.App.Parameters.TYPE_EXPERIENCE;
        data.Add(AnalyticsKeys.App.Parameters.CARD_TYPE, cardType);
        data.Add(AnalyticsKeys.App.Parameters.TARGET_ID, target_id);
        data.Add(AnalyticsKeys.App.Parameters.EXPERIENCE_ID, experience_id);
        data.Add(AnalyticsKeys.App.Parameters.CONTENT_ID, content_id);
        data.Add(AnalyticsKeys.App.Parameters.PROJECT_ID, project_id);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.App.Log.FAVORITE, data, AnalyticInterface.ApplicationAnalytics));
    }

    public void LogDebugIdentify(string deviceName, string department, string deviceCategory, string specialEventName) {
        // Starts from the install-time device properties, adds the debug labels and network type,
        // then flushes at once.
        Dictionary<string, object> data = GetAppInstalledProperties();
        data.Add(AnalyticsKeys.Debug.Parameters.DEVICE_NAME, deviceName);
        data.Add(AnalyticsKeys.Debug.Parameters.DEVICE_DEPT, department);
        data.Add(AnalyticsKeys.Debug.Parameters.DEVICE_CATEGORY, deviceCategory);
        data.Add(AnalyticsKeys.Debug.Parameters.SPECIAL_EVENT_NAME, specialEventName);
        data.Add(AnalyticsKeys.App.Parameters.NETWORK, Utilities.Network.ActiveNetworkType);
        enqueueEvent(new AnalyticEvent(AnalyticsKeys.Debug.Log.DEBUG_IDENTIFY, data, AnalyticInterface.ApplicationAnalytics));
        forceFlush();
    }
}
