using UnityEngine;

namespace UI.AppMenu.ArMenu {
	/// <summary>Forwards events to the tier in the children.</summary>
	public class TierFowardEvents : MonoBehaviour {
		private ATier tier;

		/// <summary>Finds the tier component.</summary>
		private void OnEnable() {
			// The tier is looked up again on each enable; with no tier in the children the
			// forwarded calls throw.
			tier = GetComponentInChildren<ATier>();
		}

		/// <summary>Forwards activate event to the tier.</summary>
		private void Activate() {
			tier.Activate();
		}

		/// <summary>Forwards close event to the tier.</summary>
		private void SetToClose() {
			tier.SetToClose();
		}
	}
}
