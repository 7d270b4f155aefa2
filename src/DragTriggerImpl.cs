using UnityEngine;

/// <summary>
/// Drag trigger. To be used in conjunction with a control reactor.
/// Used to control any specified triggers from dragging of objects on
/// the screen. This trigger must have a Boxcollider to function properly.
/// This trigger can be limited to monitoring one object via the Trigger
/// Object setting.
/// </summary>
public abstract class DragTriggerImpl : ControlTriggerBase
{    
    public enum DirectionName
    {
        Horizontal, // horizontal movement
        Vertical, // vertical movement
        Both // length of the combined movement
    }
    
    /// <summary>
    /// The trigger will only respond to this object, if it is specified.
    /// </summary>
    public GameObject triggerObject = null;

    /// <summary>
    /// Horizontal, Vertical or Both
    /// </summary>
    public DirectionName direction = DirectionName.Horizontal;

    public int numFingers = 1;
    public float movementTolerance = 5f;

    /// <summary>
    /// Adds components to the trigger game object to support dragging.
    /// </summary>
    private void Awake()
    {
        Register();

        // An existing raycaster is reused so several triggers on one object share it.
        ScreenRaycaster screenRayCaster = GetComponent<ScreenRaycaster>();
        if(screenRayCaster == null)
        {
            screenRayCaster = gameObject.AddComponent<ScreenRaycaster>();
            
            SetRaycasterCamera();
        }
        
        //add a DragRecognizer
        DragRecognizer drag = gameObject.AddComponent<DragRecognizer>();
        drag.RequiredFingerCount = numFingers;
        drag.Raycaster = screenRayCaster;
        drag.MoveTolerance = movementTolerance;
        drag.DistanceUnit = DistanceUnit.Pixels;
    }

    /// <summary>
    /// Callback when a drag occured
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        if(!Alive) return;
        
        //drag controlling will always occur vs. a target or only with the specified target object
        if (triggerObject == null || gesture.Selection == triggerObject)
        {
            switch (direction)
            {
                case DirectionName.Horizontal:
                    // Each call passes only the movement since the last drag update, not the total
                    // distance.
                    Control(gesture.DeltaMove.x);
                    break;
                case DirectionName.Vertical:
                    Control(gesture.DeltaMove.y);
                    break;
                case DirectionName.Both:
                    // Magnitude is never negative, so Both cannot tell the drag direction apart.
                    Control(gesture.DeltaMove.magnitude);
                    break;
            }

            // ControlDone follows the final Control, so the last movement is still applied.
            if (gesture.Phase == ContinuousGesturePhase.Ended)
            {
                ControlDone();
            }
        }
    }
}
