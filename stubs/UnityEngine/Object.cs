// Stand-in for the Unity engine: Object, the base of everything the engine holds (identity, destruction, search, Instantiate).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Object identity rests on a process-wide instance ID counter and a destroyed flag, so a
	/// destroyed object compares equal to null and converts to false. Destruction, Instantiate and
	/// the searches are all handed to Player, and assets are cloned field by field.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextInstanceID = 1;
		readonly int instanceID = nextInstanceID++;
		internal bool destroyed;
		internal bool pendingDestroy;
		string objectName = "";

		// A component's name is its GameObject's, as in Unity.
		public string name
		{
			get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
			set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value ?? ""; }
		}
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !this); }
		public override int GetHashCode() { return instanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Player.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, whereas Unity refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Player.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		// Destroys what this object owns; GameObject and Component override.
		internal virtual void DestroyInternal() { destroyed = true; }

		// A copy of a plain asset (Material, Texture, ScriptableObject, ...); GameObjects and Components go through the scene copy.
		internal virtual Object CloneAsset()
		{
			var copy = (Object)Activator.CreateInstance(GetType(), true);
			Serialization.CopyFields(this, copy, null);
			copy.name = name;
			return copy;
		}

		public static Object Instantiate(Object original) { return Player.Instantiate(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Player.Instantiate(original, position, rotation, null); }
		public static Object Instantiate(Object original, Transform parent) { return Player.Instantiate(original, null, null, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Player.Instantiate(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Player.Instantiate(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Player.Instantiate(original, null, null, parent); }

		public static Object FindObjectOfType(Type type) { return Player.FindObjectsOfType(type, false).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Player.FindObjectsOfType(type, false);
			Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Array array = Array.CreateInstance(element, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return (Object[])array;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Player.FindObjectsOfType(typeof(T), false).Cast<T>().ToArray(); }
	}
}
