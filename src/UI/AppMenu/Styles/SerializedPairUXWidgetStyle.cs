/*
 * Fixes the pair's value type so the list element is concrete.
 */
using PrimativeTypes.SerializableDictionary.Internal;
using System;
using UnityEngine;

namespace UI.AppMenu.Styles {
	
	[Serializable]
	public class SerializedPairUXWidgetStyle : SerializedNameValuePair<UXWidgetStyle> {}

}
