/*
 * When fired, opens url in the handler's webview, or in the system browser when useExternalBrowser
 * is set.
 */
using UnityEngine;

public abstract class OpenWebviewReactorImpl : FireReactorBase {

	public string url;
	public bool useExternalBrowser = false;

	public override void Fire() {
		if (!this.useExternalBrowser) {
			if (this.handler != null) {
				this.handler.OpenWebview(this.url);
			}
		} else {
			Application.OpenURL(this.url);
		}
	}
}
