/*
 * On a permitted click, sets the static pressedRetake flag and then returns to the previous menu.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview
{
public class ButtonRetake : ImageReviewButton
{
	public static bool pressedRetake = false;

  /// <summary> *** UNITY CALLBACK *** </summary>
  void OnClick() {
    if (!this.enabled) {
      return;
    }
    if (UIManager.Transitioning) {
      return;
    }
	  pressedRetake = true;
    ReviewManager.ReturnToPreviousMenu();
  }
}
}
