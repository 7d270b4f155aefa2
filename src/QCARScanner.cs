/*
 * Downloads an image-target data set and one asset per target, loads the matching Vuforia data set
 * (or reuses one the tracker already holds), and hands each trackable with its target data to the
 * addTarget callback. Init calls Setup, which starts the download. HandleDataSetIORequestComplete
 * then fetches each target asset into targetDatas through GotTargetAsset and, once Vuforia is
 * ready, calls LoadOrGetDataSet. That starts the CreateTrackables coroutine, which waits until
 * every target has data, adds the targets and marks the scanner initialized. Activation and
 * deactivation are deferred through WaitInitialized, and tracker start/stop state is static, so
 * every instance shares one tracker. QCARTargetData binds a Target to a trackable's GameObject by
 * attaching a fresh event handler.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
public class QCARScanner : ScannerBase, IConnectivityResponder
{
	/// <summary>
	/// Taken from the static counter in Init; used only to tell instances apart in log messages.
	/// </summary>
	int instanceID;
	string datPath;
	string xmlPath;
	/// <summary>
	/// Key is the target name, value is its asset URL. The keys also key targetDatas and must match
	/// TrackableName in the data set for AddTargets to pair them.
	/// </summary>
	Dictionary<string, string> targetDataPaths;
	bool preload;
	bool downloadOnly;
	DataSet dataSet;
	/// <summary>
	/// Filled by GotTargetAsset. CreateTrackables keeps waiting until its count equals the count of
	/// targetDataPaths.
	/// </summary>
	Dictionary<string, Targets.IInitializableTarget> targetDatas = new Dictionary<string, Targets.IInitializableTarget>();
	object initLock = new object();
	object dataSetLock = new object();
	bool inited;
	/// <summary>
	/// Holds only the most recent deferred action. A later WaitInitialized call replaces it, and
	/// every call made after init replays it.
	/// </summary>
	Action finishedInitAction;
	static int nextInstanceID = 1;
	
	/// <summary>
	/// Reached from CreateTrackables once the targets are added. It releases whatever activation or
	/// deactivation was deferred before init finished.
	/// </summary>
	public void OnInitialized ()
	{
		inited = true;
		WaitInitialized(null);
	}

	/// <summary>
	/// Stores a non-null action and runs the stored one only when inited is set, all under
	/// initLock. Passing null just replays the last action if init is done, so a deactivate
	/// requested before init overrides a pending activate.
	/// </summary>
	public void WaitInitialized(Action initAction)
	{
		ARManager.WaitVuforiaInitialized(
		    ()=>
			{
				lock(initLock)
				{
					if(initAction != null)
					{
						finishedInitAction = initAction;
					}
					
					if(inited && finishedInitAction != null)
					{
						finishedInitAction();
					}
				}
		    }
		);
	}

    /// <summary>
    /// Static, so every scanner instance sees one shared tracker state under trackerLock.
    /// </summary>
    private static bool trackerActive = false;
    private static object trackerLock = new object();

    /// <summary>
    /// Requests the tracker manager to begin scanning.
    /// May be called redundantly and manages itself on calls.
    /// </summary>
    private void RequestTrackerStart()
    {
        lock (trackerLock)
        {
            if(trackerActive == true)
            {
                return;
            }

            // Stores the result of StartImageTracking, so a start that fails leaves the flag false
            // and the next request tries again.
            trackerActive = PluginFactory.TrackerManager.StartImageTracking();
        }
    }

    /// <summary>
    /// Requests the tracker manager to stop scanning. 
    /// May be called redundantly and manages itself on calls.
    /// </summary>
    private void RequestTrackerStop()
    {
        lock(trackerLock)
        {
            if(trackerActive == false)
            {
                return;
            }

            PluginFactory.TrackerManager.StopImageTracking();
            trackerActive = false;
        }
    }

    private void RequestTrackerDispose()
    {
    }

    private DataSet RequestTrackerNewDataSet()
    {
        DataSet ds;

        lock(trackerLock)
        {
            ds = PluginFactory.TrackerManager.CreateDataSet();
        }

        return ds;
    }

    /// <summary>
    /// Disables then reenables tracking
    /// if tracking is currently active.
    /// </summary>
    private void RequestTrackerActivateDataSet(DataSet dataSet)
    {
        // Stops and restarts tracking around the activation without touching trackerActive, so the
        // tracking state reads the same afterwards as before.
        lock(trackerLock)
        {
            // disable tracking if it's active
            if(trackerActive == true)
            {
                PluginFactory.TrackerManager.StopImageTracking();
            }

            // activate the data set
            PluginFactory.TrackerManager.ActivateDataSet(dataSet);

            // reenable tracking if it was active
            if (trackerActive == true)
            {
                PluginFactory.TrackerManager.StartImageTracking();
            }
        }
    }
	
	/// <summary>
	/// Must be called once right after the component is added, because Setup here starts the
	/// downloads.
	/// </summary>
	public void Init(bool preload, string datPath, string xmlPath, Dictionary<string, string> targetDataPaths, ARManager.ARStateChangedRegister register, bool downloadOnly, Action<ScannerTargetData> addTarget)
	{
		// IDs start at 1 and follow the order in which Init is called across all instances.
		instanceID = nextInstanceID;
		nextInstanceID++;
		Utilities.Log.Debug("QCARScanner::Init - instanceID = " + instanceID);
		
		Init (addTarget);
		this.preload = preload;
		this.datPath = datPath;
		this.xmlPath = xmlPath;
		this.targetDataPaths = targetDataPaths;
		this.downloadOnly = downloadOnly;
		this.addTarget = addTarget;
		RegisterARStateChanged (register);
		
		Setup();
	}

	void Setup ()
	{
		// Stops connectivity callbacks before downloading. GotConnectionResponse reruns Setup when
		// full connectivity returns.
		if(!downloadOnly)
		{
			ListenForConnectivityUpdates(false);
		}
		string[] requestURLs = targetDataPaths.Values.ToArray();
		// A "#QCAR/" XML path names a data set bundled with the app, so only target URLs are
		// requested. Otherwise the .dat and .xml go last: with 3 targets, 5 URLs are requested
		// with datPath at index 3 and xmlPath at index 4.
		if (!xmlPath.StartsWith("#QCAR/"))
		{
			Array.Resize(ref requestURLs, requestURLs.Length + 2);
			requestURLs[requestURLs.Length - 2] = datPath;
			requestURLs[requestURLs.Length - 1] = xmlPath;
		}
		IOManager.Download(requestURLs, HandleDataSetIORequestComplete);
	}

	bool scannerIsActive = false;

	/// <summary>
	/// Repeated calls only log a warning. Tracker start waits until Vuforia is ready and this
	/// scanner's targets are added.
	/// </summary>
	protected override bool DoActivate ()
	{
		if(scannerIsActive)
		{
			Utilities.Log.Warning("(" + instanceID + ")QCARSCanner::DoActivate() instance is already active");
			return true;
		}

		// Replaces any pending deferred action, such as a stop queued by an earlier deactivation.
		WaitInitialized(
			()=>
			{
                RequestTrackerStart();
			}
		);

		Utilities.Log.Debug("(" + instanceID + ")QCAR Scanner: Activating");

		scannerIsActive = true;
		return true;
	}
	
	protected override bool DoDeactivate ()
	{
		if(!scannerIsActive)
		{
			Utilities.Log.Warning("(" + instanceID + ")QCARSCanner::DoDeactivate() instance is already inactive");
			return true;
		}

		WaitInitialized(
			()=>
			{
                RequestTrackerStop();
			}
		);

		Utilities.Log.Debug("(" + instanceID + ")QCAR Scanner: Deactivating");

		scannerIsActive = false;
		return true;
	}
	
	/// <summary>
	/// Deactivates first and destroys the trackables while dataSet is still set, because
	/// DestroyTargets returns early when it is null.
	/// </summary>
	protected override bool DoDestroy ()
	{
		Deactivate();
		
		DestroyTargets();
		dataSet = null;
		
		RequestTrackerDispose();

		return true;
	}
	
	/// <summary>
	/// Finds the key by reverse lookup of the URL. When two targets share a URL, the first matching
	/// key wins, and only the first data received per key is kept.
	/// </summary>
	void GotTargetAsset (Targets.IInitializableTarget data, string url, string error)
	{
		if (string.IsNullOrEmpty (error))
		{
			if (preload)
			{
				Utilities.Log.Debug("QCAR Scanner: Preloading: " + url);
				data.BeginDownloading();
			}
		
			string index = targetDataPaths.FirstOrDefault(x => x.Value == url).Key;
			if (!downloadOnly && !targetDatas.ContainsKey(index))
			{
				targetDatas.Add(index, data);
			}
		}
		else
		{
			ErrorSystem.RaiseHardError (new System.IO.IOException ("QCAR Scanner: Handle Target IO Request Complete: Target Download Error: " + error), 
				GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
		}
	}
	
	void HandleDataSetIORequestComplete (string[] requestedURLs, string error)
	{
		if (string.IsNullOrEmpty (error))
		{
			// Target assets are fetched whenever scanning is intended, and also in download-only
			// mode when preloading is requested.
			if ( !downloadOnly || preload )
			{
				foreach (string targetURL in targetDataPaths.Values)
				{
					IOManager.GetTarget (targetURL, GotTargetAsset, false);
				}
			}
			if(!downloadOnly)
			{
				// The data set loads from the local copy of the downloaded XML, and only after
				// Vuforia is initialized.
				string filePath = IOManager.GetLocalPath(xmlPath);
                ARManager.WaitVuforiaInitialized(
                    () => 
                    {
			            LoadOrGetDataSet (filePath);	
		            }
                );

			}
			// Marks a successful download as Inactive unless the scanner was already activated
			// meanwhile.
			if(Status != ObjectStatus.Active)
			{
				Status = ObjectStatus.Inactive;
			}
		}
		else
			{
				ErrorSystem.RaiseHardError (new IOException ("QCARScanner::HandleDataSetIORequestComplete - DataSet Download Error: " + error), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
				Status = ObjectStatus.Error;
			}
	}
	
	void ListenForConnectivityUpdates (bool listen)
	{
		if (listen)
		{
			IOManager.RegisterConnectivityResponder (this);
		}
		else
		{
			IOManager.UnregisterConnectivityResponder (this);
		}
	}
	
	/// <summary>
	/// On full connectivity the status returns to Init and the whole download path is queued again
	/// on the main thread.
	/// </summary>
	public void GotConnectionResponse (ConnectivityStatus connectivityStatus)
	{
		if (connectivityStatus == ConnectivityStatus.FullConnectivity)
		{
			Status = ObjectStatus.Init;
			Loom.QueueOnMainThread(Setup);
		}
	}
	
	/// <summary>
	/// Reuses a data set the tracker already holds when its full path matches case-insensitively,
	/// so two scanners with the same XML share one DataSet. On a load failure it sets Error and
	/// returns before starting trackable creation or activation.
	/// </summary>
	void LoadOrGetDataSet (string filePath)
	{
		Utilities.Log.Debug("(" + instanceID + ")QCAR Scanner: Load or Get Data Set: " + filePath);	
		
		lock (dataSetLock)
		{
			filePath = Path.GetFullPath (filePath);
			DataSet[] loadedDataSets = PluginFactory.TrackerManager.GetDataSets ().Where (
				loadedSet => String.Compare (Path.GetFullPath (loadedSet.Path),filePath, StringComparison.InvariantCultureIgnoreCase) == 0).ToArray ();

			if (loadedDataSets.Length > 0) 
			{
				dataSet = loadedDataSets [0];
			} 
			else 
			{
                dataSet = RequestTrackerNewDataSet();

				if (xmlPath.StartsWith ("#QCAR/")) 
				{
					// Strips the six-character "#QCAR/" prefix and loads the bundled data set by
					// name instead of from an absolute path.
					string xmlPathClean = xmlPath.Remove (0, 6);
					if (!dataSet.Load (xmlPathClean)) 
					{
						ErrorSystem.RaiseHardError (new Exception ("(" + instanceID + ")QCAR Scanner: Load Data Set: Failed to load data set."), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
						this.Status = ObjectStatus.Error;
						return;
					}
				} 
				else if (!dataSet.Load (filePath, DataSet.StorageType.STORAGE_ABSOLUTE)) 
				{
					ErrorSystem.RaiseHardError (new Exception ("(" + instanceID + ")QCAR Scanner: Load Data Set: Failed to load data set."), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
					this.Status = ObjectStatus.Error;
					return;
				}
			}
			// The coroutine only starts here and runs across later frames. Activation just below
			// happens right away, outside dataSetLock.
			StartCoroutine(CreateTrackables ());
		}
        RequestTrackerActivateDataSet(dataSet);
	}
	
	/// <summary>
	/// Polls once per frame until every defined target has its data, logging defined and received
	/// keys side by side, then links this data set's trackables to their targets.
	/// </summary>
	IEnumerator CreateTrackables ()
	{
		if (!PluginFactory.TrackerManager.IsTrackerManagerAvailable())
		{
			Utilities.Log.Warning("QCARScanner::CreateTrackables -- TrackerManager is NULL.  Aborting.");
			yield break;
		}

		// wait until we have data for each target
		while (targetDataPaths.Count != targetDatas.Count)
		{
			Utilities.Log.Debug("QCAR Scanner: Create Trackables: MISMATCHING DATA TO TARGETS");

			string[] dataDefinedPaths = targetDataPaths.Values.ToArray();
			string[] dataDownloadedPaths = targetDatas.Keys.ToArray();

			// The longer of the two lists sets the loop length so both lists are logged
			// completely.
			int maxIt = dataDefinedPaths.Length > dataDownloadedPaths.Length ? dataDefinedPaths.Length : dataDownloadedPaths.Length;

			for (int i = 0; i < maxIt; ++i)
			{
				if (i < dataDefinedPaths.Length)
				{
					Utilities.Log.Debug("QCAR Scanner: Create Trackables: Defined: " + dataDefinedPaths[i]);
				}
				if (i < dataDownloadedPaths.Length)
				{
					Utilities.Log.Debug("QCAR Scanner: Create Trackables: Downloading: " + dataDownloadedPaths[i]);
				}
			}

			yield return null;
		}

		Utilities.Log.Debug("Getting trackables");

		StateManager stateManager = PluginFactory.TrackerManager.GetStateManager();
		// Keeps only the scene trackables that belong to this scanner's data set.
		IEnumerable<TrackableBehaviour> trackables = stateManager.GetTrackableBehaviours().Where(
	    		trackableBehaviour => dataSet.GetTrackables().Contains(trackableBehaviour.Trackable));
		// If AddTargets throws a NullReferenceException, OnInitialized is skipped, so deferred
		// activation stays queued.
		try
		{
			AddTargets(trackables);
			OnInitialized();
		}
		catch (NullReferenceException e)
		{
			Utilities.Log.Error(e.Message);
		}
	}

	void AddTargets (IEnumerable<TrackableBehaviour> trackables)
	{
		foreach (TrackableBehaviour trackableBehaviour in trackables)
		{
			Targets.IInitializableTarget data;
			// Trackables without a target-data entry are skipped with a warning.
			if (!targetDatas.TryGetValue(trackableBehaviour.TrackableName, out data))
			{
				Utilities.Log.Warning("(" + instanceID + ")QCAR Scanner: Add Targets: No target data for " + trackableBehaviour.TrackableName);
				continue;
			}
			ImageTargetAbstractBehaviour imageTarget = trackableBehaviour as ImageTargetAbstractBehaviour;
			// When the data is not a Target, the cast yields null and QCARTargetData.Create
			// reports the creation as failed. Non-image trackables get a zero size.
			addTarget(new QCARTargetData(data as Target, trackableBehaviour, imageTarget != null ? imageTarget.GetSize() : Vector2.zero));
		}
	}

	/// <summary>
	/// Destroys from the data set only trackables carrying a CoreTrackableEventHandler, that is,
	/// those QCARTargetData.Create set up.
	/// </summary>
	void DestroyTargets ()
	{
		if (!PluginFactory.TrackerManager.IsStateManagerAvailable() || dataSet == null)
		{
			Utilities.Log.Warning("(" + instanceID + ")QCARScanner::DestroyTargets aborting due to null value(s)");
			return;
		}

		StateManager stateManager = PluginFactory.TrackerManager.GetStateManager ();
		IEnumerable<TrackableBehaviour> trackables = stateManager.GetTrackableBehaviours ().Where (
				trackableBehaviour => dataSet.GetTrackables ().Contains (trackableBehaviour.Trackable));
	
		foreach (TrackableBehaviour trackableBehaviour in trackables)
		{
			if (trackableBehaviour != null) 
			{
				Utilities.Log.Debug("(" + instanceID + ")Destroying " + trackableBehaviour.name);
				CoreTrackableEventHandler handler = trackableBehaviour.gameObject.GetComponent<CoreTrackableEventHandler>();
				if (handler != null)
				{
					dataSet.Destroy (trackableBehaviour.Trackable, true);
				}
			}
		}
	}
}

public class QCARTargetData : ScannerTargetData
{
	Target target;
	TrackableBehaviour trackable;
	Vector2 size;
	
	public QCARTargetData (Target target, TrackableBehaviour trackable)
	{
		this.target = target;
		this.trackable = trackable;
		size = Vector2.zero;
	}
	public QCARTargetData (Target target, TrackableBehaviour trackable, Vector2 size)
	{
		this.target = target;
		this.trackable = trackable;
		this.size = size;
	}
	
	/// <summary>
	/// Removes any existing handler before adding a new one, then registers the tracking callbacks,
	/// enables extended tracking if the target asks for it, initializes the target and reports it.
	/// A null target is reported through targetCreationFailed and raised as a hard error.
	/// </summary>
	public override void Create (Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingFound, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingLost, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingExtended, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingDestroyed, Action<Targets.IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed)
	{
		if (target != null)
		{
			CoreTrackableEventHandler handler = trackable.gameObject.GetComponent<CoreTrackableEventHandler>();
			if (handler != null)
			{
				UnityEngine.Object.Destroy(handler);
				handler = null;
			}
			handler = trackable.gameObject.AddComponent<CoreTrackableEventHandler>();
			handler.RegisterTracking(target, trackingFound, trackingLost, trackingExtended, trackingDestroyed);
			if (target.ExtendedTracking)
			{
                PluginFactory.TrackerManager.StartExtendedTracking((ExtendedTrackable) trackable.Trackable);
			}
			target.Init(trackable.gameObject, this.GetType(), size, handler);
			addTarget(target, this);
		}
		else
		{
			targetCreationFailed(this);
			ErrorSystem.RaiseHardError (new Exception ("QCAR Target Data: Create: Failed to create target."), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
		}
	}
}
