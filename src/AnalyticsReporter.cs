/*
 * Sits in front of six category reporters and adds location and IP data to every event they
 * produce before passing it on. The full constructor builds the reporters with this class's
 * EnqueueEvent and ForceFlush, so their events land in incompleteEvents. A background thread
 * started by AddToQueue polls the injected IP and coordinate getters until both are settled,
 * stamps each queued event, hands it to the injected enqueueEvent sink, and then runs any flush
 * requested in the meantime. It also ends and restarts sessions on application pause, resume and
 * quit, and attaches menu input loggers to UI buttons and sliders under loaded ViewElements.
 */
using AnalyticsWrapperInternal;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class AnalyticsReporter : IAnalyticsApp, IAnalyticsAudio, IAnalyticsError, IAnalyticsExperience, IAnalyticsTarget, IAnalyticsVideo {
    #region Member Variables
    private IAnalyticsTarget targetAnalytics;
    private IAnalyticsExperience experienceAnalytics;
    private IAnalyticsVideo videoAnalytics;
    private IAnalyticsAudio audioAnalytics;
    private IAnalyticsError errorAnalytics;
    private IAnalyticsApp appAnalytics;
    /// <summary>
    /// Set only by the finalizer; once true, CompleteEvents stops waiting for IP and location and
    /// drains the queue with whatever results it has.
    /// </summary>
    private bool quitting = false;

    // Dependency Actions
    private readonly Action<AnalyticEvent> enqueueEvent;
    /// <summary>
    /// This and enqueueEvent are the downstream sink. forceFlush is called directly only when no
    /// completion thread exists; otherwise it is deferred through flushAfterQueue.
    /// </summary>
    private readonly Action forceFlush;

    // Dependency Functions
    private readonly Func<CoordinateResult> coordinatesGetter;
    /// <summary>
    /// Both getters are called on the completion thread, once at its start and then every 100 ms
    /// while results are pending.
    /// </summary>
    private readonly Func<IPResult> ipAddressGetter;
    private readonly Func<Identity> getIdentity;

    // Events incomplete to be filled with additional information and placed into queue.
    private readonly object incompleteEventsLock = new object();
    /// <summary>
    /// Guarded by incompleteEventsLock: AddToQueue fills it on the caller's thread and
    /// CompleteEvents drains it on the completion thread.
    /// </summary>
    private readonly Queue<AnalyticEvent> incompleteEvents = new Queue<AnalyticEvent>();
    /// <summary>
    /// Non-null while a completion thread exists. The thread clears it itself, under the lock, once
    /// the queue is drained, and ForceFlush uses it to decide whether to defer.
    /// </summary>
    private Thread queueThread;
    /// <summary>
    /// Set by ForceFlush while a completion thread runs; CompleteEvents flushes and resets it after
    /// forwarding the drained events.
    /// </summary>
    private bool flushAfterQueue;
    #endregion

    #region Constructor/Deconstructor
    /// <summary>
    /// Leaves every reporter field and dependency null and subscribes to nothing, so the forwarding
    /// members below need an instance built with the full constructor.
    /// </summary>
    public AnalyticsReporter() {

    }

    public AnalyticsReporter(Action<AnalyticEvent> enqueueEvent, Action forceFlush, string outsideEventCountKey, string shareEventCountKey, string targetAcquisitionCounterKey, Func<CoordinateResult> coordinatesGetter, Func<IPResult> ipAddressGetter) {
        // We are getting some dependency injection so that we can test our coverage.
        this.ipAddressGetter = ipAddressGetter;
        this.coordinatesGetter = coordinatesGetter;
        this.enqueueEvent = enqueueEvent;
        this.forceFlush = forceFlush;

        // Creation of some shared dependency type variables.
        EventTimer eventTimer = new EventTimer();
        // Handed only to AppAnalyticsReporter, which uses it to pair each share start with its
        // end.
        TrackedEventQueue<ShareEvent> shareEventsTracker = new TrackedEventQueue<ShareEvent>(shareEventCountKey);

        // Creation of interfaces
        appAnalytics = new AppAnalyticsReporter(EnqueueEvent, ForceFlush, shareEventsTracker, ApplicationManager.Session.IncrementCount);
        targetAnalytics = new TargetAnalyticsReporter(EnqueueEvent, ForceFlush, eventTimer);
        experienceAnalytics = new ExperienceAnalyticsReporter(EnqueueEvent, ForceFlush, eventTimer);
        videoAnalytics = new VideoAnalyticsReporter(EnqueueEvent, ForceFlush);
        audioAnalytics = new AudioAnalyticsReporter(EnqueueEvent, ForceFlush);
        errorAnalytics = new ErrorAnalyticsReporter(EnqueueEvent, ForceFlush);

        // Covers ViewElements already loaded before the OnElementLoaded subscription below.
        // AddInputLogger reuses existing loggers, so an element reached by both paths gets no
        // duplicates.
        AddAnalyticLoggingOnAllPresentViewElements();

        ViewElement.OnElementLoaded += ElementLoaded;
        // Will-pause and quit both end the session. AppAnalyticsReporter.LogSessionEnded returns
        // early when no session is open, so the second of the two calls does nothing.
        ApplicationManager.DoOnApplicationWillPause += LogSessionEnded;
        ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
        ApplicationManager.DoOnApplicationQuit += LogSessionEnded;
    }

    /// <summary>
    /// Setting quitting ends the completion thread's wait loop; the three application callbacks are
    /// then removed.
    /// </summary>
    ~AnalyticsReporter() {
        quitting = true;
        ApplicationManager.DoOnApplicationQuit -= LogSessionEnded;
        ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
        ApplicationManager.DoOnApplicationWillPause -= LogSessionEnded;
    }
    #endregion

    #region IAnalyticsApp
    /// <summary>
    /// Each interface member from here on forwards its arguments unchanged to the matching reporter
    /// built in the full constructor.
    /// </summary>
    public void LogAppInstalled() {
        appAnalytics.LogAppInstalled();
    }

    public void LogAppUpgraded(string oldVersion, string newVersion) {
        appAnalytics.LogAppUpgraded(oldVersion, newVersion);
    }

    public void LogSessionStarted() {
        appAnalytics.LogSessionStarted();
    }

    public void LogSessionEnded() {
        appAnalytics.LogSessionEnded();
    }

    public void LogUrlVisited(string url, string experienceId, string targetId, string appId, string projectId, string contentId) {
        appAnalytics.LogUrlVisited(url, experienceId, targetId, appId, projectId, contentId);
    }

    public void LogVideoPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration, string videoService) {
        appAnalytics.LogVideoPlayed(url, experienceId, targetId, appId, projectId, contentId, fullscreen, duration, videoService);
    }

    public void LogAudioPlayed(string url, string experienceId, string targetId, string appId, string projectId, string contentId, bool fullscreen, int duration) {
        appAnalytics.LogAudioPlayed(url, experienceId, targetId, appId, projectId, contentId, fullscreen, duration);
    }

    /// <summary>
    /// eventId comes back as -1 when another share is still pending. Pass a real id to
    /// LogShareEventEnded or RemoveShareEvent later.
    /// </summary>
    public void TrackShareEventStarted(string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId, out int eventId) {
        appAnalytics.TrackShareEventStarted(shareType, cardId, cardUrl, experienceId, targetId, contentId, projectId, out eventId);
    }

    public void LogShareEventEnded(int eventId, string shareService) {
        appAnalytics.LogShareEventEnded(eventId, shareService);
    }

    public void RemoveShareEvent(int eventId) {
        appAnalytics.RemoveShareEvent(eventId);
    }

    public void LogMenuButtonPressed(string buttonType, string buttonName) {
        appAnalytics.LogMenuButtonPressed(buttonType, buttonName);
    }

    public void LogFavorite(string card_id, string card_url, string target_id, string experience_id, string project_id, string content_id) {
        appAnalytics.LogFavorite(card_id, card_url, target_id, experience_id, project_id, content_id);
    }

    public void LogDebugIdentify(string deviceName, string department, string deviceCategory, string specialEventName) {
        appAnalytics.LogDebugIdentify(deviceName, department, deviceCategory, specialEventName);
    }
    #endregion

    #region IAnalyticsTarget
    public void LogTargetAcquired(AnalyticsDefaultTargetParameters defaultTargetParameters) {
        targetAnalytics.LogTargetAcquired(defaultTargetParameters);
    }

    public void LogTargetLost(AnalyticsDefaultTargetParameters defaultTargetParameters) {
        targetAnalytics.LogTargetLost(defaultTargetParameters);
    }

    public void LogTargetChapterChange(AnalyticsDefaultTargetParameters defaultTargetParameters, int originChapter, int destinationChapter) {
        targetAnalytics.LogTargetChapterChange(defaultTargetParameters, originChapter, destinationChapter);
    }
    #endregion

    #region IAnalyticsExperience
    public void LogExperienceInstantiationFinished(AnalyticsDefaultExperienceParameters defaultExperienceParameters, string bundleName, float duration) {
        experienceAnalytics.LogExperienceInstantiationFinished(defaultExperienceParameters, bundleName, duration);
    }

    public void LogExperienceStarted(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int initiatingChapter) {
        experienceAnalytics.LogExperienceStarted(defaultExperienceParameters, initiatingChapter);
    }

    public void LogExperienceEnded(AnalyticsDefaultExperienceParameters defaultExperienceParameters, int destinationChapter, string reasonEnded) {
        experienceAnalytics.LogExperienceEnded(defaultExperienceParameters, destinationChapter, reasonEnded);
    }

    public void LogExperienceCustomEvent(string eventName, AnalyticsDefaultExperienceParameters defaultExperienceParameters, Dictionary<string, object> customParameters) {
        experienceAnalytics.LogExperienceCustomEvent(eventName, defaultExperienceParameters, customParameters);
    }
    #endregion

    #region IAnalyticsVideo
    public void LogVideoPlayed(AnalyticsDefaultVideoParameters defaultVideoParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration) {
        videoAnalytics.LogVideoPlayed(defaultVideoParameters, reasonStopped, pauseCount, targetLossCount, percentPlayed, duration);
    }
    #endregion

    #region IAnalyticsAudio
    public void LogAudioPlayed(AnalyticsDefaultAudioParameters defaultAudioParameters, string reasonStopped, int pauseCount, int targetLossCount, float percentPlayed, float duration) {
        audioAnalytics.LogAudioPlayed(defaultAudioParameters, reasonStopped, pauseCount, targetLossCount, percentPlayed, duration);
    }
    #endregion

    #region IAnalyticsError
    public void LogError(AnalyticsDefaultErrorParameters defaultErrorParameters) {
        errorAnalytics.LogError(defaultErrorParameters);
    }
    #endregion

    #region Queue Functions
    /// <summary>
    /// Category reporters call this instead of the injected sink, so every one of their events
    /// passes through the completion queue.
    /// </summary>
    protected void EnqueueEvent(AnalyticEvent newEvent) {
        AddToQueue(newEvent);
    }

    protected void EnqueueEvents(AnalyticEvent[] newEvents) {
        // It is functionally the same as calling EnqueueEvent on multiple events.
        foreach (AnalyticEvent newEvent in newEvents) {
            AddToQueue(newEvent);
        }
    }

    /// <summary>
    /// While events are still being completed, the flush waits until they are enqueued.
    /// </summary>
    protected void ForceFlush() {
        // The check and the flag are both under the lock that CompleteEvents holds while it checks
        // flushAfterQueue and clears queueThread, so a flush request cannot slip in between the
        // worker's final check and its exit.
        lock (incompleteEventsLock) {
            if (queueThread != null) {
                flushAfterQueue = true;
                return;
            }
        }
        // No worker exists, so the downstream flush runs at once on the caller's thread.
        forceFlush();
    }

    /// <summary>
    /// Adds a new event to queue for processing. It will lock for safety when locking. It will ensure the processing thread is active.
    /// </summary>
    /// <param name="newEvent">There is no default data added to the event.</param>
    protected void AddToQueue(AnalyticEvent newEvent, bool force = false) {
        // Caching
        lock (incompleteEventsLock) {
            incompleteEvents.Enqueue(newEvent);
        }

        // A new worker starts only when none exists; events added while one is waiting are picked
        // up by its drain. force is captured when the thread is created, so a later call's force
        // does not reach a running worker.
        if (queueThread == null) {
            queueThread = new Thread(() => CompleteEvents(force));
            queueThread.Start();
        }
    }

    /// <summary>
    /// Runs on the worker thread.
    /// </summary>
    private void CompleteEvents(bool force = false) {
        IPResult ipResult = ipAddressGetter();
        CoordinateResult coordinateResult = coordinatesGetter();

        // Polls every 100 ms until the IP is acquired and location is disabled, failed or
        // acquired; force or quitting skips the wait. Example: with the IP acquired and location
        // enabled but still searching, the loop continues, and once location fails it ends and
        // events carry the IP only.
        while (!force && (!ipResult.acquired || (coordinateResult.enabled && !coordinateResult.failed && !coordinateResult.acquired)) && !quitting) {
            Thread.Sleep(100);
            ipResult = ipAddressGetter();
            coordinateResult = coordinatesGetter();
        }

        // The lock is held for the whole drain, so AddToQueue and ForceFlush callers block until
        // forwarding finishes.
        lock (incompleteEventsLock) {
            while (incompleteEvents.Count > 0) {
                AnalyticEvent analytic = incompleteEvents.Dequeue();
                // A zero vector counts as no location. x is written as latitude and y as
                // longitude, both as strings.
                if (coordinateResult.acquired && coordinateResult.coordinates != Vector2.zero) {
                    analytic.data.Add(AnalyticsKeys.Core.LATITUDE, coordinateResult.coordinates.x.ToString());
                    analytic.data.Add(AnalyticsKeys.Core.LONGITUDE, coordinateResult.coordinates.y.ToString());
                }

                if (ipResult.acquired && !string.IsNullOrEmpty(ipResult.ip)) {
                    analytic.data.Add(AnalyticsKeys.Core.IP_ADDRESS, ipResult.ip);
                }

                enqueueEvent(analytic);
            }

            // The flush runs after forwarding, so it includes every event that was waiting.
            if (force || flushAfterQueue) {
                flushAfterQueue = false;
                forceFlush();
            }

            // Cleared inside the lock, so ForceFlush sees the worker as finished only after its
            // events are forwarded.
            queueThread = null;
        }
    }
    #endregion

    #region UserInput Setup
    /// <summary>
    /// Handler for ViewElement.OnElementLoaded; a null element or gameObject is logged and ignored.
    /// </summary>
    private void ElementLoaded(ViewElement elemenet) {
        if (elemenet == null) {
            Utilities.Log.Error("Analytics Wrapper: Element Loaded: Element was null.");
            return;
        }

        if (elemenet.gameObject == null) {
            Utilities.Log.Error("Analytics Wrapper: Element Loaded: Element's gameobject was null.");
            return;
        }

        AddInputLoggers<UIButton, AnalyticsMenuButtonLogger>(elemenet.gameObject);
        AddInputLoggers<UISlider, AnalyticsMenuSliderLogger>(elemenet.gameObject);
    }

    private void AddAnalyticLoggingOnAllPresentViewElements() {
        // FindObjectsOfType with a type returns only active objects.
        UnityEngine.Object[] elements = UnityEngine.Object.FindObjectsOfType(typeof(ViewElement)); // Finds all currently loaded View Elements
        for (int i = 0; i < elements.Length; i++) {
            ViewElement element = elements[i] as ViewElement;
            if (element == null || element.gameObject == null) {
                continue; // The UnityEngine.Object will not fail a null check since it returns a faked null. It's dumb.
            }

            GameObject go = element.gameObject;
            AddInputLoggers<UIButton, AnalyticsMenuButtonLogger>(go);
            AddInputLoggers<UISlider, AnalyticsMenuSliderLogger>(go);
        }
    }

    private void AddInputLoggers<GuiType, LoggerType>(GameObject go) where GuiType : UIWidgetContainer where LoggerType : AnalyticsMenuInputLogger {
        // Passing true includes inactive children, so hidden buttons and sliders get loggers too.
        GuiType[] widgets = go.GetComponentsInChildren<GuiType>(true);
        for (int i = 0; i < widgets.Length; i++) {
            AddInputLogger<GuiType, LoggerType>(widgets[i]);
        }
    }

    private void AddInputLogger<GuiType, LoggerType>(GuiType type) where GuiType : UIWidgetContainer where LoggerType : AnalyticsMenuInputLogger {
        // An existing logger is reused and only pointed at this reporter, so repeated calls on the
        // same widget do not stack components.
        LoggerType logger = type.GetComponent<LoggerType>();
        if (logger != null) {
            logger.analytics = this;
            return;
        }

        // Otherwise a new logger is added on the widget's GameObject; if AddComponent yields null,
        // the failure is only logged.
        logger = type.gameObject.AddComponent<LoggerType>();
        if (logger != null) {
            logger.analytics = this;
        } else {
            Utilities.Log.Error(string.Format("Analytics Wrapper: Add Input Logger: Failed to add a {0} logger onto \"{1}\"", typeof(LoggerType).ToString(), type.gameObject.name));
        }
    }
    #endregion

    /// <summary>
    /// Resume (pause false) starts a new session. DoOnApplicationWillPause ends the session, so a
    /// pause followed by a resume yields an end and then a start.
    /// </summary>
    private void DoOnApplicationPause(bool pause) {
        if (!pause) {
            LogSessionStarted();
        }
    }
}
