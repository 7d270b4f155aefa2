/*
 * Content for AR cards. It fills in the description and video thumbnail, downloads the preview,
 * video preview and optional full image, then loads the first two as the front and back textures.
 * Loading is reported finished once each side has a texture or has no URL, or at the first texture
 * error.
 */
using System;
using System.IO;
using UI.AppMenu;
using UnityEngine;

namespace UI.Cards.Element.Content {
    public class CardContentAR : CardContent {
        [SerializeField]
        private UITexture frontTexture;

        [SerializeField]
        private UITexture backTexture;

        [SerializeField]
        private UILabel description;

        [SerializeField]
        private VideoThumbnail thumbnail;

        private string[] urls = new String[0];

        protected override String[] neededURLs {
            get { return urls; }
        }

        /// <summary>
        /// The cast throws if the parent element's card is not an ARCard.
        /// </summary>
        public ARCard arCard {
            get {
                return (ARCard)ParentCardElement.card;
            }
        }

        protected override void SetInitialValues() {
            if (description != null) {
                description.text = arCard.Description;
            }
            if (thumbnail != null) {
                thumbnail.Initialize(ParentCardElement);
            }
            // The order matters: index 0 is the front preview and index 1 the back preview. An
            // optional full image goes at index 2, which is downloaded but never turned into a
            // texture.
            urls = new string[] {arCard.PreviewURL, arCard.VideoPreviewURL};
            if (!string.IsNullOrEmpty(arCard.FullImageUrl)) {
                Array.Resize<string>(ref urls, urls.Length + 1);
                urls[urls.Length - 1] = arCard.FullImageUrl;
            }
        }

        protected override void AllDownloadsDone()
        {
            if (urls.Length > 0) {
                IOManager.GetTexture(urls[0], GotTexture, MAX_TEXTURE_DIMENSION);
            }
            if (urls.Length > 1) {
                IOManager.GetTexture(urls[1], GotTexture, MAX_TEXTURE_DIMENSION);
            }
        }

        private void GotTexture(Texture2D data, String url, String error) {
            if (Destroyed) {
                // This check is here because we check Destroyed 
                // in the Download callback and again the asset is returned.  
                // They are different threads so the Destroyed flag could have 
                // changed. Now we are in the main thread so it is safe to 
                // do stuff.
                return;
            }

            if (String.IsNullOrEmpty(error)) {
                // These are two separate checks rather than if/else, so a URL equal to both
                // previews sets both textures.
                if (url == arCard.PreviewURL) {
                    SetTexture(frontTexture, data, true, error);
                }
                if (url == arCard.VideoPreviewURL) {
                    SetTexture(backTexture, data, false, error);
                }

                // Finishes only when each side either has its texture or had no URL to fetch. The
                // first texture to arrive therefore waits for the second.
                if (frontTexture.mainTexture != null || String.IsNullOrEmpty(arCard.PreviewURL)) {
                    if (backTexture.mainTexture != null || String.IsNullOrEmpty(arCard.VideoPreviewURL)) {
                        CallInitFinshed(error);
                    }
                }
            }
            else {
                ErrorSystem.RaiseSoftError(new IOException(String.Format("CardContentVideo: GotTexture: {0}", error)));
                CallInitFinshed(error);
            }
        }
    }
}
