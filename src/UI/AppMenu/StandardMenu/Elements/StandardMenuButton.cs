/*
 * Menu button whose action comes from fields set at runtime, which are not saved with the scene.
 * Activating it opens a web page, starts a card column after a connectivity check, or switches to
 * the linked menu state, tried in that order.
 */
using UI.AppMenu.Carousel;
using UI.AppMenu.WebView;
using UI.Cards;
using UnityEngine;
using Utilities;
using System;

namespace UI.AppMenu.StandardMenu.Elements {
	
	public class StandardMenuButton : MonoBehaviour {
		
		[SerializeField]
		private UITexture _iconTexture;

		public UITexture iconTexture {
			get { return _iconTexture; }
		}

		[NonSerialized]
		public string linkView = string.Empty;
		
		[NonSerialized]
		public CardColumnType cardColumnType = CardColumnType.Invalid;
		
		[NonSerialized]
		public WebViewSettings webViewSettings = WebViewSettings.GetDefault ();
		
		#region Actions
		
		public void ActivateButton() {
			if (UIManager.Transitioning) {
				return;
			}
			
			// Any URL publishes its settings to MenuBehavior, which reads them when the web view
			// menu is enabled. Only external views return here; an in-app view falls through to
			// the branches below.
			if (!string.IsNullOrEmpty(webViewSettings.webViewURL)) {
				WebView.MenuBehavior.webViewSettings = webViewSettings;
				if (WebView.MenuBehavior.webViewSettings.externalWebView) {
					// Files under the streaming assets path are first read through IOManager,
					// which then calls PresentWebPage with the result or an error.
					if (webViewSettings.webViewURL.StartsWith(Utilities.DeviceData.StreamingAssetsPath)) {
						IOManager.LocalLoad(webViewSettings.webViewURL, PresentWebPage);
					}
					else {
						PresentWebPage(webViewSettings.webViewURL, null);
					}
					return;
				}
			}
			
			// These three column types are recorded as the starting column, and they move to
			// linkView only if the network check passes.
			if (cardColumnType == CardColumnType.Discover || cardColumnType == CardColumnType.Favorites || cardColumnType == CardColumnType.Offers) {
				ElementSpawner.startingCardColumn = cardColumnType;
				CheckNetwork();
			}
			else if (!string.IsNullOrEmpty(linkView)) {
				UIManager.ChangeMenuState(linkView);
			}
		}
		
		private void OnEnable() {
			// Called on every enable, so the generator can assign the action fields before the
			// button is used.
			StandardMenuGenerator.SetupButton(this);
		}
		
		#endregion Actions
		
		#region Helpers
		
		private void CheckNetwork() {
			if (!IOManager.IsConnected()) {
				string error = string.Format("UI.AppMenu.StandardMenu.Elements.StandardMenuButton: CheckNetwork: IOManager.GetConnectivityStatus=\"{0}\".", IOManager.GetConnectivityStatus());
				ErrorSystem.RaiseHardError(new System.Net.WebException(error), GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
			}
			else if (!UIManager.Transitioning && UIManager.CurrentState == "StandardMenu") {
				UIManager.ChangeMenuState(linkView);
			}
		}
		
		private void PresentWebPage(string path, string error) {
			string openPath = path;
			if (string.IsNullOrEmpty(error)) {
				// The load callback may run on another thread. Unless the current thread has the
				// expected main-thread name, presentation is queued onto the main thread through
				// Loom.
				if (System.Threading.Thread.CurrentThread.Name == "Galdarix Main Thread") {
					Utilities.Presentations.PresentWebPage(openPath, string.Empty, GlobalDataKeys.ShareType.NONE, false, string.Empty, string.Empty, string.Empty, string.Empty);
				}
				else {
					Loom.QueueOnMainThread(() => {
						Utilities.Presentations.PresentWebPage(openPath, string.Empty, GlobalDataKeys.ShareType.NONE, false, string.Empty, string.Empty, string.Empty, string.Empty);
					});
				}
			}
			else {
				Utilities.Log.Error(string.Format("UI.AppMenu.StandardMenu.Elements.StandardMenuButton: PresentWebPage: LoacalLoad failed with error \"{0}\".", error), null);
			}
		}
		
		#endregion Helpers
		
	}

}
