/*
 * Base for card body content. Load records the front and back height limits, lets the subclass set
 * its fields and URL list, then downloads the distinct non-empty URLs. When the downloads end,
 * DownloadsFinished calls the subclass's AllDownloadsDone, or on error reports through
 * CallInitFinshed, which tells the parent element that loading ended. SetState shows the front or
 * back object, and SetTexture sizes a downloaded image to those limits. OnDestroy sets Destroyed
 * and cancels any pending download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI.AppMenu;
using UnityEngine;

namespace UI.Cards.Element.Content {
    public abstract class CardContent : MonoBehaviour {
        protected const int MAX_TEXTURE_DIMENSION = 2048;

        [SerializeField]
        private GameObject frontContent;

        [SerializeField]
        private GameObject backContent;

        private int maxHeightFront;
        private int maxHeightBack;
        private CancelButtonSubscriber cancelButtonSubscriber;
        private IORequestsHandler ioRequestsHandler;

        protected abstract String[] neededURLs { get; }

        protected bool Destroyed { get; private set; }
        protected CardElement ParentCardElement { get; private set; }

        public Boolean Load(CardElement cardElement, int maxHeightFront, int maxHeightBack) {
            ParentCardElement = cardElement;
            this.maxHeightFront = maxHeightFront;
            this.maxHeightBack = maxHeightBack;

            cancelButtonSubscriber = GetComponent<CancelButtonSubscriber>();
            
            // Must run before neededURLs is read, because subclasses fill their URL array here.
            SetInitialValues();
            var urls = neededURLs;
            if (urls == null) {
                Utilities.Log.Warning("UI.Cards.Element.Content.CardContent: Load: neededURLs returned a null array.");
            }
            else if (urls.Length > 0) {
                // Empty and repeated URLs are dropped; for example, {A, "", A} becomes a single
                // request for A.
                HashSet<string> uniqueUrls = new HashSet<string>();
                foreach (string url in urls)
                {
                    if (!string.IsNullOrEmpty(url) && !uniqueUrls.Contains(url))
                    {
                        uniqueUrls.Add(url);
                    }
                }

                if (uniqueUrls != null && uniqueUrls.Count > 0) {
                    // The handler is kept so OnDestroy can cancel the download.
                    ioRequestsHandler = IOManager.Download(uniqueUrls.ToArray(), DownloadsFinished);
                }
                else {
                    Utilities.Log.Warning("UI.Cards.Element.Content.CardContent: Load: uniqueUrls returned an empty array.");
                    // With nothing to download, ready is reported at once; otherwise the
                    // subclass reports it once its downloads are done, or DownloadsFinished
                    // reports the error.
                    CallInitFinshed(null);
                }
            }
            return true;
        }

        /// <summary>
        /// Any state other than Front or Back hides both objects.
        /// </summary>
        public void SetState(CardState state) {
            if (frontContent != null) {
                frontContent.SetActive(state == CardState.Front);
            }

            if (backContent != null) {
                backContent.SetActive(state == CardState.Back);
            }
        }

        /// <summary>
        /// Closes the content.
        /// </summary>
        public void CloseContent() {
            if (ParentCardElement != null) {
                ParentCardElement.Close(destroy: false);
            }
        }

        protected abstract void SetInitialValues();
        protected abstract void AllDownloadsDone();

        /// <summary>
        /// Uses the CancelButtonSubscriber fetched in Load from the same object.
        /// </summary>
        protected void CallInitFinshed(String error) {
            cancelButtonSubscriber.enabled = true;
            if (ParentCardElement != null) {
                ParentCardElement.LoadFinished(error);
            }
        }

        /// <summary>
        /// Portrait images are fixed to the height limit and sized by height. Landscape or square
        /// images are sized by width, centered, and placed halfway down the limit. For example, a
        /// front image of 1024x512 with limit 335 gets aspect ratio 2.0 and y = 167, while 600x800
        /// gets aspect ratio 0.75 and height 335.
        /// </summary>
        protected void SetTexture(UITexture uiTexture, Texture2D data, Boolean front, String error) {
            if (!string.IsNullOrEmpty(error)) {
                Utilities.Log.Warning("CardContent: SetTexture: Recieved error \"" + error + "\"");
                return;
            }

            if (uiTexture == null) {
                Utilities.Log.Error("CardContent: SetTexture: uiTexture is null");
                return;
            }
            
            if (data == null) {
                Utilities.Log.Warning("CardContent: SetTexture: data is null");
                return;
            }
            
            if (uiTexture.transform == null) {
                Utilities.Log.Warning("CardContent: SetTexture: uiTexture.transform is null");
                return;
            }

            uiTexture.mainTexture = data;

            int width = data.width;
            int height = data.height;
            float aspectRatio = width / (float)height;
            int bottomBound = front ? maxHeightFront : maxHeightBack;
            
            if (width < height) {
                uiTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                uiTexture.height = bottomBound;
            }
            else {
                uiTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                uiTexture.pivot = UIWidget.Pivot.Center;
                Vector3 localPos = uiTexture.transform.localPosition;
                localPos.y = bottomBound / 2; // Why yes, this is integer division. How did you know?
                uiTexture.transform.localPosition = localPos;
            }
            
            uiTexture.aspectRatio = aspectRatio;
        }

        #region Monobehavior methods

        private void OnDestroy() {
            Destroyed = true;
            CancelIORequest();
        }

        #endregion

        /// <summary>
        /// The field is cleared before Cancel runs, so it no longer refers to the request once
        /// cancellation starts.
        /// </summary>
        private void CancelIORequest() {
            if (ioRequestsHandler != null) {
                var temp = ioRequestsHandler;
                ioRequestsHandler = null;
                temp.Cancel();
            }
        }

        /// <summary>
        /// The handler is cleared because the request has ended. A component destroyed in the
        /// meantime ignores the result.
        /// </summary>
        private void DownloadsFinished(string[] requestedURLs, string error) {
            ioRequestsHandler = null;
            if (Destroyed) {
                return;
            }
            if (string.IsNullOrEmpty(error)) {
                AllDownloadsDone();
            }
            else {
                ErrorSystem.RaiseSoftError(new IOException("CardContent: ADownloadFinished: " + error));
                CallInitFinshed(error);
            }
        }
    }
}
