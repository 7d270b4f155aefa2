/*
 * Copies a tracked transform's position, rotation and scale, axis by axis, into FloatLogicBase
 * values on every update. Flags choose world or local space for position and rotation, while scale
 * is always local. Each axis slot is optional and skipped when null, and nothing is written while
 * trackingObject is null.
 */
using UnityEngine;

public abstract class TransformLogicValueBehaviorImpl : BehaviorBase
{
    /// <summary>
    /// Three optional outputs, one per axis, reused for position, rotation and scale.
    /// </summary>
    [System.Serializable]
    public class TransformValueLogicInformation
    {
        [SerializeField]
        public FloatLogicBase x;
        [SerializeField]
        public FloatLogicBase y;
        [SerializeField]
        public FloatLogicBase z;
    }

    [SerializeField]
    public Transform trackingObject;

    [SerializeField]
    public bool worldPositionValues;

    [SerializeField]
    public bool worldRotationValues;

    [SerializeField]
    public TransformValueLogicInformation position;

    [SerializeField]
    public TransformValueLogicInformation rotation;

    [SerializeField]
    public TransformValueLogicInformation scale;

    /// <summary>
    /// Position, then rotation, then scale are pushed each update, so listeners see all three from
    /// the same frame.
    /// </summary>
    public override void UpdateBehavior()
    {
        if (worldPositionValues)
        {
            TrackWorldPosition();
        }
        else
        {
            TrackLocalPosition();
        }

        if (worldRotationValues)
        {
            TrackWorldRotation();
        }
        else
        {
            TrackLocalRotation();
        }

        TrackLocalScale();
    }

    /// <summary>
    /// Position relative to the parent.
    /// </summary>
    private void TrackLocalPosition()
    {
        if (trackingObject == null)
        {
            return;
        }

        if (position.x != null)
        {
            position.x.SetValue(trackingObject.localPosition.x);
        }
        if (position.y != null)
        {
            position.y.SetValue(trackingObject.localPosition.y);
        }
        if (position.z != null)
        {
            position.z.SetValue(trackingObject.localPosition.z);
        }
    }

    /// <summary>
    /// World position, including every parent's transform.
    /// </summary>
    private void TrackWorldPosition()
    {
        if (trackingObject == null)
        {
            return;
        }

        if (position.x != null)
        {
            position.x.SetValue(trackingObject.position.x);
        }
        if (position.y != null)
        {
            position.y.SetValue(trackingObject.position.y);
        }
        if (position.z != null)
        {
            position.z.SetValue(trackingObject.position.z);
        }
    }

    /// <summary>
    /// Euler angles come back in degrees in the range 0..360, so a rotation of -30 about x is
    /// written as 330.
    /// </summary>
    private void TrackLocalRotation()
    {
        if (trackingObject == null)
        {
            return;
        }

        if (rotation.x != null)
        {
            rotation.x.SetValue(trackingObject.localEulerAngles.x);
        }
        if (rotation.y != null)
        {
            rotation.y.SetValue(trackingObject.localEulerAngles.y);
        }
        if (rotation.z != null)
        {
            rotation.z.SetValue(trackingObject.localEulerAngles.z);
        }
    }

    /// <summary>
    /// World angles include the parents' rotation, so they differ from the local ones whenever a
    /// parent is rotated.
    /// </summary>
    private void TrackWorldRotation()
    {
        if (trackingObject == null)
        {
            return;
        }

        if (rotation.x != null)
        {
            rotation.x.SetValue(trackingObject.eulerAngles.x);
        }
        if (rotation.y != null)
        {
            rotation.y.SetValue(trackingObject.eulerAngles.y);
        }
        if (rotation.z != null)
        {
            rotation.z.SetValue(trackingObject.eulerAngles.z);
        }
    }

    /// <summary>
    /// Only local scale is tracked, as there is no world flag for scale.
    /// </summary>
    private void TrackLocalScale()
    {
        if (trackingObject == null)
        {
            return;
        }

        if (scale.x != null)
        {
            scale.x.SetValue(trackingObject.localScale.x);
        }
        if (scale.y != null)
        {
            scale.y.SetValue(trackingObject.localScale.y);
        }
        if (scale.z != null)
        {
            scale.z.SetValue(trackingObject.localScale.z);
        }
    }
}
