/*
 * Loads and shows a card's header thumbnail on demand. Initialize picks the URL (the thumbnail
 * image, else the preview), finds the camera and, after two frame ends, registers with
 * ThumbnailManager. The manager then sets shouldShow to choose which thumbnails hold a texture.
 * Setting it true downloads the URL and loads a texture of at most 256 pixels; setting it false
 * cancels the download and clears the texture. Assigning a texture crops it to a centred square
 * through HorizontalCulledTexture, fades the parent widget, and reapplies the header's open state.
 * Disabling cancels all work and deregisters.
 */
using System;
using System.Collections;
using ExtensionMethods;
using UnityEngine;
using Utilities;
using Log = Utilities.Log;

namespace UI.Cards.Element.Header
{
    [RequireComponent(typeof(UITexture), typeof(HorizontalCulledTexture))]
    public class Thumbnail : MonoBehaviour
    {
        const float FADE_TIME = 0.15f;
        /// <summary>
        /// About 6.67 alpha units per second, so a full fade from 0 to 1 takes 0.15 s.
        /// </summary>
        const float FADE_SPEED = 1f / FADE_TIME;
        const int MAX_TEXTURE_DIMENSION = 256;


        [SerializeField, Header("This should be a widget parented to this texture that " +
                                "can be used to control alpha fading")]
        private UIWidget parentWidget;

        /// <summary>
        /// Set in Initialize and read by unitsFromCamera; the thumbnail must be initialized before
        /// the manager sorts it.
        /// </summary>
        private Transform cameraTansform;
        private UITexture uiTexture;

        private float distanceFromCamera;
        /// <summary>
        /// Frame on which distanceFromCamera was last computed, so repeated reads while sorting
        /// compute it once per frame.
        /// </summary>
        private int distanceUpdateFrame;
        /// <summary>
        /// Set when a download starts and cleared when the texture arrives or the download fails.
        /// It prevents a second request while one is in flight.
        /// </summary>
        private bool loading;
        private bool _shouldShow;

        private CardElement cardElement;
        private string url = string.Empty;

        private IEnumerator fadeProcess;
        private IEnumerator registerProcess;

        private HorizontalCulledTexture horizontalCulledTexture;
        private IORequestsHandler downloadRequest;


        /// <summary>
        /// True whenever the UITexture currently has a main texture.
        /// </summary>
        public bool loaded
        {
            get { return texture != null; }
        }

        public bool shouldShow
        {
            get { return _shouldShow; }
            set
            {
                _shouldShow = value;
                if (_shouldShow)
                {
                    // While a load is already in progress, setting true again does nothing.
                    if (!loading)
                    {
                        loading = true;
                        if (string.IsNullOrEmpty(url))
                        {
                            // Disabling runs OnDisable, which removes this thumbnail from the
                            // manager.
                            enabled = false;
                            Log.Error("UI.Cards.Element.Header.Thumbnail: loaded_set: url was invalid.");
                            return;
                        }

                        // Only the download starts here. Turning the result into a texture happens
                        // in DownloadFinished, and only if shouldShow is still true then.
                        downloadRequest = IOManager.Download(url, DownloadFinished);
                    }
                }
                else
                {
                    // Hiding cancels any pending download and clears the texture. Clearing the
                    // texture fades the widget out.
                    CancelDownloadRequest();
                    texture = null;
                }
            }
        }

        public bool isVisible
        {
            get { return uiTexture.isVisible; }
        }
        
        /// <summary>
        /// Sort key used by ThumbnailManager: DistanceSquared from the camera to the texture's
        /// first world corner, recomputed at most once per frame.
        /// </summary>
        public float unitsFromCamera
        {
            get
            {
                if (distanceUpdateFrame < Time.frameCount)
                {
                    distanceUpdateFrame = Time.frameCount;
                    distanceFromCamera = cameraTansform.position.DistanceSquared(uiTexture.worldCorners[0]);
                }

                return distanceFromCamera;
            }
        }

