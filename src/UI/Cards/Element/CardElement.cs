/*
 * Drives one card in a card list through its lifecycle: it binds itself to a list entry, loads
 * content, opens, flips, closes and may destroy itself. Register finds the parent CardList from
 * the parent transform, takes the card and starting state the list hands back, and initializes the
 * header, content controller and sub-buttons against this element. Open asks the content
 * controller to load, and LoadFinished then starts the open animation unless a close began in the
 * meantime. The CardFlipAnimation component plays each open, flip and close step and calls
 * ShowBack, ShowFront and FinishCardClosed back on this element. FinishCardClosed runs any
 * one-shot close action and then an optional destroy.
 */
using TellaLix;
using System;
using System.Collections;
using UI.Cards.Element.Buttons;
using UI.Cards.Element.Header;
using UI.Cards.Lists;
using UnityEngine;

namespace UI.Cards.Element
{
    [RequireComponent(typeof(Animation), typeof(CardFlipAnimation))]
    public class CardElement : MonoBehaviour, IWithRank
    {
        /// <summary>
        /// Returned by rank when there is no card or the card has no rank; it differs from the
        /// empty placeholder's fixed rank of -2.
        /// </summary>
        public const int INVALID_CARD_ELEMENT_ID = -1;

        #region Interface
        public int rank
        {
            get
            {
                return card != null && card.Rank.HasValue ? card.Rank.Value : INVALID_CARD_ELEMENT_ID;
            }
        }
        public CardBase card
        {
            get;
            private set;
        }
        /// <summary>
        /// Set by LoadContent and cleared only in LoadFinished.
        /// </summary>
        public bool LoadingContent
        {
            get;
            private set;
        }
        /// <summary>
        /// Set by Close and Destroy and cleared by Open; LoadFinished checks it so that a load
        /// finishing after a close does not reopen the card.
        /// </summary>
        public bool Closing
        {
            get;
            private set;
        }
        /// <summary>
        /// Decides what the card should do once it is closed.
        /// </summary>
        [NonSerialized]
        public Action alternateCloseAction;
        #endregion

        #region References
        /// <summary>
        /// Resolved in SetupIsValid by searching upward from the parent transform; it stays null if
        /// setup fails before that search, which OnDestroy and FinishCardClosed check for.
        /// </summary>
        public UI.Cards.Lists.CardList List
        {
            get;
            private set;
        }
        [SerializeField]
        private CardFlipAnimation flipAnimation;
        public CardFlipAnimation FlipAnimation
        {
            get { return flipAnimation; }
        }
        [SerializeField]
        private CardHeader header;
        public CardHeader Header
        {
            get { return header; }
        }
        /// <summary>
        /// The widget representing the head of the card view.
        /// </summary>
        [SerializeField]
        private UIWidget headerWidget;

        [SerializeField]
        private CardContentController contentController;
        public CardContentController ContentController
        {
            get { return contentController; }
        }
        [SerializeField]
        private CardSubButtons subButtons;
        public CardSubButtons SubButtons
        {
            get { return subButtons; }
        }
        #endregion

