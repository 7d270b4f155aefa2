/*
 * Opens a card's video when clicked. Initialize passes the card element on to the base only when
 * its card is an IVideoCard. Otherwise IsSuccessfullyInitialized stays false and the button cannot
 * be pressed.
 */
using VELRIRA.Logic.Utility;
using UnityEngine;
using Utilities;

namespace UI.Cards.Element {
  public class VideoThumbnail : CardTogglableButton {
    private IVideoCard card;
    
    protected override bool IsSuccessfullyInitialized {
      get { return card != null && base.IsSuccessfullyInitialized; }
    }

    public override void Initialize(CardElement cardElement) {
      card = cardElement.card as IVideoCard;
      
      // Returning before base.Initialize leaves ParentsCardElement unset and the button inert.
      if (card == null) {
        Log.Error("UI.Cards.Element.VideoThumbnail: Initialize: Card cannot be assigned as a IVideoCard.");
        return;
      }

      base.Initialize(cardElement);
    }

    protected override void DoWhenButtonIsClicked() {
      // A YouTube link wins over Vimeo, and Vimeo wins over a plain video URL. When all three are
      // empty, nothing happens.
      if (!string.IsNullOrEmpty(card.YoutubeURL)) {
        // A card with no experience passes the literal string "null" for every id.
        bool hasExperience = card.Experience != null;
        Presentations.PresentYoutubeWithURL(card.YoutubeURL,
          hasExperience ? card.Experience.id : "null",
          hasExperience ? card.Experience.TargetID : "null",
          hasExperience ? card.Experience.ProjectID : "null",
          hasExperience ? card.Experience.ContentID : "null");
      } else if (!string.IsNullOrEmpty(card.VimeoURL)) {
          bool hasExperience = card.Experience != null;
          Presentations.PresentVimeoWithURL(card.VimeoURL,
            hasExperience ? card.Experience.id : "null",
            hasExperience ? card.Experience.TargetID : "null",
            hasExperience ? card.Experience.ProjectID : "null",
            hasExperience ? card.Experience.ContentID : "null");
      }

      else if (!string.IsNullOrEmpty(card.VideoURL)) {
        Log.ReportEvent("PlayFullScreenMovie", card.VideoURL);
        // A plain video URL plays in the handheld full-screen player.
        Handheld.PlayFullScreenMovie(card.VideoURL);
      }
    }
  }
}
