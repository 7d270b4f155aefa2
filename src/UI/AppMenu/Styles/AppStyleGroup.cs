/*
 * Asset holding a serialized map from string keys to UXWidgetStyle values, exposed read-only
 * through colors.
 */
using PrimativeTypes.SerializableDictionary;
using UnityEngine;

namespace UI.AppMenu.Styles {
	public class AppStyleGroup : ScriptableObject {
		
		[SerializeField]
		private SerializedDictionaryUXWidgetStyle colorGroup = new SerializedDictionaryUXWidgetStyle();
		
		public SerializedDictionaryUXWidgetStyle colors {
			get { return colorGroup; }
		}
		
	}

}
