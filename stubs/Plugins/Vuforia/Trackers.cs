// Stand-in for the Vuforia SDK: the tracker manager, the image and marker trackers, and data sets read from their XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class TrackerManager
{
	public static TrackerManager Instance { get; } = new TrackerManager();

	readonly Dictionary<Type, Tracker> trackers = new Dictionary<Type, Tracker>();
	readonly StateManager stateManager = new StateManager();

	TrackerManager() { }

	public T GetTracker<T>() where T : Tracker
	{
		return trackers.TryGetValue(typeof(T), out Tracker tracker) ? (T)tracker : null;
	}

	public T InitTracker<T>() where T : Tracker
	{
		if (!trackers.ContainsKey(typeof(T))) trackers[typeof(T)] = (T)Activator.CreateInstance(typeof(T), true);
		return (T)trackers[typeof(T)];
	}

	public StateManager GetStateManager()
	{
		return stateManager;
	}
}

public abstract class Tracker
{
	public bool IsActive { get; private set; }

	/// <summary>
	/// Only sets IsActive and always answers true, whereas the SDK's Start can fail and then
	/// answers false.
	/// </summary>
	public bool Start()
	{
		IsActive = true;
		return true;
	}

	public void Stop()
	{
		IsActive = false;
	}
}

/// <summary>
/// Offers none of the SDK's marker calls, so no marker can be created or tracked through this
/// tracker.
/// </summary>
public class MarkerTracker : Tracker
{
	internal MarkerTracker() { }
}

public class ImageTracker : Tracker
{
	readonly List<DataSet> dataSets = new List<DataSet>();
	readonly List<DataSet> activeDataSets = new List<DataSet>();
	bool persistExtendedTracking;

	public TargetFinder TargetFinder { get; } = new TargetFinder();

	internal ImageTracker() { }

	public DataSet CreateDataSet()
	{
		var dataSet = new DataSet();
		dataSets.Add(dataSet);
		return dataSet;
	}

	public bool ActivateDataSet(DataSet dataSet)
	{
		if (dataSet == null || !dataSets.Contains(dataSet) || dataSet.Path == null)
		{
			Debug.LogError("ImageTracker: cannot activate a data set that is not loaded");
			return false;
		}
		if (!activeDataSets.Contains(dataSet)) activeDataSets.Add(dataSet);
		return true;
	}

	public IEnumerable<DataSet> GetDataSets()
	{
		return dataSets.ToArray();
	}

	public IEnumerable<DataSet> GetActiveDataSets()
	{
		return activeDataSets.ToArray();
	}

	// Forgets the extended tracking map: trackables that are only extended tracked are lost in the next frame.
	public bool ResetExtendedTracking()
	{
		foreach (TrackableBehaviour behaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
			if (behaviour.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) behaviour.extendedReset = true;
		return true;
	}

	public bool PersistExtendedTracking(bool on)
	{
		persistExtendedTracking = on;
		return true;
	}

	internal bool IsTracking(ImageTargetTrackable target)
	{
		if (!IsActive) return false;
		if (target.DataSet != null) return activeDataSets.Contains(target.DataSet) && target.DataSet.Contains(target);
		return TargetFinder.IsEnabled(target);
	}
}

public class DataSet
{
	public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }

	readonly List<Trackable> trackables = new List<Trackable>();

	internal DataSet() { }

	// The full path of the loaded XML; null until loaded.
	public string Path { get; private set; }

	public bool Load(string name)
	{
		return Load(name, StorageType.STORAGE_APPRESOURCE);
	}

	// Reads the ImageTargets of the data set's XML (name, size "width height") and gives each a trackable behaviour:
	// one of the scene waiting for that name, or a new GameObject of that name with the factory's image target behaviour.
	public bool Load(string path, StorageType storageType)
	{
		if (Path != null || string.IsNullOrEmpty(path)) return false;
		string file;
		switch (storageType)
		{
			case StorageType.STORAGE_APPRESOURCE: file = System.IO.Path.Combine(Application.streamingAssetsPath, "QCAR", path); break;
			case StorageType.STORAGE_APP: file = System.IO.Path.Combine(Application.persistentDataPath, path); break;
			default: file = path; break;
		}
		if (!System.IO.Path.HasExtension(file)) file += ".xml";
		file = System.IO.Path.GetFullPath(file);
		List<XElement> imageTargets;
		try
		{
			// Only ImageTarget elements become trackables, and no .dat file is read. The SDK also
			// loads the multi and cylinder targets that the XML lists, and it needs the data set's
			// matching .dat file.
			imageTargets = XDocument.Load(file).Descendants("ImageTarget").Where(e => !string.IsNullOrEmpty((string)e.Attribute("name"))).ToList();
		}
		catch (Exception e)
		{
			Debug.LogError("DataSet: could not load " + file + ": " + e.Message);
			return false;
		}
		Path = file;

		StateManager stateManager = TrackerManager.Instance.GetStateManager();
		foreach (XElement imageTarget in imageTargets)
		{
			string name = (string)imageTarget.Attribute("name");
			var target = new ImageTargetTrackable(name, this);
			ImageTargetAbstractBehaviour behaviour = UnityEngine.Object.FindObjectsOfType<ImageTargetAbstractBehaviour>()
				.FirstOrDefault(b => b.Trackable == null && b.TrackableName == name);
			if (behaviour == null) behaviour = CreateBehaviour(name);
			if (behaviour == null) continue;
			behaviour.Attach(target);
			float[] size = ((string)imageTarget.Attribute("size") ?? "0 0").Split(' ', StringSplitOptions.RemoveEmptyEntries)
				.Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			behaviour.size = new Vector2(size[0], size[1]);
			trackables.Add(target);
			stateManager.Register(behaviour);
		}
		return true;
	}

	internal static ImageTargetAbstractBehaviour CreateBehaviour(string name)
	{
		if (BehaviourComponentFactory.Instance == null)
		{
			Debug.LogError("DataSet: no behaviour component factory is set; no behaviour for " + name);
			return null;
		}
		return BehaviourComponentFactory.Instance.AddImageTargetBehaviour(new GameObject(name));
	}

	public IEnumerable<Trackable> GetTrackables()
	{
		return trackables.ToArray();
	}

	internal bool Contains(Trackable trackable)
	{
		return trackables.Contains(trackable);
	}

	public bool Destroy(Trackable trackable, bool destroyGameObject)
	{
		if (!trackables.Remove(trackable)) return false;
		TrackableBehaviour behaviour = TrackerManager.Instance.GetStateManager().Find(trackable);
		if (behaviour != null) UnityEngine.Object.Destroy(destroyGameObject ? behaviour.gameObject : behaviour);
		return true;
	}
}
