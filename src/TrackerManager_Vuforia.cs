using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wraps the Vuforia tracker objects behind ITrackerManager. The TrackerManager, ImageTracker,
/// TargetFinder and StateManager are looked up lazily and cached. CloudRecoBehaviour is handed in
/// through SetCloudReco.
/// </summary>
public class TrackerManager_Vuforia : ITrackerManager
{
    private bool initialized = false;
    private CloudRecoBehaviour cloudReco;

    /// <summary>
    /// Lets VuforiaTrackerManager resolve while ReInit runs, because initialized is still false
    /// then. The getter refuses while both flags are false.
    /// </summary>
    private bool initializing = false;

    /// <summary>
    /// (Re)initializes the TrackerManager with the VuforiaBarcodeScanner plugin.
    /// Assumes that it's running from within the UNITY thread.
    /// </summary>
    /// <param name="initAndStartTrackers">Set to false if trackers should not be initialized at this time</param>
    public bool ReInit(bool initAndStartTrackers)
    {
        // Must be set before StartTracker, otherwise the VuforiaTrackerManager getter returns null
        // on the first run.
        initializing = true;

        // Order: camera DeInit, then trackers, then camera Init and Start. Any failing step
        // returns false at once, with initializing left true and initialized unchanged.
        if (!PluginFactory.CameraDevice.DeInit())
        {
            Utilities.Log.Error("TrackerManager_Vuforia::Init -- Failed to DeInit the CameraDevice!  Aborting.");
            return false;
        }

        if (initAndStartTrackers)
        {
            // Only the camera steps can fail ReInit; tracker start failures are just logged inside
            // StartTracker.
            StartTracker<MarkerTracker>();
            StartTracker<ImageTracker>();
        }

        if (!PluginFactory.CameraDevice.Init(CameraDirection.DEFAULT))
        {
            Utilities.Log.Error("TrackerManager_Vuforia::Init -- Failed to Init the CameraDevice!  Aborting.");
            return false;
        }

        if (!PluginFactory.CameraDevice.Start())
        {
            Utilities.Log.Error("TrackerManager_Vuforia::Init -- Failed to Start the CameraDevice!  Aborting.");
            return false;
        }

        Utilities.Log.Debug("TrackerManager_Vuforia::Init -- Success!");
        initialized = true;
        initializing = false;

        return true;
    }

    /// <summary>
    /// Determines whether the Vuforia TrackerManager is available.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the Vuforia TrackerManager is available; otherwise, <c>false</c>.
    /// </returns>
    public bool IsTrackerManagerAvailable()
    {
        return VuforiaTrackerManager != null;
    }

    /// <summary>
    /// Determines whether the Vuforia ImageTracker is available.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the Vuforia ImageTracker is available; otherwise, <c>false</c>.
    /// </returns>
    public bool IsImageTrackerAvailable()
    {
        return VuforiaImageTracker != null;
    }

    /// <summary>
    /// Determines whether the Vuforia ImageTracker is active.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the Vuforia ImageTracker is active; otherwise, <c>false</c>.
    /// </returns>
    public bool IsImageTrackerActive()
    {
        // Gives false without touching the tracker when it is unavailable. The availability check
        // also resolves and caches the tracker.
        return IsImageTrackerAvailable() ? VuforiaImageTracker.IsActive : false;
    }

    /// <summary>
    /// Determines whether the Vuforia StateManager is available.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the Vuforia StateManager is available; otherwise, <c>false</c>.
    /// </returns>
    public bool IsStateManagerAvailable()
    {
        return VuforiaStateManager != null;
    }

    /// <summary>
    /// Determines whether Vuforia CloudRecognition is active.
    /// </summary>
    /// <returns>
    /// <c>true</c> if Vuforia CloudRecognition is active; otherwise, <c>false</c>.
    /// </returns>
    public bool IsCloudRecognitionActive()
    {
        // The enabled flag of the registered behaviour is what counts as active.
        return IsCloudRecognitionAvailable() ? cloudReco.enabled : false;
    }

    /// <summary>
    /// Determines whether the Vuforia CloudRecognition is available.
    /// </summary>
    /// <returns>
    /// <c>true</c> if CloudReco is available; otherwise, <c>false</c>.
    /// </returns>
    public bool IsCloudRecognitionAvailable()
    {
        return cloudReco != null;
    }

    /// <summary>
    /// Start recognizing targets in the cloud.
    /// </summary>
    /// <returns>Returns true when cloud recognition has been successfully started.</returns>
    public bool StartCloudRecognition()
    {
        if (!IsCloudRecognitionAvailable())
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StartCloudRecognition -- Cloud Recognition Is Not Available.  Aborting.");
            return false;
        }

