using Targets.Chapters;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using Utilities;
using Utilities.Extensions;

using UI.Cards;

/// <summary>
/// Experience handler is the bridge between the primary logic code of Experience and the concrete MonoBehaviour.
/// It handles passing methods down to the experience code and synching GameObject states up from the Experience code.
/// </summary>
public class ExperienceHandler : MonoBehaviour, IExperienceServicer {

	public IAnalyticsExperience analyticsExperience { get; protected set; }

    public IAnalyticsVideo analyticsVideo { get; protected set; }

    public IAnalyticsAudio analyticsAudio { get; protected set; }

    public AnalyticsDefaultExperienceParameters AnalyticsDefaultParams {
        get { return experienceData.AnalyticsDefaultParams; }
    }

    public AExperience Experience {
        get { return experienceData; }
    }

	public IChapterChanger chapterChanger { get; protected set; }

    private AExperience experienceData;
    private IExperienceReactor experienceReactor;

    /// <summary>
    /// This function is where we populate the handler with the reactor and experience data we need.
    /// We also ensure the experience receives a data target - which tells it where to live in 3D space, etc.
    /// </summary>
    /// <param name="experienceData"></param>
    public void Init(AExperience experienceData,
        IExperienceReactor experienceReactor,
		IAnalyticsExperience analyticsExperience,
        IAnalyticsVideo analyticsVideo,
        IAnalyticsAudio analyticsAudio,
		IChapterChanger chapterChanger) {

        //Reference the incoming data.
        this.experienceData = experienceData;
        this.experienceReactor = experienceReactor;
        this.analyticsExperience = analyticsExperience;
        this.analyticsVideo = analyticsVideo;
        this.analyticsAudio = analyticsAudio;
		this.chapterChanger = chapterChanger;

        //Gather and subscribe to any handler clients that were added to the application prefab.
        GatherSubscribers();
    }


	/* We want to grab correct handler subscriber references regardless of whether the experience was added
		as a sibling, a child or an ExperienceUI view
	*/
	public void GatherSubscribers() {

		//Get any experience handler subscribers in children nested under us as a targetable in scene.
		var experienceHandlerSubscribers = new List<iExperienceHandlerSubscriber>();
		// Subscribers are taken both from this object and from the experience UI root, so UI views
		// receive the handler too.
		experienceHandlerSubscribers.AddRange(gameObject.GetInterfacesInChildren<iExperienceHandlerSubscriber>());

		//Get the experience UI root.
		var experienceRoot = ExperienceUI.GetExperienceRoot();

		//Get any experience handler subscribers that may exist in the experience view controller.
		if (experienceRoot != null) {
			experienceHandlerSubscribers.AddRange(experienceRoot.GetInterfacesInChildren<iExperienceHandlerSubscriber>());
		}

		//Set up any handler subscribers by giving them a reference to this handler so they can get/set data from the experience.
		foreach (var experienceHandlerSubscriber in experienceHandlerSubscribers) {

			if (experienceHandlerSubscriber != null) {
				experienceHandlerSubscriber.SetExperienceHandler(this);
			} else {
				Log.Error("ExperienceHandler: Init: Failed to set subscriber as they where null.");
			}
		}
	}

	/// <summary>
	/// Re-links subscribers whenever the object is enabled again, since UI views may have changed
	/// while it was hidden.
	/// </summary>
	public void OnEnable() {

		if(experienceData != null) {
			GatherSubscribers();
		}
	}

	//Need this to allow handlers to double init
	public IEnumerator Start() {

		if(experienceData != null) {
			GatherSubscribers();
		}

		// A second pass one frame later reaches subscribers created during the first frame.
		yield return new WaitForEndOfFrame();

		if(experienceData != null) {
			GatherSubscribers();
		}
	}

    public string GetVideoUrlByIndex(int identifier) {
        var arExperienceData = experienceData as ARExperience;

        if (arExperienceData == null) {
            Log.Error("Experience Handler: Get Video Url By Index: Experience data was not an AR Experience.");
            return null;
        }

        if (arExperienceData.videoURLs == null) {
            Log.Error("Experience Handler: Get Video Url By Index: ar Experience's videoURLs array was not set.");
            return null;
        }

        // Valid range is 0 to Length - 1; any other index returns null with an error.
        if (identifier >= arExperienceData.videoURLs.Length || identifier < 0) {
            Log.Error("Experience Handler: Get Video Url By Index: Video Identifier is not within the bounds of the ar Experience's videoURLs array.");
            return null;
        }

        // Returns the local cached path, not the remote URL.
        return IOManager.GetLocalPath(arExperienceData.videoURLs[identifier].URL);
    }

    public void PlayFullScreenMovie(string videoUrl) {
        if (!string.IsNullOrEmpty(videoUrl)) {

            Utilities.Log.ReportEvent("PlayFullScreenMovie",videoUrl);
            Handheld.PlayFullScreenMovie(videoUrl);
        } else {
            Debug.LogError("Video URL is null");
        }
    }

