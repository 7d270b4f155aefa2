/*
 * Drives a card's header. Initialize checks its serialized references and the card, then sets up
 * the flip button, the title label and the child Thumbnail. When the card changes state, a
 * coroutine moves OpenDelta toward 1 (any state but None) or 0. This slides the title widget's
 * anchors and crops the thumbnail and flip icon in opposite directions. Clicks open the card only
 * when no UI transition, flip or content load is running and the list allows it. Thumbnail reads
 * OpenDelta to crop a newly loaded texture to the header's current state.
 */
using System.Collections;
using UnityEngine;
using UI.Cards.Element;
using UI.Cards.Element.Header;

namespace UI.Cards.Element.Header
{
    public class CardHeader : MonoBehaviour, ICardStateSwitchResponder
    {
        private static readonly float WIDTH_OF_THUMBNAIL = 96f;
        private static readonly float WIDTH_OF_FLIP_BUTTON_RECT = 96f;
        /// <summary>
        /// Not a point: x is the title's left anchor offset when closed (96, clearing the
        /// thumbnail) and y the offset when open (0). SlideOpen lerps from x to y.
        /// </summary>
        private static readonly Vector2 TITLE_OFFSET_WHEN_CLOSED_OPENED_LEFT = new Vector2(WIDTH_OF_THUMBNAIL, 0f);
        /// <summary>
        /// Right anchor offset goes from 0 when closed to -96 when open, leaving room for the flip
        /// button.
        /// </summary>
        private static readonly Vector2 TITLE_OFFSET_WHEN_CLOSED_OPENED_RIGHT = new Vector2(0f, -WIDTH_OF_FLIP_BUTTON_RECT);

        private const float OPEN_TIME = 0.2f;
        /// <summary>
        /// OpenDelta changes by 5 per second, so a full slide between 0 and 1 takes about 0.2 s.
        /// </summary>
        private const float OPEN_SPEED = 5f;


        [SerializeField]
        [Header("Button used to cause that card to flip.")]
        private CardFlipButton flipButton;
        
        [Header("Will display the card's title.")]
        [SerializeField]
        private UILabel label;

        [Header("Will be used to animate transition between toggle states.")]
        [SerializeField]
        private UIWidget titleWidget;
        
        [SerializeField]
        private HorizontalCulledTexture culledThumbnail;
        
        [SerializeField]
        private HorizontalCulledTexture culledFlipIcon;
        
        private CardElement cardElement;

        /// <summary>
        /// Handle to the running slide coroutine, kept so a new slide can stop the previous one.
        /// </summary>
        private IEnumerator slideOpenProcess;


        /// <summary>
        /// 0 means closed and 1 fully open. Only SlideOpen changes it, in steps.
        /// </summary>
        public float OpenDelta { get; private set; }
        

        public void Initialize(CardElement cardElement)
        {
            // Stored before SetupIsValid because that method checks this field and its card.
            this.cardElement = cardElement;

            Thumbnail thumbnail;
            // On any failure an error is logged and nothing else is initialized; the label and
            // thumbnail stay as they were.
            if (!SetupIsValid(out thumbnail))
            {
                return;
            }

            flipButton.Initialize(cardElement);
            label.text = cardElement.card.Title;

            thumbnail.Initialize(cardElement);
        }


        public void SwitchToState(CardState cardState)
        {
            // Every state other than None counts as open.
            StartSlideOpenProcess(cardState != CardState.None);
        }


        /// <summary>
        /// Each guard returns without feedback. Clicks are ignored during a screen transition,
        /// mid-flip, when the list refuses, or while content is loading.
        /// </summary>
        private void OnClick()
        {
            if (UIManager.Transitioning)
            {
                return;
            }

            if (cardElement.FlipAnimation.IsTransitioning)
            {
                return;
            }

            if (!cardElement.List.HeaderCanOpenCard())
            {
                return;
            }
            
            if(cardElement.LoadingContent)
            {
                return;
            }

            cardElement.SetupViewsToShowCard();
        }


        private bool SetupIsValid(out Thumbnail thumbnail)
        {
            // Passing true also finds a Thumbnail on inactive children.
            thumbnail = this.GetComponentInChildren<Thumbnail>(true);
            if (thumbnail == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Could not locate the Thumbnail.");
                return false;
            }

            if (flipButton == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Could not locate the CardFlipButton.");
                return false;
            }

            if (label == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Could not locate the UILabel.");
                return false;
            }

            if (titleWidget == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Could not locate the Title Widget.");
                return false;
            }

            if (culledThumbnail == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Could not locate the Culled Thumbnail.");
                return false;
            }

            if (culledFlipIcon == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Could not locate the Culled Flip Icon.");
                return false;
            }

            if (cardElement == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Supplied CardElement is null.");
                return false;
            }

            if (cardElement.card == null)
            {
                Utilities.Log.Error("CardHeader: SetupIsValid: Supplied CardElement's card is null.");
                return false;
            }

            return true;
        }


        private void StopSlideOpenProcess()
        {
            if (slideOpenProcess != null)
            {
                StopCoroutine(slideOpenProcess);
                slideOpenProcess = null;
            }
        }


        private void StartSlideOpenProcess(bool toggleOn)
        {
            // Only one slide runs at a time. Reversing mid-slide starts from the current
            // OpenDelta, not from 0 or 1.
            StopSlideOpenProcess();
            slideOpenProcess = SlideOpen(toggleOn);
            StartCoroutine(slideOpenProcess);
        }


        private IEnumerator SlideOpen(bool toggleOn)
        {
            float endOpenDelta = toggleOn ? 1f : 0f;

            // Exact float comparison ends the loop because Min and Max clamp OpenDelta to exactly
            // 1 or 0. If it already equals the target, nothing is updated.
            while (OpenDelta != endOpenDelta)
            {
                // At 60 fps, deltaTime is about 0.0167, so each frame adds about 0.083 and the
                // slide takes about 12 frames.
                float delta = Time.deltaTime * OPEN_SPEED;
                if (toggleOn)
                {
                    OpenDelta = Mathf.Min(OpenDelta + delta, endOpenDelta);
                }
                else
                {
                    OpenDelta = Mathf.Max(OpenDelta - delta, endOpenDelta);
                }

                // At OpenDelta 0.5 the left anchor becomes (int)Lerp(96, 0, 0.5) = 48 and the
                // right becomes -48. The cast truncates toward zero.
                titleWidget.leftAnchor.absolute = (int)Mathf.Lerp(TITLE_OFFSET_WHEN_CLOSED_OPENED_LEFT.x,
                                                                  TITLE_OFFSET_WHEN_CLOSED_OPENED_LEFT.y,
                                                                  OpenDelta);
                titleWidget.rightAnchor.absolute = (int)Mathf.Lerp(TITLE_OFFSET_WHEN_CLOSED_OPENED_RIGHT.x,
                                                                   TITLE_OFFSET_WHEN_CLOSED_OPENED_RIGHT.y,
                                                                   OpenDelta);

                // The thumbnail shrinks as the header opens while the flip icon grows, so at any
                // moment their visible fractions add to 1.
                culledThumbnail.SetBias(1f - OpenDelta);
                culledFlipIcon.SetBias(OpenDelta);

                yield return new WaitForEndOfFrame();
            }

            // Cleared so StopSlideOpenProcess does not try to stop a finished coroutine.
            slideOpenProcess = null;
        }
    }
}
