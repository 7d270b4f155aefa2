/*
 * Formatter that, once a texture is assigned, looks for the NGUI panel drawing the widget. If none
 * is attached or found among its parents, it logs a warning and reschedules itself through Dirty.
 */
using UI.AppMenu.WebView;
using UnityEngine;

namespace UI.AppMenu {
	
	public class FormatToScreenSizeAtTextureAspect : FormatTexture {
		
		protected override void Format() {
			if (!uiTexture.mainTexture) {
				return;
			}
			
			UIPanel parentPanel = uiTexture.panel;
			if (parentPanel == null) {
				// With false, Find only searches parents and never creates a panel. The Dirty call
				// repeats this check on each scheduled run until a panel is found.
				parentPanel = UIPanel.Find(uiTexture.transform, false, uiTexture.gameObject.layer);
				if (parentPanel == null) {
					Utilities.Log.Warning(string.Format("FormatToTextureAspect: Format: Panel is missing on gameObject \"{0}\".", name));
					Dirty();
				}
			}
		}
		
		private void SetTextureAspect(UXMetrics metrics) {
			Vector2 textureSize = new Vector2(uiTexture.mainTexture.width, uiTexture.mainTexture.height);
			Vector2 contentSize = new Vector2(Screen.width, Screen.height);
			
			float textureAspect = textureSize.x / textureSize.y;
			float contentAspect = contentSize.x / contentSize.y;
			
			float scale = textureAspect < contentAspect ? metrics.width / textureSize.x : metrics.height / textureSize.y;
			uiTexture.width = (int)Mathf.Ceil(textureSize.x * scale);
			uiTexture.height = (int)Mathf.Ceil(textureSize.y * scale);
		}

	}

}
