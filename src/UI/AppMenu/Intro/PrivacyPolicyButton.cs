/*
 * Hides itself when UIManager.privacyPolicy is empty. Otherwise, a click presents that page
 * through Presentations.PresentWebPage.
 */
using UI.Cards;
using UnityEngine;
using Utilities;

namespace UI.AppMenu.Intro {
	public class PrivacyPolicyButton : MonoBehaviour {
		void Awake() {
			if (string.IsNullOrEmpty(UIManager.privacyPolicy)) {
				gameObject.SetActive(false);
			}
		}

		// Called by the UI
		void OnClick() {
      if (!string.IsNullOrEmpty(UIManager.privacyPolicy))
      {
        Presentations.PresentWebPage(UIManager.privacyPolicy, string.Empty, GlobalDataKeys.ShareType.NONE, false);
      }
		}
	}
}
