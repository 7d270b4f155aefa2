/*
 * Runs Vuforia cloud recognition and turns each search result into a VWSTargetData for addTarget.
 * The credentials, init flag, deferred action, bad-frame counters, error throttle and
 * CloudRecoBehaviour are all static, so every instance shares one cloud setup. Init stores the
 * credentials, and DoInit, once Vuforia is ready, configures the behaviour and registers this
 * instance for its events. OnInit then marks init done and subscribes to connectivity. Losing
 * connectivity deactivates and regaining it in the AR state reactivates. Hard errors are throttled
 * in time, and a burst of bad frames clears the found trackables.
 */
using UnityEngine;
using System;

public class VWSData : ScannerData
{
	string accessKey;
	string secretKey;
	/// <summary>
	/// Minimum seconds between hard errors; the scanner copies it into its static field in Init.
	/// </summary>
	double errorTimeoutSeconds = 7.5;
	
	public VWSData ()
	{
	}

	public VWSData (string accessKey, string secretKey, double errorTimeoutSeconds)
	{
		this.accessKey = accessKey;
		this.secretKey = secretKey;
		this.errorTimeoutSeconds = errorTimeoutSeconds;
	}

	public override ScannerBase Create (ARManager container)
	{
		VWSScanner vwsScanner = container.gameObject.AddComponent<VWSScanner>();
		vwsScanner.Init(accessKey, secretKey, errorTimeoutSeconds, container.RegisterARStateChange, container.AddTarget);
		return vwsScanner;
	}

    public override bool Equals(object obj)
    {
        VWSData objAsVWSData = obj as VWSData;

        if (objAsVWSData == null)
        {
            return false;
        }

        // Equal when both credentials match; the timeout is not compared.
        return this.accessKey == objAsVWSData.accessKey && this.secretKey == objAsVWSData.secretKey;
    }
}

public class VWSScanner : ScannerBase, ICloudRecoEventHandler, IConnectivityResponder
{
	/// <summary>
	/// Five bad frames, each within one frame of the previous one, trigger a reset of the
	/// trackables.
	/// </summary>
	const int BAD_FRAME_MAX = 5;
	const int BAD_FRAME_WINDOW = 1;
	
	static string accessKey = null;
	static string secretKey = null;
	static double errorTimeoutSeconds = 7.5;
	
	static bool inited = false;
	static Action finishedInitAction = null;
	static readonly object initLock = new object();
	
	static int badFrameCount = 0;
	static int badFrameTime = 0;
	
	static bool registered = false;
	
	/// <summary>
	/// MinValue makes the first hard error always pass the timeout check.
	/// </summary>
	static DateTime lastCloudContentError = DateTime.MinValue;
	
	/// <summary>
	/// Finds or adds the behaviour on this GameObject. Because the cache is static, later instances
	/// reuse the first one until DoDestroy clears it.
	/// </summary>
	CloudRecoBehaviour cloudReco {
		get
		{
			if(_cloudReco == null)
			{
				_cloudReco = gameObject.GetComponent<CloudRecoBehaviour> ();
				if(_cloudReco == null)
				{
					_cloudReco = gameObject.AddComponent<CloudRecoBehaviour> ();
				}
			}
			return _cloudReco;
		}
		set
		{
			_cloudReco = value;
		}
	}
	static CloudRecoBehaviour _cloudReco = null;

	public void GotConnectionResponse (ConnectivityStatus connectivity)
	{
		if(connectivity == ConnectivityStatus.None)
		{
			DoDeactivate();
		}
		else if( ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR )
		{
			DoActivate();
		}
	}
	
	public void OnInitialized ()
	{
		Utilities.Log.Debug("VWS Scanner: Cloud Reco: OnInitialized");
	}

	public void OnInitError (TargetFinder.InitState initState)
	{
		ErrorSystem.RaiseSoftError(new System.Exception("VWS Scanner: On Init Error: " + initState));
	}

