/*
 * Fills a video card's content view: it sets the description label, initializes the optional
 * VideoThumbnail with the parent card element, and lists the preview URL, plus the full image URL
 * if set, as neededURLs. Once the base class finishes those downloads, the preview is loaded into
 * the front texture, capped at MAX_TEXTURE_DIMENSION, and initialization is reported with any
 * error.
 */
using System;
using UI.Cards.Element;

namespace UI.Cards.Element.Content
{
    public class CardContentVideo : CardContent
    {
        [UnityEngine.SerializeField]
        private UITexture frontTexture;
        
        [UnityEngine.SerializeField]
        private UILabel description;
        
        [UnityEngine.SerializeField]
        private VideoThumbnail thumbnail;
        
        /// <summary>
        /// Empty array by default so neededURLs never returns null before initialization.
        /// </summary>
        private string[] urls = new string[0];

        public VideoCard videoCard
        {
            get
            {
                return (VideoCard)ParentCardElement.card;
            }
        }


        protected override string[] neededURLs
        {
            get
            {
                return urls;
            }
        }


        protected override void SetInitialValues()
        {
            if (description != null)
            {
                description.text = videoCard.Description;
            }

            // The thumbnail is optional; when it is not assigned in the inspector, this step is
            // skipped.
            if (thumbnail != null)
            {
                thumbnail.Initialize(ParentCardElement);
            }

            // Add Preview URL.
            urls = new string[]
            {
                videoCard.PreviewURL
            };

            // Check for Full Image URL and add it.
            if (!String.IsNullOrEmpty(videoCard.FullImageUrl))
            {
                // Adds one slot for the full image URL, giving a length of 2; index 0 stays the
                // preview.
                Array.Resize(ref urls, urls.Length + 1);
                urls[urls.Length - 1] = videoCard.FullImageUrl;
            }
        }


        protected override void AllDownloadsDone()
        {
            if (urls.Length > 0)
            {
                // Only the preview at index 0 becomes the front texture.
                IOManager.GetTexture(urls[0], GotTexture, MAX_TEXTURE_DIMENSION);
            }
        }


        private void GotTexture(UnityEngine.Texture2D data, string url, string error)
        {
            if (Destroyed)
            {
                // A destroyed element neither sets the texture nor reports init finished.
                return;
            }

            SetTexture(frontTexture, data, true, error);

            // The error, possibly null, is forwarded so that failure also ends initialization.
            CallInitFinshed(error);
        }
    }
}
