/*
 * Shows or hides a tracked object's child content as its tracking status changes: Start registers
 * this handler with the TrackableBehaviour on the same GameObject, which then calls
 * OnTrackableStateChanged, and that routes to OnTrackingFound or OnTrackingLost to toggle every
 * child Renderer and Collider.
 */
using UnityEngine;

/// <summary>
///   <para>A custom handler that implements the ITrackableEventHandler interface.</para>
/// </summary>
public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    private TrackableBehaviour mTrackableBehaviour;

    private void Start()
    {
        this.mTrackableBehaviour = base.GetComponent<TrackableBehaviour>();
        // Without a TrackableBehaviour on this GameObject nothing is registered, so no status
        // callbacks arrive and the children keep their current enabled state.
        if (this.mTrackableBehaviour)
        {
            this.mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        // Any status other than these three counts as lost and hides the content.
        if (((newStatus == TrackableBehaviour.Status.DETECTED) || (newStatus == TrackableBehaviour.Status.TRACKED)) || (newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED))
        {
            this.OnTrackingFound();
        }
        else
        {
            this.OnTrackingLost();
        }
    }

    private void OnTrackingFound()
    {
        // The true argument includes inactive children, so their components are toggled too.
        Renderer[] componentsInChildren = base.GetComponentsInChildren<Renderer>(true);
        Collider[] colliderArray2 = base.GetComponentsInChildren<Collider>(true);
        foreach (Renderer renderer in componentsInChildren)
        {
            renderer.enabled = true;
        }
        foreach (Collider collider in colliderArray2)
        {
            collider.enabled = true;
        }
        Debug.Log("Trackable " + this.mTrackableBehaviour.TrackableName + " found");
    }

    private void OnTrackingLost()
    {
        Renderer[] componentsInChildren = base.GetComponentsInChildren<Renderer>(true);
        Collider[] colliderArray2 = base.GetComponentsInChildren<Collider>(true);
        foreach (Renderer renderer in componentsInChildren)
        {
            renderer.enabled = false;
        }
        foreach (Collider collider in colliderArray2)
        {
            collider.enabled = false;
        }
        Debug.Log("Trackable " + this.mTrackableBehaviour.TrackableName + " lost");
    }
}
