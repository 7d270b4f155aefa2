using System.Collections;
using UnityEngine;

/// <summary>
/// Manages the gestures
/// </summary>
public class BehaviorNodeObjectHelper : MonoBehaviour
{
    #region DELEGATES
    public delegate void InputEvent(GameObject triggerObject);

    public delegate void PinchInputEvent(PinchGesture gesture);

    public delegate void SwipeInputEvent(SwipeGesture gesture);

    public delegate void EnableEvent(GameObject triggerObject);

    public delegate void DisableEvent(GameObject triggerObject);

    public delegate void DestroyEvent(GameObject triggerObject);

    public delegate void DragEvent(DragGesture gesture);

    public delegate void FingerDown(FingerDownEvent e);

    public delegate void FingerUp(FingerUpEvent e);
    #endregion

    #region PRIVATE VAR
    private ScreenRaycaster screenRaycaster;
    #endregion

    #region EVENTS
    private InputEvent tapEvent;
    private FingerDown onFingerDownEvent;
    private FingerUp onFingerUpEvent;
    private SwipeInputEvent swipeEvent;
    private PinchInputEvent pinchEvent;
    private EnableEvent enableEvent;
    private DisableEvent disableEvent;
    private DestroyEvent destroyEvent;
    private DragEvent dragEvent;
    #endregion

    #region PUBLIC FUNCTIONS

    #region COROUTINE FUNCTIONS

    /// <summary>
    /// Starts the specified node coroutine.
    /// </summary>
    /// <param name="nodeCoroutine">The node coroutine.</param>
    public void RunCoroutine(IEnumerator nodeCoroutine) {
        StartCoroutine(nodeCoroutine);
    }

    /// <summary>
    /// Kills the specified node coroutine.
    /// </summary>
    /// <param name="nodeCoroutine">The node coroutine.</param>
    public void KillCoroutine(IEnumerator nodeCoroutine) {
        StopCoroutine(nodeCoroutine);
    }

    #endregion

    #region NODE EXECUTION SUPPORT FUNCTIONS

    /// <summary>
    /// Finds a specified object by type.
    /// </summary>
    /// <typeparam name="T">The object type to find</typeparam>
    public T FindObject<T>() where T : Object {
        return FindObjectOfType<T>();
    }

    #endregion

    #region GESTURE HELPER FUNCTIONS

    #region DRAG
    /// <summary>
    /// Registers a Drag Gesture with a given callback.
    /// </summary>
    /// <param name="numFingers">Number of Fingers required for Gesture</param>
    /// <param name="moveTolerance">Move tolerance before calling Gesture</param>
    /// <param name="dragged">Callback to call for Gesture</param>
    public void RegisterDrag(int numFingers, float moveTolerance, DragEvent dragged) {
        // The recognizer is shared per GameObject, so each call overwrites the finger count and
        // tolerance set by any earlier registration.
        AddDragRecognizer(numFingers, moveTolerance);
        // Removing before adding keeps one subscription when the same callback is registered
        // twice; the other Register methods add without this guard, so a repeat there fires the
        // callback twice.
        dragEvent -= dragged;
        dragEvent += dragged;
    }

    /// <summary>
    /// Reuses an existing DragRecognizer rather than stacking a second one on the same GameObject.
    /// </summary>
    private void AddDragRecognizer(int numFingers, float movementTolerance) {
        // Must run first so screenRaycaster is set before it is assigned to the recognizer below.
        AddScreenRaycaster();
        var dragRecognizer = gameObject.GetComponent<DragRecognizer>();
        if (dragRecognizer == null) {
            dragRecognizer = gameObject.AddComponent<DragRecognizer>();
        }
        dragRecognizer.RequiredFingerCount = numFingers;
        dragRecognizer.Raycaster = screenRaycaster;
        dragRecognizer.MoveTolerance = movementTolerance;
        dragRecognizer.DistanceUnit = DistanceUnit.Pixels;
    }
    #endregion

    #region TAP 
    /// <summary>
    /// Registers a Tap gesture with a given callback.
    /// </summary>
    /// <param name="numFingers">Number of Fingers required for Gesture</param>
    /// <param name="numTaps">Number of Taps required for Gesture</param> 
    /// <param name="tapped">Callback to call for Gesture</param>
    public void RegisterTap(int numFingers, int numTaps, InputEvent tapped) {
        // Like drag, the TapRecognizer is shared, so the last caller's finger and tap counts win
        // for every tap subscriber.
        AddTapRecognizer(numFingers, numTaps);
        tapEvent += tapped;
    }

