using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Targets;
using Targets.Chapters;
using Targets.Chapters.Data;
using Targets.Chapters.Transitions;
using System;
using Newtonsoft.Json;
using System.Linq;
using System.Text;

[JsonObject(MemberSerialization.OptIn)]
public class Target : Targets.IARTarget, Targets.IAnalyticsDataTarget,
        Targets.IChapterData, Targets.IInitializableTarget, Targets.IRegisterTarget,
                Targets.ITargetTransform, IExperienceReactor
{
    #region Constants
    public const int NULL_CHAPTER = -1;

    public const float SCALE_FACTOR = 100f;
    public const float REVERSE_SCALE_FACTOR = 1 / SCALE_FACTOR;
    #endregion

    #region Inspector Structures
#if UNITY_EDITOR
    public enum SetTargetTransform
    {
        NONE = -1,
        LOAD_TARGET_ORIGIN = 0,
        UNSET_TARGET_ORIGIN
    }
#endif
    #endregion
    #region Experience
    #endregion
    #region Persistant Variables
    #region Identifiers
    /// <summary>
    /// The project ID.
    /// </summary>
    [JsonProperty]
    private string projectID = string.Empty;

    /// <summary>
    /// The target identifier. It is seperate from the name in order to alow
    /// an identifier to not have to change with a name change.
    /// </summary>
    [JsonProperty]
    private string targetID = string.Empty;

    /// <summary>
    /// The ID for the content that is run on the server.
    /// </summary>
    [JsonProperty]
    private string contentID = string.Empty;

#if UNITY_EDITOR
    /// <summary>
    /// 1 index versions of chapters for aesthetic inspector purposes.
    /// </summary>
    [SerializeField, ReadOnly]
    private List<int> chapterDisplayOrder;
#endif
    #endregion

    /// <summary>
    /// A graph of which chapter connect to later chapters, and in what ways.
    /// Note: To prevent cycles, no chapter should link to a chapter with a lower chapter number.
    /// </summary>
    [JsonProperty]
    private ChapterData[] chapters = new ChapterData[0];

    /// <summary>
    /// The dictionary of experiences for the given target.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, AExperience> experiences = new Dictionary<string, AExperience>();

    /// <summary>
    /// Keeps track of the most recently viewed chapter index.
    /// </summary>
    private int mostRecentlyViewedChapter = NULL_CHAPTER;
    #endregion
    #region Locals
    public delegate void ChapterReady(bool ready);

    #region Analytics
    private AnalyticsDefaultTargetParameters defaultAnalyticParameters;

    private IAnalyticsExperience analyticsExperience;
    private IAnalyticsVideo analyticsVideo;
    private IAnalyticsAudio analyticsAudio;

    private event Action<AnalyticsDefaultTargetParameters> activateEvent = 
                                                (AnalyticsDefaultTargetParameters analytics) => { };
    private event Action<AnalyticsDefaultTargetParameters> deActivateEvent = 
                                                (AnalyticsDefaultTargetParameters analytics) => { };
    private Action<AnalyticsDefaultTargetParameters, int, int> logChapterChangeAnalytic;
    #endregion

    /// <summary>
    /// Whether this target is in extended tracking
    /// </summary>
    [JsonProperty]
    private bool extendedTracking = false;

    /// <summary>
    /// Tracks the last time this target lost tracking status
    /// </summary>
    private DateTime lastTrackingLost = DateTime.MinValue;

    /// <summary>
    /// Target's tracking status
    /// </summary>
    private TrackingStatus trackingStatus = TrackingStatus.Unloaded;

    /// <summary>
    /// Gets the Unity game object associated w/target's tracker
    /// </summary>
    private GameObject gameObject = null;

    /// <summary>
    /// Tracks and manages chapters
    /// </summary>
    ChapterController chapterController = null;

    /// Local storage of _size (see public propery for details).
    private Vector2 size = Vector2.one * -1f;

    /// <summary>
    /// Each index in this list corresponds to the chapter index and every item
    /// in the array contains the URLs of files needed to for the given chapter
    /// that don't exist yet. This way we only have to calculate this once.
    /// </summary>
    private readonly Dictionary<int, string[]> downloadsNeededPerChapter = new Dictionary<int, string[]>();

    public string Name
    {
        get
        {
            if (gameObject != null)
            {
                return (gameObject.name);
            }

            return (null);
        }
    }

    public string TargetID
    {
        get
        {
            return this.targetID;
        }
    }

    public string ProjectID
    {
        get
        {
            return (this.projectID);
        }
    }

    public string ContentID
    {
        get
        {
            return (this.contentID);
        }
    }

    public Transform Transform {get ; private set ;}

    /// <summary>
    /// The dimensions of the tarket (in meters).
    /// </summary>
    public Vector2 Size
    {
        get
        {
            return size;
        }
    }

    public GameObject TargetGameObject
    {
        get
        {
            return (gameObject);
        }
    }

    public ChapterData[] Chapters
    {
        get
        {
            return chapters;
        }
    }

    public Dictionary<string, AExperience> Experiences
    {
        get
        {
            return experiences;
        }
    }

    public DateTime LastTrackingLost
    {
        get
        {
            return lastTrackingLost;
        }
    }

    /// <summary>
    /// The class name used to initialize this object the first time.
    /// This is still true even after AR origin is applied (i.e. a target changed
    /// to augmented reality).
    /// </summary>
    public Type OriginType {get; private set;}

    public TrackingStatus CurrentTrackingStatus
    {
        get
        {
            return trackingStatus;
        }
    }
    
    public bool ExtendedTracking
    {
        get { return extendedTracking; }
    }

    #endregion

    /// <summary>
    /// Return a string representation of the instance.
    /// </summary>
    /// <returns>Instance string.</returns>
	public override string ToString ()
	{
		return ("[Target: Name=" + Name + "]");
	}

    /// <summary>
    /// Initializes the Target class. Used by ParserFactory for initial
    /// origin mapping.
    /// </summary>
    /// <param name="gameObject"> </param>
    /// <param name="originType"> </param>
    /// <returns> error code</returns>
    public int Init(GameObject gameObject, Type originType, Vector2 size, CoreTrackableEventHandler trackableHandler)
    {
        try
        {
            this.gameObject = gameObject;

            defaultAnalyticParameters = new AnalyticsDefaultTargetParameters(targetID,
                ConfigurationManager.CurrentIdentity != null ?
                    ConfigurationManager.CurrentIdentity.AppID.ToString() : "Identity Invalid",
                                                   projectID,
                                                   contentID);

            chapterController = new ChapterController(this);

            Transform = this.gameObject.transform;
            OriginType = originType;
            this.size = size;

            chapterController.OnChangeChaptersStart += (int originChapter, int destinationChapter) =>
            {
                if (logChapterChangeAnalytic != null && mostRecentlyViewedChapter != destinationChapter)
                {
                    logChapterChangeAnalytic(defaultAnalyticParameters, mostRecentlyViewedChapter, destinationChapter);
                }
                if (destinationChapter != NULL_CHAPTER)
                {
                    mostRecentlyViewedChapter = destinationChapter;
                }
            };

            return 1;
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Target: Init: Exception caught: " + ex.ToString());
        }
        
        return -1;
    }

    public string[] GetDownloadsNeededForChapter(int chapterIndex)
    {
        if (downloadsNeededPerChapter.ContainsKey(chapterIndex))
        {
            return downloadsNeededPerChapter[chapterIndex];
        }

        if (chapters == null)
        {
            Utilities.Log.Error("Target: GetDownloadsNeededForChapter: The field for chapters is null.");
            return (null);
        }

        if (chapterIndex < 0 || chapterIndex >= chapters.Length)
        {
            Utilities.Log.Error(
                string.Format(
                    "Target: GetDownloadsNeededForChapter: The index {0} is out of the array bounds of 0 to {1}.",
                    chapterIndex,
                    chapters.Length));
            return (null);
        }

        ChapterData chapter = chapters[chapterIndex];

        if (chapter == null)
        {
            Utilities.Log.Error(string.Format(
                "Target: GetDownloadsNeededForChapter: The chapter at index {0} is null.",
                    chapterIndex));
            return (null);
        }
        HashSet<string> urls = new HashSet<string>();

        var exeriencesKeyChapter = chapters[chapterIndex].experienceKeys;

        for (int i = 0, length = exeriencesKeyChapter.Length; i < length; ++i)
        {
            string key = exeriencesKeyChapter[i];
            if (!experiences.ContainsKey(key))
            {
                continue;
            }

            AExperience exp = experiences[key];
            foreach (string str in exp.Downloads)
            {
                if (!urls.Contains(str)
                    && !string.IsNullOrEmpty(str))
                {
                    urls.Add(str);
                }
            }
        }

        string[] toReturn = urls.ToArray();
        this.downloadsNeededPerChapter.Add(chapterIndex, toReturn);
        return (toReturn);
    }

    public void InitExperienceAnalytics(AExperience experience)
    {
        if (experience == null)
        {
            Utilities.Log.Error(string.Format(
                "Target: InitExperienceAnalytics: Passed in experience was null."));
            return;
        }

        if (!experience.TargetValuesHaveBeenSet)
        {
            StringBuilder downloads = new StringBuilder(string.Empty);

            if (experience.Downloads != null)
            {
                for (int i = 0, length = experience.Downloads.Length; i < length; ++i)
                {
                    downloads.AppendFormat("{0}{1}", i > 0 ? "," : "", experience.Downloads[i]);
                }
            }

            experience.SetTargetValues(
                    this.size,
                    this.gameObject,
                    new AnalyticsDefaultExperienceParameters(experience.id, 
                                                            experience.GetType().ToString(),
                                                            experience.ExperienceName,
                                                            downloads.ToString(), 
                                                            experience.ShareTitle, 
                                                            targetID, 
                                                            projectID, 
                                                            contentID), 
                    this, this.analyticsExperience, this.analyticsVideo, this.analyticsAudio, this.chapterController);
        }
    }

    /// <summary>
    /// Registers a target chapter change to analytics.
    /// </summary>
    /// <param name="analytics">Analytics</param>
    public void RegisterWithAnalytics(IAnalyticsTarget analytics, IAnalyticsExperience analyticsExperience, IAnalyticsVideo analyticsVideo, IAnalyticsAudio analyticsAudio)
    {
        if (analytics == null)
        {
            return;
        }
        logChapterChangeAnalytic = analytics.LogTargetChapterChange;
        //Reset first
        activateEvent -= analytics.LogTargetAcquired;
        activateEvent += analytics.LogTargetAcquired;
        deActivateEvent -= analytics.LogTargetLost;
        deActivateEvent += analytics.LogTargetLost;
        this.analyticsExperience = analyticsExperience;
        this.analyticsVideo = analyticsVideo;
        this.analyticsAudio = analyticsAudio;
    }

    public void Activate(TrackingEffects.ITrackingEffectsCallbacks effectsCallbacks)
    {
        if (chapterController == null)
        {
            Utilities.Log.Error("Target: Activate: The chapter controller is null, it may hove not been initialized or lost.");
            return;
        }

        chapterController.effectsCallbacks = effectsCallbacks;

        bool wasExtendedTracked = CurrentTrackingStatus == TrackingStatus.ExtendedTracking;

        this.trackingStatus = TrackingStatus.Tracking;
        chapterController.PresentCurrentChapter();

        if (wasExtendedTracked) { return; }
        
        if (AnalyticsDefaultTargetParameters.targetCounter != null)
        {
            defaultAnalyticParameters.targetCount = AnalyticsDefaultTargetParameters.targetCounter.IncrementCount();
            activateEvent(defaultAnalyticParameters);
        }
        else
        {
            Utilities.Log.Error("Target: Activate: AnalyticsDefaultTargetParameters.targetCounter is null.");
        }
    }

    public void Deactivate()
    {
        trackingStatus = TrackingStatus.Untracked;
        lastTrackingLost = DateTime.UtcNow;

        ExperienceUI.HideExperienceUI();

        if (chapterController != null)
        {
            chapterController.Deactivate();
        }

        deActivateEvent(defaultAnalyticParameters);
    }

    /// <summary>
    /// Disposes object.
    /// </summary>
    public void Dispose()
    {
        // Dispose of the dynamically created experiences.
        foreach (AExperience experience in experiences.Values)
        {
            if (experience != null)
            {
                experience.Destroy();
            }
        }

        if (chapterController != null)
        {
            chapterController.Reset();
        }
        lastTrackingLost = DateTime.MinValue;

        trackingStatus = TrackingStatus.Unloaded;

        ResourceCleaner.Clean();
    }

    public void ExtendedTracked()
    {
        if (trackingStatus == TrackingStatus.Tracking)
        {
            trackingStatus = TrackingStatus.ExtendedTracking;
        }
        else
        {
            Debug.LogError(
                string.Format(
                    "Target: ExtendedTracked: GOING FROM {0} TO EXTENDED TRACKING SHOULDN'T HAPPEN",
                        trackingStatus),
                            this.gameObject);
        }
    }

    /// <summary>
    /// Based off what chapter is currently loaded, should start downloading all extra
    /// content needed for later chapters. This will keep downloading downloads,
    /// until there's nothing left to do.
    /// </summary>
    public void BeginDownloading()
    {
        if (chapterController != null)
        {
            chapterController.BeginDownloading();
        }
        else
        {
            Utilities.Log.Error("Target: BeginDownloading: The chapter controller is null, it may hove not been initialized or lost.");
        }
    }

    public bool CanGoBack()
    {
        return (chapterController.canGoBack);
    }

    public void Back()
    {
        chapterController.Back();
    }

    /// <summary>
    /// Determines whether to go back a chapter, or open a new webview, and
    /// responds.
    /// </summary>
    /// <param name="redirectUrl"> url to check</param>
    public void Redirect(string redirectUrl, string experienceId)
    {
        string redirectType;
        string redirectValue;

        // extract the url and the redirect type
        RedirectExperience.GetRedirectType(redirectUrl, out redirectType, out redirectValue);

        switch (redirectType)
        {
            case "chapter":
                int chapterIndex = NULL_CHAPTER;
                int.TryParse(redirectValue, out chapterIndex);
                chapterController.GotoChapterIndex(chapterIndex);
                return;
            case "back":
                Back();
                return;
            default:
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    if (!redirectUrl.Contains(GlobalDataKeys.IO.Protocols.HTTP) && !redirectUrl.Contains(GlobalDataKeys.IO.Protocols.HTTPS))
                    {
                        redirectUrl = GlobalDataKeys.IO.Protocols.HTTP + redirectUrl;
                    }
                    Utilities.Presentations.PresentWebPage(redirectUrl, string.Empty, GlobalDataKeys.ShareType.NONE, true, experienceId, targetID, projectID, contentID);
                }
                return;
        }
    }

    public void ChangeChapterIndex(int index)
    {
        if (index < 0 || index >= chapters.Length)
        {
            Utilities.Log.Error(string.Format(
                "Target: ChangeChapter: Was told to go to chapter's index {0} out of {1} chapters.",
                    index,
                    chapters.Length));
            return;
        }

        if (chapters[index].experienceKeys.Length == 0)
        {
            Utilities.Log.Debug("Experience keys are empty at index: " + index);
            return;
        }

        chapterController.GotoChapterIndex(index);
    }

    public void OpenWebview(string url, string experienceId)
    {
        Utilities.Presentations.PresentWebPage(url, string.Empty, GlobalDataKeys.ShareType.NONE, true, experienceId, targetID, projectID, contentID);
    }

    #region SharePanels
    /// <summary>
    /// Responds to the call to show the share panel.
    /// </summary>
    /// <param name="urlOrPath"> The URL or path to use (can be empty if usingScreenshot is true)</param>
    /// <param name="message"> The message </param>
    /// <param name="subject"> The subject (for text/html types, the title). Can be empty</param>
    /// <param name="shareType"> The share type</param>
    /// <param name="experience">The experience that called this event. Can be null</param>
    /// <param name="usingScreenshot">If true, the urlOrPath is ignored and a screenshot is generated</param>
    public void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, AExperience experience, bool usingScreenshot)
    {
        if (usingScreenshot)
        {
            if (!string.IsNullOrEmpty(urlOrPath))
            {
                // The string passed in is a path on the device, we are sharing an image, not a screenshot.
                Utilities.SharePanels.ShowSharePanelForImage(urlOrPath,
                    message, subject, shareType, experience);
            }
            else
            {
                // No path or URL is provided, so we take a screenshot and wait until the screenshot is taken
                // to look up an icon key and call either ShowSharePanelForImage or ShowSharePanelForURL from
                // there to share that local image.
                Utilities.SharePanels.ShowSharePanelForScreenshot(message,
                    subject, shareType, experience);
            }
        }
        else
        {
            // We are sharing a URL, not a local path, or an image.
            Utilities.SharePanels.ShowSharePanelForURL(urlOrPath,
                message, subject, shareType, experience);
        }
    }
    #endregion

    /// <summary>
    /// Determines whether an index chapter is ready.
    /// </summary>
    /// <param name="index"> the index to check</param>
    /// <returns>whether it was downloaded or not</returns>
    public bool IsChapterReady(int index)
    {
        if (index >= Chapters.Length || index < 0)
        {
            return false;
        }

        return Chapters[index].hasDownloadedAllNeededFiles;
    }
}