        private Texture texture
        {
            get { return uiTexture.mainTexture; }
            set
            {
                // Kept so the header bias is reapplied only when the texture actually changes.
                Texture oldTexture = uiTexture.mainTexture;
                uiTexture.mainTexture = value;

                // When the texture is cleared, the previous UV rect is left as it was.
                if (uiTexture.mainTexture)
                {
                    // Example: 512×256 gives an aspect of 2, scale 0.5, UV size (0.5, 1) and
                    // offset (0.25, 0), which is the middle half horizontally. 256×512 gives UV
                    // size (1, 0.5) and offset (0, 0.25).
                    float aspectRatio = value.width / (float)value.height;
                    Vector2 uvScale;
                    Vector2 uvOffset;
                    
                    if (aspectRatio > 1f)
                    {
                        float scale = 1f / aspectRatio;
                        uvScale = new Vector2(scale, 1f);
                        uvOffset = new Vector2((1f - scale) * 0.5f, 0f);
                    }
                    else if (aspectRatio < 1)
                    {
                        uvScale = new Vector2(1f, aspectRatio);
                        uvOffset = new Vector2(0f, (1f - aspectRatio) * 0.5f);
                    }
                    else
                    {
                        uvScale = Vector2.one;
                        uvOffset = Vector2.zero;
                    }

                    horizontalCulledTexture.SetUVRect(new Rect(uvOffset.x, uvOffset.y, uvScale.x, uvScale.y));
                }

                // Fades in when a texture is present and out when it was cleared.
                StartFadeProcess(uiTexture.mainTexture != null);

                if (oldTexture != uiTexture.mainTexture)
                {
                    // Uses the same 1 - OpenDelta bias that CardHeader gives its culled thumbnail,
                    // so a fresh texture appears already cropped to the header's state.
                    horizontalCulledTexture.SetBias(1f - cardElement.Header.OpenDelta);
                }
            }
        }


        public void Initialize(CardElement cardElement)
        {
            // The fallback to PreviewURL happens only when ThumbImageUrl is null, not when it is
            // empty.
            this.url = cardElement.card.ThumbImageUrl != null ? cardElement.card.ThumbImageUrl : cardElement.card.PreviewURL;
            this.cardElement = cardElement;

            // Looks up the NGUI camera that renders this object's layer; its position is the
            // origin for distance sorting.
            Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
            if (cam == null)
            {
                Log.Error("UI.Cards.Element.Header.Thumbnail: Initialize: Could not access the rendering camera.");
                enabled = false;
                return;
            }

            cameraTansform = cam.transform;

            // Without a URL the thumbnail never registers, so the manager never asks it to show.
            if (!String.IsNullOrEmpty(url))
            {
                StartRegisterProcess();
            }
        }


        private void Awake()
        {
            uiTexture = GetComponent<UITexture>();
            if (uiTexture == null)
            {
                Log.Error("UI.Cards.Element.Header.Thumbnail: Awake: Could not access the UITexture.");
                enabled = false;
                return;
            }

            horizontalCulledTexture = GetComponent<HorizontalCulledTexture>();
            if (horizontalCulledTexture == null)
            {
                Log.Error("UI.Cards.Element.Header.Thumbnail: Awake: Could not access the HorizontalCulledTexture.");
                enabled = false;
                return;
            }
        }


        private void CancelDownloadRequest()
        {
            if (downloadRequest != null)
            {
                // The field is cleared before Cancel runs, so it no longer refers to the cancelled
                // request, whatever Cancel triggers.
                IORequestsHandler tempDownloadRequest = downloadRequest;
                downloadRequest = null;
                
                tempDownloadRequest.Cancel();
            }
        }


        /// <summary>
        /// Also runs when an error path sets enabled = false, so failed thumbnails drop out of the
        /// manager and stop their coroutines.
        /// </summary>
        private void OnDisable()
        {
            CancelDownloadRequest();
            StopRegisterProcess();
            StopFadeProcess();
            ThumbnailManager.DeregisterThumbnail(this);
        }


        private void StopRegisterProcess()
        {
            if (registerProcess != null)
            {
                StopCoroutine(registerProcess);
                registerProcess = null;
            }
        }


