/*
 * Sizes the widget to its texture's pixel width and height; with no texture assigned, it leaves
 * the size unchanged.
 */
using UnityEngine;

namespace UI.AppMenu {
	
	public class FormatToTextureSize : FormatTexture {
		
		protected override void Format() {
			if (!uiTexture.mainTexture) {
				return;
			}
			uiTexture.width = uiTexture.mainTexture.width;
			uiTexture.height = uiTexture.mainTexture.height;
		}
		
	}

}
