// Stand-in for the Unity engine: the player loop. The one public surface that Unity lacks: the host inits it, runs frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly List<List<Action>> inputSteps = new List<List<Action>>();

		internal static bool BuildingTemplate;
		internal static IEnumerable<GameObject> SceneObjects { get { return sceneObjects.Where(g => !g.destroyed).ToList(); } }

		public static bool HasQuit { get; private set; }
		public static bool Paused { get; private set; }

		static bool threadExceptionsLogged;

		// Sets the folders: the project (dataPath, streamingAssetsPath) and the data (persistentDataPath, temporaryCachePath).
		public static void Init(string projectFolder, string dataFolder)
		{
			// OnDestroy handlers may make new objects (a Loom for their last callbacks): those go too.
			List<GameObject> roots;
			while ((roots = sceneObjects.Where(go => !go.destroyed && go.transform.parent == null).ToList()).Count > 0)
				foreach (GameObject go in roots) DestroyNow(go);
			sceneObjects.Clear();
			destroyQueue.Clear();
			inputSteps.Clear();
			Coroutines.Clear();
			Input.Reset();
			HasQuit = false;
			Paused = false;
			Time.Reset();
			projectFolder = Path.GetFullPath(projectFolder);
			dataFolder = Path.GetFullPath(dataFolder);
			Application.dataPath = Path.Combine(projectFolder, "Assets");
			Application.streamingAssetsPath = Path.Combine(projectFolder, "StreamingAssets");
			Application.persistentDataPath = dataFolder;
			Application.temporaryCachePath = Path.Combine(dataFolder, "Cache");
			Directory.CreateDirectory(Application.persistentDataPath);
			Directory.CreateDirectory(Application.temporaryCachePath);
			Resources.Root = Path.Combine(projectFolder, "Resources");
			PlayerPrefs.Load(Path.Combine(dataFolder, "PlayerPrefs.json"));
			// As in Unity, an exception that escapes a worker or pool thread is logged and ends only that work.
			if (!threadExceptionsLogged)
			{
				threadExceptionsLogged = true;
				try { System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; }); }
				catch (InvalidOperationException) { }
			}
		}

		// Runs one frame of the player loop.
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			if (inputSteps.Count > 0)
			{
				foreach (Action a in inputSteps[0]) a();
				inputSteps.RemoveAt(0);
			}
			RunStarts();
			// FixedUpdate runs exactly once per frame with the frame's delta, unlike Unity, which
			// runs it zero or more times at the fixed timestep.
			Each("FixedUpdate");
			Each("Update");
			Coroutines.Resume(false);
			Coroutines.RunInvokes();
			foreach (Component c in Running<Component>()) if (c.IsRunning) c.EngineUpdate(Time.deltaTime);
			Each("LateUpdate");
			GUI.BeginFrame();
			// OnGUI is sent once per frame, while Unity sends it once for each GUI event, layout
			// and repaint included.
			Each("OnGUI");
			Coroutines.Resume(true);
			ProcessDestroys();
			Input.EndFrame();
		}

		public static void Pause(bool paused)
		{
			Paused = paused;
			foreach (MonoBehaviour b in Running<MonoBehaviour>()) Messages.Call(b, "OnApplicationPause", paused, out _);
		}

		public static void Quit()
		{
			if (HasQuit) return;
			foreach (MonoBehaviour b in Running<MonoBehaviour>()) Messages.Call(b, "OnApplicationQuit", null, out _);
			HasQuit = true;
			PlayerPrefs.Save();
		}

		// Host input, applied at the start of the coming frames, one step a frame.
		static void AddSteps(params Action[] steps)
		{
			for (int i = 0; i < steps.Length; i++)
			{
				if (inputSteps.Count <= i) inputSteps.Add(new List<Action>());
				inputSteps[i].Add(steps[i]);
			}
		}
		public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void Tap(float x, float y) { Drag(new Vector2(x, y), new Vector2(x, y), 0); }
		// Presses at from, moves to 'to' over the given frames, releases there.
		public static void Drag(Vector2 from, Vector2 to, int moveFrames)
		{
			var steps = new List<Action> { () => Input.Press(from) };
			for (int i = 1; i <= moveFrames; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, i / (float)moveFrames);
				steps.Add(() => Input.Move(p));
			}
			steps.Add(() => Input.Release(to));
			AddSteps(steps.ToArray());
		}
		// Two fingers pressed 'from' px apart about the centre, moved to 'to' px apart over the given frames, released.
		public static void Pinch(Vector2 centre, float from, float to, int moveFrames)
		{
			var steps = new List<Action>();
			for (int i = 0; i <= moveFrames + 1; i++)
			{
				var half = new Vector2(Mathf.Lerp(from, to, Mathf.Min(i, moveFrames) / (float)moveFrames) / 2f, 0f);
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > moveFrames ? TouchPhase.Ended : TouchPhase.Moved;
				steps.Add(() => Input.SetTouches(phase, centre - half, centre + half));
			}
			AddSteps(steps.ToArray());
		}
		public static void Key(KeyCode key) { AddSteps(() => Input.KeyDown(key), () => Input.KeyUp(key)); }
		// The device turned to this orientation from the coming frame on.
		public static void SetDeviceOrientation(DeviceOrientation orientation) { AddSteps(() => Input.deviceOrientation = orientation); }
		// A GUI button with this text answers true in the coming frame.
		public static void ClickButton(string text) { AddSteps(() => GUI.Click(text)); }
		public static void Type(string text) { AddSteps(() => GUI.Type(text)); }

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				Type t = types.FirstOrDefault(x => x.Name == name || x.FullName == name);
				if (t != null) return t;
			}
			return null;
		}

		static List<T> Running<T>() where T : Component
		{
			var list = new List<T>();
			foreach (GameObject go in sceneObjects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is T t && !c.destroyed) list.Add(t);
			return list;
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in Running<MonoBehaviour>())
				if (b.started && b.isActiveAndEnabled && !b.destroyed && Messages.Has(b, message)) Messages.Call(b, message, null, out _);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Running<MonoBehaviour>())
			{
				if (b.started || !b.isActiveAndEnabled || b.destroyed) continue;
				b.started = true;
				if (Messages.Call(b, "Start", null, out _) is IEnumerator routine) b.StartCoroutine(routine);
			}
		}

		// Scene bookkeeping and the lifecycle messages.
		internal static void RegisterObject(GameObject go) { sceneObjects.Add(go); }
		internal static void UnregisterObject(GameObject go) { sceneObjects.Remove(go); }

		static void Enable(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Messages.Call(c, "Awake", null, out _);
				if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			}
			if (c is Behaviour b && b.enabled && !c.enabledCalled)
			{
				c.enabledCalled = true;
				if (c is MonoBehaviour) Messages.Call(c, "OnEnable", null, out _);
				else c.EngineEnable();
			}
		}

		static void Disable(Component c)
		{
			if (!c.enabledCalled) return;
			c.enabledCalled = false;
			if (c is MonoBehaviour) Messages.Call(c, "OnDisable", null, out _);
			else c.EngineDisable();
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.activeInHierarchy) Enable(c);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.gameObject || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Enable(b); else Disable(b);
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			var objects = go.SelfAndDescendants(true).Where(g => g == go || g.activeSelf).ToList();
			if (now)
			{
				foreach (GameObject g in objects)
					if (g.activeInHierarchy)
						foreach (Component c in g.components.ToArray()) if (!c.destroyed) Enable(c);
			}
			else
			{
				foreach (GameObject g in objects)
				{
					foreach (Component c in g.components.ToArray()) if (!c.destroyed) Disable(c);
					Coroutines.StopAllOf(g);
				}
			}
		}

		internal static void ParentChanged(GameObject go, bool wasActive)
		{
			Transform p = go.transform.parent;
			if (p != null && p.gameObject.inScene && !go.inScene) PutInScene(go);
			ActivationChanged(go, wasActive);
		}

		static void PutInScene(GameObject root)
		{
			foreach (GameObject g in root.SelfAndDescendants(true).ToList())
				if (!g.inScene) { g.inScene = true; RegisterObject(g); }
		}

		internal static void UnloadScene()
		{
			foreach (GameObject go in sceneObjects.ToList())
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (obj is GameObject || obj is Component) obj.pendingDestroy = true;
			destroyQueue.Add((obj, Time.time + t));
		}

		static void ProcessDestroys()
		{
			foreach (var entry in destroyQueue.ToList())
			{
				if (entry.time > Time.time) continue;
				destroyQueue.Remove(entry);
				if (entry.obj) DestroyNow(entry.obj);
			}
		}

		internal static void DestroyNow(Object obj) { DestroyNow(obj, false); }
		internal static void DestroyNow(Object obj, bool partOfGameObject)
		{
			if (obj.destroyed) return;
			if (obj is Transform && !partOfGameObject) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
					foreach (GameObject g in go.SelfAndDescendants(false).ToList())
						foreach (Component c in g.components.ToArray()) Disable(c);
				Coroutines.StopAllOf(go);
				go.DestroyInternal();
				return;
			}
			if (obj is Component comp)
			{
				Disable(comp);
				if (comp is MonoBehaviour mb)
				{
					Coroutines.StopAll(mb);
					Coroutines.CancelInvoke(mb, null);
					if (comp.awoken) Messages.Call(comp, "OnDestroy", null, out _);
				}
				comp.DestroyInternal();
				return;
			}
			obj.DestroyInternal();
		}

		internal static List<Object> FindObjectsOfType(Type type, bool includeInactive)
		{
			var found = new List<Object>();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			// Loaded Resources assets are added too, unlike Unity's FindObjectsOfType, which
			// returns only objects in loaded scenes.
			foreach (Object o in Resources.LoadedObjects()) if (type.IsInstanceOfType(o) && !found.Contains(o)) found.Add(o);
			return found;
		}

		// Instantiate: a deep copy of a GameObject hierarchy whose references into the copy point at the copies.
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			bool wasBuilding = BuildingTemplate;
			BuildingTemplate = true;
			try { copy = CloneHierarchy(source, map); }
			finally { BuildingTemplate = wasBuilding; }
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) Serialization.CopyFields(from, pair.Value, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (!wasBuilding)
			{
				// A position and rotation given together with a parent end up as local values,
				// because they are set before SetParent, which keeps the local transform. Unity's
				// Instantiate with a parent places the copy at that world position and rotation.
				if (parent != null) { copy.transform.SetParent(parent, false); if (!copy.inScene) PutInScene(copy); }
				else PutInScene(copy);
				foreach (GameObject g in copy.SelfAndDescendants(false).ToList())
					foreach (Component c in g.components.ToArray())
						if (!c.destroyed && g.activeInHierarchy) Enable(c);
			}
			else if (parent != null) copy.transform.SetParent(parent, false);
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.hideFlags = source.hideFlags;
			if (!source.activeSelf) copy.SetActive(false);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(cc);
				if (c is Behaviour b && !b.enabled) ((Behaviour)cc).enabled = false;
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject cc = CloneHierarchy(child.gameObject, map);
				cc.transform.parentForClone(copy.transform);
			}
			return copy;
		}
	}
}
