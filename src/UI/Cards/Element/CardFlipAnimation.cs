/*
 * Animates a card between three states, None, Front and Back, moving one step at a time toward a
 * requested target. Setting State records the target and starts a single coroutine that opens,
 * flips or closes until the reached state matches it, raising an event before each step and
 * another at the end. Opening and closing change the content controller's height ratio while
 * moving the card and the scroll view's offset parent and repositioning the table. Flips push the
 * card away on z while rotating it and swap the visible face at the midpoint through the owning
 * CardElement, which is also told when a close finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using TellaLix;

namespace UI.Cards.Element
{
    [RequireComponent(typeof(CardElement))]
    public class CardFlipAnimation : MonoBehaviour
    {
        /// <summary>
        /// Open and close move the ratio between 0 and 1 in OPEN_TIME: OPEN_SPEED is about 6.67 per
        /// second, so at 60 frames per second each frame adds about 0.11, which is roughly 19 units
        /// of y out of 175, and a full step takes about 9 frames.
        /// </summary>
        private const float OPEN_HEIGHT = 175;
        private const float OPEN_TIME = 0.15f;
        private const float OPEN_SPEED = 1 / OPEN_TIME;

        private const float HALF_FLIP_TIME = 0.15f;
        /// <summary>
        /// HALF_FLIP_SPEED has the same value; each half of a flip scales its delta by 400 for z
        /// and by 90 for degrees, so at 60 frames per second a frame moves about 44 units and 10
        /// degrees.
        /// </summary>
        private const float HALF_FLIP_SPEED = 1 / HALF_FLIP_TIME; //Movement: 400, Rotation: 90, Times are same for each.

        private const float FLIP_Z_OFFSET = 400;
        
        /// <summary>
        /// Assigned by CardElement.Register and used by UpdateTable, so it must be set before any
        /// open or close step runs.
        /// </summary>
        [NonSerialized]
        public UITable uiTable;
        [NonSerialized]
        public Transform scrollViewOffset;

        private CardElement cardElement;
        private CardContentController contentController;

        /// <summary>
        /// Non-null while the state loop runs; the State setter checks it so that a second loop is
        /// not started.
        /// </summary>
        private IEnumerator animateContentProcess;

        /// <summary>
        /// The state actually reached; LastStateTransition holds the requested target.
        /// </summary>
        private CardState state;

        #region Events
        /// <summary>
        /// Removing before adding keeps a handler from being subscribed twice, so repeated
        /// subscriptions still fire it once per event. Listeners receive the state being left and
        /// the current target.
        /// </summary>
        public event Action<CardState, CardState> AnimatingToStateEvent
        {
            add
            {
                animatingToStateEvent -= value;
                animatingToStateEvent += value;
            }
            remove
            {
                animatingToStateEvent -= value;
            }
        }
        private event Action<CardState, CardState> animatingToStateEvent;
        /// <summary>
        /// Raised with the reached state once the loop has caught up with the target.
        /// </summary>
        public event Action<CardState> FinishedAnimatingToStateEvent
        {
            add
            {
                finishedAnimatingToStateEvent -= value;
                finishedAnimatingToStateEvent += value;
            }
            remove
            {
                finishedAnimatingToStateEvent -= value;
            }
        }
        private event Action<CardState> finishedAnimatingToStateEvent;
        #endregion

        /// <summary>
        /// True from the moment a new target is set until the loop reaches it.
        /// </summary>
        public bool IsTransitioning
        {
            get
            {
                return state != LastStateTransition;
            }
        }
        public CardState LastStateTransition
        {
            get;
            private set;
        }
        public CardState State
        {
            get
            {
                return state;
            }
            set
            {
                // The same target again is ignored, so a running animation is not restarted; a new
                // target is picked up by the running loop after its current step.
                if (value != LastStateTransition)
                {
                    LastStateTransition = value;
                    if (animateContentProcess == null)
                    {
                        StartAnimatingContent();
                    }
                }
            }
        }

        #region Implementation
        /// <summary>
        /// The search includes inactive children, so a content controller on a hidden child is
        /// still found.
        /// </summary>
        private void Awake()
        {
            cardElement = gameObject.GetComponent<CardElement>();
            contentController = gameObject.GetComponentInChildren<CardContentController>(true);
        }
        private void OnDestroy()
        {
            StopAnimatingContent();
        }
        /// <summary>
        /// Any previous loop is stopped first, so a single coroutine drives the transform.
        /// </summary>
        private void StartAnimatingContent()
        {
            StopAnimatingContent();
            animateContentProcess = AnimatingContent();
            StartCoroutine(animateContentProcess);
        }
        private void StopAnimatingContent()
        {
            if (animateContentProcess != null)
            {
                StopCoroutine(animateContentProcess);
                animateContentProcess = null;
            }
        }
        private IEnumerator AnimatingContent()
        {
            // Moves one state per pass, relying on the enum order None < Front < Back for the
            // comparisons and for the increment and decrement. The target is re-read on each pass,
            // so a change made mid-step takes effect after that step. For example, from None with
            // target Back, the first pass opens to Front and the second flips to Back.
            while (state != LastStateTransition)
            {
                if(animatingToStateEvent != null)
                {
                    // The target passed here may be more than one step away from the current
                    // state.
                    animatingToStateEvent(state, LastStateTransition);
                }
                switch(state)
                {
                    case CardState.None:
                        if(LastStateTransition > state)
                        {// Animate to Front
                            // The nested IEnumerable animations are stepped by hand and their
                            // yields are forwarded, so they run inside this single coroutine and
                            // stop with it.
                            IEnumerator animationProcess = AnimateOpen().GetEnumerator();
                            while (animationProcess.MoveNext())
                            {
                                yield return animationProcess.Current;
                            }
                            state++;
                        }
                        else
                        { 
                            Utilities.Log.Error("CardFlipAnimation: AnimatingContent: Animation cannot set state to a value lower than CardState.None.");
                        }
                        break;
                    case CardState.Front:
                        if(LastStateTransition > state)
                        {// Animate to Back
                            IEnumerator animationProcess = AnimateFlipFrontToBack().GetEnumerator();
                            while (animationProcess.MoveNext())
                            {
                                yield return animationProcess.Current;
                            }
                            state++;
                        }
                        else
                        {// Animate to None
                            IEnumerator animationProcess = AnimateClose().GetEnumerator();
                            while (animationProcess.MoveNext())
                            {
                                yield return animationProcess.Current;
                            }
                            state--;
                            // Called after state has dropped to None so the element sees the card
                            // as closed; the call may destroy this game object.
                            cardElement.FinishCardClosed();
                        }
                        break;
                    case CardState.Back:
                        if(LastStateTransition > state)
                        {
                            Utilities.Log.Error("CardFlipAnimation: AnimatingContent: Animation cannot set state to a value higher than CardState.Back.");
                        }
                        else
                        {// Animate to Front
                            IEnumerator animationProcess = AnimateFlipBackToFront().GetEnumerator();
                            while (animationProcess.MoveNext())
                            {
                                yield return animationProcess.Current;
                            }
                            state--;
                        }
                        break;
                }
            }
            if(finishedAnimatingToStateEvent != null)
            {
                finishedAnimatingToStateEvent(state);
            }
            animateContentProcess = null;
        }
        /// <summary>
        /// Keeps the scroll view's offset parent at the card's current y so the list shifts with
        /// the opening card, then lays the table out again.
        /// </summary>
        private void UpdateTable(float offset)
        {
            Vector3 localPos = scrollViewOffset.localPosition;
            localPos.y = offset;
            scrollViewOffset.localPosition = localPos;
            uiTable.Reposition();
        }
        private IEnumerable AnimateOpen()
        {
            // Min clamps the ratio to exactly 1, so the exact equality test does end the loop; a
            // frame that would overshoot lands on 1.
            while (contentController.currentHeightRatio != 1f)
            {
                contentController.currentHeightRatio = Mathf.Min(contentController.currentHeightRatio + OPEN_SPEED * Time.deltaTime, 1);
                Vector3 currentPos = transform.localPosition;
                currentPos.y = contentController.currentHeightRatio * OPEN_HEIGHT;
                transform.localPosition = currentPos;
                UpdateTable(currentPos.y);
                yield return new WaitForEndOfFrame();
            }
        }
        private IEnumerable AnimateClose()
        {
            while (contentController.currentHeightRatio != 0f)
            {
                contentController.currentHeightRatio = Mathf.Max(contentController.currentHeightRatio - OPEN_SPEED * Time.deltaTime, 0);
                Vector3 currentPos = transform.localPosition;
                currentPos.y = contentController.currentHeightRatio * OPEN_HEIGHT;
                transform.localPosition = currentPos;
                UpdateTable(currentPos.y);
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// The loop ends on z, not on the angle: both move by the same fraction of their range per
        /// frame, and the cap at 90 only bounds the rotation. At z 400 the card has turned a
        /// quarter and is edge-on, so the angle is snapped to 270, an equivalent edge-on pose, and
        /// the back views are shown before the second half turns on toward 360 and brings z back to
        /// 0.
        /// </summary>
        private IEnumerable AnimateFlipFrontToBack()
        {
            while (transform.localPosition.z < FLIP_Z_OFFSET)
            {
                float delta = HALF_FLIP_SPEED * Time.deltaTime;
                TraverseOnZByOffset(delta, true, FLIP_Z_OFFSET);                
                RotateOnYBy90(delta, false, 90);
                yield return new WaitForEndOfFrame();
            }
            transform.localEulerAngles = new Vector3(0, 270, 0);
            cardElement.ShowBack();
            while (transform.localPosition.z > 0)
            {
                float delta = HALF_FLIP_SPEED * Time.deltaTime;
                TraverseOnZByOffset(delta, false, 0);
                RotateOnYBy90(delta, false, 360);
                yield return new WaitForEndOfFrame();
            }
            transform.localEulerAngles = Vector3.zero; //Set it directly in case the coords are skipped.
        }
        /// <summary>
        /// Mirrors the front-to-back flip in the other direction: the first half turns by
        /// decreasing the angle, the midpoint snaps to 90 and shows the front views, and the second
        /// half decreases the angle to 0 as z returns to 0.
        /// </summary>
        private IEnumerable AnimateFlipBackToFront()
        {
            while (transform.localPosition.z < FLIP_Z_OFFSET)
            {
                float delta = HALF_FLIP_SPEED * Time.deltaTime;
                TraverseOnZByOffset(delta, true, FLIP_Z_OFFSET);
                RotateOnYBy90(delta, true, -90);
                yield return new WaitForEndOfFrame();
            }
            transform.localEulerAngles = new Vector3(0, 90, 0);
            cardElement.ShowFront();
            while (transform.localPosition.z > 0)
            {
                float delta = HALF_FLIP_SPEED * Time.deltaTime;
                TraverseOnZByOffset(delta, false, 0);
                RotateOnYBy90(delta, true, 0);
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// Moves z by scaledDelta times 400 toward toPosition and clamps there, so the last step
        /// never overshoots and the z loops can end.
        /// </summary>
        private void TraverseOnZByOffset(float scaledDelta, bool movingAwayFromCamera, float toPosition)
        {
            Vector3 currentPos = transform.localPosition;
            currentPos.z = movingAwayFromCamera ? Mathf.Min(currentPos.z + scaledDelta * FLIP_Z_OFFSET, toPosition) : Mathf.Max(currentPos.z - scaledDelta * FLIP_Z_OFFSET, toPosition);
            transform.localPosition = currentPos;
        }
        /// <summary>
        /// Clockwise subtracts and clamps at toRotation from above; otherwise the angle is added to
        /// and clamped from below.
        /// </summary>
        private void RotateOnYBy90(float scaledDelta, bool clockwise, float toRotation)
        {
            Vector3 currentRot = transform.localEulerAngles;
            currentRot.y = clockwise ? Mathf.Max(currentRot.y - scaledDelta * 90, toRotation) : Mathf.Min(currentRot.y + scaledDelta * 90, toRotation);
            transform.localEulerAngles = currentRot;
        }
        #endregion
    }
}