#region Target Partial Classes
#region Chapters
namespace Targets.Chapters
{
    internal class ChapterController : IChapterChanger
    {
        private event System.Action<int, int> onChangeChaptersStart = (int currentChapterIndex,
                                                int nextChapterIndex) => { };

        private event System.Action<int, int> onChangeChaptersFinished = (int lastChapterIndex,
                                                int currentChapterIndex) => { };

        public event System.Action<int, int> OnChangeChaptersStart
        {
            add
            {
                onChangeChaptersStart -= value;
                if (value != null)
                {
                    onChangeChaptersStart += value;
                }
            }
            remove
            {
                onChangeChaptersStart -= value;
            }
        }

        public event System.Action<int, int> OnChangeChaptersFinished
        {
            add
            {
                onChangeChaptersFinished -= value;
                if (value != null)
                {
                    onChangeChaptersFinished += value;
                }
            }
            remove
            {
                onChangeChaptersFinished -= value;
            }
        }

        private const int INVALID_CHAPTER_INDEX = -1;
        private readonly IChapterData chapterData;
        internal TrackingEffects.ITrackingEffectsCallbacks effectsCallbacks;

        private readonly Stack<int> prevChapters = new Stack<int>();
        private readonly Queue<int> nextChapter = new Queue<int>();
        private System.Action setChapterAction;

