using UnityEngine;

namespace UI.AppMenu.ArMenu {
	/// <summary>Forwards click events to a target object.</summary>
	public class TierButtonForwardEvents : MonoBehaviour {
		[SerializeField] private GameObject target;

		/// <summary>Sends OnClick to the target, if one is set.</summary>
		private void OnClick() {
			if (target != null) {
				// A target without an OnClick receiver does not raise an error.
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
