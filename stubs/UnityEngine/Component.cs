// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (enabled flag, coroutines, Invoke, Unity 4 shortcuts).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken;
		internal bool started;
		internal bool enabledCalled;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue?.transform; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }
		public bool CompareTag(string t) { return gameObjectValue.CompareTag(t); }

		// Whether the engine treats this component as running (Behaviours add their enabled flag).
		internal virtual bool IsRunning { get { return gameObjectValue != null && gameObjectValue.activeInHierarchy; } }
		// Per-frame work of the engine's own components (animation, audio, particles).
		internal virtual void EngineUpdate(float deltaTime) { }
		// OnEnable of the engine's own components.
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }

		public Component GetComponent(Type type) { return gameObjectValue.GetComponent(type); }
		public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObjectValue.GetComponent(type); }
		public Component[] GetComponents(Type type) { return gameObjectValue.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { gameObjectValue.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return gameObjectValue.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return gameObjectValue.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return gameObjectValue.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectValue.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return gameObjectValue.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return gameObjectValue.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectValue.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObjectValue.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectValue.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObjectValue.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectValue.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { gameObjectValue.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObjectValue.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectValue.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObjectValue.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName) { gameObjectValue.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObjectValue.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObjectValue.SendMessageUpwards(methodName, value, options); }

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
			gameObjectValue?.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Player.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy; } }
		internal override bool IsRunning { get { return isActiveAndEnabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Messages.Call(this, methodName, value, out bool found) as IEnumerator;
			if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return routine == null ? null : Coroutines.Start(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public void Invoke(string methodName, float time) { Coroutines.Invoke(this, methodName, time); }
		public void CancelInvoke() { Coroutines.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Coroutines.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Coroutines.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
