/*
 * On a permitted click, disables the review buttons and saves the image at
 * ReviewManager.PathToImageFile when it is set. It then returns to the previous menu.
 */
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ImageReview
{
public class ButtonSave : ImageReviewButton
{
  /// <summary> *** UNITY CALLBACK *** </summary>
  void OnClick()
  {
    if (!this.enabled) {
      return;
    }
    if (UIManager.Transitioning) {
      return;
    }

    SaveImage();
  }

  void SaveImage()
  {
    siblingButtons = false;
    if (string.IsNullOrEmpty(ReviewManager.PathToImageFile)) {
      Log.Error("ButtonSave: ReviewBehavior.PathToImageFile null or empty.");
    } else {
      Utilities.Core.SaveImage(ReviewManager.PathToImageFile);
    }
    ReviewManager.ReturnToPreviousMenu();
  }

  /// <summary>
  /// Write-only property that sets isEnabled on the UIButton of each ImageReviewButton in the
  /// scene, skipping any without one.
  /// </summary>
  bool siblingButtons {
    set {
      ImageReviewButton[] imgReviewButtons = FindObjectsOfType<ImageReviewButton>();
      foreach (var imgReviewButton in imgReviewButtons) {
        UIButton button = imgReviewButton.GetComponent<UIButton>();
        if (button) {
          button.isEnabled = value;
        }
      }
    }
  }
}
}
