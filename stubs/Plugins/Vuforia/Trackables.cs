// Stand-in for the Vuforia SDK: trackables, their behaviours and event handlers, and the state manager that updates their status.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface ITrackableEventHandler
{
	void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public interface Trackable
{
	string Name { get; }
	int ID { get; }
}

public interface ExtendedTrackable : Trackable
{
	bool StartExtendedTracking();
	bool StopExtendedTracking();
}

// An image target of a loaded data set (DataSet set) or one enabled from a cloud search result (DataSet null).
internal sealed class ImageTargetTrackable : ExtendedTrackable
{
	static int nextID = 1;

	public string Name { get; }
	public int ID { get; }
	internal readonly DataSet DataSet;
	internal bool ExtendedTracking;

	internal ImageTargetTrackable(string name, DataSet dataSet)
	{
		Name = name;
		ID = nextID++;
		DataSet = dataSet;
	}

	public bool StartExtendedTracking() { ExtendedTracking = true; return true; }
	public bool StopExtendedTracking() { ExtendedTracking = false; return true; }
}

public abstract class TrackableBehaviour : MonoBehaviour
{
	public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

	[SerializeField] string mTrackableName = "";
	[System.NonSerialized] Trackable trackable;
	[System.NonSerialized] Status status = Status.NOT_FOUND;
	[System.NonSerialized] readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
	// Set by ResetExtendedTracking: the next update does not keep this trackable as extended tracked.
	[System.NonSerialized] internal bool extendedReset;

	public string TrackableName { get { return mTrackableName; } }
	public Status CurrentStatus { get { return status; } }
	public Trackable Trackable { get { return trackable; } }

	// A new handler is told the current status at once.
	public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
	{
		handlers.Add(trackableEventHandler);
		trackableEventHandler.OnTrackableStateChanged(status, status);
	}

	public bool UnregisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
	{
		return handlers.Remove(trackableEventHandler);
	}

	internal void Attach(Trackable trackable)
	{
		this.trackable = trackable;
		mTrackableName = trackable.Name;
	}

	internal void SetStatus(Status newStatus)
	{
		if (newStatus == status) return;
		Status previous = status;
		status = newStatus;
		foreach (ITrackableEventHandler handler in handlers.ToArray())
			if (handlers.Contains(handler) && QCARAbstractBehaviour.Alive(handler)) handler.OnTrackableStateChanged(previous, newStatus);
	}
}

// An image target: its size (width, height in scene units) from its data set's XML or its cloud search result.
public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour
{
	[System.NonSerialized] internal Vector2 size;

	public Vector2 GetSize()
	{
		return size;
	}

	// The tracker's pose: on the camera's axis, the image (the target's XZ plane, its face +Y) towards the camera, near
	// enough that the target fills four fifths of the view in its tighter direction.
	internal void PlaceInFrontOf(Camera camera)
	{
		float tan = 0.8f * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float distance = Mathf.Max(size.x / (2f * tan * camera.aspect), size.y / (2f * tan));
		transform.position = camera.transform.position + camera.transform.forward * distance;
		transform.rotation = camera.transform.rotation * Quaternion.Euler(-90f, 0f, 0f);
	}
}
public abstract class MultiTargetAbstractBehaviour : TrackableBehaviour { }
public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour { }
public abstract class MarkerAbstractBehaviour : TrackableBehaviour { }
public abstract class WordAbstractBehaviour : TrackableBehaviour { }
public abstract class PropAbstractBehaviour : TrackableBehaviour { }
public abstract class SurfaceAbstractBehaviour : TrackableBehaviour { }

public class StateManager
{
	readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

	internal StateManager() { }

	public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
	{
		behaviours.RemoveAll(b => !b);
		return behaviours.ToArray();
	}

	internal void Register(TrackableBehaviour behaviour)
	{
		if (!behaviours.Contains(behaviour)) behaviours.Add(behaviour);
	}

	internal TrackableBehaviour Find(Trackable trackable)
	{
		return GetTrackableBehaviours().FirstOrDefault(b => b.Trackable == trackable);
	}

	// One camera frame: a trackable whose picture the host shows is tracked while the image tracker runs and
	// tracks it, posed in front of the AR camera; one that leaves the view stays extended tracked if extended
	// tracking is on for it.
	internal void UpdateTrackables(ImageTracker tracker, Camera camera)
	{
		foreach (TrackableBehaviour behaviour in GetTrackableBehaviours())
		{
			var target = behaviour.Trackable as ImageTargetTrackable;
			bool tracking = target != null && tracker != null && tracker.IsTracking(target);
			TrackableBehaviour.Status next;
			if (tracking && Vuforia.VuforiaHost.InView(target.Name)) next = TrackableBehaviour.Status.TRACKED;
			else if (tracking && target.ExtendedTracking && !behaviour.extendedReset
				&& (behaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED || behaviour.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED))
				next = TrackableBehaviour.Status.EXTENDED_TRACKED;
			else next = TrackableBehaviour.Status.NOT_FOUND;
			behaviour.extendedReset = false;
			if (next == TrackableBehaviour.Status.TRACKED && camera != null && behaviour is ImageTargetAbstractBehaviour image)
				image.PlaceInFrontOf(camera);
			behaviour.SetStatus(next);
		}
	}
}
