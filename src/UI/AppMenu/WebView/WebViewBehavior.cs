/*
 * NGUI widget hosting a native web view placed over its on-screen rectangle. Setting url creates
 * the view on first use, applies pan and zoom, then loads and shows the page, or hides it when the
 * URL is empty. Each frame the widget's corners are projected to pixels, and only changed values
 * are sent to the native view.
 */
using UnityEngine;
using Utilities;

namespace UI.AppMenu.WebView {
	[ExecuteInEditMode]
	public class WebViewBehavior : UIWidget {
		
		public Camera guiCamera;
		private INativeWebView webview;

		[SerializeField]
		private bool _pan;
		[SerializeField]
		private bool _zoom;

		[SerializeField]
		private string _url = string.Empty;

		public string url {
			get { return _url; }
			// Every assignment reloads through URLUpdated, even with an unchanged value.
			set {
				_url = value;
				URLUpdated();
			}
		}

		public bool pan {
			get { return _pan; }
			// Before the native view exists, the flag is only stored; URLUpdated applies it later.
			set { 
				_pan = value; 
				if(webview != null) webview.SetAllowScrolling(_pan);
			}
		}

		public bool zoom {
			get { return _zoom; }
			set { 
				_zoom = value; 
				if(webview != null) webview.SetAllowZooming(_zoom);
			}
		}

		// Use this for initialization
		protected override void OnStart() {
			base.OnStart();
			// With an empty serialized URL, no native view is created at start.
			if (!string.IsNullOrEmpty(_url)) {
				URLUpdated();
			}
		}
		
		// Update is called once per frame
		protected override void OnUpdate() {
			base.OnUpdate();
			
			if(webview != null)
				UpdateSizeAndPos();
		}
		
		protected override void OnInit() {
			base.OnInit();
			
			// Zeroing the cache forces UpdateSizeAndPos to resend both position and size.
			externalPixelPos = externalPixelSize = Vector2.zero;
			UpdateSizeAndPos();

			if(webview != null && !string.IsNullOrEmpty(_url))
				webview.Show();
		}
		
		protected override void OnDisable() {
			base.OnDisable();
			
       		if(webview != null)
       			webview.Hide ();
		}

		private void OnDestroy() {
			if (webview != null) {
				webview.Destroy();
			}
		}
		
		Camera viewCamera {
			get {
				// Falls back to the camera rendering this object's layer.
				return guiCamera != null ? guiCamera : NGUITools.FindCameraForLayer(gameObject.layer);
			}
		}

		void URLUpdated() {
			if (webview == null) {
				webview = PluginFactory.CreateNativeWebView();
			}
			externalPixelPos = externalPixelSize = Vector2.zero;
			UpdateSizeAndPos();
			
			webview.SetAllowScrolling(_pan);
			webview.SetAllowZooming(_zoom);
			
			if (!string.IsNullOrEmpty(_url)) {
				webview.SetURL(_url);
				webview.Show ();
			}
			else {
				webview.Hide ();
			}
		}
		
		Vector2 externalPixelPos = Vector2.zero;
		Vector2 GetExternalPositionInPixels() {
			// Without corners, the origin is returned.
			if(mCorners.Length == 0) return Vector2.zero;
			
			Vector2 v = viewCamera.WorldToScreenPoint(worldCorners[0]);
			
			// Screen y grows upward but the native view measures from the top: on a 1920-pixel
			// screen, 400 becomes 1520.
			v.Set(Mathf.Ceil(v.x), Mathf.Ceil(Screen.height - v.y));
			return v;
		}
		
		Vector2 externalPixelSize = Vector2.zero;
		Vector2 GetExternalSizeInPixels() {
			if(mCorners.Length == 0) return Vector2.zero;
			
			Vector3 vTopLeft = viewCamera.WorldToScreenPoint(worldCorners[1]);
			Vector3 vBotRight = viewCamera.WorldToScreenPoint(worldCorners[3]);
			
			// Corners 1 and 3 give the widget's top-left and bottom-right; height is top minus
			// bottom because screen y grows upward.
			Vector2 v = new Vector2(Mathf.Ceil(vBotRight.x - vTopLeft.x), Mathf.Ceil(vTopLeft.y - vBotRight.y));
			return v;
		}

		void UpdateSizeAndPos() {
			if(viewCamera == null) return;
			
			Vector2 newPos = GetExternalPositionInPixels();
			if(newPos != externalPixelPos) {
				externalPixelPos = newPos;
				
				if(webview != null)
	      			webview.SetPositionPixels((int)externalPixelPos.x, (int)externalPixelPos.y, false, 1);
			}
			
			Vector2 newSize = GetExternalSizeInPixels();
			if(newSize != externalPixelSize) {
				externalPixelSize = newSize;
				
				if(webview != null)
	      			webview.SetSizePixels((int)externalPixelSize.x, (int)externalPixelSize.y, false, 1);
			}
		}
	}
	
}
