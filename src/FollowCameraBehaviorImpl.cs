/*
 * Moves this object to the object carrying a QCARBehaviour, which serves as the camera. Position
 * copies the camera's position plus a world-space offset. Rotation and scale copy the camera's
 * values unchanged, each behind its own flag. The camera is looked up lazily on updates until one
 * is found.
 */
using UnityEngine;

/// <summary>
/// This behavior makes the object follow the camera
/// </summary>
public abstract class FollowCameraBehaviorImpl : BehaviorBase
{
    public bool followRotation;
    public bool followScale;
    public bool followTransform = true;
	public Vector3 offset = Vector3.zero;
    private GameObject myCamera;
    private Transform myTransform;
    private Transform cameraTransform;

    protected FollowCameraBehaviorImpl()
    {
    }

    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();

        // UpdateBehavior writes through this cached transform, so activation has to happen before
        // the first update.
        myTransform = transform;
    }

    public override void UpdateBehavior()
    {
        if (myCamera == null)
        {
            // Retried on every update while no QCARBehaviour exists in the scene.
            GetCamera();
        }

        if (myCamera != null)
        {
            if (followTransform)
            {
                myTransform.position = cameraTransform.position + offset;
            }
            if (followRotation)
            {
                myTransform.rotation = cameraTransform.rotation;
            }
            if (followScale)
            {
                // Copies the camera's local scale, not its world scale.
                myTransform.localScale = cameraTransform.localScale;
            }
        }
    }

    private void GetCamera()
    {
        QCARBehaviour qcar = FindObjectOfType(typeof (QCARBehaviour)) as QCARBehaviour;
        if (qcar != null) myCamera = qcar.gameObject;
        if (myCamera != null)
        {
            cameraTransform = myCamera.transform;
        }
    }
}
