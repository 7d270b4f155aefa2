/*
 * Applies deserialized colors to the single AppStyleGroup asset at _AppMenu/_Styles/appStyle. The
 * asset is loaded from Resources on first use and kept in a static cache shared across instances.
 * Only color keys that the group already contains are applied, and the fonts map is held here
 * without being applied.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;
using UI.AppMenu.Styles;

using Newtonsoft.Json;

namespace UI.UISystem.Data
{
	public struct StyleData
	{
		private const string stylePath = "_AppMenu/_Styles/appStyle";

		public Dictionary<string, Color> colors;
		public Dictionary<string, string> fonts;

		[ JsonIgnore ]
		private static readonly Dictionary<string, AppStyleGroup> styleGroupObjs = new Dictionary<string, AppStyleGroup>();
	
		public static StyleData GetDefault()
		{
			return new StyleData()
			{
				colors = new Dictionary<string, Color>(),
				fonts = new Dictionary<string, string>()
			};
		}

		public void ApplySerilization()
		{
			AppStyleGroup styleGroupObj = styleGroupObjs.ContainsKey( stylePath ) ? styleGroupObjs[ stylePath ] : null;

			if( !styleGroupObj )
			{
				styleGroupObj = Resources.Load<AppStyleGroup>( stylePath );

				if( !styleGroupObj )
				{
					Log.Error( string.Format( "StyleData: ApplySerilization: Could not locate the AppStyleGroup at the resource path \"{0}\".", stylePath ), null );
					return;
				}
				styleGroupObjs.Add( stylePath, styleGroupObj );
			}
			// If the asset cannot be loaded, the method returns before any color is applied.
			ApplyColors( styleGroupObj );
		}

		private void ApplyColors( AppStyleGroup styleGroupObj )
		{
			foreach( KeyValuePair<string, Color> colorKeyValue in colors )
			{
				// Keys the group does not contain are skipped without logging.
				if( !styleGroupObj.colors.ContainsKey( colorKeyValue.Key ) ) { continue; }

				UXWidgetStyle colorStyle = styleGroupObj.colors[ colorKeyValue.Key ];

				// This is an exact type check, so a subclass of UXWidgetStyle is logged and
				// skipped rather than applied.
				if( colorStyle.GetType() != typeof(UXWidgetStyle) )
				{
					Log.Error( string.Format( "StyleData: ApplySerilization: The serilized object in the colors of AppStyleGroup \"{0}\" is not a UXWidgetStyle but a {1}.", stylePath, colorStyle.GetType() ), null );
					continue;
				}

				UXWidgetStyle tempColorStyle = colorStyle;
				tempColorStyle.color = colorKeyValue.Value;
				// Incoming RGB values are treated as 0 to 255 and scaled to Unity's 0 to 1 range,
				// so r = 255 becomes 1.0 and r = 51 becomes 0.2. Alpha is kept as given.
				tempColorStyle.color.r /= 255.0f;
				tempColorStyle.color.g /= 255.0f;
				tempColorStyle.color.b /= 255.0f;

				tempColorStyle.OnValidate();
			}
		}
	}
}
