/*
 * Bridges Vuforia trackable state changes on this GameObject to callbacks that belong to a single
 * target. Start registers with the sibling TrackableBehaviour, and RegisterTracking stores the
 * target and four callbacks. OnTrackableStateChanged then routes each new status to the found,
 * lost or extended callback, passing that target. When tracking returns from an extended-tracked
 * state, the extended tracking map is reset before the found callback runs. On destruction the
 * target is disposed, the handler unregisters, and the destroyed callback receives the target.
 */
using Targets;
using UnityEngine;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class CoreTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    #region PrivateMembers
    
    /// <summary>
    /// Found on the same GameObject in Start. It is checked again in OnDestroy, so unregistering is
    /// skipped when it was never found.
    /// </summary>
    private TrackableBehaviour mTrackableBehaviour;
    private TargetManager.TrackingUpdate<IInitializableTarget> trackingFound;
    private TargetManager.TrackingUpdate<IInitializableTarget> trackingLost;
    private TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended;
    private TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed;
    private IInitializableTarget target;

    #endregion // PRIVATE_MEMBERS

    #region UNITY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
        else
        {
            Utilities.Log.Error("Core TrackableEvent Handler: Trackable Behaviour null");
        }
    }

    /// <summary>
    /// A callback left null here is logged instead of invoked when its event fires. Calling this
    /// again replaces the target and every callback.
    /// </summary>
    public void RegisterTracking(IInitializableTarget target, TargetManager.TrackingUpdate<IInitializableTarget> trackingFound, TargetManager.TrackingUpdate<IInitializableTarget> trackingLost, 
                                 TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended, TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed)
    {
        this.trackingFound = trackingFound;
        this.trackingLost = trackingLost;
        this.trackingExtended = trackingExtended;
        this.trackingDestroyed = trackingDestroyed;
        this.target = target;
    }

    public string GetTrackingStatus()
    {
        // Until RegisterTracking supplies a target, the status reads as Unloaded.
        return (target != null) ? target.CurrentTrackingStatus.ToString() : TrackingStatus.Unloaded.ToString();
    }

    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        switch (newStatus)
        {
            case TrackableBehaviour.Status.NOT_FOUND:
            case TrackableBehaviour.Status.UNKNOWN:
            case TrackableBehaviour.Status.UNDEFINED:
                OnTrackingLost();
                break;
            case TrackableBehaviour.Status.DETECTED:
            case TrackableBehaviour.Status.TRACKED:
                // Going from EXTENDED_TRACKED back to DETECTED or TRACKED clears the extended
                // tracking map before the found callback runs.
                if (previousStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
                    RequestFinderClearMap();
                OnTrackingFound();
                break;
            case TrackableBehaviour.Status.EXTENDED_TRACKED:
                OnTrackingExtended();
                break;
        }
    }
    #endregion // PUBLIC_METHODS

    #region PRIVATE_METHODS

    private void OnTrackingFound()
    {
        Utilities.Log.ReportEvent("Tracking Found", gameObject.name);

        // A missing found callback is logged as an error, while missing lost or extended callbacks
        // are only logged at debug level.
        if (trackingFound != null)
            trackingFound(target);
        else
            Utilities.Log.Error("Core Trackable Event Handler: No Tracking Found Action");
    }

    private void OnTrackingLost()
    {
        Utilities.Log.ReportEvent("Tracking Lost", gameObject.name);

        if (trackingLost != null)
            trackingLost(target);
        else
            Utilities.Log.Debug("Core Trackable Event Handler: No Tracking Lost Action");
    }

    private void OnTrackingExtended()
    {
        Utilities.Log.ReportEvent("Tracking Extended", gameObject.name);

        if (trackingExtended != null)
            trackingExtended(target);
        else
            Utilities.Log.Debug("Core Trackable Event Handler: No Tracking Extended Action");
    }

    private void OnDestroy()
    {
        if (target != null)
            target.Dispose();

        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.UnregisterTrackableEventHandler(this);
        }

        // Runs after Dispose, so the callback receives the already disposed target, or null if
        // none was registered.
        if (trackingDestroyed != null)
            trackingDestroyed(target);
    }

    public void RequestFinderClearMap()
    {
        // The reset is handed to ARManager.WaitVuforiaInitialized as a callback rather than run
        // directly, which ties it to Vuforia initialization.
        ARManager.WaitVuforiaInitialized(
            () => {
                PluginFactory.TrackerManager.ResetExtendedTracking();
            }
        );
    }
    
    #endregion // PRIVATE_METHODS
}