        private System.Action finishedTransitionAction;
        private TransitionController transitionController;

        private IORequestsHandler downloadRequest;
        private int prevIndex = INVALID_CHAPTER_INDEX;
        private int transitionToIndex = INVALID_CHAPTER_INDEX;
        private int downloadingIndex = INVALID_CHAPTER_INDEX;

        /// <summary>
        /// Constructs the chapter controller
        /// </summary>
        internal ChapterController(IChapterData chapterData)
        {
            this.chapterData = chapterData;
            index = INVALID_CHAPTER_INDEX;
            setChapterAction = ProcessChapter;
            finishedTransitionAction = ApplyChapterSettings;
        }

        internal bool canGoBack
        {
            get
            {
                return prevChapters.Count > 0;
            }
        }
        public int index
        {
            get; private set;
        }

        private void ClearDownloadRequest()
        {
            if (downloadRequest != null)
            {
                downloadRequest.Cancel();
            }
        }

        internal void Deactivate()
        {
            ClearDownloadRequest();

            if (effectsCallbacks != null)
                effectsCallbacks.TargetIsDeActive(chapterData);

            IEnumerable<ITransitionable> toDeactivate = new ITransitionable[0];

            string[] chapterKeys = index != INVALID_CHAPTER_INDEX ? 
                chapterData.Chapters[index].experienceKeys : null;

            if (chapterKeys != null)
            { 
                switch (chapterData.Chapters[index].trackingLossAction)
                {
                    case TrackingLossAction.Disable:
                        toDeactivate = chapterData.Experiences.Where((experiencePair) =>
                        {
                            return chapterKeys.Contains(experiencePair.Key) && chapterData.Experiences[experiencePair.Key].TargetValuesHaveBeenSet;
                        }).Select(experience => experience.Value);
                        break;
                    case TrackingLossAction.Persist:
                        IEnumerable<AExperience> toModify = chapterData.Experiences.Where((experiencePair) => 
                        {
                            return chapterKeys.Contains(experiencePair.Key);
                        }).Select(experience => experience.Value);
                        foreach (AExperience experience in toModify)
                        {
                            //Since we want to persist, we need to tell the experience to update location to center the screen
                            experience.SetLocation(ExperienceLocation.CenterScreen);
                        }
                        break;
                }
            }
            else
            {
                // A new chapter device origin target is allowed for multiple origin target tracker
                // and the reset action on the current target may get called twice (as the
                // second tracker may find the same target as the first). This causes an exception
                // as the device will try to deactivate targets twice (the second time chapterKeys == null 
                // and index == -1 due to this reset causing it to be -1.
                Utilities.Log.Debug(string.Format("ChapterController: Deactivate: Called while in a chapter with no experiences! Chapter {0}.", index));
                FinishedDeactivating();
                return;
            }

            finishedTransitionAction = FinishedDeactivating;

            this.ActivateNewTransitionController(new TransitionController(
                                        toDeactivate,
                                        TransitionType.None,
                                        new ITransitionable[0],
                                        TransitionType.None,
                                        ExperienceLocation.Target,
                                        AExperience.DeactivationReason.TargetTrackingLost,
                                        null, FinishSettingChapter));
        }

