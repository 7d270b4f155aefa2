using UnityEngine;

/// <summary>
/// Pinch trigger. To be used in conjunction with a control reactor.
/// Used to control any specified triggers from pinch gestures
/// recognized on the target. The pinch gestures pass on the change
/// in distance between the two touches.
/// </summary>
public abstract class PinchTriggerImpl : ControlTriggerBase
{
    /// <summary>
    /// The trigger object will only listen for pinches on the target
    /// object.
    /// </summary>
    public GameObject triggerObject = null;
    
    /// <summary>
    /// Passed to the recognizer, which uses it to decide which two-finger moves count as a pinch.
    /// </summary>
    public float minDOT = -0.7f;
    public float minDistance = 5f;
    
    private void Awake()
    {
        Register();

        ScreenRaycaster screenRayCaster = GetComponent<ScreenRaycaster>();
        if(screenRayCaster == null)
        {
            screenRayCaster = gameObject.AddComponent<ScreenRaycaster>();
            
            SetRaycasterCamera();
        }
        
        PinchRecognizer pinch = gameObject.AddComponent<PinchRecognizer>();
        pinch.Raycaster = screenRayCaster;
        pinch.MinDOT = minDOT;
        pinch.MinDistance = minDistance;
        pinch.DistanceUnit = DistanceUnit.Pixels;
    }
    
    private void OnPinch(PinchGesture gesture)
    {
        if(!Alive) return;
        
        // With no trigger object set, pinches anywhere on the screen are accepted.
        if ((triggerObject == null || gesture.Selection == triggerObject))
        {
            // Passes the change in distance between the touches for this update, positive or
            // negative.
            Control(gesture.Delta);

            // The ending phase still sends its delta before ControlDone.
            if (gesture.Phase == ContinuousGesturePhase.Ended)
            {
                ControlDone();
            }
        }
    }
}
