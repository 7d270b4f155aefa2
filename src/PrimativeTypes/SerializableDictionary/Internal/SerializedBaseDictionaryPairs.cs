namespace PrimativeTypes.SerializableDictionary.Internal
{
	using System.Collections.Generic;

	// A dictionary kept as a list of pairs, which a subclass stores in a field the engine can
	// serialize; the subclass converts between that list and the base pair type.
	public abstract class SerializedBaseDictionary<Tkey, Tvalue>
	{
		protected SerializedBaseDictionary()
		{
		}

		protected abstract List<SerializedBaseKeyValuePair<Tkey, Tvalue>> KeyValuePairs { get; set; }

		protected abstract void SetKeyValuePair(Tkey key, Tvalue value);

		public bool ContainsKey(Tkey key)
		{
			return FindPair(key) != null;
		}

		// Reading a key that is not there throws, as a Dictionary does.
		public Tvalue this[Tkey key]
		{
			get
			{
				SerializedBaseKeyValuePair<Tkey, Tvalue> pair = FindPair(key);
				if (pair == null)
				{
					throw new KeyNotFoundException(string.Format("SerializedBaseDictionary: The key \"{0}\" is not in the dictionary.", key));
				}
				return pair.Value;
			}
		}

		private SerializedBaseKeyValuePair<Tkey, Tvalue> FindPair(Tkey key)
		{
			EqualityComparer<Tkey> comparer = EqualityComparer<Tkey>.Default;
			return KeyValuePairs.Find(x => x != null && comparer.Equals(x.Key, key));
		}
	}
}
