/*
 * Sets this object's world rotation from another transform's Euler angles on every update.
 * AllWorldRotation multiplies all three source angles by rate. SingleAxisRotation reads one source
 * angle, scales it by rate, and turns this object about one world axis only.
 */
using UnityEngine;

/// <summary>
/// Re-orient the model based on global or camera's world rotation.
/// For eg, turn your head and screen rotate...
/// Might cause dizziness if used extensively.
/// 
/// The rate value will help smoothens out the transition...
/// </summary>
public abstract class FollowRotationImpl : BehaviorBase
{
    public enum RotationMethod
    {
        AllWorldRotation,
        SingleAxisRotation
    }

    public enum RotationAxis
    {
        X,
        Y,
        Z
    }

    public Transform followObject;
    public RotationMethod rotationMethod;
    public RotationAxis originAxis = RotationAxis.Y;
    public RotationAxis effectAxis = RotationAxis.Y;
    /// <summary>
    /// Multiplies angles read in the 0–360 range. At 0.5, a source turn of -10 degrees (read as
    /// 350) becomes 175 rather than -5.
    /// </summary>
    public float rate = 1.0f;

    protected FollowRotationImpl()
    {
    }

    public override void UpdateBehavior()
    {
        EngageOrientation();
    }

    private void EngageOrientation()
    {
        switch (rotationMethod)
        {
            case RotationMethod.AllWorldRotation:
                DuplicateAllAxis(followObject);
                break;
            case RotationMethod.SingleAxisRotation:
                // Origin Y, effect X, source y of 40 and rate 0.5 give a 20 degree turn about
                // world right.
                ApplySingleAxisOrientation(followObject, originAxis, effectAxis);
                break;
        }
    }

    private void ApplySingleAxisOrientation(Transform original, RotationAxis startAxis, RotationAxis endAxis)
    {
        switch (startAxis)
        {
            case RotationAxis.X:
                ApplyEffectAxisRotation(original.eulerAngles.x, endAxis);
                break;
            case RotationAxis.Y:
                ApplyEffectAxisRotation(original.eulerAngles.y, endAxis);
                break;
            case RotationAxis.Z:
                ApplyEffectAxisRotation(original.eulerAngles.z, endAxis);
                break;
        }
    }

    private void ApplyEffectAxisRotation(float _origin, RotationAxis _endAxis)
    {

        // Scaled before the axis is chosen, so rate applies the same way to every effect axis.
        _origin = _origin * rate;

        switch (_endAxis)
        {
            case RotationAxis.X:
                // Replaces the whole world rotation, so any tilt on the other two axes is dropped
                // each update.
                transform.rotation = Quaternion.AngleAxis(_origin, Vector3.right);
                break;
            case RotationAxis.Y:
                transform.rotation = Quaternion.AngleAxis(_origin, Vector3.up);
                break;
            case RotationAxis.Z:
                transform.rotation = Quaternion.AngleAxis(_origin, Vector3.forward);
                break;
        }
    }

    private void DuplicateAllAxis(Transform origin)
    {
        // Each Euler component is scaled on its own. For rates other than 1 the result is not a
        // simple fraction of the source orientation.
        transform.rotation = Quaternion.Euler(origin.eulerAngles.x * rate,
                                              origin.eulerAngles.y * rate,
                                              origin.eulerAngles.z * rate);
    }
}
