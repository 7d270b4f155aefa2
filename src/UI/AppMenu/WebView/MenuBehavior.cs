/*
 * On enable, sizes the child WebViewBehavior to match the first child's widget. It then passes on
 * the static settings that StandardMenuButton set before changing menus.
 */
using UnityEngine;

namespace UI.AppMenu.WebView {
	
	[ExecuteInEditMode]
	public class MenuBehavior : MonoBehaviour {
		
		public static WebViewSettings webViewSettings = WebViewSettings.GetDefault();
		
		void OnEnable() {
			UIWidget copyTarget = transform.GetChild(0).GetComponent<UIWidget>();
			WebViewBehavior webBehavior = gameObject.GetComponentInChildren<WebViewBehavior>(true);
			webBehavior.width = copyTarget.width;
			webBehavior.height = copyTarget.height;
			webBehavior.guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			// The url setter reloads the page, so pan and zoom are reapplied right after.
			webBehavior.url = webViewSettings.webViewURL;
			webBehavior.zoom = webViewSettings.allowZoom;
			webBehavior.pan = webViewSettings.allowPan;
		}
		
	}
	
}