        if (cloudReco.enabled)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StartCloudRecognition -- Cloud recognition has already been started.");
            // Already running counts as success.
            return true;
        }

        // The flag is read back after assignment, and the value read back is what gets returned.
        cloudReco.enabled = true;

        if (!cloudReco.enabled)
            Utilities.Log.Error("TrackerManager_Vuforia::StartCloudRecognition -- Failed!");

        return cloudReco.enabled;
    }

    /// <summary>
    /// Stop recognizing targets in the cloud.
    /// </summary>
    /// <returns>
    /// Returns true when cloud recognition has been successfully stopped
    /// and resources released.
    /// </returns>
    public bool StopCloudRecognition()
    {
        if (!IsCloudRecognitionAvailable())
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StopCloudRecognition -- Cloud Recognition Is Not Available.  Aborting.");
            return false;
        }

        // Already stopped counts as success.
        if (!cloudReco.enabled)
            return true;

        cloudReco.enabled = false;

        if (cloudReco.enabled)
            Utilities.Log.Error("TrackerManager_Vuforia::StopCloudRecognition -- Failed!");

        return !cloudReco.enabled;
    }

    /// <summary>
    /// Stops Vuforia's bg Cloud Recognition thread (if not stopped),
    /// Clears all Trackables (Game Objects),
    /// Then re-initializes BG Thread (if restartCloudRecognition = true)
    /// </summary>
    /// <returns>
    /// the results of Stoping Cloud Recognition and Clearing the Trackables or
    /// if the BG Thread has been re-initialized.
    /// </returns>
    public bool StopAndClearTrackables(bool restartCloudRecognition)
    {
        if (!IsCloudRecognitionAvailable())
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StopAndClearTrackables -- Cloud Recognition Is Not Available.  Aborting.");
            return false;
        }

        if (VuforiaTargetFinder == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StopAndClearTrackables -- TargetFinder is NULL.  Aborting.");
            return false;
        }

        // Stops only if running; an inactive cloud reco counts as a successful stop. Clearing
        // below happens even if the stop failed.
        bool ccrSuccessful = (!IsCloudRecognitionActive() || StopCloudRecognition());
        // true also removes the trackables' game objects, as the summary states.
        VuforiaTargetFinder.ClearTrackables(true);
        // Runs the finder once right after clearing, before any restart below.
        VuforiaTargetFinder.Update();
        // When restarting, the stop result is dropped and only the restart result is returned.
        return (restartCloudRecognition ? StartCloudRecognition() : ccrSuccessful);
    }

    /// <summary>
    /// Clears All Extended and plays nicely to restart Extended Tracking.
    /// </summary>
    /// <returns>
    /// True if Reset was successful.
    /// </returns>
    public bool ResetExtendedTracking()
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::ResetExtendedTracking -- ImageTracker is NULL.  Aborting.");
            return false;
        }

        // The tracker is stopped around the reset and restarted only if it was running. A failed
        // restart returns false even if the reset itself succeeded.
        bool wasActive = VuforiaImageTracker.IsActive;

        if (wasActive)
            VuforiaImageTracker.Stop();

        bool result = VuforiaImageTracker.ResetExtendedTracking();

        if (wasActive)
        {
            if (!VuforiaImageTracker.Start())
            {
                Utilities.Log.Error("TrackerManager_Vuforia::ResetExtendedTracking -- Could not re-activate the image tracker after reset.");
                return false;
            }
        }

        return result;
    }

    /// <summary>
    /// Starts the image target tracker.
    /// </summary>
    /// <returns>
    /// <c>true</c> if image tracking has been [re]started; otherwise, <c>false</c>.
    /// </returns>
    public bool StartImageTracking()
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StartImageTracking -- ImageTracker is NULL.  Aborting.");
            return false;
        }

        return VuforiaImageTracker.Start();
    }
    
    /// <summary>
    /// Stops the image target tracker.
    /// </summary>
    /// <returns>
    /// <c>true</c> if image tracking has been stopped; otherwise, <c>false</c>.
    /// </returns>
    public bool StopImageTracking()
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StopImageTracking -- ImageTracker is NULL.  Aborting.");
            return false;
        }

        // Stop's result is not checked, so this returns true whenever the tracker exists.
        VuforiaImageTracker.Stop();
        return true;
    }

    /// <summary>
    /// Sets the CloudRecoBehaviour after it registers itself.
    /// </summary>
    /// <param name="cloudRecoBehaviour">
    /// Cloud reco behaviour.
    /// </param>
    public void SetCloudReco(CloudRecoBehaviour cloudRecoBehaviour)
    {
        cloudReco = cloudRecoBehaviour;
    }

    /// <summary>
    /// Creates a newly tracked ImageTarget from a downloaded cloud reco result.
    /// Will Automatically starts tracking of this ImageTargetBehaviour.
    /// </summary>
    /// <param name="result">
    /// Cloud reco result.
    /// </param>
    /// <returns>
    /// <c>ImageTargetBehaviour</c> representing the newly tracked image target.
    /// It also defines the data structure used to contain the ImageTargetData (including the MetaData with target specific meta data and texture).
    /// </returns>
    public ImageTargetBehaviour EnableTracking(TargetFinder.TargetSearchResult result)
    {
        if (VuforiaTargetFinder == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::EnableTracking -- TargetFinder is NULL.  Returning NULL Trackable.");
            return null;
        }

        // The result's target name becomes the new game object's name. The cast yields null if the
        // returned behaviour is not an ImageTargetBehaviour. A null result throws on
        // result.TargetName.
        return VuforiaTargetFinder.EnableTracking(result, result.TargetName) as ImageTargetBehaviour;
    }

    /// <summary>
    /// Gets the dataset.
    /// </summary>
    /// <returns>
    /// The dataset.
    /// </returns>
    public IEnumerable<DataSet> GetDataSets()
    {
        IEnumerable<DataSet> dataSets = null;

        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::GetDataSets -- ImageTracker is NULL.  Returning NULL.");
            return null;
        }

        dataSets = VuforiaImageTracker.GetDataSets();
        return dataSets;
    }

    /// <summary>
    /// Activates the dataset.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the specified dataSet has been activated; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='dataSet'>
    /// The data set.
    /// </param>
    public bool ActivateDataSet( DataSet dataSet )
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::ActivateDataSet -- ImageTracker is NULL.  Aborting.");
            return false;
        }

        return VuforiaImageTracker.ActivateDataSet( dataSet );
    }

    /// <summary>
    /// Creates the data set.
    /// </summary>
    /// <returns>
    /// The data set.
    /// </returns>
    public DataSet CreateDataSet()
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::CreateDataSet -- ImageTracker is NULL.  Returning NULL.");
            return null;
        }

        return VuforiaImageTracker.CreateDataSet();
    }

    /// <summary>
    /// Determines whether the specified dataSet is active.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the specified dataSet is active; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='dataSet'>
    /// The data set.
    /// </param>
    public bool IsDataSetActive( DataSet dataSet )
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::IsDataSetActive -- ImageTracker is NULL.  Aborting.");
            return false;
        }

        // LINQ Contains over the active sets; false when the set is not among them.
        return VuforiaImageTracker.GetActiveDataSets().Contains(dataSet);
    }

    /// <summary>
    /// Starts tracking the extended trackable.
    /// </summary>
    /// <returns>
    /// <c>true</c> if extended tracking of the specified trackable has been started; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='trackable'>
    /// The trackable.
    /// </param>
    public bool StartExtendedTracking( ExtendedTrackable trackable )
    {
        // Guarded only by initialized, not by tracker availability; a null trackable throws.
        if (!initialized)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StartExtendedTracking -- Initialization is not complete.  Aborting!");
            return false;
        }

        return trackable.StartExtendedTracking();
    }

    /// <summary>
    /// Stops tracking the extended trackable.
    /// </summary>
    /// <returns>
    /// <c>true</c> if extended tracking of the specified trackable has been stopped; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='trackable'>
    /// The trackable.
    /// </param>
    public bool StopExtendedTracking( ExtendedTrackable trackable )
    {
        if (!initialized)
        {
            Utilities.Log.Warning("TrackerManager_Vuforia::StopExtendedTracking -- Initialization is not complete.  Aborting!");
            return false;
        }

        return trackable.StopExtendedTracking();
    }

    /// <summary>
    /// Returns the Vuforia StateManager or null if unavailable.
    /// </summary>
    /// <returns>
    /// The <see cref="StateManager"/> or null if unavailable.
    /// </returns>
    public StateManager GetStateManager()
    {
        return VuforiaStateManager;
    }

    /// <summary>
    /// Sets the persistentMode (enables or disables) to persist the StopExtendedTracking mode between App Starts..
    /// </summary>
    /// <returns><c>true</c>, if persist mode set, <c>false</c> otherwise.</returns>
    /// <param name="on">If set to <c>true</c> enables PersistentMode.</param>
    public bool SetPersistentMode(bool on)
    {
        if (VuforiaImageTracker == null)
        {
            Utilities.Log.Error("TrackerManager_Vuforia::TogglePersistentMode -- Failed get ImageTracker to set Persistent Mode " + on);
            return false;
        }

        return VuforiaImageTracker.PersistExtendedTracking(on);
    }

    /// <summary>
    /// Starts the tracker of a specified type, initializing it first if needed.
    /// </summary>
    private bool StartTracker<T>() where T : Tracker
    {
        // Used only in log messages.
        string trackerName = typeof(T).ToString();

        if (VuforiaTrackerManager == null)
        {
            Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- TrackerManager is NULL.  Aborting.");
            return false;
        }

        T tracker = VuforiaTrackerManager.GetTracker<T>();

        // An absent tracker means it was never initialized, so it is initialized here before
        // starting.
        if (tracker == null)
        {
            Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- QCARBehavior failed to Init the " + trackerName + "!  Attempting to Init.");
            
            tracker = VuforiaTrackerManager.InitTracker<T>();

            if (tracker == null)
            {
                Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- Failed to Init the " + trackerName + "!  Crash is imminent.");
                return false;
            }
        }

        if (!tracker.Start())
        {
            Utilities.Log.Error("TrackerManager_Vuforia::StartTracker -- Failed to Start the " + trackerName + "!  Crash is imminent.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each cache below holds the first non-null lookup for the object's lifetime, including across
    /// ReInit. A null lookup is not cached, so it is retried and logged on every access.
    /// </summary>
    private TrackerManager _trackerManager;
    /// <summary>
    /// Gets the Vuforia TrackerManager.
    /// </summary>
    private TrackerManager VuforiaTrackerManager
    {
        get
        {
            if (_trackerManager == null)
            {
                // Before any ReInit has begun, TrackerManager.Instance is not touched.
                if (!initialized && !initializing)
                {
                    Utilities.Log.Error("TrackerManager_Vuforia::VuforiaTrackerManager -- TrackerManager_Vuforia is not initialized.  Aborting.");
                    return null;
                }

                _trackerManager = TrackerManager.Instance;
                if (_trackerManager == null)
                    Utilities.Log.Error("TrackerManager_Vuforia::VuforiaTrackerManager -- TrackerManager is NULL.");
            }

            return _trackerManager;
        }
    }

    private ImageTracker _imageTracker;
    /// <summary>
    /// Gets the Vuforia Image Tracker.
    /// </summary>
    private ImageTracker VuforiaImageTracker
    {
        get
        {
            if (_imageTracker == null)
            {
                // Shares the init guard above, so this is also null before ReInit.
                if (VuforiaTrackerManager == null)
                {
                    Utilities.Log.Error("TrackerManager_Vuforia::VuforiaImageTracker -- TrackerManager is NULL.  Aborting.");
                    return null;
                }

                _imageTracker = VuforiaTrackerManager.GetTracker<ImageTracker>();
                if (_imageTracker == null)
                    Utilities.Log.Error("TrackerManager_Vuforia::VuforiaImageTracker -- Could not find the ImageTracker.");
            }

            return _imageTracker;
        }
    }

    private TargetFinder _targetFinder;
    /// <summary>
    /// Gets the Vuforia Target Finder.
    /// </summary>
    private TargetFinder VuforiaTargetFinder
    {
        get
        {
            if (_targetFinder == null)
            {
                // Depends on the image tracker, so it stays null until that resolves.
                if (VuforiaImageTracker != null)
                    _targetFinder = VuforiaImageTracker.TargetFinder;
                
                if (_targetFinder == null)
                    Utilities.Log.Error("TrackerManager_Vuforia::VuforiaTargetFinder -- Could not locate the TargetFinder.");
            }

            return _targetFinder;
        }
    }

    private StateManager _stateManager;
    /// <summary>
    /// Gets the Vuforia State Manager.
    /// </summary>
    private StateManager VuforiaStateManager
    {
        get
        {
            if (_stateManager == null)
            {
                // Null until the TrackerManager resolves.
                if (VuforiaTrackerManager != null)
                    _stateManager = VuforiaTrackerManager.GetStateManager();

                if (_stateManager == null)
                    Utilities.Log.Error("TrackerManager_Vuforia::VuforiaStateManager -- Could not locate the StateManager.");
            }

            return _stateManager;
        }
    }
}
