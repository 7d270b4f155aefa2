/*
 * Uploads the reviewed image and, on success, opens a share panel for the returned URL. A
 * permitted click first checks connectivity and raises a hard error when offline. StartUpload
 * disables the sibling buttons, begins the upload with UploadFinished as its callback and starts a
 * timeout coroutine. The uploadCanceled flag links the two paths: the timeout sets it, and
 * UploadFinished ignores any result that arrives afterwards. Disabling the component stops the
 * timer and re-enables the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utilities;
using UnityEngine;

namespace UI.AppMenu.ImageReview
{
public class ButtonShare : ImageReviewButton
{
  private const float MAX_UPLOAD_TIME = 10.0f;
  /// <summary>
  /// The four share targets offered by the panel, combined as flags.
  /// </summary>
  private const GlobalDataKeys.ShareType SHARE_TYPES = GlobalDataKeys.ShareType.FACEBOOK |
                                                       GlobalDataKeys.ShareType.TWITTER |
                                                       GlobalDataKeys.ShareType.EMAIL |
                                                       GlobalDataKeys.ShareType.PINTEREST;

  IEnumerator uploadTimeoutMonitor;
  /// <summary>
  /// Set by the timeout and reset at each upload start.
  /// </summary>
  bool uploadCanceled = false;

  #region Unity's MonoBehaviour methods
  void OnDisable() {
    StopTimeUpload();
    ToggleSiblingButtons(true);
  }

  /// <summary> *** UNITY CALLBACK *** </summary>
  void OnClick() {
    if (!this.enabled) {
      return;
    }
    if (UIManager.Transitioning) {
      return;
    }

    if (!IOManager.IsConnected()) {
      string error = string.Format ("UI.AppMenu.ImageReview.ButtonShare: OnClick: IOManager.GetConnectivityStatus=\"{0}\".", IOManager.GetConnectivityStatus());
      ErrorSystem.RaiseHardError(new System.Net.WebException(error), GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
      return;
    }
    StartUpload();
  }
  #endregion Unity's MonoBehaviour methods

  void ToggleSiblingButtons(bool enabled) {
    // Turn off all the other buttons...
    ImageReviewButton[] imgReviewButtons = FindObjectsOfType<ImageReviewButton>();
    foreach (var imgReviewButton in imgReviewButtons) {
      UIButton button = imgReviewButton.GetComponent<UIButton>();
      if (button != null) {
        button.isEnabled = enabled;
      }
    }
  }

  void ShowSharePanel(string url, string mediaUrl) {
    SharePanels.ShowSharePanelForURL(url,
                                     Localization.Get(GlobalDataKeys.MessageKeys.SHARE_CONTENT),
                                     Localization.Get(GlobalDataKeys.MessageKeys.SHARE_SUBJECT),
                                     SHARE_TYPES,
                                     null,
                                     -1,
                                     mediaUrl);
  }

  void UploadFinished(string url, string mediaUrl, string error) {
    // Unity makes a destroyed component compare equal to null, so a late callback after
    // destruction does nothing.
    if (this == null || uploadCanceled) {
      return;
    }

    if (string.IsNullOrEmpty(error)) {
      // The timer stops before the panel opens, so it cannot report a timeout afterwards.
      StopTimeUpload();
      ShowSharePanel(url, mediaUrl);
      ToggleSiblingButtons(true);
    } else {
      Log.Error(string.Format ("ButtonShare: UploadFinished: URL: {0} Error: {1}", url, error));
    }
  }

  void StartUpload() {
    if (string.IsNullOrEmpty(ReviewManager.PathToImageFile)) {
      Log.Error("PhotoButtonShare: StartUpload: ReviewBehavior.PathToImageFile null or empty.");
      return;
    }

    // Turn off all the other buttons...
    ToggleSiblingButtons(false);

    uploadCanceled = false;
		Identity currentIdentity = ConfigurationManager.CurrentIdentity;

		// The identity's AppID is sent when there is a current identity, otherwise null.
		IOManager.UploadScreenshotAtPath(UploadFinished, ReviewManager.PathToImageFile, currentIdentity != null ? currentIdentity.AppID.ToString() : null);
    StartTimeUpload();
  }

  void StartTimeUpload() {
    StopTimeUpload();
    uploadTimeoutMonitor = MonitorUploadForTimeout();
    StartCoroutine(uploadTimeoutMonitor);
  }

  void StopTimeUpload() {
    if (uploadTimeoutMonitor != null) {
      StopCoroutine(uploadTimeoutMonitor);
      uploadTimeoutMonitor = null;
    }
  }

  IEnumerator MonitorUploadForTimeout() {
    uploadCanceled = false;
    float currentTime = 0.0f;
    while (this.enabled && !uploadCanceled) {
      currentTime += Time.deltaTime;
      // Accumulates frame time; at 60 fps the limit passes after about 600 frames.
      if (currentTime > MAX_UPLOAD_TIME) {
        // Setting the flag ends the loop and makes a late UploadFinished return early.
        uploadCanceled = true;
        ErrorSystem.RaiseHardError(new System.Exception ("Button Share: Time Upload: Upload Timed Out"), GlobalDataKeys.ErrorKeys.UPLOAD_ERROR);
        ToggleSiblingButtons(true);
      } else {
        yield return new WaitForEndOfFrame();
      }
    }
    // Cleared on exit so StopTimeUpload does not stop a finished coroutine.
    uploadTimeoutMonitor = null;
  }
}
}
