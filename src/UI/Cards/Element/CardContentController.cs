/*
 * Drives the expandable body of a card. It loads a content prefab chosen by the card's runtime
 * type, anchors that content's clipping panel to itself, and grows or shrinks its own widget with
 * a height ratio from 0 to 1. The ratio sits in a serialized field that can change without the
 * property setter running. AnimateHeight therefore runs a coroutine that pushes the field through
 * currentHeightRatio every frame while the element's animation plays. SwitchToState forwards real
 * states to the loaded content and unloads it on None.
 */
using UnityEngine;

namespace UI.Cards.Element
{
    [RequireComponent(typeof(UIWidget))]
    public class CardContentController : MonoBehaviour, ICardStateSwitchResponder {
        [Header("Access to a ratio from 0-1 that the Unity3D animation system can access.")]
        [SerializeField]
        private float _currentHeightRatio = 0f;

        /// <summary>
        /// Below this many pixels of open height, the content panel fades instead of showing at
        /// full alpha.
        /// </summary>
        private const float MIN_PIXEL_SIZE_FOR_CLIPPED_PANEL = 4f;
        [Header("Vertically how much the body of the card will expand when opened.")]
        [SerializeField]
        private int openHeight = 335;
        private UIWidget widget;
        private UIPanel contentPanel;
        private UI.Cards.Element.Content.CardContent cardContent = null;
        private System.Collections.IEnumerator checkHeightProcess = null;
        private CardElement cardElement;

        public float currentHeightRatio {
            get {
                return _currentHeightRatio;
            }
            // Each assignment scales the ratio by openHeight, fades the panel near zero, moves the
            // bottom anchor and resizes the collider. The widget and panel only follow the ratio
            // when this setter runs.
            set {
                _currentHeightRatio = value;
                float height = _currentHeightRatio * openHeight;

                if (contentPanel != null) {
                    if (height < MIN_PIXEL_SIZE_FOR_CLIPPED_PANEL) {
                        // For example, a height of 2 gives 2 / 4 = 0.5 into EaseLerp, and a height
                        // of 0 passes 0.
                        contentPanel.alpha = MathUtils.EaseLerp(height != 0 ? height / MIN_PIXEL_SIZE_FOR_CLIPPED_PANEL : 0f, MathUtils.EaseType.In);
                    }
                    else {
                        contentPanel.alpha = 1f;
                    }
                }

				// For example, ratio 0.5 with openHeight 335 gives 167.5, which rounds to 168, so
				// the bottom anchor's absolute offset becomes -168.
				widget.bottomAnchor.absolute = -Mathf.RoundToInt(height);
                widget.ResizeCollider();
            }
        }

        /// <summary>
        /// Initialize this card's content with the specified CardElement.
        /// </summary>
        /// <returns>Void return</returns>
        /// <param name="cardElement">Card element to initialize this content with.</param>
        public void Initialize(CardElement cardElement) {
            // If setup is valid, the body starts fully collapsed. Awake must already have cached
            // the widget, or SetupIsValid fails.
            this.cardElement = cardElement;
            
            // Safety null check.
            if (!SetupIsValid()) { return; }

            currentHeightRatio = 0f;
        }

