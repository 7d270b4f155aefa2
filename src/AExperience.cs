using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UI.Cards;
using UnityEngine;
using Utilities;
using Utilities.Extensions;

using Targets;
using Targets.AR;
using Targets.Chapters;
using Targets.Chapters.Transitions;

/// <summary>
/// Base for a piece of content on a target: holds its target, analytics, card and chapter wiring,
/// and drives the prepare, activate, deactivate and persist cycle.
/// </summary>
public abstract class AExperience : ITransitionable
{
	public string id;
	
    //The name given to this experience which is used in the editor
    public string name
    {
        get;
        private set;
    }

    //The name given to this experience for tracking purposes.
    //Can be overridden by subclasses to change what is used.
    public virtual string ExperienceName
    {
        get
        {
            return name;
        }
    }
    public enum DeactivationReason
    {
        EndChapter,
        TargetTrackingLost,
        Error
    }

    //The Redirect. This will either be a chapter index e.g. Chapter::0, or an action e.g. UX::[web::xyz.com]
    public abstract string Redirect
    {
        get;
    }

    //Downloads that have to be locally cached for the experience to function. 
    public abstract string[] Downloads
    {
        get;
    }

	//This bool determines whether or not the SetTargetValues function has been called and was able to complete.
	public bool TargetValuesHaveBeenSet {
		get;
		private set;
	} = false;

	private System.Action<ITransitionable, GameObject> preparationCompleteCallback;
    
	//ONLY provides it to be used as reference!!!
	//This does not get updated on every save property
    private UI.Cards.CardDataBinding card;

    //System to hold the card for this experience
    public int CardID
    {
        // Returns -1 when no card is bound; AddToFavorites treats any value of 0 or more as an
        // explicit card id.
        get { return cardBase != null ? cardBase.ID : (card != null && card.GetCard(this) != null ? card.GetCard(this).ID : -1); }
    }

    public string CardURL
    {
        get { return cardBase != null ? cardBase.URL : string.Empty; }
    }

    public string TargetID
    {
		get
		{
			// "-1" marks a reactor that is missing or does not supply analytics data.
			return reactor != null && reactor is IAnalyticsDataTarget ? ((IAnalyticsDataTarget)reactor).TargetID : "-1";
		}
		
    }

    public string ProjectID
    {
		get
		{
			return reactor != null && reactor is IAnalyticsDataTarget ? ((IAnalyticsDataTarget)reactor).ProjectID : "-1";
		}
    }

    public string ContentID
    {
		get
		{
			return reactor != null && reactor is IAnalyticsDataTarget ? ((IAnalyticsDataTarget)reactor).ContentID : "-1";
		}
    }

    //System to hold the GameObject for this experience
    public GameObject targetGameObject
    {
        get;
        private set;
    } = null;
	
    public AnalyticsDefaultExperienceParameters AnalyticsDefaultParams {
        get { return analyticsDefaultParams; }
    }

    public virtual string ShareTitle {
        get {
            if (cardBase != null) {
                return cardBase.Title;
            } else if (card != null && card.GetCard(this) != null){
                return card.GetCard(this).Title;
            }
            return string.Empty;
        }
    }

    [JsonIgnore]
    private CardBase cardBase;

    private GameObjectState prepersistObjectState;
    private Vector2 targetSize = Vector2.one * -1;
    private IExperienceReactor reactor;
    protected IAnalyticsExperience analyticsExperience;
    private IAnalyticsVideo analyticsVideo;
    private IAnalyticsAudio analyticsAudio;
    private IChapterChanger chapterChanger;

    private bool isActive = false;
    /// <summary>
    /// Setting to the current value does nothing. Going inactive removes the card from the
    /// experience column; going active resolves the card if needed and adds it.
    /// </summary>
    private bool active {
        set {
            if (isActive != value) {
                isActive = value;
                if (!isActive) {
                    if (CardManager.HasCardColumn(CardColumnType.Experience) && cardBase != null) {
                        CardManager.experiences.Remove(cardBase);
                    }
                }
                else {
                    if (CardManager.HasCardColumn(CardColumnType.Experience)) {
                        if(cardBase == null && card != null)
                            cardBase = card.GetCard(this);
                        if (cardBase != null) {
                            CardManager.experiences.Add(cardBase);
                        }
                    }
                }
            }
        }
        get {
            return isActive;
        }
    }
    private ExperienceHandler handler;

