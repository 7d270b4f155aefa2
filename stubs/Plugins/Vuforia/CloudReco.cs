// Stand-in for the Vuforia SDK: cloud recognition, its target finder and the behaviour that reports results to its handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface ICloudRecoEventHandler
{
	void OnInitialized();
	void OnInitError(TargetFinder.InitState initError);
	void OnUpdateError(TargetFinder.UpdateState updateError);
	void OnStateChanged(bool scanning);
	void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
}

public class TargetFinder
{
	public enum InitState { INIT_DEFAULT, INIT_SUCCESS, INIT_ERROR_SERVICE_NOT_AVAILABLE }

	public enum UpdateState
	{
		UPDATE_NO_MATCH,
		UPDATE_NO_REQUEST,
		UPDATE_RESULTS_AVAILABLE,
		UPDATE_ERROR_NO_NETWORK_CONNECTION,
		UPDATE_ERROR_SERVICE_NOT_AVAILABLE,
		UPDATE_ERROR_BAD_FRAME_QUALITY,
		UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE
	}

	public struct TargetSearchResult
	{
		public string TargetName;
		public string UniqueTargetId;
		public string MetaData;
		public byte TrackingRating;
		// The target's width; its height beside it.
		public float TargetSize;
		internal float TargetHeight;
	}

	InitState initState = InitState.INIT_DEFAULT;
	bool requesting;
	// Targets reported since recognition started and still in view: each picture in view is reported once.
	readonly HashSet<string> reported = new HashSet<string>();
	readonly List<TargetSearchResult> results = new List<TargetSearchResult>();
	readonly List<ImageTargetTrackable> enabled = new List<ImageTargetTrackable>();

	internal TargetFinder() { }

	// The service accepts any pair of keys; without keys it refuses.
	public bool StartInit(string userAuth, string secretAuth)
	{
		initState = string.IsNullOrEmpty(userAuth) || string.IsNullOrEmpty(secretAuth) ? InitState.INIT_ERROR_SERVICE_NOT_AVAILABLE : InitState.INIT_SUCCESS;
		return true;
	}

	public InitState GetInitState()
	{
		return initState;
	}

	public bool StartRecognition()
	{
		if (initState != InitState.INIT_SUCCESS) return false;
		requesting = true;
		reported.Clear();
		return true;
	}

	public bool Stop()
	{
		requesting = false;
		return true;
	}

	internal bool IsRequesting()
	{
		return requesting;
	}

	// One camera frame: the cloud targets the host shows that are not yet tracked become this update's results.
	public UpdateState Update()
	{
		results.Clear();
		reported.RemoveWhere(name => !Vuforia.VuforiaHost.InView(name));
		if (!requesting) return UpdateState.UPDATE_NO_REQUEST;
		foreach (TargetSearchResult result in Vuforia.VuforiaHost.CloudTargetsInView())
		{
			if (reported.Contains(result.TargetName) || enabled.Any(t => t.Name == result.TargetName)) continue;
			reported.Add(result.TargetName);
			results.Add(result);
		}
		return results.Count > 0 ? UpdateState.UPDATE_RESULTS_AVAILABLE : UpdateState.UPDATE_NO_MATCH;
	}

	internal IEnumerable<TargetSearchResult> GetResults()
	{
		return results.ToArray();
	}

	// Tracks a search result from now on: a new GameObject of that name with the factory's image target behaviour.
	public ImageTargetAbstractBehaviour EnableTracking(TargetSearchResult result, string gameObjectName)
	{
		StateManager stateManager = TrackerManager.Instance.GetStateManager();
		ImageTargetTrackable existing = enabled.FirstOrDefault(t => t.Name == result.TargetName);
		if (existing != null) return stateManager.Find(existing) as ImageTargetAbstractBehaviour;
		ImageTargetAbstractBehaviour behaviour = DataSet.CreateBehaviour(gameObjectName);
		if (behaviour == null) return null;
		var target = new ImageTargetTrackable(result.TargetName, null);
		behaviour.Attach(target);
		behaviour.size = new Vector2(result.TargetSize, result.TargetHeight);
		enabled.Add(target);
		stateManager.Register(behaviour);
		return behaviour;
	}

