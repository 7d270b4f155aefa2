/*
 * A GeneralCard variant whose buttons are sharing, the linked cards and scanning, with no print or
 * favourites.
 */
using UI.Cards.Element.Buttons;
using Utilities;

namespace UI.Cards {
	public class MissionCard : GeneralCard {
		public MissionCard() {
		}
		public MissionCard(int id, int? rank, string title, string thumbImageUrl, string imageFullUrl, string description, string previewURL, GlobalDataKeys.ShareType sharing, string shareURL, bool canFavourite, bool canPrint, AExperience experience, int[] cardIDs) :
			base (id, rank, title, thumbImageUrl, imageFullUrl, description, previewURL, sharing, shareURL, canFavourite, canPrint, experience, cardIDs) {
			// GeneralCard's constructor already reached this override through the virtual call, so
			// it runs twice with the same result.
			SetMasks ();
		}
		public override string URL {
			get {
				return PreviewURL;
			}
		}
		public override string ToString ()
		{
			return string.Format ("[MissionCard] Base={0}", base.ToString ());
		}

		protected override void SetMasks() {
			int cardLength = 0;
			if (cardIDs != null) {
				cardLength = cardIDs.Length;
			}
			// The non-empty "true" string makes the Scan bit unconditional. Both card states then
			// copy the whole mask, default bit included.
			buttonMask |= GetMask (shareURL, ButtonType.Share) | GetMask (cardLength, ButtonType.Cards) | GetMask("true", ButtonType.Scan);
			buttonMaskForCardState[1] = buttonMask;
			buttonMaskForCardState [2] = buttonMask;
		}
	}
}
