/*
 * Models a video card. The common fields go to CardBase, and the video, YouTube and Vimeo links
 * are kept here. Unlike the image cards, its URL is the video link, while PreviewURL still drives
 * the print button.
 */
using UI.Cards.Element.Buttons;
using Utilities;

namespace UI.Cards {
	public class VideoCard : CardBase, IVideoCard {
		public VideoCard() {}
		
		public VideoCard(int id, int? rank, string title, string thumbImageUrl, string imageFullUrl, string description, string previewURL, GlobalDataKeys.ShareType sharing, string shareURL, bool canFavourite, bool canPrint, string videoURL, string youtubeURL, string vimeoURL, AExperience experience) :
		base (id, rank, title, thumbImageUrl, imageFullUrl, description, previewURL, sharing, shareURL, canFavourite, experience,canPrint) {
			VideoURL = videoURL;
			YoutubeURL = youtubeURL;
			VimeoURL = vimeoURL;
			// Run after the base constructor has stored shareURL, PreviewURL and the favourite
			// flag, which the masks read.
			SetMasks();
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
				return VideoURL;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[VideoCard: VideoURL={0} YoutubeURL={1} VimeoURL={2}] Base={3}", VideoURL, YoutubeURL, VimeoURL, base.ToString ());
		}
		
		protected override void SetMasks ()
		{
			buttonMask |= GetMask (shareURL, ButtonType.Share) | GetMask(PreviewURL, ButtonType.Print) | GetFavouritesMask();
			buttonMaskForCardState[1] |= GetMask (shareURL, ButtonType.Share);
			buttonMaskForCardState [2] |= GetMask (shareURL, ButtonType.Share) | GetMask(PreviewURL, ButtonType.Print) | GetFavouritesMask();
		}

		/// <summary>
		/// Explicit implementation that returns the experience CardBase stores, so IVideoCard
		/// callers and card callers see the same object.
		/// </summary>
		AExperience IVideoCard.Experience {
			get { return this.Experience; }
		}
	}
}
