// Stand-in for the Unity engine: GameObject (components, active flags, layer, tag, messages, search by name).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		internal bool dontDestroyOnLoad;
		bool activeSelfValue = true;
		Transform transformValue;

		/// <summary>
		/// Any int is stored, unlike Unity, which rejects layers outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Array.Empty<Type>()) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			inScene = !Player.BuildingTemplate;
			transformValue = new Transform();
			AttachComponent(transformValue);
			if (inScene) Player.RegisterObject(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformValue; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return inScene && !destroyed && HierarchyActive; } }
		internal bool HierarchyActive
		{
			get
			{
				for (Transform t = transformValue; t != null; t = t.parent)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			Player.ActivationChanged(this, wasActive);
		}

		/// <summary>
		/// A plain string comparison, so a tag that is not defined just gives false in this stub,
		/// unlike Unity, which logs an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		internal void AttachComponent(Component c)
		{
			c.gameObjectValue = this;
			c.name = name;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		[ThreadStatic] static HashSet<Type> requiring;
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return transformValue;
			// Two types that require each other are added once each (the one being added counts as there).
			requiring ??= new HashSet<Type>();
			bool outer = requiring.Add(componentType);
			try
			{
				foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
						if (t != null && GetComponent(t) == null && !requiring.Contains(t)) AddComponent(t);
			}
			finally { if (outer) requiring.Remove(componentType); }
			var c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			Player.ComponentAdded(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Player.FindType(className)); }

		internal IEnumerable<Component> Alive { get { return components.Where(c => !c.destroyed); } }

		public Component GetComponent(Type type) { return Alive.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return Alive.FirstOrDefault(c => c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return Alive.Where(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return Alive.OfType<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Alive.OfType<T>()); }

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && inScene) yield break;
			yield return this;
			foreach (Transform child in transformValue.children.ToArray())
				foreach (GameObject go in child.gameObject.SelfAndDescendants(includeInactive))
					yield return go;
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return SelfAndDescendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		/// <summary>
		/// Ancestors are searched whether or not they are active, unlike Unity, which by default
		/// skips inactive game objects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transformValue; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		/// <summary>
		/// includeInactive is ignored and components from every ancestor are collected, unlike
		/// Unity, where false leaves out inactive game objects.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (Transform t = transformValue; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in SelfAndDescendants(false).ToList()) received |= Messages.SendToObject(go, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transformValue; t != null; t = t.parent) received |= Messages.SendToObject(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject root in Player.SceneObjects.Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
				{
					Transform found = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			return Player.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Plane || type == PrimitiveType.Quad) go.AddComponent<MeshCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}

		public void SampleAnimation(AnimationClip clip, float time) { AnimationSampler.Sample(this, clip, time); }

		// Unity 4 shortcuts.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }

		internal override void DestroyInternal()
		{
			foreach (Transform child in transformValue.children.ToArray()) Player.DestroyNow(child.gameObject);
			foreach (Component c in components.ToArray().Reverse()) if (!c.destroyed) Player.DestroyNow(c, true);
			if (transformValue.parent != null) transformValue.parent.children.Remove(transformValue);
			Player.UnregisterObject(this);
			destroyed = true;
		}
	}
}