        public bool Load() {
            // Safety null check.
            if (!SetupIsValid()) { return false; }

            // The path comes from the card's class name; for example, a card of type ARCard loads
            // "_Cards/_ContentTypes/ContentARCard".
            string resPath = string.Format("_Cards/_ContentTypes/Content{0}", cardElement.card.GetType().Name);
            GameObject prefab = Resources.Load<GameObject>(resPath);
            if (prefab == null) {
                Utilities.Log.Error(string.Format("CardContentController: Load: Could not find the prefab for the content at {0}.", resPath));
                return false;
            }

            GameObject content = (GameObject)Instantiate(prefab);
            content.transform.parent = transform;
            content.transform.MakeLocalIdentity();

            contentPanel = content.GetComponent<UIPanel>();
            if (contentPanel == null) {
                Utilities.Log.Error(string.Format("CardContentController: Load: Could not find the UIPanel on the contentPanel at {0}.", resPath));
                return false;
            }

            // This makes the clipping panel for the content panel be the CardContentController.
            contentPanel.topAnchor.target = contentPanel.bottomAnchor.target = contentPanel.rightAnchor.target = contentPanel.leftAnchor.target = transform;

            // The new content starts collapsed, with its panel alpha set through the setter.
            currentHeightRatio = 0f;

            // Every drag-scroll component in the content is pointed at the nearest parent
            // UIScrollView, so dragging the content scrolls that view.
            UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(transform);
            foreach (UIDragScrollView dragScrollView in gameObject.GetComponentsInChildren<UIDragScrollView>(true)) {
                dragScrollView.scrollView = scrollView;
                dragScrollView.enabled = true;
            }


            content.SetActive(true);
            contentPanel.Invalidate(true);
            cardContent = content.GetComponent<UI.Cards.Element.Content.CardContent>();
            return cardContent.Load(cardElement, openHeight, 160);  // (open - close)px
        }


        #region MonoBehaviour Methods

        private void Awake() {
            widget = GetComponent<UIWidget>();
        }

        /// <summary>
        /// Stops a height coroutine still running so it does not outlive the component.
        /// </summary>
        void OnDestroy() {
            if (checkHeightProcess != null) {
                StopCoroutine(checkHeightProcess);
            }
            checkHeightProcess = null;
        }

        #endregion

        /// <summary>
        /// Restarts the height coroutine, so at most one runs at a time.
        /// </summary>
        public void AnimateHeight() {
            // Cancel the routine if it is still running
            if (checkHeightProcess != null) {
                StopCoroutine(checkHeightProcess);
            }

            checkHeightProcess = CheckHeight();
            StartCoroutine(checkHeightProcess);
        }

        #region ICardStateSwitchResponder implementation

        /// <summary>
        /// None means the card is closing, so the content is destroyed rather than switched.
        /// </summary>
        public void SwitchToState(CardState cardState) {
            if (cardState != CardState.None) {
                if (cardContent != null) {
                    cardContent.SetState(cardState);
                }
                else {
                    Utilities.Log.Error("CardContentController: SetState: Did not have access to the internal contents set state method.");
                }
            }
            else {
                Unload();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Setups the is valid.
        /// </summary>
        /// <returns><c>true</c>, if is valid was setuped, <c>false</c> otherwise.</returns>
        private bool SetupIsValid() {
            if (cardElement == null) {
                Utilities.Log.Error("CardContentController: SetupIsValid: Supplied CardElement is null.");
                return false;
            }
            if (cardElement.card == null) {
                Utilities.Log.Error("CardContentController: SetupIsValid: Supplied CardElement's card is null.");
                return false;
            }
            if (widget == null) {
                Utilities.Log.Error("CardContentController: SetupIsValid: The UIWidget is null.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unload this instance.
        /// </summary>
        private void Unload() {
            // The panel is dropped and the ratio reset before the content object is destroyed. The
            // name is cleared first because Destroy only takes effect later in the frame.
            // Resources.UnloadUnusedAssets then frees assets that nothing references any longer.
            contentPanel = null;
            currentHeightRatio = 0;
            if (cardContent) {
                cardContent.gameObject.name = string.Empty;
                Destroy(cardContent.gameObject);
                cardContent = null;
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Checks the height.
        /// </summary>
        /// <returns>The yield return</returns>
        private System.Collections.IEnumerator CheckHeight() {
            // Always do the first frame.
            yield return new WaitForEndOfFrame();

            // Reassigning the field through the property runs the setter, so the anchor, collider
            // and alpha follow the animated value each frame. After the animation stops, one more
            // pass applies the final value.
            while (cardElement.animation.isPlaying) {
                currentHeightRatio = _currentHeightRatio;
                yield return new WaitForEndOfFrame();
            }

            currentHeightRatio = _currentHeightRatio;

            // Set the reference to null before we end our routine in case
            // we need to check if we are running or not.
            checkHeightProcess = null;
        }
        #endregion  // Private methods
    }
}
