using UnityEngine;

namespace UI.AppMenu.ArMenu {
	/// <summary>
	/// Tier button that represents a single experience card and shows its title.
	/// </summary>
	public class CardTierButton : TierButton {
		private UI.Cards.CardBase cardBase;
		private UILabel uiLabel;

		/// <summary>The card shown by this button; setting it updates the label.</summary>
		public UI.Cards.CardBase Card {
			get { return cardBase; }
			// A null value is logged and ignored, so the current card is kept.
			set {
				if (value != null) {
					cardBase = value;
					if (label != null) {
						label.text = Card.Title;
					} else {
						Utilities.Log.Error("CardTierButton::card::set - No UILabel!");
					}
				} else {
					Utilities.Log.Error("CardTierButton::card::set - value is NULL!");
				}
			}
		}

		/// <summary>Cached label, looked up among the children including inactive ones.</summary>
		private UILabel label {
			get {
				if (uiLabel == null) {
					// Passing true includes inactive children, so the label is found even while it
					// is hidden.
					uiLabel = gameObject.GetComponentInChildren<UILabel>(true);
				}
				return uiLabel;
			}
		}
	}
}
