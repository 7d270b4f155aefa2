using Metaio;
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ArMenu {
	/// <summary>Menu with the sharing, photo capture and flashlight icons.</summary>
	public class Tier1 : ATier {
		/// <summary>Path to flashlight Prefab.</summary>
		private const string FLASHLIGHT_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Flashlight";
		/// <summary>Path to share Prefab.</summary>
		private const string SHARING_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Share";
		/// <summary>Path to photo Prefab.</summary>
		private const string PHOTO_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Photo";

		/// <summary>Share button name</summary>
		private const string SHARE_BUTTON_NAME = "Sharing Button";
		/// <summary>Flash Button name</summary>
		private const string FLASHLIGHT_BUTTON_NAME = "Flashlight Button";
		/// <summary>Photo name</summary>
		private const string PHOTO_BUTTON_NAME = "Photo Button";

		/// <summary>Tier level</summary>
		public override TierLevel Level {
			get { return TierLevel.TierLevel1; }
		}

		/// <summary>
		/// Compares button names so they are ordered in reverse alphabetical order.
		/// </summary>
		/// <returns>The sorting order.</returns>
		/// <param name="a">Button A.</param>
		/// <param name="b">Button B.</param>
		protected override int ButtonSort(TierButton a, TierButton b) {
			return -a.name.CompareTo(b.name);
		}


		#region Cards
		/// <summary>
		/// Adding a card only ever adds the share button once; later cards leave the existing
		/// button as it is.
		/// </summary>
		protected override void CardAdded(UI.Cards.CardBase newCard) {
			if (!HasButton(SHARE_BUTTON_NAME)) {
				AddShareButton();
			} else {
				Utilities.Log.Debug("Tier1::CardAdded - Share button already exists.");
			}
		}
		protected override void CardRemoved(UI.Cards.CardBase oldCard) {
			// The share button stays until the last experience card is gone, so removing one of
			// several cards keeps it.
			if (HasButton(SHARE_BUTTON_NAME) && UI.Cards.CardManager.experiences.cards.Count == 0) {
				RemoveButton(SHARE_BUTTON_NAME);
			}
		}
		#endregion


		#region Unity Overrides
		/// <summary>
		/// Rotation is reset to zero so each activation starts from the first button position.
		/// </summary>
		protected override void DoActivate()
		{
			LocalRotation = 0;
			// The flashlight button is only added when the device reports a controllable
			// flashlight.
			if (TierButtonFlashlight.flashLightAvailable) {
				base.AddButton(FLASHLIGHT_BUTTON_NAME, FLASHLIGHT_PREFAB_PATH);
			}
			// The share button is added only when experience cards exist, so a first activation
			// with no cards shows flashlight and photo only.
			AddShareButton();
			AddButton(PHOTO_BUTTON_NAME, PHOTO_PREFAB_PATH);
		}
		private void AddShareButton() {
			// Both conditions must hold; a card count above zero alone does not add the button.
			if (experienceCardsAvailible && UI.Cards.CardManager.experiences.cards.Count > 0) {
				base.AddButton(SHARE_BUTTON_NAME, SHARING_PREFAB_PATH);
			}
		}	
		#endregion
	}
}
