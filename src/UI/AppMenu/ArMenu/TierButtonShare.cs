using UnityEngine;

namespace UI.AppMenu.ArMenu {
	/// <summary>
	/// Handles the click event for the share button in ARMenu Tier 1: opens Tier 2.
	/// </summary>
	public class TierButtonShare : MonoBehaviour {
		private ARMenu arMenu;

		private void Start() {
			arMenu = NGUITools.FindInParents<ARMenu>(transform);
		}

		private void OnClick() {
			// The share button only moves the menu from Tier1 to Tier2; in any other state a click
			// does nothing.
			if (arMenu.state == ARMenuState.Tier1) {
				arMenu.state = ARMenuState.Tier2;
			}
		}
	}
}
