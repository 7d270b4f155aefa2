using UnityEngine;

/// <summary>
/// Rotates the object by the movement of the control vector (the screen position of a drag):
/// horizontal movement turns it about the world up axis, vertical movement about the world right
/// axis, speed degrees per unit. The first vector after ControlBegin only sets the starting point.
/// </summary>
public abstract class VectorRotationReactorImpl : VectorControlReactorBase
{
    public float speed = 1;

    private Vector3 lastVector;
    private bool hasLastVector = false;

    public override void ControlBegin(VectorControlTriggerBase trigger)
    {
        hasLastVector = false;
    }

    public override void Control(VectorControlTriggerBase trigger, Vector3 vector)
    {
        if (hasLastVector)
        {
            Vector3 delta = vector - lastVector;
            // The side facing a camera that looks along +z follows the finger.
            transform.Rotate(Vector3.up, -delta.x * speed, Space.World);
            transform.Rotate(Vector3.right, delta.y * speed, Space.World);
        }
        lastVector = vector;
        hasLastVector = true;
    }

    public override void ControlEnd(VectorControlTriggerBase trigger)
    {
        hasLastVector = false;
    }
}
