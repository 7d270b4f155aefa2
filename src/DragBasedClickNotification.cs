/*
 * During a drag, marks the current touch's click as delta-based.
 */
using UnityEngine;

public class DragBasedClickNotification : MonoBehaviour
{
    void OnDrag(Vector2 delta)
    {
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
    }
}
