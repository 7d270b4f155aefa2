using UnityEngine;

/// <summary>
/// Vector control test trigger impl. Used to test behaviors during
/// development of a standalone Unity app.
/// </summary>

public abstract class VectorControlTestTriggerImpl : VectorControlTriggerBase
{
    
    /// <summary>
    /// Adds a DragRecognizer to the trigger game object
    /// </summary>
    private void Awake()
    {
        Register();

        ScreenRaycaster screenRayCaster = GetComponent<ScreenRaycaster>();
        if(screenRayCaster == null)
        {
            screenRayCaster = gameObject.AddComponent<ScreenRaycaster>();
            
            SetRaycasterCamera();
        }
        
        //add a DragRecognizer
        DragRecognizer drag = GetComponent<DragRecognizer>();
        if(drag == null)
            drag = gameObject.AddComponent<DragRecognizer>();
        drag.RequiredFingerCount = 1;
        drag.Raycaster = screenRayCaster;
        drag.MoveTolerance = 5f;
        drag.DistanceUnit = DistanceUnit.Pixels;
    }
    
    /// <summary>
    /// Handle the drag gesture. Only used for testing purposes
    /// in Unity.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        if(!Alive) return;
        
        // Sends the per-update delta in x and y with z fixed at zero.
        Control(new Vector3(gesture.DeltaMove.x, gesture.DeltaMove.y, 0));
        
        if (gesture.Phase == ContinuousGesturePhase.Ended)
        {
            ControlDone();
        }
    }
}
