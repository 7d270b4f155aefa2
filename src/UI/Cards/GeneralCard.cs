/*
 * Models a card that may link to other cards by ID, shown as the Cards button when the ID list is
 * not empty. Its masks follow the same pattern as the image cards, with that extra bit.
 */
using UI.Cards.Element.Buttons;
using UI.AppMenu;
using Utilities;

namespace UI.Cards {
	public class GeneralCard : CardBase {
		protected int[] cardIDs;

		public GeneralCard() {
		}
		public GeneralCard(int id, int? rank, string title, string thumbImageUrl, string imageFullUrl, string description, string previewURL, GlobalDataKeys.ShareType sharing, string shareURL, bool canFavourite, bool canPrint, AExperience experience, int[] cardIDs) :
			base (id, rank, title, thumbImageUrl, imageFullUrl, description, previewURL, sharing, shareURL, canFavourite, experience, canPrint) {
			this.cardIDs = cardIDs;
			SetMasks ();
		}

		public override string URL {
			get {
				return PreviewURL;
			}
		}

		public int[] CardIDs {
			get {
				return cardIDs;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[GeneralCard] Base={0}", base.ToString ());
		}

		protected override void SetMasks() {
			// A null cardIDs counts as zero cards, so GetMask gives no Cards bit.
			int cardLength = 0;
			if (cardIDs != null) {
				cardLength = cardIDs.Length;
			}
			buttonMask |= GetMask (shareURL, ButtonType.Share) | GetMask (PreviewURL, ButtonType.Print) | GetFavouritesMask() | GetMask (cardLength, ButtonType.Cards);
			// State 1 shows sharing only. State 2 matches the overall mask without its default
			// bit.
			buttonMaskForCardState[1] |= GetMask (shareURL, ButtonType.Share);
			buttonMaskForCardState [2] |= GetMask (shareURL, ButtonType.Share) | GetMask (PreviewURL, ButtonType.Print) | GetFavouritesMask () | GetMask (cardLength, ButtonType.Cards);
		}
	}
}
