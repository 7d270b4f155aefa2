using System;
using UnityEngine;

namespace UI.Cards.Element.Content {
    public class CardContentGeneral : CardContent {

        [SerializeField]
        private UITexture frontTexture;

        [SerializeField]
        private UILabel description;

        private string[] urls = new String[0];

        protected override String[] neededURLs {
            get { return urls; }
        }

        public GeneralCard generalCard {
            get {
                return (GeneralCard)ParentCardElement.card;
            }
        }

        protected override void SetInitialValues() {
            if (description != null) {
                description.text = generalCard.Description;
            }
            // Only urls[0] is turned into a texture. The full image URL is only downloaded.
            urls = new string[] {ParentCardElement.card.PreviewURL};
            if (!string.IsNullOrEmpty(ParentCardElement.card.FullImageUrl)) {
                Array.Resize<string>(ref urls, urls.Length + 1);
                urls[urls.Length - 1] = ParentCardElement.card.FullImageUrl;
            }
        }

        protected override void AllDownloadsDone()
        {
            if (urls.Length > 0) {
                IOManager.GetTexture(urls[0], GotTexture, MAX_TEXTURE_DIMENSION);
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

            // Errors and null data are handled inside SetTexture. Readiness is always reported,
            // with the error if there was one.
            SetTexture(frontTexture, data, true, error);
            CallInitFinshed(error);
        }
    }
}
