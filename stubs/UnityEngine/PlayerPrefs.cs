// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written as a JSON object to a file under the data folder on Save (and on quit).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		// The file holds {"key": value}: a whole number is an int, a number with a point a float, text a string.
		internal static void Load(string path)
		{
			lock (gate)
			{
				file = path;
				values.Clear();
				if (path == null || !File.Exists(path)) return;
				try
				{
					foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(path)))
					{
						switch (pair.Value.Type)
						{
							case JTokenType.Integer: values[pair.Key] = pair.Value.Value<int>(); break;
							case JTokenType.Float: values[pair.Key] = pair.Value.Value<float>(); break;
							case JTokenType.String: values[pair.Key] = pair.Value.Value<string>(); break;
						}
					}
				}
				catch (Exception e) when (e is JsonException || e is IOException || e is OverflowException)
				{
					Debug.LogWarning("PlayerPrefs: could not read " + path + ", starting empty: " + e.Message);
					values.Clear();
				}
			}
		}

		static void Set(string key, object value) { lock (gate) values[key ?? ""] = value; }
		static object Get(string key) { lock (gate) return values.TryGetValue(key ?? "", out object v) ? v : null; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key) is int v ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		// A whole number read from a hand-written file counts as a float too.
		public static float GetFloat(string key, float defaultValue)
		{
			object v = Get(key);
			return v is float f ? f : v is int i ? i : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key) is string v ? v : defaultValue; }
		public static bool HasKey(string key) { lock (gate) return values.ContainsKey(key ?? ""); }
		public static void DeleteKey(string key) { lock (gate) values.Remove(key ?? ""); }

		public static void Save()
		{
			lock (gate)
			{
				if (file == null) return;
				var json = new JObject();
				foreach (KeyValuePair<string, object> pair in values) json[pair.Key] = JToken.FromObject(pair.Value);
				string dir = Path.GetDirectoryName(Path.GetFullPath(file));
				if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
				string temp = file + ".tmp";
				File.WriteAllText(temp, json.ToString(Formatting.Indented));
				File.Move(temp, file, true);
			}
		}
	}
}
