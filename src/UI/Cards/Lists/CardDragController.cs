/*
 * Tracks drags on this object through a DragRecognizer, with a ScreenRaycaster limited to
 * gui3DCamera. It follows the finger that started the drag. When that finger's movement is more
 * vertical than horizontal, the component disables itself, turning off its collider and recognizer
 * until it is enabled again.
 */
using UnityEngine;

namespace UI.Cards.Lists
{
    public class CardDragController : MonoBehaviour
    {
        [SerializeField]
        private Camera gui3DCamera;

        private BoxCollider boxCollider;
        private DragRecognizer dragRecognizer;
        private ScreenRaycaster screenRaycaster;

        /// <summary>
        /// -1 means no finger is being tracked.
        /// </summary>
        private int fingerIndex = -1;

        private void Awake()
        {
            boxCollider = this.GetComponent<BoxCollider>();
            dragRecognizer = this.GetComponent<DragRecognizer>();
            screenRaycaster = this.GetComponent<ScreenRaycaster>();

            if (screenRaycaster != null)
            {
                // Hits are tested only against gui3DCamera.
                screenRaycaster.Cameras = new Camera[] { gui3DCamera };
            }
        }

        /// <summary>
        /// Relies on Awake having found the BoxCollider and DragRecognizer on this object.
        /// </summary>
        private void OnEnable()
        {
            boxCollider.enabled = true;
            dragRecognizer.enabled = true;
            fingerIndex = -1;
        }

        private void OnDisable()
        {
            boxCollider.enabled = false;
            dragRecognizer.enabled = false;
            fingerIndex = -1;
        }

        private void OnDrag(DragGesture gesture)
        {
            FingerGestures.Finger finger = gesture.Fingers[0];

            // Gesture data is read from the first finger only.
            if (gesture.Phase == ContinuousGesturePhase.Started)
            {
                fingerIndex = finger.Index;
            }
            else if (fingerIndex == finger.Index)
            {
                if (gesture.Phase == ContinuousGesturePhase.Updated)
                {
                    // Compares delta magnitudes, so this triggers when the drag moves more vertically
                    // than horizontally; disabling also turns off the collider and recognizer.
                    if (Mathf.Abs(gesture.DeltaMove.x) < Mathf.Abs(gesture.DeltaMove.y))
                    {
                        enabled = false;
                    }
                }
                else if (gesture.Phase == ContinuousGesturePhase.Ended)
                {
                    // Ending the drag forgets the finger, so the next drag must start again.
                    fingerIndex = -1;
                }
            }
        }
    }
}
