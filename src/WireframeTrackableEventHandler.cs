/*
 * Shows or hides everything under this object according to the tracking state of the sibling
 * TrackableBehaviour. Start registers this object as that component's event handler. On each state
 * change, a detected or tracked status enables all renderers, colliders and WireframeBehaviour
 * components in the hierarchy, and every other status disables them. Each change is logged with
 * the trackable's name.
 */
using UnityEngine;

public class WireframeTrackableEventHandler : MonoBehaviour,
											  ITrackableEventHandler
{
	#region PRIVATE_MEMBER_VARIABLES
	
	private TrackableBehaviour mTrackableBehaviour;
	
	#endregion // PRIVATE_MEMBER_VARIABLES
	
	
	
	#region UNTIY_MONOBEHAVIOUR_METHODS
	
	void Start()
	{
		// Without a TrackableBehaviour nothing is registered, so OnTrackableStateChanged is never
		// called and the children keep their current enabled state.
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour)
		{
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
	}
	
	#endregion // UNTIY_MONOBEHAVIOUR_METHODS
	
	
	
	#region PUBLIC_METHODS
	
	/// <summary>
	/// Implementation of the ITrackableEventHandler function called when the
	/// tracking state changes.
	/// </summary>
	public void OnTrackableStateChanged(
									TrackableBehaviour.Status previousStatus,
									TrackableBehaviour.Status newStatus)
	{
		// Every status other than these two counts as lost, including the first callback on
		// startup.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
		newStatus == TrackableBehaviour.Status.TRACKED)
		{
			OnTrackingFound();
		}
		else
		{
			OnTrackingLost();
		}
	}
	
	#endregion // PUBLIC_METHODS
	
	
	
	#region PRIVATE_METHODS
	
	private void OnTrackingFound()
	{
		// Passing true includes inactive children, so components under inactive objects are
		// toggled as well.
		Renderer[] rendererComponents =
			GetComponentsInChildren<Renderer>(true);
		Collider[] colliderComponents =
			GetComponentsInChildren<Collider>(true);
		WireframeBehaviour[] wireframeComponents =
			GetComponentsInChildren<WireframeBehaviour>(true);
		
		// Enable rendering:
		foreach (Renderer component in rendererComponents)
		{
			component.enabled = true;
		}
		
		// Enable colliders:
		foreach (Collider component in colliderComponents)
		{
			component.enabled = true;
		}

		// Enable wireframe rendering:
		foreach (WireframeBehaviour component in wireframeComponents)
		{
			component.enabled = true;
		}
		
		// mTrackableBehaviour is set before registration, so it is available whenever this
		// callback path runs.
		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
	}
	
	
	private void OnTrackingLost()
	{
		Renderer[] rendererComponents =
			GetComponentsInChildren<Renderer>(true);
		Collider[] colliderComponents =
			GetComponentsInChildren<Collider>(true);
		WireframeBehaviour[] wireframeComponents =
			GetComponentsInChildren<WireframeBehaviour>(true);
		
		// Disable rendering:
		foreach (Renderer component in rendererComponents)
		{
			component.enabled = false;
		}
		
		// Disable colliders:
		foreach (Collider component in colliderComponents)
		{
			component.enabled = false;
		}

		// Disable wireframe rendering:
		foreach (WireframeBehaviour component in wireframeComponents)
		{
			component.enabled = false;
		}

		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
	}
	
	#endregion // PRIVATE_METHODS
}