        internal void Reset()
        {
            ClearDownloadRequest();
            index = prevIndex = INVALID_CHAPTER_INDEX;
            prevChapters.Clear();
            FinishedDeactivating();
        }

        internal void Back()
        {
            if (canGoBack)
            {
                int chapter = prevChapters.Pop();
                SetChapter(chapter);
            }
        }

        internal void GotoChapterIndex(int chapter)
        {
            if (chapter == index)
            {
                return;
            }

            if (index != INVALID_CHAPTER_INDEX)
            {
                prevChapters.Push(index);
            }

            SetChapter(chapter);
        }

        internal void PresentCurrentChapter()
        {
            ExperienceUI.ShowExperienceUI();

            if (index != INVALID_CHAPTER_INDEX)
            {
                ProcessChapter();
            }
            else
            {
                ExperienceUI.ClearExperienceUI();
                GotoChapterIndex(0);
            }
        }

        /// <summary>
        /// Based off what chapter is currently loaded, should start downloading all extra
        /// content needed for later chapters. This will keep downloading downloads,
        /// until there's nothing left to do.
        /// </summary>
        internal void BeginDownloading()
        {
            DownloadChapter(0);
        }

        private void DownloadChapter(int indexToDownload)
        {
            if (downloadRequest != null)
            {
                Utilities.Log.Error(
                    "ChapterController: DownloadChapter: Is currently waiting on a download and has an active request.");
                return;
            }

            if (downloadingIndex != INVALID_CHAPTER_INDEX)
            {
                Utilities.Log.Error("ChapterController: DownloadChapter: Is currently waiting on the index of " +
                    INVALID_CHAPTER_INDEX.ToString() + " to download.");
                return;
            }

            ProfileReport.Report(ProfileReport.ProfileType.DownloadChapter, ProfileReport.ProfileFlag.Begin, indexToDownload.ToString());

            string[] downloads = chapterData.GetDownloadsNeededForChapter(indexToDownload);

            if (downloads == null)
            {
                Utilities.Log.Error(string.Format(
                    "ChapterController: DownloadChapter: Could not determine the needed downloads for the index of {0}.",
                        indexToDownload));
                return;
            }

            if (downloads.Length == 0)
            {
                ChapterDownloadsFinished(indexToDownload, null);
                return;
            }

            downloadingIndex = indexToDownload;

            downloadRequest =
                IOManager.Download(downloads, new IOManager.IORequestDownloadComplete(DownloadRequestComplete));
        }

