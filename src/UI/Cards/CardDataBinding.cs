using System;
using SolmeVioCore;
using Utilities;

namespace UI.Cards {
	public class CardDataBinding {
		private int id = -1;
		private string title;
		private string description;
		private string cardType;
		private string offerRedemptionUrl;
		private DateTime offerExpiration;
		private string offerCode;
		private string offerTermsUrl;
		private string imageUrl;
		private string imageFullUrl;
		private string imageThumbUrl;
		private int? rank;
		private Share sharing;
		private string shareUrl;
		private string videoUrl;
		private string videoPreviewUrl;
		private string videoPreviewThumbUrl;
		private string youtubeURL;
		private string vimeoURL;
		private int[] cardIDs;

		public CardDataBinding() {
		}

		public CardBase GetCard(AExperience experience = null) {
			// An id of 0 is replaced by the hash code of the experience id. The field itself is
			// overwritten, so later calls keep the new id.
			if(experience != null && id == 0) {
				id = experience.id.GetHashCode();
			}
			switch (cardType) {
				case "4d":
					return new ARCard(id, rank, title, imageThumbUrl, imageFullUrl, description, imageUrl == "http://" ? null : imageUrl, GetSharing(), GetSharing() == 0 || shareUrl == "http://" ? null : shareUrl, this.sharing.favoritable, CanPrint(), videoPreviewUrl == "http://" ? null : videoPreviewUrl, videoUrl == "http://" ? null : videoUrl, youtubeURL, vimeoURL, experience);
				case "video":
					// Video cards use the video preview thumbnail as their thumbnail and the video
					// preview as PreviewURL, so their print button depends on the preview video
					// link.
					return new VideoCard(id, rank, title, videoPreviewThumbUrl, imageFullUrl, description, videoPreviewUrl == "http://" ? null : videoPreviewUrl, GetSharing(), GetSharing() == 0 || shareUrl == "http://" ? null : shareUrl, this.sharing.favoritable, CanPrint(), videoUrl == "http://" ? null : videoUrl, youtubeURL, vimeoURL, experience);
				case "offer":
					return new OfferCard(id, rank, title, imageThumbUrl, imageFullUrl, description, imageUrl == "http://" ? null : imageUrl, GetSharing(), GetSharing() == 0 || shareUrl == "http://" ? null : shareUrl, this.sharing.favoritable, CanPrint(), offerCode, offerExpiration, offerRedemptionUrl, offerTermsUrl, experience);
				case "mission":
					return new MissionCard(id, rank, title, imageThumbUrl, imageFullUrl, description, imageUrl == "http://" ? null : imageUrl, GetSharing(), GetSharing() == 0 || shareUrl == "http://" ? null : shareUrl, this.sharing.favoritable, this.CanPrint(), experience, cardIDs);
				// Any cardType other than these four, including null, produces a GeneralCard.
				default:
					return new GeneralCard(id, rank, title, imageThumbUrl, imageFullUrl, description, imageUrl == "http://" ? null : imageUrl, GetSharing(), GetSharing() == 0 || shareUrl == "http://" ? null : shareUrl, this.sharing.favoritable, this.CanPrint(), experience, cardIDs);
			}
		}

		public override string ToString() {
			return string.Format("[CardDataBinding] id={0}, rank={1}, cardType={2}, title={3}, imageThumbUrl={4}, description={5}, offerRedemptionUrl={6}, offerExpiration={7}, offerCode={8}, offerTermsUrl={9}, shareURL={10}, imageUrl={11}, videoUrl={12}",
			                     id, rank, cardType, title, imageThumbUrl, description, offerRedemptionUrl, offerExpiration, offerCode, offerTermsUrl, shareUrl, imageUrl, videoUrl);
		}
		
		private GlobalDataKeys.ShareType GetSharing() {
			// Builds a flag set. For example, twitter and email enabled give TWITTER | EMAIL, and
			// with nothing enabled the result stays NONE.
			GlobalDataKeys.ShareType retVal = GlobalDataKeys.ShareType.NONE;
			if(sharing.twitter) {
				retVal |= GlobalDataKeys.ShareType.TWITTER;
			}
			if(sharing.facebook) {
				retVal |= GlobalDataKeys.ShareType.FACEBOOK;
			}
			if(sharing.pinterest) {
				retVal |= GlobalDataKeys.ShareType.PINTEREST;
			}
			if(sharing.email) {
				retVal |= GlobalDataKeys.ShareType.EMAIL;
			}
			if(sharing.saveimage) {
				retVal |= GlobalDataKeys.ShareType.SAVEIMAGE;
			}
			return retVal;
		}

		private bool CanPrint() {
			// Printing availability is checked when the card is built, and the result stays fixed
			// in the card's canPrint.
			return sharing.printable && Utilities.Printing.PrintingIsAvailable();
		}
		private struct Share {
			public bool printable;
			public bool favoritable;
			public bool twitter;
			public bool facebook;
			public bool pinterest;
			public bool email;
			public bool saveimage;
		}
	}
}
