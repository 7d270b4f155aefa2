/*
 * Fires on a tap with numFingers fingers repeated numTaps times, either on triggerObject or, when
 * that is null, anywhere. Awake registers the behavior, reuses or adds both a ScreenRaycaster and
 * a TapRecognizer, and configures the recognizer from the public fields. Taps arriving while Alive
 * is false are ignored.
 */
using UnityEngine;

public abstract class TouchTriggerImpl : FireTriggerBase
{
    public GameObject triggerObject;
    public int numTaps = 1;
    public int numFingers = 1;

    protected TouchTriggerImpl()
    {
    }

    private void Awake()
    {
        Register();

        // Initializing screen raycaaster
        ScreenRaycaster raycaster = GetComponent<ScreenRaycaster>();

        if (raycaster == null)
        {
            raycaster = gameObject.AddComponent<ScreenRaycaster>();
            SetRaycasterCamera();
        }

        // Initializing tap gesture
        TapRecognizer tapRecognizer = GetComponent<TapRecognizer>();

        if (tapRecognizer == null)
        {
            tapRecognizer = gameObject.AddComponent<TapRecognizer>();
        }

        tapRecognizer.RequiredFingerCount = numFingers;
        tapRecognizer.RequiredTaps = numTaps;
        tapRecognizer.Raycaster = raycaster;
        // Events go to this GameObject, where OnTap is declared, and not to the tapped object.
        tapRecognizer.EventMessageTarget = gameObject;
        tapRecognizer.SendMessageToSelection = GestureRecognizer.SelectionType.None;
    }

    private void OnTap(TapGesture gesture)
    {
        if (Alive == false)
        {
            return;
        }

        // Check target of trigger
        if (triggerObject == null || gesture.Selection == triggerObject)
        {
            Fire();
        }
    }
}