        private void StartRegisterProcess()
        {
            StopRegisterProcess();
            registerProcess = Register();
            StartCoroutine(registerProcess);
        }


        private void StopFadeProcess()
        {
            if (fadeProcess != null)
            {
                StopCoroutine(fadeProcess);
                fadeProcess = null;
            }
        }


        private void StartFadeProcess(bool fadeIn)
        {
            StopFadeProcess();
            fadeProcess = Fade(fadeIn);
            StartCoroutine(fadeProcess);
        }


        private IEnumerator Register()
        {
            // Registration waits two end-of-frame yields instead of happening inside Initialize.
            // If the object is disabled first, OnDisable stops this coroutine.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // The handle is cleared before registering, because registration can trigger a sort.
            registerProcess = null;
            ThumbnailManager.RegisterThumbnail(this);
        }


        private IEnumerator Fade(bool fadeIn)
        {
            float finalFade = fadeIn ? 1f : 0f;

            // Ends on exact equality because Min and Max clamp alpha to exactly 0 or 1.
            while (parentWidget.alpha != finalFade)
            {
                float delta = Time.deltaTime * FADE_SPEED;
                if (fadeIn)
                {
                    parentWidget.alpha = Mathf.Min(parentWidget.alpha + delta, finalFade);
                }
                else
                {
                    parentWidget.alpha = Mathf.Max(parentWidget.alpha - delta, finalFade);
                }

                yield return new WaitForEndOfFrame();
            }

            fadeProcess = null;
        }


        private void DownloadFinished(string[] requestedURLs, string error)
        {
            downloadRequest = null;

            // Check if we called Destroy on this at the end of the previous frame.
            if (this == null || !enabled)
            {
                // A disabled thumbnail also discards the result.
                return;
            }

            if (!string.IsNullOrEmpty(error))
            {
                // On failure, the thumbnail disables itself, which deregisters it, so the manager
                // stops requesting this URL.
                loading = false;
                enabled = false;
                Log.Warning(string.Format("UI.Cards.Element.Header.Thumbnail: DownloadFinished: Failed to download {0} with error [{1}], card #{2}: {3}.",
                                          url, error, cardElement.card.ID, cardElement.card.Title));
                
                return;
            }

            // shouldShow may have turned false during the download. In that case only the loading
            // flag is reset and no texture is built.
            if (_shouldShow)
            {
                IOManager.GetTexture(url, GotTexture, MAX_TEXTURE_DIMENSION);
            }
            else
            {
                loading = false;
            }
        }
        
        
        private static void DestroyCardElement(CardElement cardElement)
        {
            if (cardElement != null)
            {
                cardElement.Destroy();
            }
        }


        private void GotTexture(UnityEngine.Texture2D data, string url, string error)
        {
            // Check if we called Destroy on this at the end of the previous frame.
            if (this == null || !enabled)
            {
                return;
            }

            // Reset even on error. The error is only logged, and data is still assigned below if
            // the thumbnail should show.
            loading = false;

            if (!string.IsNullOrEmpty(error))
            {
                Log.Warning(string.Format("UI.Cards.Element.Header.Thumbnail: GotTexture: Failed to load texture {0} with error [{1}], card #{2}.",
                                          url, error, cardElement.card.ID));
            }

            // Checked again because the manager may have hidden this thumbnail while the texture
            // was loading.
            if (_shouldShow)
            {
                texture = data;
            }
        }


        private void ClearCardFromManager()
        {
            int cardId = this.cardElement.card.ID;

            if(CardManager.HasCardColumn(CardColumnType.Discover))
            {
                if (CardManager.discover.Contains(cardId))
                {
                    CardManager.discover.Remove(cardId);
                }
            }

            if(CardManager.HasCardColumn(CardColumnType.Offers))
            {
                if (CardManager.offers.Contains(cardId))
                {
                    CardManager.offers.Remove(cardId);
                }
            }

            if(CardManager.HasCardColumn(CardColumnType.Favorites))
            {
                if (CardManager.favorites.Contains(cardId))
                {
                    CardManager.favorites.Remove(cardId);
                }
            }
        }
    }
}
