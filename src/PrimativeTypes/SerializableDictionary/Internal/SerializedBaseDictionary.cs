namespace PrimativeTypes.SerializableDictionary.Internal
{
	using System;
	using System.Reflection;
	#if UNITY_EDITOR
	using UnityEditor;
	#endif
	using System.Collections.Generic;
	using Object = UnityEngine.Object;

	public abstract class SerializedBaseDictionary<Tvalue> : SerializedBaseDictionary<string, Tvalue>
		where Tvalue : Object
	{
		#region System.Serializable

		protected SerializedBaseDictionary()
			: base()
		{
		}

		#endregion

		public virtual System.Type serializedType
		{
			get { return typeof (Tvalue); }
		}

		protected static List<SerializedBaseKeyValuePair<string, Tvalue>> GetKeyValuePairsConverter<T>(List<T> valueList)
			where T : SerializedBaseKeyValuePair<string, Tvalue>
		{
			return
				valueList.ConvertAll(
					new Converter<T, SerializedBaseKeyValuePair<string, Tvalue>>(x => x));
		}

		protected static void SetKeyValuePairsConverter<T>(List<T> sourceValue,
			List<SerializedBaseKeyValuePair<string, Tvalue>> value)
			where T : SerializedBaseKeyValuePair<string, Tvalue>
		{
			if (value == null)
			{
				sourceValue.Clear();
				return;
			}
			sourceValue.Clear();
			sourceValue.AddRange(
				value.ConvertAll(
					new Converter<SerializedBaseKeyValuePair<string, Tvalue>, T>(x => CreatePair<T>(x.Key, x.Value))));
		}

		private static T CreatePair<T>(string key, Tvalue value)
		{
			return (T) Activator.CreateInstance(typeof (T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new object[] { key, value }, null);
		}

		protected static void SetKeyValuePairConverter<T>(List<T> values, string key, Tvalue value)
			where T : SerializedBaseKeyValuePair<string, Tvalue>
		{
			var index = values.FindIndex(x => x.Key == key);
			if (index != -1)
			{
				if (value == null)
				{
					values.RemoveAt(index);
					return;
				}
				else values[index] = CreatePair<T>(key, value);
				return;
			}

			values.Add(CreatePair<T>(key, value));
		}

		private static SerializedBaseKeyValuePair<string, Tvalue> AsBasePair<T>(T x)
			where T : SerializedBaseKeyValuePair<string, Tvalue>
		{
			return x;
		}
	}
}
