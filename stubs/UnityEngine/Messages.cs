// Stand-in for the Unity engine: messages by name (Awake, Update, SendMessage, ...), sent through reflection to the most derived declaration.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The declarations of that name on the most derived type that has one (overloads of one level).
		static MethodInfo[] Find(Type type, string name)
		{
			return cache.GetOrAdd((type, name), key =>
			{
				for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					MethodInfo[] found = t.GetMethods(Flags).Where(m => m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
					if (found.Length > 0) return found;
				}
				return Array.Empty<MethodInfo>();
			});
		}

		public static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

		// Calls the message on one target; returns what the method returns.
		public static object Call(object target, string name, object arg, out bool found)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			found = methods.Length > 0;
			if (!found) return null;
			MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				?? methods.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? methods[0];
			object[] args = method.GetParameters().Length == 0 ? null : new[] { arg ?? DefaultOf(method.GetParameters()[0].ParameterType) };
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": " + e.Message);
				return null;
			}
		}

		static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

		public static object Call(Component target, string name) { return Call(target, name, null, out _); }

		// SendMessage to every MonoBehaviour of an active object.
		public static bool SendToObject(GameObject go, string name, object arg)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				if (!Has(c, name)) continue;
				received = true;
				Call(c, name, arg, out _);
			}
			return received;
		}
	}
}