    private bool HasCardData {
        get { return card != null; }
    }

	protected AnalyticsDefaultExperienceParameters analyticsDefaultParams;

	#region outter interactions

	/// <summary>
	/// Only the first call takes effect; later calls are ignored even with different values.
	/// </summary>
	public void SetTargetValues(Vector2 targetSize, GameObject parent, AnalyticsDefaultExperienceParameters analyticsDefaultParams, IExperienceReactor reactor, IAnalyticsExperience analyticsExperience, IAnalyticsVideo analyticsVideo, IAnalyticsAudio analyticsAudio, IChapterChanger chapterChanger) {
		if(!TargetValuesHaveBeenSet) {
			TargetValuesHaveBeenSet = true;
			this.targetSize = targetSize;
			targetGameObject = parent;
			this.analyticsDefaultParams = analyticsDefaultParams;
			this.reactor = reactor;
			this.analyticsExperience = analyticsExperience;
			this.analyticsVideo = analyticsVideo;
			this.analyticsAudio = analyticsAudio;
			this.chapterChanger = chapterChanger;
		}
	}

    public void SetLocation(ExperienceLocation newLocation)
    {
    }

    /// <summary>
    /// Marks inactive first, which pulls the card from the experience column, then disposes every
    /// IDisposable under the object before the subclass cleanup.
    /// </summary>
    public void Destroy() {
        active = false;

        //Dispose of the children
        if (gameObject != null) {
            var disposableObjects = gameObject.GetInterfacesInChildren<IDisposable>();
            foreach (var disposable in disposableObjects) {
                disposable.Dispose();
            }
        }
        
        DoDestory();
    }

    private event Action<DeactivationReason> OnDeactivatedEvent;
    public void RegisterForEventDeactivate(Action<DeactivationReason> deactivatedEvent)
    {
        // Removing before adding keeps a handler from being registered twice.
        OnDeactivatedEvent -= deactivatedEvent;
        OnDeactivatedEvent += deactivatedEvent;
    }
    public void UnregisterForEventDeactivate(Action<DeactivationReason> deactivatedEvent)
    {
        OnDeactivatedEvent -= deactivatedEvent;
    }

	//TRANSITIONABLE:
	public GameObject transitionGameObject {
		get;
		private set;
	}

    //only should be called if gameObject is 'disabled'
    public void PrepareToActivate(Action<ITransitionable, GameObject> preparationCompleteCallback){
        // Compares against null so the call does nothing when this reference is null.
        if(this == null) {
            return;
        }
		this.preparationCompleteCallback = preparationCompleteCallback;
		// A false result means creation has been started; the stored callback then runs later from
		// HandleExperienceCreated.
		if(DoPrepare()) {
			this.preparationCompleteCallback = null;
		   	preparationCompleteCallback?.Invoke(this, gameObject);
		}
    }

    public void Activate(ExperienceLocation location)
    {
        // Counters and the start event are recorded only when this is not active and its object is
        // absent or hidden, so a repeated call logs nothing.
        if (!active) {
            if (gameObject == null || !gameObject.activeSelf) {
                analyticsDefaultParams.experienceCount =
                    AnalyticsDefaultExperienceParameters.experienceCounter.IncrementCount();
                analyticsDefaultParams.targetCount = AnalyticsDefaultTargetParameters.targetCounter.Count;
                analyticsExperience?.LogExperienceStarted(analyticsDefaultParams, chapterChanger.index);
                DoActivate();
                active = true;
            }
        }
    }