    /// <summary>
    /// Registers the Finger down and up Events for two finger taps
    /// and holds.
    /// </summary>
    /// <param name="fingerDown">Callback for the Finger Hold Down</param>
    /// <param name="fingerUp">Callback for the Finger Hold Up</param>
    public void RegisterFingerDetectors(FingerDown fingerDown, FingerUp fingerUp) {
        // Adds the down and up detectors together, so both listeners below exist once either is
        // needed.
        AddFingerDetector();
        onFingerDownEvent += fingerDown;
        onFingerUpEvent += fingerUp;
    }
    #endregion

    #region ENABLE DISABLE DESTROY
    /// <summary>
    /// Registers the enable event.
    /// </summary>
    /// <param name="enabled">The Callback for the Enable Event.</param>
    public void RegisterEnableEvent(EnableEvent enabled) {
        enableEvent += enabled;
    }

    /// <summary>
    /// Registers the disable event.
    /// </summary>
    /// <param name="disabled">The Callback for the Disable Event.</param>
    public void RegisterDisableEvent(DisableEvent disabled) {
        disableEvent += disabled;
    }

    /// <summary>
    /// Registers the destroy event.
    /// </summary>
    /// <param name="destroyed">The Callback for the Destroy Event.</param>
    public void RegisterDestroy(DestroyEvent destroyed) {
        destroyEvent += destroyed;
    }

    private void OnEnable() {
        if (enableEvent != null) {
            enableEvent(gameObject);
        }
    }

    private void OnDisable() {
        if (disableEvent != null) {
            disableEvent(gameObject);
        }
    }

    /// <summary>
    /// Helper Function for Destroy
    /// </summary>
    public void OnDestroy() {
        // OnDestroy runs even when nothing registered, so the null check avoids invoking an empty
        // delegate.
        if (destroyEvent != null) {
            destroyEvent(gameObject);
        }
    }
    #endregion

    #region LISTENERS
    /// <summary>
    /// Listens for a Tap Gesture and Calls Tap Gesture Event
    /// </summary>
    /// <param name="gesture">The Gesture that Triggered This Event</param>
    public void OnTap(TapGesture gesture) {
        // Invoked without a null check, so a tap arriving before any RegisterTap throws a
        // NullReferenceException.
        tapEvent(gesture.Selection);
    }

    /// <summary>
    /// Listens for a Finger Down Gesture and Calls the Finger Down Event
    /// </summary>
    /// <param name="e">Event Data</param>
    private void OnFingerDown(FingerDownEvent e) {
        // Same rule as OnTap: needs at least one finger-down callback registered.
        onFingerDownEvent(e);
    }

    /// <summary>
    /// Listens for a Finger Up Gesture and Calls the Finger Up Event
    /// </summary>
    /// <param name="e">Event Data</param>
    private void OnFingerUp(FingerUpEvent e) {
        onFingerUpEvent(e);
    }
    #endregion
    #endregion


    #region SWIPE
    /// <summary>
    /// Registers a Swipe gesture with a given callback.
    /// </summary>
    /// <param name="numFingers">Number of Fingers required for Gesture</param>
    /// <param name="minDistance">Minimum distance for the gesture</param> 
    /// <param name="maxDistance">Maximum distance for the gesture</param> 
    /// <param name="minVelocity">Minimum velocity for the gesture</param> 
    /// <param name="maxDeviation">Maximum Deviation required for the gesture</param> 
    /// <param name="swiped">Callback to call for Gesture</param>
    public void RegisterSwipe(int numFingers, float minDistance, float maxDistance, float minVelocity, float maxDeviation, SwipeInputEvent swiped) {
        // Settings are in pixels and apply to every swipe subscriber on this GameObject, the last
        // call's values winning.
        AddSwipeRecognizer(numFingers, minDistance, maxDistance, minVelocity, maxDeviation);
        swipeEvent += swiped;
    }

    public void OnSwipe(SwipeGesture gesture) {
        // Throws if no swipe callback has been registered.
        swipeEvent(gesture);
    }
    #endregion

