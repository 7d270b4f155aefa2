// Stand-in for the Unity engine: Resources, AssetBundle, ScriptableObject and the prefab/asset JSON they read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(so, "Awake", null, out _);
			Messages.Call(so, "OnEnable", null, out _);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(Player.FindType(className)); }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		internal static string Root = "";
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static IEnumerable<Object> LoadedObjects() { return loaded.Values.Where(o => o && !(o is GameObject)); }

		static readonly string[] extensions = { ".prefab", ".asset", ".png", ".jpg", ".jpeg", ".txt", ".json", ".xml", ".bytes", ".html", ".csv", ".wav", ".mp3", ".ogg", ".guiskin", ".mat", ".shader", ".fnt", ".ttf", ".controller", ".anim" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path.Replace('\\', '/') + "|" + systemTypeInstance.FullName;
			if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
			foreach (string ext in extensions)
			{
				string file = Path.Combine(Root, path + ext);
				if (!File.Exists(file)) continue;
				Object asset = AssetFile.Read(file, systemTypeInstance);
				// A prefab asked for by one of its components' types gives that component, as in Unity.
				if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance)) asset = prefab.GetComponent(systemTypeInstance);
				if (asset == null || !systemTypeInstance.IsInstanceOfType(asset)) continue;
				asset.name = Path.GetFileName(path);
				loaded[key] = asset;
				return asset;
			}
			return null;
		}
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		/// <summary>
		/// The asset is loaded at once on the calling thread, while Unity loads it in the
		/// background and fills in the request later.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var all = Player.FindObjectsOfType(type, true);
			foreach (Object o in loaded.Values) if (o && type.IsInstanceOfType(o) && !all.Contains(o)) all.Add(o);
			return all.ToArray();
		}
		/// <summary>
		/// Nothing is unloaded in this stub, while Unity frees the assets that no object
		/// references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public sealed class AssetBundle : Object
	{
		Object main;
		public Object mainAsset { get { return main; } }

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("AssetBundle.CreateFromFile: no file at " + path); return null; }
			return FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
		}
		internal static AssetBundle FromBytes(byte[] data, string name = "bundle")
		{
			try
			{
				var bundle = new AssetBundle { name = name };
				// A bundle here is the UTF-8 JSON of one prefab, not Unity's binary bundle format,
				// so it holds a single main asset.
				bundle.main = AssetFile.ReadPrefab(JObject.Parse(System.Text.Encoding.UTF8.GetString(data)));
				return bundle;
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle: the data is not an asset bundle (" + e.Message + ")");
				return null;
			}
		}
		/// <summary>
		/// The name is ignored and the one main asset is always returned, unlike Unity, which looks
		/// the asset up by name and gives null when the bundle has none by that name.
		/// </summary>
		public Object Load(string name) { return main; }
		public Object Load(string name, Type type) { return type.IsInstanceOfType(main) ? main : null; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }
		public bool Contains(string name) { return main != null && main.name == name; }
		public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects && main) DestroyImmediate(main); destroyed = true; }
	}

	public sealed class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

	// Reads one asset file of the Resources folder or an asset bundle (formats in DESIGN.md).
	internal static class AssetFile
	{
		internal static Object Read(string file, Type wanted)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			switch (ext)
			{
				case ".prefab": return ReadPrefab(JObject.Parse(File.ReadAllText(file)));
				case ".asset":
				case ".guiskin":
				case ".mat":
					return ReadAsset(JObject.Parse(File.ReadAllText(file)));
				case ".png":
				case ".jpg":
				case ".jpeg":
					var texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					return texture;
				case ".wav":
				case ".mp3":
				case ".ogg":
					return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
				case ".shader": return Shader.Find(File.ReadAllText(file).Trim());
				default: return new TextAsset(File.ReadAllBytes(file));
			}
		}

		internal static ScriptableObject ReadAsset(JObject json)
		{
			Type type = Player.FindType((string)json["type"]);
			if (type == null) throw new InvalidDataException("Unknown asset type " + json["type"]);
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			if (json["fields"] is JObject fields) Serialization.SetFields(asset, fields, (t, ft) => Value(t, ft, null));
			Messages.Call(asset, "OnEnable", null, out _);
			return asset;
		}

		// A GameObject template: not in the scene until Instantiate copies it.
		internal static GameObject ReadPrefab(JObject json)
		{
			bool was = Player.BuildingTemplate;
			Player.BuildingTemplate = true;
			try
			{
				var pending = new List<(Component component, JObject fields)>();
				GameObject root = Build(json, null, pending);
				foreach (var (component, fields) in pending) Serialization.SetFields(component, fields, (t, ft) => Value(t, ft, root));
				return root;
			}
			finally { Player.BuildingTemplate = was; }
		}

		static GameObject Build(JObject json, Transform parent, List<(Component, JObject)> pending)
		{
			var go = new GameObject((string)json["name"] ?? "GameObject");
			if (json["layer"] != null) go.layer = json["layer"].Type == JTokenType.Integer ? (int)json["layer"] : LayerMask.NameToLayer((string)json["layer"]);
			if (json["tag"] != null) go.tag = (string)json["tag"];
			if (json["active"] != null && !(bool)json["active"]) go.SetActive(false);
			if (parent != null) go.transform.parentForClone(parent);
			Transform tr = go.transform;
			if (json["position"] is JArray p) tr.localPosition = new Vector3((float)p[0], (float)p[1], (float)p[2]);
			if (json["rotation"] is JArray r) tr.localRotation = Quaternion.Euler((float)r[0], (float)r[1], (float)r[2]);
			if (json["scale"] is JArray s) tr.localScale = new Vector3((float)s[0], (float)s[1], (float)s[2]);
			if (json["components"] is JArray components)
				foreach (JObject c in components)
				{
					Type type = Player.FindType((string)c["type"]);
					if (type == null) throw new InvalidDataException("Unknown component type " + c["type"]);
					// The engine's own components stand once on an object (one added by RequireComponent is reused).
					Component existing = go.GetComponent(type);
					Component component = existing != null && existing.GetType() == type && !(existing is MonoBehaviour) ? existing : go.AddComponent(type);
					if (c["enabled"] != null && component is Behaviour b) b.enabled = (bool)c["enabled"];
					if (c["fields"] is JObject fields) pending.Add((component, fields));
				}
			if (json["children"] is JArray children)
				foreach (JObject child in children) Build(child, tr, pending);
			return go;
		}

		// A field value: {"ref":"Child/Path"[, "component":"Type"]} inside the prefab, {"asset":"Resources/path"}, else plain JSON.
		static object Value(JToken token, Type type, GameObject root)
		{
			if (token is JObject obj && obj["ref"] != null && root != null)
			{
				string path = (string)obj["ref"];
				Transform t = path == "" || path == "." ? root.transform : root.transform.Find(path);
				if (t == null) { Debug.LogWarning("Prefab " + root.name + ": no object at " + path); return null; }
				string componentName = (string)obj["component"];
				if (componentName != null) return t.gameObject.GetComponent(Player.FindType(componentName));
				if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
				return typeof(Component).IsAssignableFrom(type) ? t.gameObject.GetComponent(type) : t.gameObject;
			}
			if (token is JObject asset && asset["asset"] != null)
			{
				string path = (string)asset["asset"];
				if (path.StartsWith("Resources/")) path = path.Substring("Resources/".Length);
				return Resources.Load(path, typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
			}
			if (token is JObject inline && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			{
				Type concrete = inline["type"] != null ? Player.FindType((string)inline["type"]) : type;
				var o = (Object)Activator.CreateInstance(concrete, true);
				var fields = (JObject)inline.DeepClone();
				fields.Remove("type");
				Serialization.SetFields(o, fields, (t, ft) => Value(t, ft, root));
				return o;
			}
			return Serialization.Convert(token, type, (t, ft) => Value(t, ft, root));
		}
	}
}