    public void Deactivate(DeactivationReason reason)
    {
        if(!active){ return; }
		// Cleared before the event and subclass logic so a re-entrant call returns at the check
		// above.
		active = false;

        OnDeactivatedEvent?.Invoke(reason);

        //Do our general logic for when we deactivate an experience (Gameobject.SetActive(false), etc.)
        DoDeactivate();

        //Make sure the experiences are ready for the next time they're activated.
        if(reason == DeactivationReason.EndChapter)
        {
            //For some reason experiences can be destroyed without anyone's knowledge on iOS.
            //Add in the null checks here for safety.
            if (gameObject != null)
            {
                if (gameObject.transform != null)
                {
                    BehaviorController.ResetChildren(gameObject);
                }
                else
                {
                    Log.Warning("AExperience: Deactivate: GameObject's transform was null.");
                }
            }
            else
            {
                Log.Warning("AExperience: Deactivate: GameObject was null.");
            }
        }

        // The chapter index is sent only for EndChapter; any other reason reports -1.
        if (analyticsExperience != null) {
            analyticsExperience.LogExperienceEnded(analyticsDefaultParams, 
                reason == DeactivationReason.EndChapter ? chapterChanger.index : -1, 
                reason.ToString());
        }
    }

	#endregion outter interactions

	#region implementations

	//GameObject that the experience will be generated on
    protected GameObject gameObject { get; private set; } = null;

    /// <summary>
    /// Receives the object built by Create. A null object ends the chapter early instead of
    /// preparing.
    /// </summary>
    protected void HandleExperienceCreated(GameObject experienceGameObject)
    {           
        if (this == null)
        {
            return;
        }
        gameObject = experienceGameObject;
        if (gameObject != null) {

            DoHandleExperienceCreated(gameObject);

            // The handler is added only once even if creation is reported again.
            if (handler == null) {
                handler = gameObject.AddComponent<ExperienceHandler>();
                handler.Init(this, Reactor, analyticsExperience, analyticsVideo, analyticsAudio, chapterChanger);
            }

            //prepare transition data:
            transitionGameObject = new GameObject($"{name} ~ transition");
			var tranisitionTransform = transitionGameObject.transform;
            tranisitionTransform.parent = gameObject.transform.parent;
			tranisitionTransform.MakeLocalIdentity();

			//re-parent the exp under the transition object; this holds the data that will be lerped between start and finish states
            gameObject.transform.parent = tranisitionTransform;


			// Deferred to the main thread; the object now exists, so DoPrepare returns true and
			// the stored callback fires.
			Loom.QueueOnMainThread(() => PrepareToActivate(preparationCompleteCallback));
			
        } else {
            DoHandleExperienceCreated(null);
            var chapterController = chapterChanger as ChapterController;
            chapterController?.CleanupForEarlyExit();
        }
    }

    //
    //Overrides of the specifics of experience implementations
    //
    protected virtual void DoHandleExperienceCreated(GameObject experience) {
    }
    //Activate the current experience
    protected virtual void DoActivate() {
        gameObject.SetActive(true);
    } 
    //Do Destroy Logic
    protected virtual void DoDestory() {
        //Do nothing unless we want to do some specific logic.
    }
    //Deactivates the current experience
    protected virtual void DoDeactivate() {
        if (gameObject != null) {
            gameObject.SetActive(false);
        }
    }
	
    /// <summary>
    /// Returns true only when the object already exists. Otherwise it calls Create and returns
    /// false, or returns false at once when the target or reactor is missing.
    /// </summary>
    protected virtual bool DoPrepare() {

	    if(targetGameObject == null) {
		    Utilities.Log.Error("AExperience: DoPrepare: Target Game Object is null");
		    return false;
	    }
	    if(reactor == null) {
		    Utilities.Log.Error("AExperience: DoPrepare: Reactor is null");
		    return false;
	    }

	    //if we already have the gameObject, the experience has been created
	    if(gameObject != null) {
		    return true;
	    }

		if(gameObject == null) {
		    Create();
		}

	    return false;
    }

    //And the do functions to state items to be added or removed during disable/destroy use DoDestroy instead of DoDesable to actually
    //clean up any instatiated components on the target
    protected virtual void DoBeginDisable() { }
    protected virtual void DoEndDisable() { }

