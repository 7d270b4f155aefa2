/*
 * Drags this object with a screen-space input. ControlBegin makes any Rigidbody kinematic and puts
 * it to sleep. Control moves the object toward the input's projected world position on the
 * selected axes. ControlEnd makes the Rigidbody non-kinematic again and wakes it. The projection
 * uses a plane through the object that faces the main camera, so the object follows the input at
 * its current depth, and each step is capped by movementSpeed times the frame time.
 */
using UnityEngine;

public abstract class DragAndDropReactorImpl : VectorControlReactorBase 
{
    public bool x;
    public bool y;
    public bool z;
    public float movementSpeed;

    private Vector3 newPosition;
    private Plane hitPlane;

    private enum Axis 
    {
        X,
        Y,
        Z
    };

    public override void ControlBegin(VectorControlTriggerBase trigger)
    {
        ObjectEngaged();
    }

    public override void Control(VectorControlTriggerBase trigger, Vector3 vector)
    {
        CalculateWorldCordinates(vector);
    }

    public override void ControlEnd(VectorControlTriggerBase trigger)
    {
        ObjectDisengaged();
    }

    private void CalculateWorldCordinates(Vector3 _input)
    {

        // With no axis selected, nothing moves and an error is logged on every Control call.
        if (!x && !y && !z)
        {
            Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- Axis not selected on: " + gameObject.name);
            return;
        }

        // Kinematic is reasserted on every Control call, so physics does not move the object while
        // it is dragged.
        if (gameObject.GetComponent<Rigidbody>() != null)
            rigidbody.isKinematic = true;


        // Each selected axis runs its own DragMovement. With x and y both set, the object takes
        // two capped steps per call.
        if (x)
            DragMovement(Axis.X, _input);
        if (y)
            DragMovement(Axis.Y, _input);
        if (z)
            DragMovement(Axis.Z, _input);
    }



    /// <summary>
    /// Casts a ray from the screen point onto a plane through the object whose normal is the main
    /// camera's forward direction. Only the chosen component of the hit point is copied into the
    /// target, and the object steps toward it. For example, an object at (0,0,5) with a hit at
    /// (2,1,5) on Axis.X gets the target (2,0,5).
    /// </summary>
    private void DragMovement(Axis axis, Vector3 input)
    {
        newPosition = transform.position;
        hitPlane.SetNormalAndPosition(Camera.main.transform.forward, transform.position);
        Ray ray = Camera.main.ScreenPointToRay(input);
        float distance;
        hitPlane.Raycast(ray, out distance);
        Vector3 movementPosition = ray.GetPoint(distance);

        switch (axis)
        {
            case Axis.X:
                newPosition.x = movementPosition.x;
                break;
            case Axis.Y:
                newPosition.y = movementPosition.y;
                break;
            case Axis.Z:
                newPosition.z = movementPosition.z;
                break;

            default:
                break;
        }


        // MoveTowards caps the step. At movementSpeed 4 and 0.02 s per frame, the object moves at
        // most 0.08 units.
        transform.position = Vector3.MoveTowards(transform.position, newPosition, movementSpeed * Time.deltaTime);

    }

    /// <summary>
    /// Called when dragging starts: the body becomes kinematic and sleeps, so physics does not act
    /// on it during the drag.
    /// </summary>
    private void DisengageRigiBody()
    {
        if (gameObject.GetComponent<Rigidbody>() != null)
        {
            gameObject.rigidbody.isKinematic = true;
            gameObject.rigidbody.Sleep();
        }
    }

    /// <summary>
    /// Called when dragging ends: physics is given control again and the body is woken, so it can
    /// react to gravity and collisions at once.
    /// </summary>
    private void EngageRigiBody()
    {
        if (gameObject.GetComponent<Rigidbody>() != null)
        {
            gameObject.rigidbody.isKinematic = false;
            gameObject.rigidbody.WakeUp();
        }
    }

    private void ObjectEngaged() 
    {
        BehaviorBase.LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() + "]- " + gameObject.name + " Engaged");
        DisengageRigiBody();
    }

    private void ObjectDisengaged() 
    {
        BehaviorBase.LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() + "]- " + gameObject.name + " Disengaged");
        EngageRigiBody();
    }
}
