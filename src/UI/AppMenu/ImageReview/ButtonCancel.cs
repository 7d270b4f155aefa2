/*
 * When enabled and the UI is not transitioning, a click leaves image review for the previous menu.
 */
using UnityEngine;

namespace UI.AppMenu.ImageReview
{
public class ButtonCancel : ImageReviewButton
{
  /// <summary> *** UNITY CALLBACK *** </summary>
  void OnClick() {
    if (!this.enabled) {
      return;
    }
    if (UIManager.Transitioning) {
      return;
    }
    ReviewManager.ReturnToPreviousMenu();
  }
}
}