        #region Internal Members
        /// <summary>
        /// Tests only vertical overlap between the header widget and the view of the camera that
        /// renders this layer, using NGUI corner order (index 0 bottom-left, 1 top-left): visible
        /// when the header's bottom is below the view's top and its top is above the view's bottom.
        /// Horizontal position is not checked, and the result is false when no camera renders the
        /// layer.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                Camera camera = NGUITools.FindCameraForLayer(gameObject.layer);
                if (camera != null)
                {
                    Vector3[] screenCorners = NGUITools.GetWorldCorners(camera);
                    Vector3[] widgetCorners = headerWidget.worldCorners;
                    return (widgetCorners[0].y < screenCorners[1].y && widgetCorners[1].y > screenCorners[0].y);
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// Captured in Register; the card's list index is parsed from this transform's name.
        /// </summary>
        private Transform parentTransform;
        /// <summary>
        /// Once Close(true) or Destroy sets it, it stays set, so a later Close(false) cannot cancel
        /// a pending destroy.
        /// </summary>
        private bool destroy;
        /// <summary>
        /// Handle of the running UpdateTable coroutine, kept so StartUpdatingTable can restart it
        /// and OnDisable can stop it.
        /// </summary>
        private IEnumerator updateTableProcess;
        #endregion

        #region Public Methods
        public void ShowFront()
        {
            SwitchToState(CardState.Front);
        }
        public void ShowBack()
        {
            SwitchToState(CardState.Back);
        }
        /// <summary>
        /// Reverses the flip animation based on the current animation direction.
        /// </summary>
        public void ReverseOrBeginFlipAnimation()
        {
            // Toggles on the last requested target rather than on the state actually reached, so
            // calling this mid-flip sends the animation back the other way; when the last target
            // is None nothing is started.
            if (FlipAnimation.LastStateTransition == CardState.Back)
            {// Close or Flip To Front
                FlipAnimation.State = CardState.Front;
            }
            else if (FlipAnimation.LastStateTransition == CardState.Front)
            { // Open/Close or Flip To Back
                FlipAnimation.State = CardState.Back;
            }
            else if (FlipAnimation.LastStateTransition != CardState.None)
            {
                Utilities.Log.Warning("CardElement: AnimateFlip: Should not have attempted to play the flip animation when it has never even been told to transition open yet.");
            }
        }
        public void SetupViewsToShowCard()
        {
            List.ShowCard(card);
        }
        /// <summary>
        /// An error is only logged; the card still opens unless Closing was set after Open.
        /// </summary>
        public void LoadFinished(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Utilities.Log.Error(string.Format("CardElement: LoadFinished: Received error \"{0}\".", error));
            }
            if(Closing == false)
            {
                AnimateOpen();
            }
            LoadingContent = false;
        }
        /// <summary>
        /// Triggers the flipping animation for the content controller.
        /// Loads new content into it, if it exists.
        /// </summary>
        public bool Open()
        {
            Closing = false;
            return LoadContent();
        }
        public void Destroy()
        {
            destroy = true;
            Closing = true;
            gameObject.name = string.Empty;
            // This call resolves to UnityEngine.Object.Destroy because this method takes no
            // arguments; the object goes away at the end of the frame, and OnDestroy then notifies
            // the list.
            Destroy(gameObject);
        }
        /// <summary>
        /// Triggers the flipping animation to be in reverse..
        /// Destroys the card element when finished.
        /// </summary>
        public void Close(bool destroy)
        {
            if (!this.destroy)
            {
                this.destroy = destroy;
            }
            Closing = true;
            // Targeting None makes the flip animation step back one state at a time, for example
            // from Back it flips to Front and then closes; the close step calls FinishCardClosed,
            // which performs any pending destroy.
            FlipAnimation.State = CardState.None;
        }
        public void FinishCardClosed()
        {
            SwitchToState(CardState.None);
            if (alternateCloseAction != null)
            {
                // The action is cleared before it runs, so it fires only once, and an action that
                // assigns a new alternateCloseAction keeps that new one for the next close.
                Action transitionAction = alternateCloseAction;
                alternateCloseAction = null;
                transitionAction();
            }
            else if (List != null)
            {
                // Without an alternate action, closing returns the list to showing all cards.
                List.SwitchToShowAllCards();
            }
            if (destroy)
            {
                Destroy();
            }
        }
        #endregion
        #region Implementation
        /// <summary>
        /// Stops the table refresh and clears its handle so that a later StartUpdatingTable starts
        /// fresh.
        /// </summary>
        private void OnDisable()
        {
            if (updateTableProcess != null)
            {
                StopCoroutine(updateTableProcess);
                updateTableProcess = null;
            }
        }
        /// <summary>
        /// Reports the card only if one was assigned; the reposition request runs whenever a list
        /// was found, so the table closes the gap.
        /// </summary>
        private void OnDestroy()
        {
            if (List != null)
            {
                if (card != null)
                {
                    List.CardHasBeenDestroyed(card);
                }
                List.CardTable.repositionNow = true;
            }
        }
        private void ForwardMessageToChildren(string methodName)
        {
            gameObject.BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
        private bool LoadContent()
        {
            // Uses Unity's object truth test, so a destroyed controller also counts as missing.
            if (contentController)
            {
                LoadingContent = true;
                return ContentController.Load();
            }
            else
            {
                Utilities.Log.Error("CardElement: LoadContent: Did not have contentController set.");
                return false;
            }
        }
        /// <summary>
        /// Refreshes the list's table at the end of every frame while the legacy Animation
        /// component on this object plays, then once more after it stops so the final pose is laid
        /// out, and clears its own handle when done.
        /// </summary>
        private IEnumerator UpdateTable()
        {
            while(animation.isPlaying)
            {
                yield return new WaitForEndOfFrame();
                List.UpdateTable();
            }
            yield return new WaitForEndOfFrame();
            List.UpdateTable();
            updateTableProcess = null;
        }
        /// <summary>
        /// Handles communication with the header and content controller to change which views are viewable.
        /// </summary>
        private void SwitchToState(CardState cardState)
        {
            // All three child views receive the same state, in header, content, sub-button order.
            Header.SwitchToState( cardState );
            ContentController.SwitchToState( cardState );
            SubButtons.SwitchToState( cardState );
        }
        /// <summary>
        /// Triggers the animation to move into the open scrollview then on completion expands to show content.
        /// </summary>
        private void AnimateOpen()
        {
            // The views switch to Front before the flip animation starts, so the front is already
            // showing while the card grows open from None.
            SwitchToState(CardState.Front);
            FlipAnimation.State = CardState.Front;
        }
        /// <summary>
        /// Checks the references in order and stops at the first missing one, logging which one it
        /// was; List is assigned only when every earlier check passes.
        /// </summary>
        private bool SetupIsValid()
        {
            if (Header == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Could not locate the CardHeader on {0}.", name));
                return false;
            }
            if(ContentController == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Could not locate the CardContentController on {0}.", name));
                return false;
            }
            if(SubButtons == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Could not locate the CardSubButtons on {0}.", name));
                return false;
            }
            if(FlipAnimation == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Could not locate the CardFlipAnimation on {0}.", name));
                return false;
            }
            if(parentTransform == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Invalid parentTransform on {0}.", name));
                return false;
            }
            if(headerWidget == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Could not locate the headerWidget for {0}.", name));
                return false;
            }
            List = NGUITools.FindInParents<UI.Cards.Lists.CardList>(parentTransform);
            if(List == null)
            {
                Utilities.Log.Error(string.Format("CardElement: SetupIsValid: Invalid cardList on {0}.", name));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Communicates with its parent and others to initially set which column it is a part of and sets which data it will get from.
        /// </summary>
        private void Register()
        {
            // The parent must be captured before SetupIsValid, which both checks it and searches
            // upward from it for the list.
            parentTransform = transform.parent;
            if (!SetupIsValid())
            {
                Destroy();
                return;
            }
            CardBase newCard;
            CardState currentState;
            // The list index is the parent's name with the list's prefix removed: for a prefix of
            // length 4 and a parent named with that prefix followed by 12, Remove(0, 4) leaves
            // "12", giving index 12. A remainder that is not an integer makes int.Parse throw.
            List.Register(int.Parse(parentTransform.name.Remove(0, List.cardInListPrefix.Length)), out currentState, out newCard);
            card = newCard;
            // The list may hand back no card; the element then removes itself instead of showing
            // an empty card.
            if (card == null)
            {
                Destroy();
                return;
            }
            // The flip animation moves this scroll view's parent and repositions this table while
            // opening and closing, so both must be set before any Open.
            FlipAnimation.uiTable = List.CardTable;
            FlipAnimation.scrollViewOffset = List.CardScrollView.transform.parent;
            Header.Initialize(this);
            ContentController.Initialize(this);
            SubButtons.Initialize(this);
            // Passing true includes inactive children, so drag scroll views on hidden parts are
            // also bound to the list's scroll view.
            UIDragScrollView[] scrollViews = gameObject.GetComponentsInChildren<UIDragScrollView>(true);
            foreach (UIDragScrollView scrollView in scrollViews)
            {
                scrollView.scrollView = List.CardScrollView;
                scrollView.enabled = true;
            }
            // Every card starts in None; a card the list reports as Front is reopened, which
            // reloads its content and animates it open once LoadFinished runs.
            this.SwitchToState(CardState.None);
            if (currentState == CardState.Front)
            {
                this.Open();
            }
            // The table is flagged and repositioned at once so the new element is laid out before
            // its visibility is measured.
            List.CardTable.repositionNow = true;
            List.CardTable.Reposition();
            List.SpawningElementUpdatedVisibility(IsVisible);
        }
        /// <summary>
        /// Stops any running refresh before starting a new one, so only one coroutine updates the
        /// table.
        /// </summary>
        private void StartUpdatingTable()
        {
            if (updateTableProcess != null)
            {
                StopCoroutine(updateTableProcess);
            }
            updateTableProcess = UpdateTable();
            StartCoroutine(updateTableProcess);
        }
        #endregion

    }
}