	// Stops tracking every enabled search result and removes its behaviour (or its whole GameObject).
	public void ClearTrackables(bool destroyGameObjects)
	{
		StateManager stateManager = TrackerManager.Instance.GetStateManager();
		foreach (ImageTargetTrackable target in enabled)
		{
			TrackableBehaviour behaviour = stateManager.Find(target);
			if (behaviour != null) Object.Destroy(destroyGameObjects ? behaviour.gameObject : behaviour);
		}
		enabled.Clear();
	}

	internal bool IsEnabled(ImageTargetTrackable target)
	{
		return enabled.Contains(target);
	}
}

// Initializes the target finder with its keys once the SDK is up, recognizes while enabled, and tells its
// handlers the results.
public abstract class CloudRecoAbstractBehaviour : MonoBehaviour, ITrackerEventHandler
{
	public string AccessKey = "";
	public string SecretKey = "";

	[System.NonSerialized] readonly List<ICloudRecoEventHandler> handlers = new List<ICloudRecoEventHandler>();
	[System.NonSerialized] TargetFinder finder;
	[System.NonSerialized] bool initialized;

	public bool CloudRecoInitialized { get { return initialized; } }

	public void RegisterEventHandler(ICloudRecoEventHandler eventHandler)
	{
		handlers.Add(eventHandler);
		if (initialized) eventHandler.OnInitialized();
	}

	public bool UnregisterEventHandler(ICloudRecoEventHandler eventHandler)
	{
		return handlers.Remove(eventHandler);
	}

	void Start()
	{
		var qcar = (QCARAbstractBehaviour)FindObjectOfType(typeof(QCARAbstractBehaviour));
		if (qcar != null) qcar.RegisterTrackerEventHandler(this, true);
	}

	// The SDK is up: the target finder starts initializing with the keys.
	public void OnInitialized()
	{
		if (finder != null) return;
		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		if (tracker == null)
		{
			Debug.LogError("CloudRecoBehaviour: the image tracker is not initialized");
			return;
		}
		finder = tracker.TargetFinder;
		finder.StartInit(AccessKey, SecretKey);
	}

	public void OnTrackablesUpdated() { }

	void Update()
	{
		if (finder == null) return;
		if (!initialized)
		{
			TargetFinder.InitState state = finder.GetInitState();
			if (state != TargetFinder.InitState.INIT_SUCCESS)
			{
				finder = null;
				foreach (ICloudRecoEventHandler handler in handlers.ToArray()) handler.OnInitError(state);
				return;
			}
			initialized = true;
			foreach (ICloudRecoEventHandler handler in handlers.ToArray()) handler.OnInitialized();
		}
		if (!finder.IsRequesting() && finder.StartRecognition())
			foreach (ICloudRecoEventHandler handler in handlers.ToArray()) handler.OnStateChanged(true);
		TargetFinder.UpdateState update = finder.Update();
		if (update == TargetFinder.UpdateState.UPDATE_RESULTS_AVAILABLE)
		{
			foreach (TargetFinder.TargetSearchResult result in finder.GetResults())
				foreach (ICloudRecoEventHandler handler in handlers.ToArray()) handler.OnNewSearchResult(result);
		}
		else if (update != TargetFinder.UpdateState.UPDATE_NO_MATCH && update != TargetFinder.UpdateState.UPDATE_NO_REQUEST)
		{
			foreach (ICloudRecoEventHandler handler in handlers.ToArray()) handler.OnUpdateError(update);
		}
	}

	void OnDisable()
	{
		if (initialized && finder.IsRequesting())
		{
			finder.Stop();
			foreach (ICloudRecoEventHandler handler in handlers.ToArray()) handler.OnStateChanged(false);
		}
	}
}
