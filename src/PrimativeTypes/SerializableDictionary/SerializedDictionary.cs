/*
 * Keeps a Unity object dictionary's entries in a serialized list of string-keyed pairs, so Unity
 * can save the list while the base dictionary class reads and writes entries through it. The list
 * is the only backing storage. The pair type keeps its object in a public field that its
 * overridden Value property wraps.
 */
using System.Collections.Generic;
using UnityEngine;


namespace PrimativeTypes.SerializableDictionary {
    using SerializedBaseDictionary = Internal.SerializedBaseDictionary<UnityEngine.Object>;


    [System.Serializable]
    public class SerializedDictionary : SerializedBaseDictionary {

        /// <summary>
        /// Holds the serialized form of every entry; both the property and SetKeyValuePair below
        /// route to it through the base class's converter helpers.
        /// </summary>
        [SerializeField]
        private List<SerializedPair> values = new List<SerializedPair>();
        protected override List<Internal.SerializedBaseKeyValuePair<string, UnityEngine.Object>> KeyValuePairs {
            get { return GetKeyValuePairsConverter(values); }
            set { SetKeyValuePairsConverter(values, value); }
        }
        protected override void SetKeyValuePair(string key, UnityEngine.Object value) {
            SetKeyValuePairConverter(values, key, value);
        }

    }

    [System.Serializable]
    public class SerializedPair : Internal.SerializedNameValuePair<UnityEngine.Object> {
        internal SerializedPair(string key, Object value) : base(key, value) { }
        /// <summary>
        /// Public field so Unity serializes the pair's object; Value just reads and writes it.
        /// </summary>
        public Object value;
        public override Object Value { get { return value; } set { this.value = value; } }
    }

}
