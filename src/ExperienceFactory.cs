/*
 * Base class for objects that build an experience GameObject and place it on a target. Subclasses
 * pass the constructor a parent, optional local position, rotation and scale overrides, and a
 * completion callback. ApplyTransformations parents the built object and applies whichever
 * overrides are set. GeneratePositionFromRegion turns a normalized region of a 2D target into a
 * local position under that parent.
 */
using System;
using UnityEngine;

public abstract class ExperienceFactory
{
    protected readonly Transform parent;
    protected readonly Vector3? scaleOverride;
    protected readonly Vector3? rotationOverride;
    protected readonly Vector3? positionOverride;
    protected readonly Action<GameObject> creationFinished;

    protected ExperienceFactory(Transform parent, Vector3? positionOverride, Vector3? rotationOverride, Vector3? scaleOverride, Action<GameObject> creationFinished)
    {
        this.parent = parent;
        this.positionOverride = positionOverride;
        this.rotationOverride = rotationOverride;
        this.scaleOverride = scaleOverride;
        this.creationFinished = creationFinished;
    }

    /// <summary>
    /// Overrides are applied in local space after re-parenting, so they are relative to the parent;
    /// a null override leaves that component unchanged.
    /// </summary>
    protected void ApplyTransformations(Transform experience)
    {
        experience.parent = parent;
        if (scaleOverride != null)
        {
            experience.localScale = (Vector3)scaleOverride;
        }
        if (rotationOverride != null)
        {
            experience.localRotation = Quaternion.Euler((Vector3)rotationOverride);
        }
        if (positionOverride != null)
        {
            experience.localPosition = (Vector3)positionOverride;
        }
    }

    /// <summary>
    /// Region x, y is the top-left corner and z, w is the width and height, all as fractions of the
    /// target; the result is the region's center offset from the target center, with 2D y mapped to
    /// 3D z and flipped. Example: target (2, 1) and region (0.5, 0, 0.5, 0.5) give x 0.5 and y 0.25
    /// before scaling.
    /// </summary>
    protected static Vector3 GeneratePositionFromRegion(Vector2 targetSize, Vector4 region, Vector3 parentLossyScale)
    {
        // Coordinate space in 2D:
        // 0,0.....X
        // ....................
        // ....................
        // ....................
        // Y.....X,Y
        // converted to 3D space:
        // 0,0........-X,0.........-Y
        // .......................
        // .......................
        // .......................
        // -X,0........-X,-Y
        var x = (region.x - 0.5f + (region.z * 0.5f)) * targetSize.x;
        var y = (region.y - 0.5f + (region.w * 0.5f)) * targetSize.y * -1;
		
        // A zero scale component is treated as 1 so the division cannot divide by zero; dividing
        // by the parent's world scale keeps the offset in target units once the parent scales it.
        var parentLossyScaleX = parentLossyScale.x == 0 ? 1 : parentLossyScale.x;
        var parentLossyScaleZ = parentLossyScale.z == 0 ? 1 : parentLossyScale.z;

        return new Vector3((x / parentLossyScaleX), 0, (y / parentLossyScaleZ));
    }
}
