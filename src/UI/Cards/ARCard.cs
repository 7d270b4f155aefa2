/*
 * Models a card that pairs an image preview with video sources. The common fields go to CardBase
 * and the video links are kept here. URL and the print button follow the image preview, not the
 * video.
 */
using UnityEngine;
using UI.Cards.Element.Buttons;
using Utilities;

namespace UI.Cards {
	public class ARCard : CardBase, IVideoCard {
		public ARCard() {}
		
		public ARCard(int id, int? rank, string title, string thumbImageUrl, string imageFullUrl, string description, string previewURL, GlobalDataKeys.ShareType sharing, string shareURL, bool canFavourite, bool canPrint, string videoPreviewURL, string videoURL, string youtubeURL, string vimeoURL, AExperience experience) : 
		base (id, rank, title, thumbImageUrl, imageFullUrl, description, previewURL, sharing, shareURL, canFavourite, experience, canPrint) {
			VideoPreviewURL = videoPreviewURL;
			VideoURL = videoURL;
			YoutubeURL = youtubeURL;
			VimeoURL = vimeoURL;
			// Called after every field is set, because the masks read shareURL, PreviewURL and the
			// favourite flag.
			SetMasks();
		}

		public string VideoPreviewURL {
			get;
			protected set;
		}
		
		public string VideoURL {
			get;
			protected set;
		}
		
		public string YoutubeURL {
			get;
			protected set;
		}

		public string VimeoURL {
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
			return string.Format ("[ArCard: VideoPreviewURL={0}, VideoURL={1} YoutubeURL={2} VimeoURL={3}] Base={4}", VideoPreviewURL, VideoURL, YoutubeURL, VimeoURL, base.ToString ());
		}

		protected override void SetMasks() {
			// Card state 1 shows only sharing. State 2 and the overall mask add print and
			// favourites, and each bit is present only when its GetMask check passes.
			buttonMask |= GetMask (shareURL, ButtonType.Share) | GetMask(PreviewURL, ButtonType.Print) | GetFavouritesMask();
			buttonMaskForCardState [1] |= GetMask (shareURL, ButtonType.Share);
			buttonMaskForCardState [2] |= GetMask (shareURL, ButtonType.Share) | GetMask (PreviewURL, ButtonType.Print) | GetFavouritesMask ();
		}

		AExperience IVideoCard.Experience {
			get { return this.Experience; }
		}
	}
}
