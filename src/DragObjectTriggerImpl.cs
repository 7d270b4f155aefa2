using System;
using UnityEngine;

/// <summary>
/// Drag object trigger. To be used in conjunction with a control reactor.
/// Used to control any specified triggers from dragging of objects on
/// the screen. This trigger must have a Boxcollider to function properly.
/// This trigger can be limited to monitoring one object via the Trigger
/// Object setting.
/// </summary>
public abstract class DragObjectTriggerImpl : VectorControlTriggerBase
{
    /// vertical movement, then horizontal movement. X, Y vector
    public enum DirectionName
    {
        Horizontal,
        Vertical,
        Both
    }
    
    public DirectionName direction = DirectionName.Horizontal;
    public GameObject triggerObject = null;
    
    public int numFingers = 1;
    public float movementTolerance = 5f;
    /// <summary>
    /// This is a layer index from 0 to 31, not a mask; the object is moved to this layer and the
    /// raycaster ignores it.
    /// </summary>
    public int rayCastLayerMask = 20;
    
    private bool touchActive = false;
    
    private int layerMask = 0;
    
    /// <summary>
    /// Adds components to the trigger game object to support dragging.
    /// </summary>
    private void Awake()
    {
        Register();
        
        //setup rayCastFilter to filter out this rayCastHitLayer
        layerMask = 1 << rayCastLayerMask;
        layerMask = ~layerMask;
        gameObject.layer = rayCastLayerMask;
        
        ScreenRaycaster screenRayCaster = GetComponent<ScreenRaycaster>();
        if(screenRayCaster == null)
        {
            screenRayCaster = gameObject.AddComponent<ScreenRaycaster>();
            
            // The camera is set only when the raycaster is added here; a raycaster already on the
            // object keeps its own setup.
            SetRaycasterCamera();
        }
        screenRayCaster.IgnoreLayerMask.value = layerMask;
        
        //add a DragRecognizer
        DragRecognizer drag = gameObject.AddComponent<DragRecognizer>();
        drag.RequiredFingerCount = numFingers;
        drag.Raycaster = screenRayCaster;
        drag.MoveTolerance = movementTolerance;
        drag.DistanceUnit = DistanceUnit.Pixels;
        
        //add detectors to the gameObject for the OnFingerDown and OnFingerUp messages
        gameObject.AddComponent<FingerDownDetector>();
        gameObject.AddComponent<FingerUpDetector>();
    }

    /// <summary>
    /// Called when a drag occured in the OnDragEvent message
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        if(!Alive) return;
        
        //drag controlling only occurs with the specified target object
        if (gesture.Selection == triggerObject && touchActive)
        {
            switch (direction)
            {
                case DirectionName.Horizontal:
                    Control(new Vector3(gesture.Position.x, 0, 0));
                    break;
                case DirectionName.Vertical:
                    Control(new Vector3(0, gesture.Position.y, 0));
                    break;
                case DirectionName.Both:
                    Control(new Vector3(gesture.Position.x, gesture.Position.y, 0));
                    break;
            }
            
            if (gesture.Phase == ContinuousGesturePhase.Ended)
            {
                ControlDone();
            }
        }
        else
        {
            //if the touch has gotten away from the object sent ControlEnd
            if (touchActive == true)
            {
                touchActive = false;
                foreach (VectorControlReactorBase reactor in controls)
                {
                    reactor.ControlEnd(this);
                }
            }
        }
    }    
    
    /// <summary>
    /// Called when the user has tapped down on the screen in the OnFingerDown event message
    /// </summary>
    private void OnFingerDown(FingerDownEvent e)
    {        
        if(!Alive) return;
        
        // Only a fresh touch on the target starts control, so reactors see one ControlBegin per
        // touch.
        if (e.Selection == triggerObject && touchActive == false)
        {
            touchActive = true;
            foreach (VectorControlReactorBase reactor in controls)
            {
                 reactor.ControlBegin(this);
            }
        }
    }
    
    /// <summary>
    /// Called when the user removes their finger from the screen in the OnFingerUp message
    /// </summary>
    private void OnFingerUp(FingerUpEvent e)
    {        
        if(!Alive) return;
        
        // The outer test adds nothing, since only an active touch sends ControlEnd, whichever
        // object the finger lifts from.
        if (e.Selection == triggerObject || touchActive == true)
        {
            if(touchActive == true)
            {
                touchActive = false;
                foreach (VectorControlReactorBase reactor in controls)
                {
                     reactor.ControlEnd(this);
                }
            }
        }
    }
}
