// Stand-in for the PathologicalGames JSON wrapper: JSONSerializer hands on to Newtonsoft.Json, with the rules the app's JSON
// is written in (JsonRules): public members and non-public fields, private setters, "#type" names for polymorphic values.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace PathologicalGames
{
	public class JSONSerializer
	{
		public T Deserialize<T>(string json)
		{
			return JsonRules.Deserialize<T>(json);
		}
	}

	// The app's JSON rules, for this wrapper and the app's own serialization:
	// - members: public fields, public properties with a setter of any access, all non-public fields (not compiler-made
	//   ones), and anything marked [JsonProperty]; [JsonIgnore] and [JsonObject(MemberSerialization.OptIn)] honoured;
	//   get-only properties, delegates and events left out; the engine's structs (Vector3, Color, Rect, ...) by their fields;
	//   engine objects (GameObject, Texture, components) written and read as null;
	// - a value whose class differs from the declared type of its slot (abstract, base-typed or object-typed) carries
	//   "#type": its class name, resolved over the loaded assemblies by short name (or full name); "$type" is read too;
	// - enums as names, reference loops skipped, indented output when asked.
	public static class JsonRules
	{
		internal const string TypeProperty = "#type";

		static readonly IContractResolver resolver = new RulesContractResolver();
		static readonly ISerializationBinder binder = new ShortNameBinder();

		public static JsonSerializerSettings Settings(bool indented)
		{
			var settings = new JsonSerializerSettings
			{
				ContractResolver = resolver,
				SerializationBinder = binder,
				TypeNameHandling = TypeNameHandling.Auto,
				MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
				DateParseHandling = DateParseHandling.None,
				Formatting = indented ? Formatting.Indented : Formatting.None,
			};
			settings.Converters.Add(new StringEnumConverter());
			settings.Converters.Add(new EngineObjectConverter());
			settings.Converters.Add(new RegionConverter());
			return settings;
		}

		public static string Serialize(object data, bool indented)
		{
			JsonSerializer serializer = JsonSerializer.Create(Settings(indented));
			var text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
			using (var writer = new RulesWriter(text))
			{
				writer.Formatting = serializer.Formatting;
				serializer.Serialize(writer, data);
			}
			return text.ToString();
		}

		public static T Deserialize<T>(string json)
		{
			return (T)Deserialize(json, typeof(T));
		}

		public static object Deserialize(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			JToken token;
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				token = JToken.ReadFrom(reader);
			RenameTypeProperties(token);
			JsonSerializer serializer = JsonSerializer.Create(Settings(false));
			using (var reader = new JTokenReader(token))
				return serializer.Deserialize(reader, type);
		}

		// "#type" (and a "$type" written elsewhere) becomes the first property "$type", as Newtonsoft reads it.
		static void RenameTypeProperties(JToken token)
		{
			if (token is JObject obj)
			{
				JProperty name = obj.Property(TypeProperty) ?? obj.Property("$type");
				if (name != null)
				{
					name.Remove();
					obj.AddFirst(new JProperty("$type", name.Value));
				}
			}
			foreach (JToken child in token.Children().ToList()) RenameTypeProperties(child is JProperty p ? p.Value : child);
		}

		// Writes Newtonsoft's type property under the app's name.
		sealed class RulesWriter : JsonTextWriter
		{
			public RulesWriter(TextWriter writer) : base(writer) { }

			public override void WritePropertyName(string name) { base.WritePropertyName(name == "$type" ? TypeProperty : name); }
			public override void WritePropertyName(string name, bool escape) { base.WritePropertyName(name == "$type" ? TypeProperty : name, escape); }
		}
	}

	sealed class RulesContractResolver : DefaultContractResolver
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			if (ShortNameBinder.IsFramework(objectType.Assembly)) return base.GetSerializableMembers(objectType);
			var members = new List<MemberInfo>();
			var names = new HashSet<string>();
			bool engineStruct = objectType.IsValueType && objectType.Assembly == typeof(UnityEngine.Object).Assembly;
			// The most derived declaration of a name wins.
			for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MemberInfo m in t.GetMembers(Instance))
				{
					if (!Include(m, engineStruct) || names.Contains(m.Name)) continue;
					names.Add(m.Name);
					members.Add(m);
				}
			}
			return members;
		}

		static bool Include(MemberInfo member, bool engineStruct)
		{
			bool marked = member.IsDefined(typeof(JsonPropertyAttribute), true);
			if (member is FieldInfo field)
			{
				if (field.IsDefined(typeof(CompilerGeneratedAttribute), false) || field.Name.Contains("<")) return false;
				if (engineStruct) return field.IsPublic;
				return marked || !typeof(Delegate).IsAssignableFrom(field.FieldType);
			}
			if (member is PropertyInfo property)
			{
				if (engineStruct || property.GetIndexParameters().Length > 0) return false;
				if (marked) return true;
				MethodInfo getter = property.GetGetMethod(true);
				return getter != null && getter.IsPublic && property.GetSetMethod(true) != null && !typeof(Delegate).IsAssignableFrom(property.PropertyType);
			}
			return false;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			if (member is FieldInfo field)
			{
				property.Readable = true;
				property.Writable = !field.IsLiteral && (!field.IsInitOnly || property.Writable);
			}
			else if (member is PropertyInfo info)
			{
				property.Readable = info.GetGetMethod(true) != null;
				property.Writable = info.GetSetMethod(true) != null;
			}
			return property;
		}
	}

	// Class names without the assembly: the short name when it finds that class again, else the full name.
	sealed class ShortNameBinder : ISerializationBinder
	{
		static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

		public void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = null;
			typeName = !serializedType.IsGenericType && !serializedType.IsArray && Resolve(serializedType.Name) == serializedType ? serializedType.Name : serializedType.FullName;
		}

		public Type BindToType(string assemblyName, string typeName)
		{
			Type type = Resolve(typeName);
			if (type == null) throw new JsonSerializationException("Could not find the class '" + typeName + "' named in " + JsonRules.TypeProperty + ".");
			return type;
		}

		// Found names are kept; a name not found is looked for again, as assemblies may load later.
		static Type Resolve(string name)
		{
			Type type;
			if (types.TryGetValue(name, out type)) return type;
			type = Find(name);
			if (type != null) types[name] = type;
			return type;
		}

		// By full name first, then by short name, the app's and libraries' assemblies before the framework's, public before not.
		static Type Find(string name)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => IsFramework(a) ? 1 : 0).ToArray();
			foreach (Assembly a in assemblies)
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			Type found = Type.GetType(name, false);
			if (found != null) return found;
			foreach (Assembly a in assemblies)
			{
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				Type t = all.Where(x => x.Name == name && !x.IsDefined(typeof(CompilerGeneratedAttribute), false)).OrderBy(x => x.IsPublic || x.IsNestedPublic ? 0 : 1).FirstOrDefault();
				if (t != null) return t;
			}
			return null;
		}

		internal static bool IsFramework(Assembly a)
		{
			string n = a.GetName().Name;
			return n == "mscorlib" || n == "netstandard" || n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft", StringComparison.Ordinal) || n.StartsWith("Newtonsoft", StringComparison.Ordinal);
		}
	}

	// A Vector4 read from a region {x, y, w, h} (width and height of a part of a target) is (x, y, w, h) in x, y, z, w; one
	// written by its fields (x, y, z, w) reads back as written.
	sealed class RegionConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }
		public override bool CanConvert(Type objectType) { return objectType == typeof(UnityEngine.Vector4) || objectType == typeof(UnityEngine.Vector4?); }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return objectType == typeof(UnityEngine.Vector4) ? default(UnityEngine.Vector4) : null;
			JObject o = JObject.Load(reader);
			float F(string name) { return o[name] != null ? (float)o[name] : 0f; }
			return o["h"] != null ? new UnityEngine.Vector4(F("x"), F("y"), F("w"), F("h")) : new UnityEngine.Vector4(F("x"), F("y"), F("z"), F("w"));
		}
	}

	// The engine's objects are not data: null both ways.
	sealed class EngineObjectConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) { return typeof(UnityEngine.Object).IsAssignableFrom(objectType); }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteNull(); }

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			reader.Skip();
			return null;
		}
	}
}