    #region PINCH
    /// <summary>
    /// Registers a Pinch gesture with a given callback.
    /// </summary>
    /// <param name="minDOT">Minimum DOT to start pinching</param>
    /// <param name="minDistance">Minimum distance for the gesture</param>
    /// <param name="pinched">Callback to call for Gesture</param>
    public void RegisterPinch(float minDOT, float minDistance, PinchInputEvent pinched) {
        // The pinch recognizer keeps its default finger count; only the dot threshold and distance
        // are set here.
        AddPinchRecognizer(minDOT, minDistance);
        pinchEvent += pinched;
    }

    public void OnPinch(PinchGesture gesture) {
        // Throws if no pinch callback has been registered.
        pinchEvent(gesture);
    }
    #endregion

    public void OnDrag(DragGesture gesture) {
        // Throws if no drag callback has been registered.
        dragEvent(gesture);
    }
    #endregion

    #region RECOGNIZER HELPER FUNCTIONS
    /// <summary>
    /// Cameras are only assigned when the raycaster is created here; an existing raycaster keeps
    /// whatever cameras it already had.
    /// </summary>
    public void AddScreenRaycaster() {
        screenRaycaster = GetComponent<ScreenRaycaster>();
        if (screenRaycaster == null) {
            screenRaycaster = gameObject.AddComponent<ScreenRaycaster>();
            SetRaycasterCamera();
        }
    }

    public void AddFingerDetector() {
        AddScreenRaycaster();

        FingerDownDetector fdd = GetComponent<FingerDownDetector>();
        if (fdd == null) {
            fdd = gameObject.AddComponent<FingerDownDetector>();
        }
        FingerUpDetector fud = GetComponent<FingerUpDetector>();
        if (fud == null) {
            fud = gameObject.AddComponent<FingerUpDetector>();
        }
    }

    public void AddTapRecognizer(int numFingers, int numTaps) {
        AddScreenRaycaster();

        TapRecognizer tr = GetComponent<TapRecognizer>();
        if (tr == null) {
            tr = gameObject.AddComponent<TapRecognizer>();
        }
        tr.RequiredFingerCount = numFingers;
        tr.RequiredTaps = numTaps;
        tr.DistanceUnit = DistanceUnit.Pixels;
        tr.Raycaster = screenRaycaster;
        // Gesture messages go to this GameObject, where the OnTap listener receives them, not to
        // the hit object.
        tr.EventMessageTarget = gameObject;
        tr.SendMessageToSelection = GestureRecognizer.SelectionType.None;
    }

    public void AddSwipeRecognizer(int numFingers, float minDistance, float maxDistance, float minVelocity, float maxDeviation) {
        AddScreenRaycaster();

        SwipeRecognizer sr = GetComponent<SwipeRecognizer>();
        if (sr == null) {
            sr = gameObject.AddComponent<SwipeRecognizer>();
        }
        sr.RequiredFingerCount = numFingers;
        sr.Raycaster = screenRaycaster;
        sr.DistanceUnit = DistanceUnit.Pixels;
        sr.MinDistance = minDistance;
        sr.MaxDistance = maxDistance;
        sr.MinVelocity = minVelocity;
        sr.MaxDeviation = maxDeviation;
        // Routes swipe messages to this GameObject's OnSwipe instead of to the selected object.
        sr.EventMessageTarget = gameObject;
        sr.SendMessageToSelection = GestureRecognizer.SelectionType.None;
    }

    public void AddPinchRecognizer(float minDOT, float minDistance) {
        AddScreenRaycaster();

        PinchRecognizer pr = GetComponent<PinchRecognizer>();
        if (pr == null) {
            pr = gameObject.AddComponent<PinchRecognizer>();
        }
        pr.Raycaster = screenRaycaster;
        pr.DistanceUnit = DistanceUnit.Pixels;
        pr.MinDOT = minDOT;
        pr.MinDistance = minDistance;
    }

    /// <summary>
    /// Sets the raycaster camera to the main camera and gui camera.
    /// </summary>
    public void SetRaycasterCamera() {
        ScreenRaycaster sr = GetComponent<ScreenRaycaster>();

        if (sr != null) {
            var GUIcamera = GameObject.Find("GUI Camera");
            // The GUI camera is listed before the main camera, so it is tried first when
            // raycasting; without it only the main camera is used.
            sr.Cameras = (GUIcamera != null) ? (new Camera[] {GUIcamera.GetComponent<Camera>(), Camera.main}) : (new Camera[] { Camera.main });
        }
    }
    #endregion
}
