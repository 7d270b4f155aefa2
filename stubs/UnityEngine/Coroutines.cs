// Stand-in for the Unity engine: coroutines, their yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// progress is only 0 or 1 here, following isDone, whereas Unity reports intermediate
		/// values while an operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal object waitingOn;
		internal float resumeTime;
		internal int yieldFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		sealed class Invocation { public MonoBehaviour owner; public string method; public float time; }
		static readonly List<Invocation> invocations = new List<Invocation>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName = null)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine, methodName);
			running.Add(co);
			Step(co);
			return co;
		}

		public static void Stop(MonoBehaviour owner, IEnumerator routine) { foreach (Coroutine c in running.Where(c => c.owner == (object)owner && c.routine == routine).ToList()) Finish(c); }
		public static void Stop(MonoBehaviour owner, Coroutine co) { if (co != null && co.owner == (object)owner) Finish(co); }
		public static void Stop(MonoBehaviour owner, string name) { foreach (Coroutine c in running.Where(c => c.owner == (object)owner && c.methodName == name).ToList()) Finish(c); }
		public static void StopAll(MonoBehaviour owner) { foreach (Coroutine c in running.Where(c => c.owner == (object)owner).ToList()) Finish(c); }
		// Unity stops the coroutines of an object that goes inactive or is destroyed.
		public static void StopAllOf(GameObject go) { foreach (Coroutine c in running.Where(c => c.owner.gameObjectValue == go).ToList()) Finish(c); }
		static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

		// Runs the coroutine until its next yield.
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingOn = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.waitingOn;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (co.yieldFrame >= Time.frameCount) return false;
			switch (y)
			{
				case WaitForSeconds _: return Time.time >= co.resumeTime;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				case WWW www: return www.isDone;
				// WaitForFixedUpdate and any other yielded value land here and resume in the next
				// frame's Resume pass after Update, unlike Unity, which resumes WaitForFixedUpdate
				// after the physics step.
				default: return true;
			}
		}

		// Resumes the coroutines whose wait is over (after Update, or at the end of the frame).
		public static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in running.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
		}

		public static void Invoke(MonoBehaviour owner, string method, float time)
		{
			invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + time });
		}
		public static void CancelInvoke(MonoBehaviour owner, string method) { invocations.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
		public static bool IsInvoking(MonoBehaviour owner, string method) { return invocations.Any(i => i.owner == (object)owner && (method == null || i.method == method)); }

		public static void RunInvokes()
		{
			foreach (Invocation inv in invocations.ToList())
			{
				if (!invocations.Contains(inv)) continue;
				if (inv.owner.destroyed) { invocations.Remove(inv); continue; }
				if (Time.time < inv.time) continue;
				invocations.Remove(inv);
				if (inv.owner.gameObject.activeInHierarchy) Messages.Call(inv.owner, inv.method, null, out _);
			}
		}

		internal static void Clear() { running.Clear(); invocations.Clear(); }
	}
}
