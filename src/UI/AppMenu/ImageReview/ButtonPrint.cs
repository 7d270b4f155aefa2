/*
 * On a click while enabled and not transitioning, prints ReviewManager.PrintImageFile when it is
 * set. It then returns to the previous menu either way.
 */
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ImageReview
{
public class ButtonPrint : ImageReviewButton
{
  /// <summary> *** UNITY CALLBACK *** </summary>
  void OnClick() {
    if (!this.enabled) {
      return;
    }
    if (UIManager.Transitioning) {
      return;
    }
    
    if (!string.IsNullOrEmpty(ReviewManager.PrintImageFile)) {
			Utilities.Printing.PrintImage(ReviewManager.PrintImageFile);
    } else {
      Log.Error("ButtonPrint: OnClick: Could not locate the ReviewBehavior to get the path to the image file.");
    }
    
    ReviewManager.ReturnToPreviousMenu();
  }
}
}