    //What to do when you go pesistent; pattern is BeginPersist -> EndPersist
    protected virtual void DoBeginPersist() {
        // Saves the pose so EndPersist can restore it after the object was pinned to the camera.
        prepersistObjectState = new GameObjectState(gameObject);
        gameObject.transform.parent = ApplicationManager.ARCamera.transform;
        // Centres the object on the camera's view axis while keeping its distance.
        gameObject.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z);
        gameObject.BroadcastMessage("BeginPersist", SendMessageOptions.DontRequireReceiver);
    }

    protected virtual void DoEndPersist() {
        //Fake end some things that may not finish in a timely fashion
        if (prepersistObjectState != null) {
            // Reparented under the transition object before restoring, so the saved local values
            // apply in the right space.
            gameObject.transform.parent = transitionGameObject.transform;
            prepersistObjectState.Restore();
            gameObject.BroadcastMessage("EndPersist", SendMessageOptions.DontRequireReceiver);
        }
    }

    //STANDARD CONSTRUCTOR
    protected AExperience() { }

    //abstract functions
    //Create is called from DoPrepare when the experience's GameObject does not exist yet.
    protected abstract void Create();

    protected Vector2 TargetSize {
        get { return targetSize; }
    }
    protected IExperienceReactor Reactor {
        get { return reactor; }
    }
    protected ExperienceHandler Handler {
        get { return handler; }
    }

	#endregion implementations

	public void AddToFavorites() {
        // A card id of 0 or more means the card is downloaded by id rather than looked up in the
        // experience column.
        bool useOptionalCardId = CardID >= 0;
        //Make sure the card is valid in the system before continuing.
        if(cardBase == null) {
            handler.StartCoroutine(FindExperienceCard(useOptionalCardId));
        }
        else {
            FinishAddingCard(useOptionalCardId);
        }
    }
    
    private void FinishAddingCard(bool useOptionalCardId) {
        //Only save the favorites if the card exists.
        if (CardManager.HasCardColumn(CardColumnType.Favorites) && CardManager.favorites.cards != null) {
            if (CardManager.HasCardColumn(CardColumnType.Experience)) {
                // With an explicit card id the experience column may lack the card, so membership
                // is not required.
                if (CardManager.experiences.cards != null && CardManager.experiences.cards.Contains(cardBase) || useOptionalCardId) {
                    if (!CardManager.GetCardColumn(CardColumnType.Favorites).Contains(cardBase)) {
                        if (!useOptionalCardId) {
                            // The copy held by the experience column is stored, which keeps its
                            // count.
                            CardManager.favorites.Add(CardManager.experiences.Find(cardBase)); //Use the card with the count.
                        }
                        else {
                            CardManager.favorites.Add(cardBase);
                        }
                        Debug.Log($"{GetType().ToString()} [{handler.ToString()}]- Added Experience card to favorites: {cardBase.Title}- ID: {cardBase.ID}");
                    }
                    else {
                        Debug.LogError($"{GetType().ToString()} [{handler.ToString()}]- Target Already in Favorites!!");
                    }
                }
                else {
                    Debug.LogWarning($"Experience cards are null");
                }
            }
            else {
                Debug.LogWarning($"Experience column is not present");
            }
        }
        else {
            Debug.LogWarning($"Favorites column is not present");
        }
    }
    
    //Try to find the experience card using the experience automatic id that is assigned it while being read or the one provided inside the card of the current experience.
    private IEnumerator<WaitForEndOfFrame> FindExperienceCard(bool useOptionalCardId) {
        if (!useOptionalCardId) {
            //Wait until the handler exists.
            while (handler == null) {
                yield return new WaitForEndOfFrame();
            }

            foreach (var card in CardManager.experiences.cards) {
                if (card.ID == CardID) {
                    cardBase = card;
                    Debug.Log($"{GetType().ToString()} [{handler.GetInstanceID().ToString()}]- Current Experience Card: {cardBase.Title}");
                }
            }
            FinishAddingCard(CardID >= 0);
        }
        else {
            IOManager.DownloadCard(CardID, SetExperienceCard);
            yield break;
        }
    }

    //Set the current card using the experience optional cardId.
    private void SetExperienceCard(CardBase cardbase, string url, string error)
    {
        if (string.IsNullOrEmpty(error)){
            if (cardbase != null) {
                cardBase = cardbase;
                FinishAddingCard(CardID >= 0);
            }
        }
        else {
            Debug.LogError($"{GetType().ToString()} [{handler.GetInstanceID().ToString()}]- Card download error:{error} url = {url}"); 
        }
    }

}
