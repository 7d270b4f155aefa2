/*
 * Holds one key and value; virtual properties let subclasses redirect storage, and the
 * parameterless constructor sets both to their defaults.
 */
namespace PrimativeTypes.SerializableDictionary.Internal
{
	public class SerializedBaseKeyValuePair<Tkey, Tvalue>
	{
		public SerializedBaseKeyValuePair()
		{
			this.Key = default(Tkey);
			this.Value = default(Tvalue);
		}

		public SerializedBaseKeyValuePair(Tkey key, Tvalue value)
		{
			this.Key = key;
			this.Value = value;
		}

		public virtual Tkey Key { get; set; }
		public virtual Tvalue Value { get; set; }
	}
}
