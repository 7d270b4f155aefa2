/*
 * Concrete dictionary of UXWidgetStyle values. The serialized values list uses a non-generic pair
 * type, and the base class's converters translate it to and from the generic pairs used for
 * lookups and updates.
 */
using PrimativeTypes.SerializableDictionary.Internal;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI.AppMenu.Styles {
	
	[Serializable]
	public class SerializedDictionaryUXWidgetStyle : SerializedBaseDictionary<UXWidgetStyle> {
		
		[SerializeField]
		private List<SerializedPairUXWidgetStyle> values = new List<SerializedPairUXWidgetStyle>();
		
		/// <summary>
		/// Each read and write converts between the concrete list and the base pair list; values
		/// stays the only stored copy.
		/// </summary>
		protected override List<SerializedBaseKeyValuePair<string, UXWidgetStyle>> KeyValuePairs {
			get { return GetKeyValuePairsConverter(values); }
			set { SetKeyValuePairsConverter(values, value); }
		}
		
		protected override void SetKeyValuePair(string key, UXWidgetStyle value) {
			SetKeyValuePairConverter(values, key, value);
		}
		
	}
	
}
