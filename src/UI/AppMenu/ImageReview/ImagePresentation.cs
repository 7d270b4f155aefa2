/*
 * At start, shows ReviewManager.ReviewTexture in a UITexture sized to a fraction of an anchor
 * widget while keeping the texture's aspect ratio. If a reference is missing or the texture has
 * zero height, it returns to the previous menu instead.
 */
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ImageReview {
  public class ImagePresentation : MonoBehaviour {
    #region Unity Properties
    [SerializeField]
    UIWidget anchorForScreenSize;
    [SerializeField]
    UITexture uiTexture;
    #endregion Unity Properties

    #region cached values
    /// <summary>
    /// Fraction of the anchor height for portrait images, or of its width otherwise.
    /// </summary>
    const float SCALE_OF_IMAGE_PRESENTING = 0.75f;
    #endregion cached values

    #region unity's MonoBehaviour functions
    void Start ()
    {
      if (!DataIsValid()) {
        ReviewManager.ReturnToPreviousMenu();
        return;
      }

      uiTexture.mainTexture = ReviewManager.ReviewTexture;

      // The float cast avoids integer division.
      float aspectRatio = ReviewManager.ReviewTexture.width / (float)ReviewManager.ReviewTexture.height;
      Vector2 screenSize = new Vector2 (anchorForScreenSize.width, anchorForScreenSize.height);

      Vector2 imageSize = Vector2.zero;

      // I want to set the image to a scale of the screen....
      if (ReviewManager.ReviewTexture.width < ReviewManager.ReviewTexture.height) {
        imageSize.y = screenSize.y * SCALE_OF_IMAGE_PRESENTING;
        imageSize.x = imageSize.y * aspectRatio;
      } else {
        imageSize.x = screenSize.x * SCALE_OF_IMAGE_PRESENTING;
        imageSize.y = imageSize.x / aspectRatio;
      }
      uiTexture.width  = Mathf.FloorToInt (imageSize.x);
      uiTexture.height = Mathf.FloorToInt (imageSize.y);
    }

    #endregion unity's MonoBehaviour functions

    bool DataIsValid()
    {
      if (anchorForScreenSize == null)  {
        Log.Error("ImagePresentation: DataIsValid: anchorForScreenSize is null.");
        return false;
      }

      if (uiTexture == null) {
        Log.Error("ImagePresentation: DataIsValid: uiTexture is null.");
        return false;
      }

      if (ReviewManager.ReviewTexture == null) {
        Log.Error("ImagePresentation: DataIsValid: ReviewBehavior texture was not valid.");
        return false;
      }

      // Zero height would divide by zero in the aspect ratio.
      if (ReviewManager.ReviewTexture.height == 0) {
        Log.Error("ImagePresentation: DataIsValid: ReviewBehavior texture had a height of 0, could not determine aspect ratio.");
        return false;
      }

      return true;
    }
  }
}
