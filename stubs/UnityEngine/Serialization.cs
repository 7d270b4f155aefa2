// Stand-in for the Unity engine: the serializer's rules, used by Instantiate (field copy) and by prefab/asset JSON (field set).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		// Engine and library stand-ins keep all their state; the app's types keep what Unity serializes.
		static bool IsStandIn(Type t) { return t.Assembly == engine || t.Assembly.GetName().Name == "Plugins"; }

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly && !IsStandIn(f.DeclaringType)) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (IsStandIn(f.DeclaringType)) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			var levels = new List<Type>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) levels.Add(t);
			levels.Reverse();
			return levels.SelectMany(t => t.GetFields(Flags)).Where(IsSerialized);
		}

		// As Unity's serializer creates a serializable value: by its parameterless constructor where it has one, else
		// with no constructor run.
		static object New(Type t)
		{
			return t.IsValueType || t.GetConstructor(Flags, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Copies the serialized fields of one object into another of the same type; references found in map are remapped.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object value = CopyValue(f.GetValue(from), f.FieldType, map, depth, IsStandIn(f.DeclaringType));
				if (value != Skip) f.SetValue(to, value);
			}
		}

		// What Unity does not serialize keeps the copy's own initial value.
		static readonly object Skip = new object();

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, bool standIn)
		{
			if (value == null) return null;
			if (value is Object o) return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
			if (depth > 10) return standIn ? value : Skip;
			if (value is Array array)
			{
				Type element = t.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object c = CopyValue(array.GetValue(i), element, map, depth + 1, standIn);
					copy.SetValue(c == Skip ? null : c, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				Type element = t.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					object c = CopyValue(item, element, map, depth + 1, standIn);
					copy.Add(c == Skip ? null : c);
				}
				return copy;
			}
			if (t.IsValueType) return value;
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(value is IDictionary) && !t.FullName.StartsWith("System."))
			{
				object copy = New(t);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return standIn ? value : Skip;
		}

		// Sets fields (or writable properties) of an object from a JSON object of prefab/asset content.
		internal static void SetFields(object target, JObject fields, Func<JToken, Type, object> convert)
		{
			Type type = target.GetType();
			foreach (JProperty p in fields.Properties())
			{
				FieldInfo field = FindField(type, p.Name);
				if (field != null) { field.SetValue(target, convert(p.Value, field.FieldType)); continue; }
				PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (prop != null && prop.CanWrite) { prop.SetValue(target, convert(p.Value, prop.PropertyType)); continue; }
				Debug.LogWarning("No field '" + p.Name + "' on " + type.Name);
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags);
				if (f != null && !f.IsStatic) return f;
			}
			return null;
		}

		// The plain part of a JSON value: numbers, strings, bools, enums by name, vectors and colours as arrays, serializable classes as objects.
		internal static object Convert(JToken token, Type type, Func<JToken, Type, object> convert)
		{
			if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null) type = nullable;
			if (type.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(type, ((string)token).Replace("|", ","), true) : Enum.ToObject(type, (long)token);
			if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)) return token.ToObject(type);
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				JArray items = (JArray)token;
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(convert(items[i], element), i);
				return array;
			}
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type) && token is JArray list)
			{
				var result = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (JToken item in list) result.Add(convert(item, element));
				return result;
			}
			if (token is JArray numbers && type.IsValueType)
			{
				object value = Activator.CreateInstance(type);
				FieldInfo[] fs = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < numbers.Count && i < fs.Length; i++) fs[i].SetValue(value, numbers[i].ToObject(fs[i].FieldType));
				return value;
			}
			if (token is JObject obj && !typeof(IDictionary).IsAssignableFrom(type) && (type.IsValueType || type.IsClass && !type.IsAbstract))
			{
				object value = New(type);
				SetFields(value, obj, convert);
				return value;
			}
			return token.ToObject(type);
		}
	}
}
