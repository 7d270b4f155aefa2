/*
 * Lines up the review buttons in a row centred on zero. Each Awake takes the next index from a
 * shared static counter. Each Start shifts its grandparent by BUTTON_WIDTH per index, using the
 * final count to centre the row.
 */
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ImageReview
{
  public abstract class ImageReviewButton : MonoBehaviour {
    // Cache values
    const float BUTTON_WIDTH = 120;

    int index = 0;
    Transform transformCache;

    static int buttonCount = 0;

    #region Unity's MonoBehaviour methods
    void Awake() {
      transformCache = transform;

      index = buttonCount;
      buttonCount++;

      if (NGUITools.FindInParents<ViewElement>(transformCache) == null) {
        Log.Error("Button: OnEnable: Could not locate parent ViewElement.");
      }
    }

    // Have to use start because the layout isn't ready until we get a LateUpdate.
    void Start() {
      Transform nguiTransform = transformCache.parent.parent;

      // Three buttons with indices 0, 1 and 2 land at -120, 0 and 120.
      nguiTransform.localPosition = Vector3.right * (BUTTON_WIDTH*index - BUTTON_WIDTH*(buttonCount-1)*0.5f);

      // The deferred reset lets a later menu number its buttons from zero again.
      Invoke("ResetCount", 0);
    }

    void ResetCount() {
      buttonCount = 0;
    }
    #endregion Unity's MonoBehaviour methods
  }
}