	/// <summary>
	/// Timestamp errors and service or network errors go through the throttled hard-error path, bad
	/// frames feed the counter, and every other state is a soft error.
	/// </summary>
	public void OnUpdateError (TargetFinder.UpdateState updateState)
	{
		switch(updateState)
		{
			case TargetFinder.UpdateState.UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE:
			{
				RaiseHardError("VWS Scanner: On Update Error: " + updateState, GlobalDataKeys.ErrorKeys.DATETIME_ERROR);
				break;
			}
			case TargetFinder.UpdateState.UPDATE_ERROR_BAD_FRAME_QUALITY:
			{
				UpdateBadFrame();
				break;
			}
			case TargetFinder.UpdateState.UPDATE_ERROR_SERVICE_NOT_AVAILABLE:
			case TargetFinder.UpdateState.UPDATE_ERROR_NO_NETWORK_CONNECTION:
			{
				RaiseHardError("VWS Scanner: On Update Error: " + updateState, GlobalDataKeys.ErrorKeys.CLOUD_CONTENT_ERROR);
				break;
			}
			default:
			{
				ErrorSystem.RaiseSoftError(new System.Exception("VWS Scanner: On Update Error: " + updateState));
				break;
			}
		}
	}

	/// <summary>
	/// With a 7.5-second timeout, errors at 0 s and 3 s give one hard and one soft error, and one
	/// at 8 s is hard again. The timer is shared across error keys.
	/// </summary>
	void RaiseHardError(string errorString, string errorKey)
	{
		Exception exception = new System.Exception(errorString);
		
		if(DateTime.UtcNow.Subtract(lastCloudContentError).TotalSeconds >= errorTimeoutSeconds)
		{
			lastCloudContentError = DateTime.UtcNow;
			ErrorSystem.RaiseHardError(exception, errorKey);
		}
		else
		{
			ErrorSystem.RaiseSoftError(exception);
		}
	}
	
	public void OnStateChanged (bool scanning)
	{
		Status = scanning ? ObjectStatus.Active : ObjectStatus.Inactive;
	}
	
	/// <summary>
	/// Results with an empty name are ignored. A real result resets the bad-frame count.
	/// </summary>
	public void OnNewSearchResult (TargetFinder.TargetSearchResult searchResult)
	{
		Utilities.Log.Debug( "VWS Scanner: Cloud Reco: OnNewSearchResult: " + searchResult.TargetName);
		if(string.IsNullOrEmpty(searchResult.TargetName))
		{
			return;
		}
		
		VWSTargetData vwsTarget = new VWSTargetData(searchResult);
		addTarget(vwsTarget);
		badFrameCount = 0;
	}
	
	/// <summary>
	/// Re-enables the behaviour and forces its initialization if Vuforia has not done it yet.
	/// </summary>
	protected override bool DoActivate ()
	{
		WaitInitialized (
			()=>
			{
				if (cloudReco != null) 
                {
					if (!cloudReco.enabled) 
                    {
						cloudReco.enabled = true;
					}
					
					if (!cloudReco.CloudRecoInitialized) 
                    {
						Utilities.Log.Warning("VWS Scanner: DoActivate: Cloud Reco was not initialized yet.");
						cloudReco.OnInitialized ();
					}
				}
			}
		);

		return true;
	}
	
	protected override bool DoDeactivate ()
	{
		WaitInitialized(
			()=>
			{
				// All cloud reco functionality should be disabled here
				if(cloudReco != null && cloudReco.enabled)
				{
					cloudReco.enabled = false;
				}
				
				RequestFinderClearTrackables (false);
			}
		);

		return true;
	}
	
	/// <summary>
	/// Resetting inited and the deferred action lets a later instance go through the OnInit path
	/// again.
	/// </summary>
	protected override bool DoDestroy ()
	{
		if(cloudReco != null)
		{
			cloudReco.enabled = false;

		    // tell TrackerManager that CloudReco is now null
		    TrackerManager_Vuforia trackerManagerVuforia = PluginFactory.TrackerManager as TrackerManager_Vuforia;
		    if (trackerManagerVuforia != null)
		    {
		        trackerManagerVuforia.SetCloudReco(null);
		    }
		    else
		    {
		        Utilities.Log.Error("VWSScanner: DoDestroy: Failed to cast the TrackerManager to a TrackerManager_Vuforia to allow it know that cloud reco is now unavailable.");
		    }

			RequestFinderClearTrackables (false);
			cloudReco.UnregisterEventHandler(this);

			UnityEngine.Object.Destroy(cloudReco);
			cloudReco = null;
			
			finishedInitAction = null;
			inited = false;
		}

		return true;
	}
	