        private void DownloadRequestComplete(string[] requestedURLs, string error)
        {
            if (downloadRequest == null)
            {
                Utilities.Log.Error("ChapterController::DownloadRequestComplete - downloadRequest == null");
                return;
            }

            downloadRequest = null;

            bool requestCanceled = string.Compare(error, GlobalDataKeys.IO.CANCELED, StringComparison.OrdinalIgnoreCase) == 0;

            if (!requestCanceled && downloadingIndex == INVALID_CHAPTER_INDEX)
            {
                Utilities.Log.Error(string.Format(
                        "ChapterController: DownloadRequestComplete: Received complete message when not tracking a chapter that is downloading with an error=\"{0}\".",
                        error));
                return;
            }

            int justDownloadedIndex = downloadingIndex;

            downloadingIndex = INVALID_CHAPTER_INDEX;
            ChapterDownloadsFinished(justDownloadedIndex, error);
        }

        private void SetChapter(int chapter)
        {
            int total = chapterData.Chapters.Length;

            if (chapter < 0 || chapter >= total)
            {
                Utilities.Log.Error(string.Format(
                    "ChapterController: SetChapter: Chapter requested {0} is out of range of chapter index within total chapter count of {1}.",
                        chapter, chapterData != null ? (
                            chapterData.Chapters != null ? chapterData.Chapters.Length.ToString() : "(chapterData.Chapters is null)")
                            : "chapterData is null"));
                return;
            }

            nextChapter.Enqueue(chapter);
            setChapterAction();
        }

