/*
 * Value bundle giving the web view URL, the zoom and pan permissions, and whether to open the page
 * externally.
 */
namespace UI.AppMenu.WebView {

	public struct WebViewSettings {
		
		public string webViewURL;
		
		public bool allowZoom;
		
		public bool allowPan;
		
		public bool externalWebView;
		
		public static WebViewSettings GetDefault() {
			// The URL starts empty rather than null; all flags default to false.
			return new WebViewSettings {webViewURL = string.Empty};
		}
		
		public override string ToString() {
			return string.Format("[WebViewSettings: webViewURL={0}, allowZoom={1}, allowPan={2}, externalWebView={3}]", webViewURL, allowZoom, allowPan, externalWebView);
		}
		
	}

}
