/*
 * Holds the data common to every card and works out which buttons a card shows, as bit masks.
 * Subclasses call SetMasks from their own constructors, which ORs one bit per button type into
 * buttonMask and the per-state array through the GetMask helpers. RefreshMasks clears both and
 * runs SetMasks again. Equality and hashing rest on ID alone, and Share and Print hand the card's
 * URLs to the share panel and the review screen.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using UI.Cards.Element;
using UI.Cards.Element.Buttons;
using Utilities;

namespace UI.Cards {
	/// <summary>
	/// Base class for cards
	/// </summary>
	public abstract class CardBase  {

		#region Variables

		/// <summary>
		/// 16384 is bit 14 alone, so every card's overall mask starts with that bit set, while the
		/// per-state masks start at zero.
		/// </summary>
		[JsonIgnore]
		private const int DEFAULT_MASK = 16384;

		protected string shareURL;
		protected bool canFavourite;
		protected GlobalDataKeys.ShareType sharing;
		private string imageFullUrl;

		#endregion

		#region Properties

		public abstract string URL {
			get;
		}

		protected abstract void SetMasks ();

		[JsonIgnore]
		protected int buttonMask = DEFAULT_MASK;

		[JsonIgnore]
		protected readonly int[] buttonMaskForCardState = new int[3];

		public bool canPrint { get; protected set; }
		public int ID { get; protected set; }
		public int? Rank { get; private set; }
		public string Title { get; protected set; }
		public string ThumbImageUrl { get; private set; }
		public string FullImageUrl { get {return imageFullUrl;} }
		public string Description { get; protected set; }
		public string PreviewURL { get; protected set; }
		[JsonIgnore]
		public AExperience Experience { get; protected set; }

		#endregion

		#region Setup
		
		public CardBase() {}
		
		public CardBase(int id, int? rank, string title, string thumbImageUrl, string imageFullUrl, string description, string previewURL, GlobalDataKeys.ShareType sharing, string shareURL, bool canFavourite, AExperience experience, bool canPrint) {
			ID = id;
			Rank = rank;
			Title = title;
			ThumbImageUrl = thumbImageUrl;
			Description = description;
			PreviewURL = previewURL;
			this.sharing = sharing;
			this.shareURL = shareURL;
			this.canFavourite = canFavourite;
			this.canPrint = canPrint;
			this.imageFullUrl = imageFullUrl;
			this.Experience = experience;
		}
		#endregion

		#region Functionality
		
		public override bool Equals (object obj)
		{
			if (this == obj) {
				return true;
			}

			if ((obj == null) || obj.GetType().IsAssignableFrom(typeof(CardBase))) {
				return false;
			}
			
			// if we are comparing two different types then they are not the same.
			if(!(obj is CardBase)) {
				return false;
			}
			
			// Equal IDs mean equal cards, even across different card subclasses, because the
			// comparison below uses GetHashCode, which returns ID.
			CardBase c = (CardBase)obj;
			
			// in this case we just want to compare the ids.
			return GetHashCode () == c.GetHashCode ();
		}
		public virtual void CardButtonPressed(UI.Cards.Element.Buttons.ButtonType buttonType) {
			
		}
		public void Share () {
			SharePanels.ShowSharePanelForURL(shareURL, 
			                           			string.Empty,
			                           			Localization.Get(GlobalDataKeys.MessageKeys.SHARE_SUBJECT),
			                           			sharing,
			                           			this.Experience,
			                           			ID, 
			                           			PreviewURL
			                           );
		}
		/// <summary>
		/// print the card to your local printer.
		/// </summary>
		public void Print() {
			// A missing full image is passed on as null instead of a local path, while the preview
			// is always converted to a local path.
			string fullImageURL = string.IsNullOrEmpty(imageFullUrl) ? null : IOManager.GetLocalPath(imageFullUrl);
			ReviewManager.ShowReview(IOManager.GetLocalPath(this.PreviewURL), (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR ? "AR" : "CarouselMenu"), AppMenu.ImageReview.ReviewType.Print, fullImageURL);
		}

		public override int GetHashCode () {
			return ID;
		}
		public int GetButtonMask() {
			return buttonMask;
		}
		public int GetButtonMaskForCardState(CardState cardState) {
			return buttonMaskForCardState[(int) cardState];
		}

		public override string ToString ()
		{
			return string.Format ("[CardBase: ID={0}, Title={1}, Description={2}, PreviewURL={3}, shareURL={4}, sharing={5}]", ID, Title, Description, PreviewURL, shareURL, sharing);
		}
		public void RefreshMasks() {
			// Clearing first matters because SetMasks only ORs bits in. Without it, a button whose
			// condition no longer holds would keep its bit, for example sharing after
			// CardManager.DontAllowSharing turns on.
			buttonMask = DEFAULT_MASK;
			for(int i = 0, length = buttonMaskForCardState.Length; i < length;i++) {
				buttonMaskForCardState[i] = 0;
			}
			SetMasks();
		}
		protected int GetMask (string condition, ButtonType buttonType) {
			if(buttonType == ButtonType.Share) {
				if(sharing == 0 || CardManager.DontAllowSharing) {
					return 0;
				}
			}
			if(buttonType == ButtonType.Print) {
				if(!canPrint) {
					return 0;
				}
			}
			// For example, a button type with value 3 and a non-empty condition yields 1 << 3 = 8,
			// and a null or empty condition yields 0.
			return string.IsNullOrEmpty(condition) ? 0 : 1 << (int) buttonType;
		}


		protected int GetMask(int size, ButtonType buttonType) {
			if (buttonType == ButtonType.Cards && size > 0) {
				return 1 << (int)buttonType;
			}
			return 0;
		}

		protected int GetMask(DateTime condition, ButtonType buttonType) {
			// An unset DateTime equals MinValue, so a card without a real date gets no bit.
			return condition == DateTime.MinValue || condition == DateTime.MaxValue ? 0 : 1 << (int) buttonType;
		}
		protected int GetFavouritesMask() {
			// 48 sets bits 4 and 5 together, so a favouritable card gets both bits or neither.
			return this.canFavourite ? 48 : 0;
		}
		#endregion
	}
}