        private void UpdateChapterQueue()
        {
            if (nextChapter.Count == 0)
            {
                setChapterAction = ProcessChapter;
            }
            else
            {
                ProcessChapter();
            }
        }

        private void ProcessChapter()
        {
            if (transitionToIndex != INVALID_CHAPTER_INDEX)
            {
                while (nextChapter.Count > 0 && nextChapter.Peek() == transitionToIndex)
                {
                    nextChapter.Dequeue();
                }
                return;
            }

            setChapterAction = (() => { });

            if (nextChapter.Count == 0)
            {
                if (index == INVALID_CHAPTER_INDEX)
                {
                    Utilities.Log.Warning("Target: ProcessChapter: Did not have a new chapter, and the current index is INVALID_CHAPTER_INDEX");
                    return;
                }

                transitionToIndex = index;
                index = INVALID_CHAPTER_INDEX;
            }
            else
            {
                transitionToIndex = nextChapter.Dequeue();
            }

            prevIndex = index;

            if (!chapterData.Chapters[transitionToIndex].hasDownloadedAllNeededFiles)
            {
                if (effectsCallbacks != null) { effectsCallbacks.ChapterStartedDownloading(chapterData); }
                if (downloadRequest == null)
                {
                    DownloadChapter(transitionToIndex);
                }
            }
            else
            {
                ActivateChapter(transitionToIndex);
            }
        }

