/*
 * Keeps an icon's widget height and sets its width to the texture's aspect ratio, then scales the
 * transform by the style's factor.
 */
using UnityEngine;

namespace UI.AppMenu.Styles {
	
	[ExecuteInEditMode]
	[RequireComponent(typeof(UITexture))]
	public class UXAppIcon : MonoBehaviour {
		
		[SerializeField]
		private UXAppIconStyle _style;

		public void ApplyStyle() {
			if (_style == null) {
				Debug.LogError(string.Format("UXAppIcon: OnEnable: Missing style type on {0}", name), this);
				return;
			}
			
			UITexture tex = GetComponent<UITexture>();
			if (tex == null) {
				enabled = false;
				Utilities.Log.Error("UXAppIcon: OnEnable: Missing its required UITexture component.", null);
				return;
			}
			
			if (tex.mainTexture == null) {
				return;
			}
			
			// Integer math, truncating: a 256x128 texture at height 64 gives width 128.
			tex.width = (tex.mainTexture.width * tex.height) / tex.mainTexture.height;
			transform.localScale = new Vector3(_style.scale, _style.scale, 1.0f);
		}
		
		private void OnEnable() {
			ApplyStyle ();
		}
	
	}

}