    public string GetVideoRemoteUrlByIndex(VideoPlayerBehaviorImpl.VideoIdentifier identifier) {
        var arExperienceData = experienceData as ARExperience;

        if (arExperienceData == null) {
            Log.Error("Experience Handler: Get Video Url By Index: Experience data was not an AR Experience.");
            return null;
        }

        //Not checking for videoUrl != null, because it should not be able to get to this point if it was null.
        //This function has to be called after receiving the video content asset.
        //ie: asset listener calls this function.

        if (arExperienceData.videoURLs.Length <= (int)identifier || (int)identifier < 0) {
            Log.Error("Experience Handler: Get Video Url By Index: Video Identifier is not within the bounds of the ar Experience's streamingVideoURLs array.");
            return null;
        }

        return arExperienceData.videoURLs[(int)identifier].URL;
    }

    public AnalyticsDefaultVideoParameters GenerateDefaultVideoParameters()
    {
        // Stays true for any experience that is not a video, including when no experience is set.
        bool autoPlay = true;
        var data = experienceData as VideoExperience;
        if (data != null)
        {
            autoPlay = data.startOptions.option == MediaExperience.StartOptions.Option.AutoPlay;
        }

        return new AnalyticsDefaultVideoParameters(
            experienceData != null ? experienceData.id : "null",
            autoPlay);
    }

    public AnalyticsDefaultAudioParameters GenerateDefaultAudioParameters()
    {
        bool autoPlay = true;
        var data = experienceData as AudioExperience;
        if (data != null)
        {
            autoPlay = data.startOptions.option == MediaExperience.StartOptions.Option.AutoPlay;
        }

        return new AnalyticsDefaultAudioParameters(
            experienceData != null ? experienceData.id : "null",
            autoPlay);
    }

    public void RegisterForEventDeactivate(System.Action<AExperience.DeactivationReason> deactivatedEvent)
    {
        experienceData.RegisterForEventDeactivate(deactivatedEvent);
    }
    public void UnregisterForEventDeactivate(System.Action<AExperience.DeactivationReason> deactivatedEvent)
    {
        experienceData.UnregisterForEventDeactivate(deactivatedEvent);
    }
    public void RegisterForPlayEvent(System.Action<System.Action> registerMethod)
    {
        var mediaData = experienceData as MediaExperience;
        if (mediaData != null)
        {
            mediaData.RegisterForPlayEvent(registerMethod);
        }
    }
    public void RegisterForReachedEndEvent(System.Action<System.Action<MediaPlayer>> registerMethod)
    {
        var mediaData = experienceData as MediaExperience;
        if (mediaData != null)
        {
            mediaData.RegisterForReachedEndEvent(registerMethod);
        }
    }

    //
    // Forwarding routines
    //

    public void Redirect() {
        experienceReactor.Redirect(experienceData.Redirect, experienceData.id);
    }

    public void ChangeChapter(int chapterID) {
        experienceReactor.ChangeChapterIndex(chapterID);
    }

    public void Back() {
        experienceReactor.Back();
    }

    public bool CanGoBack() {
        return experienceReactor.CanGoBack();
    }

    public int GetCardID() {
        return experienceData.CardID;
    }

    public string GetTargetID() {
        return experienceData.TargetID;
    }

    public GameObject GetTarget() {
        return experienceData.targetGameObject;
    }

    public string GetExperienceID() {
        return experienceData.id;
    }
    
    public string GetContentID() {
        return experienceData.ContentID;
    }

    public string GetProjectID() {
        return experienceData.ProjectID;
    }

    public void OpenWebview(string url) {
        experienceReactor.OpenWebview(url, experienceData.id);
    }

    public void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, bool usingScreenshot) {
        // An empty subject falls back to the localised default, then to a fixed text.
        if (string.IsNullOrEmpty(subject)) {
            if (Localization.Exists(GlobalDataKeys.MessageKeys.SHARE_SUBJECT))
                subject = Localization.Get(GlobalDataKeys.MessageKeys.SHARE_SUBJECT);
            else
                subject = "placeholderSubject";
        }
        experienceReactor.ShowSharePanel(urlOrPath, message, subject, shareType, Experience, usingScreenshot);
    }
    
    public bool IsChapterReady(int chapter) {
        return experienceReactor.IsChapterReady(chapter);
    }

    /// <summary>
    /// Sets all views in <see cref="ExperienceUI"/> to inactive, except those in the list.
    /// Almost all views are called from within this Experience class, so we allow all views to be controlled from within this class.
    /// </summary>
    /// <param name="panels"></param>
    public void ShowUI(GameObject[] panels) {
        ExperienceUI.SetExperienceView(panels);
    }

    public void AddToFavorites()
    {
        experienceData.AddToFavorites();
    }

    public bool CheckIfInFavorites() {
		if(CardManager.HasCardColumn(CardColumnType.Favorites)) {
			// Compares by card id, so -1 matches a favourite only if one has that id.
			for(int i = 0; i < CardManager.favorites.cards.Count; i++) {
				if(CardManager.favorites.cards[i].ID.Equals(GetCardID())) {
					Debug.Log(string.Format("Card : {0} found in favorites", GetCardID()));
					return true;
				}
			}
			Debug.LogWarning(string.Format("Card : {0} not found in favorites", GetCardID()));
		} else
			Debug.LogWarning("CardManager does not contain column for favorites");
		return false;
    }
}