        private int ChooseNextChapterToDownload(int lastIndexDownloaded)
        {
            if (transitionToIndex >= 0 && transitionToIndex < chapterData.Chapters.Length && !chapterData.Chapters[transitionToIndex].hasDownloadedAllNeededFiles)
            {
                return transitionToIndex;
            }
            else
            {
                for (int i = 0, end = chapterData.Chapters.Length; i < end; i++)
                {
                    if (!chapterData.Chapters[i].hasDownloadedAllNeededFiles)
                    {
                        return i;
                    }
                }
            }
            
            return INVALID_CHAPTER_INDEX;
        }

        private void ChapterDownloadsFinished(int justDownloadedIndex, string error)
        {
            ProfileReport.Report(ProfileReport.ProfileType.DownloadChapter, ProfileReport.ProfileFlag.End, justDownloadedIndex.ToString());

            if (transitionToIndex == justDownloadedIndex && effectsCallbacks != null)
            {
                effectsCallbacks.ChapterIsDoneDownloading(chapterData);
            }

            // Simplify our control flow with early exits.
            if (CheckAndRespondToDownloadErrors(justDownloadedIndex, error))
            {
                return;
            }
            
            ChapterData chapter = chapterData.Chapters[justDownloadedIndex];
            chapter.hasDownloadedAllNeededFiles = true;
            InitializeExperienceAnalytics(chapter);

            if (justDownloadedIndex == transitionToIndex)
            {
                ActivateChapter(transitionToIndex);
            }

            int nextIndexToDownload = transitionToIndex;
            if (nextIndexToDownload != INVALID_CHAPTER_INDEX
                && chapterData.Chapters[nextIndexToDownload].hasDownloadedAllNeededFiles)
            {
                nextIndexToDownload = INVALID_CHAPTER_INDEX;
            }

            if (nextIndexToDownload == INVALID_CHAPTER_INDEX)
            {
                nextIndexToDownload = ChooseNextChapterToDownload(justDownloadedIndex);
            }

            if (nextIndexToDownload >= 0 && nextIndexToDownload < chapterData.Chapters.Length)
            {
                DownloadChapter(nextIndexToDownload);
            }
        }

        /// <summary>
        /// Checks the download finished by checking for errors.
        /// </summary>
        /// <param name="justDownloadedIndex">The just downloaded index returned from the callback.</param>
        /// <param name="error">The error returned under certain circumstances.</param>
        /// <returns>true if we have an error, false otherwise.</returns>
        private bool CheckAndRespondToDownloadErrors(int justDownloadedIndex, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                // bubble things up so we don't get stuck in a half transitioned state.
                DeactivateTransitionController();
                string log = (string.Format(
                    "ChapterController: ChapterDownloadsFinished: Just finished downloading #{0} and Received error {1}.",
                        justDownloadedIndex, error));

                if (string.Compare(error, GlobalDataKeys.IO.CANCELED, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Utilities.Log.Debug(log);
                }
                else
                {
                    Utilities.Log.Error(log);
                }
                return true;
            }

            if (justDownloadedIndex < 0 || justDownloadedIndex >= chapterData.Chapters.Length)
            {
                Utilities.Log.Error(string.Format(
                    "ChapterController: ChapterDownloadsFinished: Was told that it finished its downloads when it's chapter controller was on an invalid index {0}.",
                        justDownloadedIndex));
                return true;
            }

            return false;
        }

