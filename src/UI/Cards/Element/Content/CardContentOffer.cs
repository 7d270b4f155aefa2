/*
 * Fills an offer card's content view: it sets the description label and builds neededURLs from the
 * preview URL, plus the full image URL when one is present. After the base class reports all
 * downloads done, the preview is loaded as a texture of at most MAX_TEXTURE_DIMENSION. It is
 * applied to the front texture, and initialization is signalled with any error.
 */
using System;
using UI.Cards.Element;

namespace UI.Cards.Element.Content
{
    public class CardContentOffer : CardContent
    {
        [UnityEngine.SerializeField]
        private UITexture frontTexture;
        [UnityEngine.SerializeField]
        private UILabel description;

        /// <summary>
        /// Empty array, not null, so neededURLs is safe to read before SetInitialValues.
        /// </summary>
        private string[] urls = new string[0];


        public OfferCard offerCard
        {
            get
            {
                return (OfferCard)ParentCardElement.card;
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
                description.text = offerCard.Description;
            }

            // Add Preview URL.
            urls = new string[]
            {
                ParentCardElement.card.PreviewURL
            };

            // Check for Full Image URL and add it.
            if (!String.IsNullOrEmpty(ParentCardElement.card.FullImageUrl))
            {
                // Appends the full image URL as a second entry; the preview always stays at index
                // 0.
                Array.Resize(ref urls, urls.Length + 1);
                urls[urls.Length - 1] = ParentCardElement.card.FullImageUrl;
            }
        }


        protected override void AllDownloadsDone()
        {
            if (urls.Length > 0)
            {
                // The front texture is always built from urls[0], the preview. Any full image URL
                // at index 1 is only part of neededURLs.
                IOManager.GetTexture(urls[0], GotTexture, MAX_TEXTURE_DIMENSION);
            }
        }


        private void GotTexture(UnityEngine.Texture2D data, string url, string error)
        {
            // If the element was destroyed while the texture loaded, nothing is applied and
            // CallInitFinshed is skipped.
            if (Destroyed)
            {
                return;
            }

            SetTexture(frontTexture, data, true, error);

            // Reports completion whether or not an error occurred, handing the error string to the
            // base class.
            CallInitFinshed(error);
        }
    }
}
