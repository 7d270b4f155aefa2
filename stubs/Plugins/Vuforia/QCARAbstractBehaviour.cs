// Stand-in for the Vuforia SDK: the AR camera behaviour that starts the SDK and reports each frame to the tracker event handlers.
using System.Collections.Generic;
using UnityEngine;

public interface ITrackerEventHandler
{
	void OnInitialized();
	void OnTrackablesUpdated();
}

public abstract class QCARAbstractBehaviour : MonoBehaviour
{
	protected AndroidUnityPlayer mAndroidUnityPlayer;

	[System.NonSerialized] readonly List<ITrackerEventHandler> handlers = new List<ITrackerEventHandler>();
	// Handlers still to be told OnInitialized; they are told in the first update after the SDK is up and they registered.
	[System.NonSerialized] readonly List<ITrackerEventHandler> toInitialize = new List<ITrackerEventHandler>();
	[System.NonSerialized] bool initialized;

	public void RegisterTrackerEventHandler(ITrackerEventHandler trackerEventHandler, bool callOnInitialized)
	{
		if (!handlers.Contains(trackerEventHandler)) handlers.Add(trackerEventHandler);
		if (initialized && callOnInitialized) trackerEventHandler.OnInitialized();
		else if (!toInitialize.Contains(trackerEventHandler)) toInitialize.Add(trackerEventHandler);
	}

	public bool UnregisterTrackerEventHandler(ITrackerEventHandler trackerEventHandler)
	{
		toInitialize.Remove(trackerEventHandler);
		return handlers.Remove(trackerEventHandler);
	}

	// Starts the SDK: the trackers of the AR camera and the camera device.
	void Start()
	{
		TrackerManager.Instance.InitTracker<ImageTracker>();
		TrackerManager.Instance.InitTracker<MarkerTracker>();
		CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_DEFAULT);
		CameraDevice.Instance.Start();
		initialized = true;
	}

	void Update()
	{
		if (!initialized) return;
		handlers.RemoveAll(h => !Alive(h));
		foreach (ITrackerEventHandler handler in toInitialize.ToArray())
		{
			toInitialize.Remove(handler);
			if (handlers.Contains(handler) && Alive(handler)) handler.OnInitialized();
		}
		TrackerManager.Instance.GetStateManager().UpdateTrackables(TrackerManager.Instance.GetTracker<ImageTracker>(), GetComponentInChildren<Camera>());
		foreach (ITrackerEventHandler handler in handlers.ToArray())
			if (handlers.Contains(handler) && Alive(handler)) handler.OnTrackablesUpdated();
	}

	internal static bool Alive(object handler)
	{
		return !(handler is Object o) || o;
	}
}

public static class QCARRuntimeUtilities
{
	// The SDK runs here (the stand-in device), so its scene helpers act as on a device.
	public static bool IsQCAREnabled()
	{
		return true;
	}
}

// The Android player glue of the AR camera; no Android device is here, so it has nothing to forward.
public class AndroidUnityPlayer
{
}
