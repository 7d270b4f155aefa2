/*
 * Applies deserialized icon scale values to UXAppIconStyle assets, loading one asset per key from
 * Resources under _AppMenu/_Styles/_IconScales. Loaded assets are cached by path in a static
 * dictionary shared by every instance, so a path that loaded once is looked up in the cache
 * afterwards. A key with no matching asset is logged, and the remaining keys are still applied.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;
using UI.AppMenu.Styles;

using Newtonsoft.Json;

namespace UI.UISystem.Data
{
	public struct IconScaleData
	{
		/// <summary>
		/// Keys are style names relative to the icon scale resource folder; each value becomes that
		/// style's scale.
		/// </summary>
		public Dictionary<string, float> values;

		[ JsonIgnore ]
		private static readonly Dictionary<string, UXAppIconStyle> styleGroupObjs = new Dictionary<string, UXAppIconStyle>();
	
		public static IconScaleData GetDefault()
		{
			return new IconScaleData()
			{
				values = new Dictionary<string, float>()
			};
		}

		public void ApplySerilization()
		{
			foreach( KeyValuePair<string, float> colorKeyValue in values )
			{
				ApplyIconScale( colorKeyValue );
			}
		}

		private static void ApplyIconScale( KeyValuePair<string, float> style )
		{
			string styleGroupPath = string.Format( "_AppMenu/_Styles/_IconScales/{0}", style.Key );
			UXAppIconStyle styleGroupObj = styleGroupObjs.ContainsKey( styleGroupPath ) ? styleGroupObjs[ styleGroupPath ] : null;

			if( !styleGroupObj )
			{
				// Runs when the path is not cached yet, and also when the cached entry fails
				// Unity's object test.
				styleGroupObj = Resources.Load<UXAppIconStyle>( styleGroupPath );

				if( !styleGroupObj )
				{
					Log.Error( string.Format( "IconScaleData: ApplySerilization: Could not locate the UXAppIconStyle at the resource path \"{0}\".", styleGroupPath ), null );
					return;
				}
				styleGroupObjs.Add( styleGroupPath, styleGroupObj );
			}

			styleGroupObj.scale = style.Value;
			// OnValidate is invoked explicitly after the scale is assigned.
			styleGroupObj.OnValidate();
		}
	}
}