        private void InitializeExperienceAnalytics(ChapterData chapter)
        {
            string[] toInitialize = chapter.experienceKeys;

            for (int i = 0, length = toInitialize.Length; i < length; ++i)
            {
                string key = toInitialize[i];
                if (!this.chapterData.Experiences.ContainsKey(key))
                {
                    continue;
                }

                AExperience exp = this.chapterData.Experiences[key];
                chapterData.InitExperienceAnalytics(exp);
            }
        }

        private void ActivateChapter(int nextChapter)
        {
            transitionToIndex = INVALID_CHAPTER_INDEX;
            index = nextChapter;

            onChangeChaptersStart(prevIndex, index);

            ChapterData newChapter = chapterData.Chapters[index];

            IEnumerable<ITransitionable> deactiveList;
            IEnumerable<ITransitionable> activateList;

            GroupExperienceForTransitions(chapterData.Experiences, 
                prevIndex != INVALID_CHAPTER_INDEX ? chapterData.Chapters[prevIndex].experienceKeys : null,
                    newChapter.experienceKeys, 
                        out deactiveList, 
                            out activateList);

            finishedTransitionAction = ApplyChapterSettings;

            ActivateNewTransitionController(new TransitionController(
                deactiveList,
                prevIndex != INVALID_CHAPTER_INDEX ? chapterData.Chapters[prevIndex].transition.end : TransitionType.None,
                activateList,
                newChapter.transition.start,
                ExperienceLocation.Target,
                AExperience.DeactivationReason.EndChapter,
                effectsCallbacks, FinishSettingChapter));
        }

        public void CleanupForEarlyExit()
        {
            if (transitionController != null)
            {
                transitionController.CleanupForEarlyExit();
            }
            FinishSettingChapter();
        }

        private void FinishSettingChapter()
        {
            DeactivateTransitionController();
            onChangeChaptersFinished(prevIndex, index);
            finishedTransitionAction();
        }

        private void ApplyChapterSettings()
        {
            if (ApplicationManager.DefaultLight != null && 
                index >= 0 && index <= chapterData.Chapters.Length)
            {
                ApplicationManager.DefaultLight.enabled = chapterData.Chapters[index].defaultLighting;
            }
            UpdateChapterQueue();
        }

        private void FinishedDeactivating()
        {
            DeactivateTransitionController();
            
            nextChapter.Clear();
            transitionToIndex = INVALID_CHAPTER_INDEX;
            setChapterAction = ProcessChapter;
        }

        private void ActivateNewTransitionController(TransitionController transitionController)
        {
            DeactivateTransitionController();

            this.transitionController = transitionController;
            this.transitionController.Activate();
        }

        private void DeactivateTransitionController()
        {
            if (transitionController != null)
            {
                transitionController.DeActivate();
                transitionController = null;
            }
        }

        private static void GroupExperienceForTransitions(Dictionary<string, AExperience> experiences,
                        string[] oldKeys, string[] newKeys, out IEnumerable<ITransitionable> deactivate,
                                                            out IEnumerable<ITransitionable> activate)
        {
            string[] deactivateKeys = oldKeys != null ? oldKeys.Where((oldKey) => 
            {
                return newKeys == null || !newKeys.Contains(oldKey);
            }).ToArray() : new string[] { };

            string[] activateKeys = newKeys != null ? newKeys.Where((newKey) =>
            {
                return oldKeys == null || !oldKeys.Contains(newKey);
            }).ToArray() : new string[] { };

            deactivate = deactivateKeys.Where((key) => { return experiences.ContainsKey(key); }).Select((key) => experiences[key]);
            activate = activateKeys.Where((key) => { return experiences.ContainsKey(key); }).Select((key) => experiences[key]);
        }
    }
}
#endregion
#endregion
