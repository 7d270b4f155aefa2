/*
 * Scale setting shared by icons.
 */
using UnityEngine;

namespace UI.AppMenu.Styles {

	[System.Serializable]
	public class UXAppIconStyle : ScriptableObject {
	
		public float scale = 1f;
		
		#region Editor
		
		public void OnValidate() {
			// In the editor, every loaded UXAppIcon is re-styled, whatever asset it references.
			// Objects flagged exactly NotEditable or HideAndDontSave are skipped.
			foreach (UXAppIcon icon in Resources.FindObjectsOfTypeAll<UXAppIcon>()) {
				GameObject iconObj = icon.gameObject;
				if (iconObj.hideFlags == HideFlags.NotEditable || iconObj.hideFlags == HideFlags.HideAndDontSave) {
					continue;
				}
				
				icon.ApplyStyle();
			}
		}
		
		#endregion Editor
		
	}

}
