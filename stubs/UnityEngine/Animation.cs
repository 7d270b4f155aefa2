// Stand-in for the Unity engine: legacy Animation (states, clips with curves and events), AnimationClip/State/Event, Animator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	[Serializable]
	public sealed class AnimationEvent
	{
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public string functionName { get; set; } = "";
		public float time { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public AnimationState animationState { get; internal set; }

		internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
	}

	public sealed class AnimationClip : Object
	{
		// One SetCurve entry; prefab JSON may give them as "curves": [{"path":"","type":"Transform","propertyName":"localPosition.x","curve":{"keys":[[0,0,0,0]]}}].
		[Serializable]
		internal sealed class ClipCurve
		{
			public string path = "";
			public string type = "Transform";
			public string propertyName = "";
			public AnimationCurve curve;
			[NonSerialized] internal Type resolved;
			internal Type Type { get { return resolved ?? (resolved = Player.FindType(type) ?? typeof(Transform)); } }
		}

		List<ClipCurve> curves = new List<ClipCurve>();
		List<AnimationEvent> eventList = new List<AnimationEvent>();
		float lengthValue;

		public WrapMode wrapMode { get; set; }
		public float frameRate { get; set; } = 60f;
		/// <summary>
		/// A clip made with new is legacy here, while in Unity such a clip starts non-legacy and
		/// must be marked legacy before the Animation component will play it; nothing in this stub
		/// checks the flag.
		/// </summary>
		public bool legacy { get; set; } = true;

		// Unity derives the length from the curves; a clip given only by JSON carries it as a value.
		public float length
		{
			get
			{
				float end = lengthValue;
				foreach (ClipCurve c in curves)
					if (c.curve != null) foreach (Keyframe k in c.curve.keys) end = Mathf.Max(end, k.time);
				return end;
			}
			set { lengthValue = value; }
		}

		public AnimationEvent[] events
		{
			get { return eventList.Select(e => e.Copy()).ToArray(); }
			set { eventList = (value ?? new AnimationEvent[0]).Where(e => e != null).Select(e => e.Copy()).ToList(); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			if (evt == null) throw new ArgumentNullException("evt");
			eventList.Add(evt.Copy());
		}

		internal AnimationEvent[] SortedEvents { get { return eventList.OrderBy(e => e.time).ToArray(); } }
		internal IEnumerable<ClipCurve> Curves { get { return curves.Where(c => c.curve != null); } }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			relativePath = relativePath ?? "";
			curves.RemoveAll(c => c.path == relativePath && c.Type == type && c.propertyName == propertyName);
			if (curve != null) curves.Add(new ClipCurve { path = relativePath, type = type.FullName, propertyName = propertyName, curve = curve, resolved = type });
		}
	}

	// Unity's base of AnimationState: a reference to engine-held data that tests false once that data is gone.
	public class TrackedReference
	{
		internal virtual bool IsValid { get { return true; } }
		public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null) && exists.IsValid; }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal bool removed;
		// The next advance includes an event sitting exactly at the start time (after play, enable or a time set).
		internal bool fresh = true;
		internal float timeValue;
		bool enabledValue;

		internal override bool IsValid { get { return !removed; } }

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled
		{
			get { return enabledValue; }
			set { if (value && !enabledValue) fresh = true; enabledValue = value; }
		}
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public float time { get { return timeValue; } set { timeValue = value; fresh = true; } }
		public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }
		public float speed { get; set; } = 1f;
		public float normalizedSpeed { get { float l = length; return l > 0f ? speed / l : 0f; } set { speed = value * length; } }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		AnimationClip[] clips;
		// The states belong to one instance: an Instantiate copy (whose fields are copied shallowly) builds its own.
		List<AnimationState> states;
		int statesOwner;
		WrapMode wrapModeValue;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		/// <summary>
		/// Both values are only stored: the states advance whatever the culling type, as with
		/// AlwaysAnimate in Unity, and animatePhysics does not move the update into Unity's physics
		/// step.
		/// </summary>
		public AnimationCullingType cullingType { get; set; }
		public bool animatePhysics { get; set; }
		public WrapMode wrapMode
		{
			get { return wrapModeValue; }
			set { wrapModeValue = value; foreach (AnimationState s in States) s.wrapMode = value; }
		}

		List<AnimationState> States
		{
			get
			{
				if (states != null && statesOwner == GetInstanceID()) return states;
				List<AnimationState> source = states;
				states = new List<AnimationState>();
				statesOwner = GetInstanceID();
				if (source != null)
				{
					foreach (AnimationState s in source)
						if (!s.removed)
						{
							AnimationState copy = NewState(s.clip, s.name);
							copy.wrapMode = s.wrapMode;
							copy.speed = s.speed;
							copy.layer = s.layer;
							copy.blendMode = s.blendMode;
						}
				}
				else
				{
					if (clips != null) foreach (AnimationClip c in clips) if (c != null && this[c.name] == null) NewState(c, c.name);
					if (clip != null && this[clip.name] == null) NewState(clip, clip.name);
				}
				return states;
			}
		}

		AnimationState NewState(AnimationClip c, string stateName)
		{
			var s = new AnimationState { name = stateName, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapModeValue };
			states.Add(s);
			return s;
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		public bool isPlaying { get { return States.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("Animation.AddClip: the clip is null."); return; }
			RemoveState(this[newName]);
			NewState(clip, newName);
		}
		public void RemoveClip(string clipName) { RemoveState(this[clipName]); }
		public void RemoveClip(AnimationClip clip) { foreach (AnimationState s in States.Where(s => s.clip == clip).ToList()) RemoveState(s); }
		void RemoveState(AnimationState s)
		{
			if (s == null) return;
			States.Remove(s);
			s.removed = true;
			s.enabled = false;
		}
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s?.clip; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			AnimationState s = this[clip.name] ?? NewState(clip, clip.name);
			return Play(s.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState other in States)
				if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) StopState(other);
			s.enabled = true;
			s.weight = 1f;
			return true;
		}
		// The fade is not blended: the faded-to state plays at full weight at once.
		public void CrossFade(string animation) { Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { Play(animation, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public void Stop() { foreach (AnimationState s in States) StopState(s); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) StopState(s); }
		static void StopState(AnimationState s) { s.enabled = false; s.timeValue = 0f; s.fresh = true; }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }

		// Applies the enabled states at their current times, without advancing them or firing events.
		public void Sample()
		{
			foreach (AnimationState s in States.Where(x => x.enabled).OrderBy(x => x.layer).ToList()) SampleState(s);
		}

		internal override void EngineEnable()
		{
			if (playAutomatically && clip != null) Play();
		}

		internal override void EngineUpdate(float deltaTime)
		{
			foreach (AnimationState s in States.Where(x => x.enabled).OrderBy(x => x.layer).ToList())
			{
				if (destroyed || !gameObjectValue.activeInHierarchy) return;
				if (s.removed || !s.enabled) continue;
				Advance(s, deltaTime);
			}
		}

		static WrapMode EffectiveWrap(AnimationState s)
		{
			WrapMode mode = s.wrapMode;
			if (mode == WrapMode.Default && s.clip != null) mode = s.clip.wrapMode;
			return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever ? mode : WrapMode.Once;
		}

		static float LocalTime(AnimationState s)
		{
			float len = s.length, t = s.time;
			if (len <= 0f) return 0f;
			WrapMode mode = EffectiveWrap(s);
			if (mode == WrapMode.Loop) return Mathf.Repeat(t, len);
			if (mode == WrapMode.PingPong) return Mathf.PingPong(t, len);
			return Mathf.Clamp(t, 0f, len);
		}

		void SampleState(AnimationState s)
		{
			if (s.weight > 0f && s.clip != null) AnimationSampler.Sample(gameObjectValue, s.clip, LocalTime(s));
		}

		void Advance(AnimationState s, float deltaTime)
		{
			float len = s.length, t0 = s.time, t1 = t0 + deltaTime * s.speed;
			WrapMode mode = EffectiveWrap(s);
			// An event at the very start fires when playing forward from the start (Play, Rewind, time = 0).
			bool inclusive = s.fresh && s.speed > 0f && t0 <= 0f;
			bool end = mode == WrapMode.Once && (s.speed > 0f && t1 >= len || s.speed < 0f && t1 <= 0f);
			if (end) t1 = Mathf.Clamp(t1, 0f, len);
			s.timeValue = t1;
			if (t1 != t0) s.fresh = false;
			SampleState(s);
			if (t1 != t0 && s.clip != null) FireEvents(s, t0, t1, inclusive, mode, len);
			if (end && !s.removed && s.timeValue == t1) { s.enabled = false; s.timeValue = 0f; s.fresh = true; }
		}

		void FireEvents(AnimationState s, float t0, float t1, bool inclusive, WrapMode mode, float len)
		{
			AnimationEvent[] events = s.clip.SortedEvents;
			if (events.Length == 0) return;
			bool forward = t1 > t0;
			if ((mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f)
			{
				if (mode == WrapMode.PingPong)
				{
					if (Mathf.Floor(t0 / len) != Mathf.Floor(t1 / len)) return;
					float a = Mathf.PingPong(t0, len), b = Mathf.PingPong(t1, len);
					FireRange(s, events, Mathf.Min(a, b), Mathf.Max(a, b), a < b ? inclusive : true, a < b ? true : inclusive, a < b);
					return;
				}
				float local = Mathf.Repeat(t0, len), remaining = Mathf.Abs(t1 - t0);
				// At a cycle boundary the previous frame fired the events at one end only: the other end is still due.
				if (local == 0f && (forward ? t0 != 0f : true)) inclusive = true;
				if (!forward && local == 0f) local = len;
				bool first = true;
				for (int guard = 0; remaining > 0f && guard < 1000; guard++)
				{
					if (forward)
					{
						float segEnd = Mathf.Min(len, local + remaining);
						if (!FireRange(s, events, local, segEnd, first ? inclusive : true, true, true)) return;
						remaining -= segEnd - local;
						local = 0f;
					}
					else
					{
						float segStart = Mathf.Max(0f, local - remaining);
						if (!FireRange(s, events, segStart, local, true, first ? inclusive : true, false)) return;
						remaining -= local - segStart;
						local = len;
					}
					first = false;
				}
				return;
			}
			if (forward) FireRange(s, events, t0, t1, inclusive, true, true);
			else FireRange(s, events, t1, t0, true, inclusive, false);
		}

		// Fires the events in [lo, hi] (ends included as asked) in playing order; false once this component is gone.
		bool FireRange(AnimationState s, AnimationEvent[] events, float lo, float hi, bool includeLo, bool includeHi, bool forward)
		{
			IEnumerable<AnimationEvent> range = events.Where(e => (includeLo ? e.time >= lo : e.time > lo) && (includeHi ? e.time <= hi : e.time < hi));
			if (!forward) range = range.Reverse();
			foreach (AnimationEvent e in range.ToList())
			{
				if (destroyed || gameObjectValue == null || !gameObjectValue.activeInHierarchy) return false;
				AnimationEvent evt = e.Copy();
				evt.animationState = s;
				SendEvent(gameObjectValue, evt, s.clip);
			}
			return !destroyed;
		}

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Unity's dispatch: each MonoBehaviour of the object with a method of that name gets the parameter its method takes.
		static void SendEvent(GameObject go, AnimationEvent evt, AnimationClip clip)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo[] methods = null;
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					methods = t.GetMethods(Flags).Where(m => m.Name == evt.functionName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
					if (methods.Length > 0) break;
				}
				if (methods == null || methods.Length == 0) continue;
				received = true;
				MethodInfo withParameter = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
				object arg = withParameter == null ? null : Argument(withParameter.GetParameters()[0].ParameterType, evt);
				Messages.Call(c, evt.functionName, arg, out _);
			}
			if (!received && evt.messageOptions == SendMessageOptions.RequireReceiver)
				Debug.LogError("'" + go.name + "' AnimationEvent '" + evt.functionName + "' on animation '" + (clip != null ? clip.name : "") + "' has no receiver! Are you missing a component?");
		}

		static object Argument(Type type, AnimationEvent evt)
		{
			if (type == typeof(AnimationEvent)) return evt;
			if (type == typeof(string)) return evt.stringParameter ?? "";
			if (type == typeof(int)) return evt.intParameter;
			if (type == typeof(float)) return evt.floatParameter;
			if (type == typeof(double)) return (double)evt.floatParameter;
			if (type.IsEnum) return Enum.ToObject(type, evt.intParameter);
			if (typeof(Object).IsAssignableFrom(type)) return type.IsInstanceOfType(evt.objectReferenceParameter) ? evt.objectReferenceParameter : null;
			if (type == typeof(object)) return evt.stringParameter;
			return null;
		}
	}

	// Applies a clip's curves to an object's hierarchy at a time (GameObject.SampleAnimation and the Animation component).
	internal static class AnimationSampler
	{
		internal static void Sample(GameObject go, AnimationClip clip, float time)
		{
			if (go == null || clip == null) return;
			foreach (var group in clip.Curves.GroupBy(c => (c.path ?? "", c.Type)).ToList())
			{
				Transform target = group.Key.Item1.Length == 0 ? go.transform : go.transform.Find(group.Key.Item1);
				if (target == null) continue;
				if (typeof(Transform).IsAssignableFrom(group.Key.Item2)) ApplyTransform(target, group, time);
				else if (group.Key.Item2 == typeof(GameObject)) { foreach (var c in group) if (Member(c.propertyName, out _) == "isactive") target.gameObject.SetActive(c.curve.Evaluate(time) > 0.5f); }
				else
				{
					Component component = target.gameObject.GetComponent(group.Key.Item2);
					if (component != null) foreach (var c in group) ApplyMember(component, c.propertyName, c.curve.Evaluate(time));
				}
			}
		}

		// "m_LocalPosition.x" -> "localposition" and 'x'.
		static string Member(string property, out string part)
		{
			string p = property ?? "";
			int dot = p.LastIndexOf('.');
			part = dot >= 0 ? p.Substring(dot + 1) : null;
			string member = dot >= 0 ? p.Substring(0, dot) : p;
			if (member.StartsWith("m_")) member = member.Substring(2);
			return member.ToLowerInvariant();
		}

		static void ApplyTransform(Transform t, IEnumerable<AnimationClip.ClipCurve> curves, float time)
		{
			Vector3 pos = t.localPosition, scale = t.localScale, euler = Vector3.zero;
			Quaternion rot = t.localRotation;
			bool setPos = false, setScale = false, setRot = false, setEuler = false;
			foreach (AnimationClip.ClipCurve c in curves)
			{
				string member = Member(c.propertyName, out string part);
				float v = c.curve.Evaluate(time);
				switch (member)
				{
					case "localposition": pos = SetPart(pos, part, v); setPos = true; break;
					case "localscale": scale = SetPart(scale, part, v); setScale = true; break;
					case "localrotation":
						if (part == "x") rot.x = v; else if (part == "y") rot.y = v; else if (part == "z") rot.z = v; else if (part == "w") rot.w = v;
						setRot = true;
						break;
					case "localeulerangles":
					case "localeuleranglesbaked":
					case "localeuleranglesraw":
						if (!setEuler) euler = t.localEulerAngles;
						euler = SetPart(euler, part, v);
						setEuler = true;
						break;
				}
			}
			if (setPos) t.localPosition = pos;
			if (setScale) t.localScale = scale;
			if (setRot)
			{
				float n = Mathf.Sqrt(rot.x * rot.x + rot.y * rot.y + rot.z * rot.z + rot.w * rot.w);
				t.localRotation = n > 1e-6f ? new Quaternion(rot.x / n, rot.y / n, rot.z / n, rot.w / n) : Quaternion.identity;
			}
			if (setEuler) t.localEulerAngles = euler;
		}

		static Vector3 SetPart(Vector3 v, string part, float value)
		{
			if (part == "x") v.x = value; else if (part == "y") v.y = value; else if (part == "z") v.z = value;
			return v;
		}

		// A float/int/bool field or property of a component, or one part of a struct member ("color.a", "offset.x").
		static void ApplyMember(Component component, string property, float value)
		{
			string p = property ?? "";
			int dot = p.IndexOf('.');
			string name = dot >= 0 ? p.Substring(0, dot) : p, part = dot >= 0 ? p.Substring(dot + 1) : null;
			if (name == "m_Enabled" && component is Behaviour b) { b.enabled = value > 0.5f; return; }
			Type type = component.GetType();
			MemberInfo member = FindMember(type, name) ?? (name.StartsWith("m_") && name.Length > 2 ? FindMember(type, char.ToLowerInvariant(name[2]) + name.Substring(3)) : null);
			if (member == null) return;
			Type valueType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
			object current = member is FieldInfo f2 ? f2.GetValue(component) : ((PropertyInfo)member).GetValue(component);
			object result;
			if (part == null) result = Convert(value, valueType);
			else
			{
				if (current == null || !valueType.IsValueType) return;
				FieldInfo sub = valueType.GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (sub == null) return;
				sub.SetValue(current, Convert(value, sub.FieldType));
				result = current;
			}
			if (result == null) return;
			if (member is FieldInfo field) field.SetValue(component, result);
			else if (((PropertyInfo)member).CanWrite) ((PropertyInfo)member).SetValue(component, result);
		}

		static MemberInfo FindMember(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(name, flags);
				if (f != null) return f;
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static object Convert(float value, Type type)
		{
			if (type == typeof(float)) return value;
			if (type == typeof(double)) return (double)value;
			if (type == typeof(int)) return (int)Math.Round(value);
			if (type == typeof(bool)) return value > 0.5f;
			return null;
		}
	}

	public class RuntimeAnimatorController : Object { }

	// Mecanim stand-in: parameters and speed are kept; there is no state machine.
	public sealed class Animator : Behaviour
	{
		Dictionary<string, object> parameters;
		int parametersOwner;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		Dictionary<string, object> Parameters
		{
			get
			{
				if (parameters == null || parametersOwner != GetInstanceID())
				{
					parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
					parametersOwner = GetInstanceID();
				}
				return parameters;
			}
		}

		public void SetBool(string name, bool value) { Parameters[name] = value; }
		public bool GetBool(string name) { return Parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { Parameters[name] = value; }
		public void SetFloat(string name, float value) { Parameters[name] = value; }
		public float GetFloat(string name) { return Parameters.TryGetValue(name, out object v) ? (v is float f ? f : v is int i ? i : 0f) : 0f; }
	}
}
