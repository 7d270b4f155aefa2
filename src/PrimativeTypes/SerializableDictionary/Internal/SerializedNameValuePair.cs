/*
 * Keeps a string key and a Unity object value in serialized private fields, which the overridden
 * Key and Value properties read and write.
 */
namespace PrimativeTypes.SerializableDictionary.Internal
{

	using System;
	using UnityEngine;

	[Serializable]
	public class SerializedNameValuePair<Tvalue> : SerializedBaseKeyValuePair<string, Tvalue>
		where Tvalue : UnityEngine.Object
	{
		[SerializeField]
		private Tvalue value;

		[SerializeField]
		private string keyName = string.Empty;

		public SerializedNameValuePair()
		{
		}

		/// <summary>
		/// The base constructor assigns through these overrides, so the key and value land in the
		/// serialized fields.
		/// </summary>
		public SerializedNameValuePair(string key, Tvalue value)
			: base(key, value)
		{
		}

		public override Tvalue Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public override string Key
		{
			get { return this.keyName; }
			set { this.keyName = value; }
		}

		public Type constraingType
		{
			get { return typeof (Tvalue); }
		}
	}
}