	/// <summary>
	/// Overwrites the shared static credentials and timeout for all instances.
	/// </summary>
	public void Init (string accessKey, string secretKey, double errorTimeoutSeconds, ARManager.ARStateChangedRegister register, Action<ScannerTargetData> addTarget)
	{
		Init (addTarget);
		RegisterARStateChanged (register);

		Utilities.Log.Verbose( string.Format("VWSScanner::Init('{0}', '{1}')", 
							 accessKey.Substring(0,4), 
							 "****"));
		
		VWSScanner.accessKey = accessKey;
		VWSScanner.secretKey = secretKey;
		VWSScanner.errorTimeoutSeconds = errorTimeoutSeconds;

		DoInit ();
	}
	
	/// <summary>
	/// Runs once until DoDestroy resets the flag, then replays any deferred action.
	/// </summary>
	void OnInit ()
	{
		if (inited)
		{
			return;
		}
		inited = true;

		// tell TrackerManager that CloudReco is now available
		TrackerManager_Vuforia trackerManagerVuforia = PluginFactory.TrackerManager as TrackerManager_Vuforia;
		if (trackerManagerVuforia != null)
		{
			trackerManagerVuforia.SetCloudReco(cloudReco);
		}
		else
		{
		    Utilities.Log.Error("VWSScanner: OnInit: Failed to cast the TrackerManager to a TrackerManager_Vuforia to allow it know that cloud reco is now available.");
		}

		IOManager.RegisterConnectivityResponder (this);

		WaitInitialized(null);
	}

	/// <summary>
	/// Stores a non-null action and runs the stored one only after OnInit, so an activation
	/// requested early waits.
	/// </summary>
	void WaitInitialized(Action initAction)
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

	void RequestFinderClearTrackables (bool reactivate)
	{
		bool shouldReactivate = reactivate;
		ARManager.WaitVuforiaInitialized(
		    () =>
		    {
                PluginFactory.TrackerManager.StopAndClearTrackables(shouldReactivate);
		    }
		);
	}
	
	void DoInit ()
	{
		ARManager.WaitVuforiaInitialized(
		    ()=>
			{	
				cloudReco.enabled = false;
				cloudReco.AccessKey = accessKey;
				cloudReco.SecretKey = secretKey;
				
				// Unregistering first keeps a repeated DoInit from adding this instance twice.
				cloudReco.UnregisterEventHandler(this);
				cloudReco.RegisterEventHandler(this);
				
				OnInit();
		    }
		);
	}
	
	/// <summary>
	/// Bad frames at frames 100 to 104 raise the count from 1 to 5 and clear the trackables at 5. A
	/// gap of more than one frame resets the count to 1. Once the count reaches 5 it stays there
	/// until a search result resets it.
	/// </summary>
	void UpdateBadFrame ()
	{
		if (badFrameCount < BAD_FRAME_MAX)
		{
			Utilities.Log.Debug("Bad frame count = " + badFrameCount);
			if (Time.frameCount - badFrameTime > BAD_FRAME_WINDOW)
			{
				badFrameCount = 1;
				badFrameTime = Time.frameCount;
			}
			else
			{
				badFrameCount++;
				badFrameTime = Time.frameCount;

				if (badFrameCount >= BAD_FRAME_MAX)
				{
					Utilities.Log.Debug ("Exceeded bad frame count. Clearing trackables.");
					RequestFinderClearTrackables (true);
				}
			}
		}
	}
	
	/// <summary>
	/// Hooks the static pause and quit handlers once; the quit handler removes both.
	/// </summary>
	public static void RegisterForGlobal ()
	{
		if (!registered)
		{
			registered = true;
			ApplicationManager.DoOnApplicationWillPause += StopAndClearTrackables;
			ApplicationManager.DoOnApplicationQuit += UnregisterClearTrackables;
		}
	}
	
	static void UnregisterClearTrackables ()
	{
		ApplicationManager.DoOnApplicationQuit -= UnregisterClearTrackables;
		ApplicationManager.DoOnApplicationWillPause -= StopAndClearTrackables;
	}
	
	public static void StopAndClearTrackables ()
	{
		PluginFactory.TrackerManager.StopAndClearTrackables (false);
	}
}
