/*
 * A Unity component that runs the AR mode. Init subscribes to application lifecycle events, builds
 * a scanner from each ScannerData, sets up a target manager and stops any tracker left running,
 * ending Inactive. From then on it follows the application state: it activates when the state
 * becomes AR, deactivates on other states, on pause or on quit, and tears down on ReInit. Each
 * frame, Update lets the target manager process queued target data. Static members hold Vuforia
 * initialization work in a queue until BeginVuforiaInitialization runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Vuforia;

public class ARManager : ConfigurationBase
{
	/// <summary>
	/// Set only by BeginVuforiaInitialization, and set before that method queues its own action, so
	/// the call that follows drains the queue.
	/// </summary>
	private static bool inited = false;
	// This is used as a way to evaluate any initialization tasks on a non-main thread
	private static Queue<Action> initActions = new Queue<Action>();
	/// <summary>
	/// Guards both the queue and the drain, so actions from different threads run one at a time.
	/// </summary>
	private static System.Object initLock = new System.Object();

	//Scanner based Objects are persistant and can be accessed from other classes
	private List<ScannerBase> scanners = new List<ScannerBase>();
	
	// SDK based function for managing a group of targets
	// Continually processes timing for vuforia target association
	private Targets.TargetManager targetManager;

	public delegate void ARStateChanged(ObjectStatus currentState);
	public delegate void ARStateChangedRegister(ARStateChanged callback);
	private event ARStateChanged ChangedARState;

	/// <summary>
	/// Removing before adding keeps a callback from being registered twice; removing a callback
	/// that is not present has no effect.
	/// </summary>
	public void RegisterARStateChange(ARStateChanged callback)
	{
        if (ChangedARState != null)
        {
            ChangedARState -= callback;
        }
        ChangedARState += callback;
	}

	public void UnregisterARStateChange(ARStateChanged callback)
	{
        if (ChangedARState != null)
        {
            ChangedARState -= callback;
        }
	}

	public override ObjectStatus Status
	{
		get
		{
			return base.Status;
		}
		// Every assignment raises ChangedARState, so a single Init reports Init and then Inactive
		// to listeners.
		protected set
		{
			base.Status = value;
			if (ChangedARState != null)
			{
				ChangedARState(base.Status);
			}
		}
	}

	/// <summary>
	/// Only queues the data; the target is created on a later frame, when Update calls
	/// UpdateTargets. This needs Init to have run first.
	/// </summary>
	public void AddTarget(ScannerTargetData target)
	{
		targetManager.EnqueueTargetData(target);
	}

	public static void BeginVuforiaInitialization()
	{
		if (!inited)
		{
			inited = true;
            WaitVuforiaInitialized(() => { PluginFactory.TrackerManager.ReInit(true); PluginFactory.TrackerManager.SetPersistentMode(false); });
		}
	}
	
	/// <summary>
	/// While inited is false, actions wait in the queue. Once it is true, each call drains the
	/// queue in FIFO order on the calling thread, so actions queued earlier run before this one.
	/// </summary>
	public static void WaitVuforiaInitialized(Action initAction)
	{
		lock (initLock)
		{
			initActions.Enqueue(initAction);
			if (inited)
			{
				while (initActions.Count > 0)
				{
					Action init = initActions.Dequeue();
					init();
				}
			}
		}
    }

	public void Init(ScannerData[] childTypes
		, ApplicationManager.ChangedApplicationStateRegister register
		, IAnalyticsTarget analyticsTarget
		, IAnalyticsExperience analyticsExperience
		, IAnalyticsVideo analyticsVideo
		, IAnalyticsAudio analyticsAudio
		, Targets.TargetManager targetManager = null
		)
	{
		// These three subscriptions are removed in DoDestroy and must stay paired with them.
		ApplicationManager.DoOnApplicationQuit += this.IfActiveDeactivate;
		ApplicationManager.DoOnApplicationWillPause += this.IfActiveDeactivate;
		ApplicationManager.DoOnApplicationPause += this.DoOnApplicationPause;
		Status = ObjectStatus.Init;

		// With null, a default TargetManager is built whose caps are all -1, meaning uncapped.
		if (targetManager != null)
        {
			this.targetManager = targetManager;
		}
        else
        {
			this.targetManager = new Targets.TargetManager();
		}

		// Each scanner is created with this manager as its owner and is kept in the same order as
		// childTypes.
		for (int i = 0; i < childTypes.Length; i++)
		{
			ScannerBase newChild = childTypes[i].Create(this);
			scanners.Add(newChild);
		}
		register(HandleApplicationManagerChangedApplicationState);
		this.targetManager.Init(register, analyticsTarget, analyticsExperience, analyticsVideo, analyticsAudio);
		ITrackerManager trackerManager = PluginFactory.TrackerManager;
		// Stops any cloud or image tracking already running so the manager starts Inactive. A null
		// tracker manager is skipped here.
		if (trackerManager != null)
        {
			if (trackerManager.IsCloudRecognitionAvailable() && trackerManager.IsCloudRecognitionActive())
            {
				trackerManager.StopCloudRecognition();
			}
			if (trackerManager.IsImageTrackerAvailable() && trackerManager.IsImageTrackerActive())
            {
				trackerManager.StopImageTracking();
			}
		}
		Status = ObjectStatus.Inactive;
	}

	private void DoOnApplicationPause(bool pause)
	{
		// Only resuming matters here; going into pause is handled by the WillPause subscription.
		if (!pause)
		{
			CheckIfShouldActivate();
		}
	}

	private void CheckIfShouldActivate()
	{
		ApplicationManager manager = ApplicationManager.Instance;
		if (manager != null && manager.State == ApplicationManager.ApplicationState.AR)
		{
			Activate();
		}
	}

	// Deactivate ar if active
	private void IfActiveDeactivate()
	{
		if (Status == ObjectStatus.Active)
		{
			Deactivate();
		}
	}

	private void Update()
	{
		if (targetManager != null)
        {
			targetManager.UpdateTargets();
		}
	}
	
	private void HandleApplicationManagerChangedApplicationState(ApplicationManager.ApplicationState oldState, ApplicationManager.ApplicationState currentState)
	{
		// ReInit destroys this manager, while any state other than AR or ReInit only deactivates
		// it when it is currently active.
		switch (currentState) {
		case ApplicationManager.ApplicationState.AR:
			Activate();
			break;
		case ApplicationManager.ApplicationState.ReInit:
			Destroy();
			break;
		default:
			if (Status == ObjectStatus.Active)
			{
				Deactivate();
			}
			break;
		}
	}

	protected override bool DoActivate ()
	{
		// Without both cameras the method does nothing and returns false.
		if (ApplicationManager.BackgroundCamera && ApplicationManager.ObjectCamera)
		{

			ApplicationManager.BackgroundCamera.enabled = true;
			ApplicationManager.BackgroundCamera.gameObject.SetActive(true);
			// The mask holds a single layer bit: a layer index of 8 gives 256, so the background
			// camera renders only that layer.
			ApplicationManager.BackgroundCamera.cullingMask = 1 << LayerMask.NameToLayer(GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER);
			
			ApplicationManager.ObjectCamera.enabled = true;
			ApplicationManager.ObjectCamera.gameObject.SetActive(true);
			
			// Image tracking is started only when it is available and not yet running; any other
			// case is logged as an error.
			if (PluginFactory.TrackerManager.IsImageTrackerAvailable() && !PluginFactory.TrackerManager.IsImageTrackerActive())
			{
				if(!PluginFactory.TrackerManager.StartImageTracking())
				{
					Utilities.Log.Error("ARManager: DoActivate: Could not start image tracking.");
				}
			}
			else
			{
				Utilities.Log.Error("ARManager: DoActivate: Image tracking ALREADY activated.");
			}
			if (PluginFactory.TrackerManager.IsCloudRecognitionAvailable() && !PluginFactory.TrackerManager.IsCloudRecognitionActive())
			{
				if(!PluginFactory.TrackerManager.StartCloudRecognition())
				{
					Utilities.Log.Error("ARManager: DoActivate: Could not start cloud recognition.");
				}
			}
			else
			{
				Utilities.Log.Error("ARManager: DoActivate: Image tracking ALREADY activated.");
			}
			Utilities.Log.ReportEvent("ARManagerActivate");
			return true;
		}
		return false;
	}

	protected override bool DoDeactivate()
	{
		// Because && short-circuits, a stop is attempted only when the tracker is available and
		// active, and the error is logged only when that stop returns false.
		if (PluginFactory.TrackerManager.IsCloudRecognitionAvailable() && PluginFactory.TrackerManager.IsCloudRecognitionActive() && !PluginFactory.TrackerManager.StopCloudRecognition())
		{
			Utilities.Log.Error("ARManager: DoDeactivate: Could not stop cloud recognition.");
		}
		
		if (PluginFactory.TrackerManager.IsImageTrackerAvailable() && PluginFactory.TrackerManager.IsImageTrackerActive() && !PluginFactory.TrackerManager.StopImageTracking())
		{
			Utilities.Log.Error("ARManager: DoDeactivate: Could not stop image tracking.");
		}

        if (ApplicationManager.BackgroundCamera && ApplicationManager.ObjectCamera)
        {
            // A zero mask makes the background camera render nothing while it stays enabled, and
            // the object camera is turned off. Trackers are already stopped even if this block is
            // skipped.
            ApplicationManager.BackgroundCamera.cullingMask = 0;
            ApplicationManager.ObjectCamera.enabled = false;
            return true;
        }
        return false;
    }

	protected override bool DoDestroy()
	{
		// Unsubscribing first means a pause or quit during teardown cannot re-enter Deactivate.
		ApplicationManager.DoOnApplicationPause -= this.DoOnApplicationPause;
		ApplicationManager.DoOnApplicationWillPause -= this.IfActiveDeactivate;
		ApplicationManager.DoOnApplicationQuit -= this.IfActiveDeactivate;
		if (Status == ObjectStatus.Active)
		{
			Deactivate(); // No guarantee that this will complete
		}
		Status = ObjectStatus.Destroying;
		
		return true;
	}
}
