/*
 * Models a promotional offer with a code, an expiry date, a redemption link and a terms link, each
 * shown as a button only when set. CardButtonPressed opens the terms or redemption page through
 * Presentations.PresentWebPage, and other button types do nothing here.
 */
using System;
using UI.Cards.Element.Buttons;
using Utilities;

namespace UI.Cards {
	public class OfferCard : CardBase {
		public OfferCard() {}
		
		public OfferCard(int id, int? rank, string title, string thumbImageUrl, string imageFullUrl, string description, string previewURL, GlobalDataKeys.ShareType sharing, string shareURL, bool canFavourite, bool canPrint, string offerCode, DateTime expiration, string redemptionURL, string termsURL, AExperience experience) : 
		base (id, rank, title, thumbImageUrl, imageFullUrl, description, previewURL, sharing, shareURL, canFavourite, experience, canPrint) {
			OfferCode = offerCode;
			// A default DateTime equals MinValue, which SetMasks treats as no expiry and so hides
			// the Expires button. MaxValue does the same.
			Expiration = expiration;
			RedemptionURL = redemptionURL;
			TermsURL = termsURL;
			this.PreviewURL = previewURL;
			SetMasks();
		}

		public string OfferCode {
			get;
			protected set;
		}
		
		public DateTime Expiration {
			get;
			protected set;
		}
		
		public string RedemptionURL {
			get;
			protected set;
		}
		
		public string TermsURL {
			get;
			protected set;
		}

		public override string URL {
			get {
				return PreviewURL;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[OfferCard: OfferCode={0}, Expiration={1}, RedemptionURL={2}, TermsURL={3}] Base={4}", OfferCode, Expiration, RedemptionURL, TermsURL, base.ToString ());
		}
		public override void CardButtonPressed (ButtonType buttonType)
		{
			switch (buttonType) {
			case ButtonType.TermsAndConditions:
					Utilities.Presentations.PresentWebPage(TermsURL);
					break;
			case ButtonType.Redemption:	
					Utilities.Presentations.PresentWebPage(RedemptionURL);
					break;
			}
		}
		protected override void SetMasks ()
		{
			// Each offer field adds its own bit. For example, a card with a code and a terms link
			// but no redemption link gets the Code and TermsAndConditions bits but not Redemption.
			buttonMask |= GetMask (TermsURL, ButtonType.TermsAndConditions) | GetMask (OfferCode, ButtonType.Code) | GetMask (RedemptionURL, ButtonType.Redemption) | GetMask (shareURL, ButtonType.Share) | GetMask (Expiration, ButtonType.Expires) | GetMask(PreviewURL, ButtonType.Print);
			// State 1 keeps only sharing, while state 2 repeats the full set without the default
			// bit.
			buttonMaskForCardState[1] |= GetMask (shareURL, ButtonType.Share);
			buttonMaskForCardState [2] |= GetMask (TermsURL, ButtonType.TermsAndConditions) | GetMask (OfferCode, ButtonType.Code) | GetMask (RedemptionURL, ButtonType.Redemption) | GetMask (shareURL, ButtonType.Share) | GetMask (Expiration, ButtonType.Expires) | GetMask(PreviewURL, ButtonType.Print);
		}
	}
}
