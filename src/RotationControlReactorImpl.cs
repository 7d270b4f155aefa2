/*
 * Rotates this object by each control value times speed, in degrees, around one axis. By default
 * the axis is the object's own X, Y or Z, chosen once in Awake. With cameraRelative set, the axis
 * is the matching direction of a scene object named BasicARCamera, read fresh on each call and
 * applied in world space.
 */
using UnityEngine;

public abstract class RotationControlReactorImpl : ControlReactorBase
{
    public enum AxisName
    {
        X,
        Y,
        Z
    }

    public float speed = 1;
    public AxisName axis = AxisName.Y;
    public bool cameraRelative = false;

    GameObject arCamera;

    private Vector3 axisVector = Vector3.up;

    /// <summary>
    /// The axis is mapped to a vector only here, so changing axis at runtime does not affect
    /// non-camera-relative rotation.
    /// </summary>
    void Awake()
    {
        switch (axis)
        {
            case AxisName.X:
                axisVector = Vector3.right;
                break;
            case AxisName.Y:
                axisVector = Vector3.up;
                break;
            case AxisName.Z:
                axisVector = Vector3.forward;
                break;
        }
    }

    public override void Control(float val)
    {
        if (!cameraRelative)
        {
            // Transform.Rotate with a single vector applies Euler angles in local space, so the
            // object spins about its own axis.
            transform.Rotate(axisVector * speed * val);
        }
        else
        {
            // The camera object is found by name once and cached. If it is not found, the call
            // does nothing and the lookup is retried next time.
            if (arCamera == null)
                arCamera = GameObject.Find("BasicARCamera");

            if (arCamera == null)
                return;

            switch (axis)
            {
                case AxisName.X:
                    axisVector = arCamera.transform.right;
                    break;
                case AxisName.Y:
                    axisVector = arCamera.transform.up;
                    break;
                case AxisName.Z:
                    axisVector = arCamera.transform.forward;
                    break;
            }

            transform.Rotate(axisVector, speed * val, Space.World);
        }
    }
}
