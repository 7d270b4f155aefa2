using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace UI.Cards.Columns {
	/// <summary>
	/// A list kept in PlayerPrefs under one key. The whole list is written again after each change,
	/// by the app's JSON rules, so every item keeps its concrete type ("#type") and its non-public
	/// fields across restarts. Items are compared with their own Equals.
	/// </summary>
	public class CuratedList<T> where T : class {
		private readonly string prefKey;
		private readonly List<T> list;
		private readonly ISerializationHandler serializationHandler = new SerializationHandler();

		public CuratedList(string prefKey) {
			this.prefKey = prefKey;
			list = Load();
		}

		/// <summary>
		/// A copy of the items, in the order they were added.
		/// </summary>
		public List<T> GetList() {
			return new List<T>(list);
		}

		public bool Contains(T item) {
			return item != null && list.Contains(item);
		}

		public T Find(Predicate<T> match) {
			return list.Find(match);
		}

		/// <summary>
		/// Adds the item and saves the list; false when it is null or already in the list.
		/// </summary>
		public bool Add(T item) {
			if (item == null || list.Contains(item)) {
				return false;
			}
			list.Add(item);
			Save();
			return true;
		}

		/// <summary>
		/// Removes the item and saves the list; false when it is null or not in the list.
		/// </summary>
		public bool Remove(T item) {
			if (item == null || !list.Remove(item)) {
				return false;
			}
			Save();
			return true;
		}

		private List<T> Load() {
			if (string.IsNullOrEmpty(prefKey) || !PlayerPrefs.HasKey(prefKey)) {
				return new List<T>();
			}
			try {
				List<T> stored = serializationHandler.Deserialize<List<T>>(PlayerPrefs.GetString(prefKey));
				if (stored != null) {
					stored.RemoveAll((T item) => item == null);
					return stored;
				}
			}
			catch (Exception e) {
				Log.Error("CuratedList: could not read the list under \"" + prefKey + "\": " + e.Message, e.StackTrace);
			}
			return new List<T>();
		}

		private void Save() {
			if (string.IsNullOrEmpty(prefKey)) {
				return;
			}
			try {
				PlayerPrefs.SetString(prefKey, serializationHandler.Serialize(list, false));
				PlayerPrefs.Save();
			}
			catch (Exception e) {
				Log.Error("CuratedList: could not save the list under \"" + prefKey + "\": " + e.Message, e.StackTrace);
			}
		}
	}
}
