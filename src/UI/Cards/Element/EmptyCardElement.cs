/*
 * Shows a placeholder message in a card list while no cards are shown, fading it in or out.
 * Initialize sets the localized text from the list's column settings and stores the list used for
 * layout updates. Each show or hide request replaces any running coroutine. That coroutine first
 * waits for UI transitions and a short delay before activating hidden elements, then fades and
 * scales them, updating the list's scroll view and table every frame.
 */
using UI.Cards.Lists;
using UnityEngine;
using System.Collections;
using TellaLix;

namespace UI.Cards.Element
{
    public class EmptyCardElement : MonoBehaviour, IWithRank
    {
        /// <summary>
        /// A fixed rank, distinct from the -1 that CardElement reports for cards without a rank.
        /// </summary>
        public const int EMPTY_CARD_ID = -2;

        /// <summary>
        /// currentDelay grows by OPEN_DELAY_SPEED, 2 per second, and is capped at 0.5, so the wait
        /// after UI transitions lasts 0.25 seconds of frame time.
        /// </summary>
        private const float OPEN_DELAY_LENGTH = 0.5f;
        private const float OPEN_DELAY_SPEED = 1 / OPEN_DELAY_LENGTH;
        /// <summary>
        /// The fade runs at 4 alpha per second, so a full fade between 0 and 1 takes 0.25 seconds.
        /// </summary>
        private const float ANIMATION_LENGTH = 0.25f;
        private const float ANIMATION_SPEED = 1 / ANIMATION_LENGTH;

        #region Interface
        [SerializeField]
        private UILocalize uiLocalize;
        public int rank
        {
            get
            {
                return EMPTY_CARD_ID;
            }
        }
        [SerializeField]
        private GameObject elementsGameObject;
        [SerializeField]
        private UIWidget elementsWidget;
        #endregion
        #region Implementation
        private CardList cardList;
        private IEnumerator animateProcess;
        /// <summary>
        /// Kept across restarts, so an interrupted show resumes its delay; it is reset to 0 only
        /// when a fade leaves the elements inactive.
        /// </summary>
        private float currentDelay;
        public void Initialize(CardList cardList )
        {
            uiLocalize.key = CardManager.GetCardColumn( cardList.listType ).emptyColumnLocalizationKey;
            uiLocalize.value = Localization.Get( uiLocalize.key );
            this.cardList = cardList;
            
        }
        public void ShownCardCountChanged( int count )
        {
            // The placeholder shows only when zero cards are shown; any other count hides it.
            bool show = count == 0;
            StartAnimateProcess( show );
        }
        private void OnEnable()
        {
            // Enabling always requests a show, even when cards are present; a later count change
            // can reverse it.
            StartAnimateProcess(true);
        }
        private void OnDisable()
        {
            StopAnimateProcess();
        }
        private void StopAnimateProcess()
        {
            if (animateProcess != null)
            {
                StopCoroutine( animateProcess );
                animateProcess = null;
            }
        }
        private void StartAnimateProcess( bool show )
        {
            StopAnimateProcess();
            // Coroutines cannot start on an inactive object, so nothing runs until it is active,
            // and OnEnable then starts a show.
            if(gameObject.activeInHierarchy)
            {
                animateProcess = Animate( show );
                StartCoroutine( animateProcess );
            }
        }
        private IEnumerable WaitForUIAndDelayThenActivate( bool show )
        {
            if(show)
            {
                // Waiting happens only while the elements are hidden; if they are already active,
                // the fade starts at once.
                if(!elementsGameObject.activeSelf)
                {
                    while(UIManager.Transitioning)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    while (currentDelay != OPEN_DELAY_LENGTH)
                    {
                        currentDelay = Mathf.Min( currentDelay + Time.deltaTime * OPEN_DELAY_SPEED, OPEN_DELAY_LENGTH );
                        yield return new WaitForEndOfFrame();
                    }
                }
                if(!elementsGameObject.activeSelf)
                {
                    elementsGameObject.SetActive( true );
                }
            }
        }
        private IEnumerable AnimateFade( bool show )
        {
            // With show false and the elements already hidden, there is nothing to fade, and the
            // delay is reset below.
            if(elementsGameObject.activeSelf)
            {
                float endAlpha = show ? 1 : 0;
                Transform elementTransform = elementsGameObject.transform;
                while (elementsWidget.alpha != endAlpha)
                {
                    if(show)
                    {
                        elementsWidget.alpha = Mathf.Min( elementsWidget.alpha + Time.deltaTime * ANIMATION_SPEED, 1 );
                    }
                    else
                    {
                        elementsWidget.alpha = Mathf.Max( elementsWidget.alpha - Time.deltaTime * ANIMATION_SPEED, 0 );
                    }
                    Vector3 currentLocalScale = elementTransform.localScale;
                    // Scale x and y follow alpha, so the placeholder shrinks to nothing as it
                    // fades out; the scroll view and table are refreshed each frame to follow its
                    // size.
                    currentLocalScale = new Vector3( elementsWidget.alpha, elementsWidget.alpha, currentLocalScale.z );
                    elementTransform.localScale = currentLocalScale;
                    cardList.CardScrollView.ResetPosition();
                    cardList.UpdateTable();
                    yield return new WaitForEndOfFrame();
                }
                // A fade-out ends with alpha at 0, so the next fade-in starts from 0.
                if(!show)
                {
                    elementsGameObject.SetActive(false);
                }
            }
            if(!elementsGameObject.activeSelf)
            {
                currentDelay = 0;
            }
        }
        private IEnumerator Animate( bool show )
        {
            IEnumerator waitProcedure = WaitForUIAndDelayThenActivate( show ).GetEnumerator();
            while (waitProcedure.MoveNext())
            {
                yield return waitProcedure.Current;
            }
            IEnumerator fadeProcedure = AnimateFade( show ).GetEnumerator();
            while (fadeProcedure.MoveNext())
            {
                yield return fadeProcedure.Current;
            }
            animateProcess = null;
        }
        #endregion
    }
}
