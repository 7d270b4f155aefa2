/*
 * Turns this object's forward axis toward the object carrying a QCARBehaviour, used as the camera.
 * The lookup is retried on each update until one exists.
 */
using UnityEngine;

/// <summary>
/// This behavior looks at the camera
/// </summary>
public abstract class LookAtCameraBehaviorImpl : BehaviorBase
{
    public GameObject lookObject;
    private GameObject myCamera;

    protected LookAtCameraBehaviorImpl()
    {
    }

    public override void UpdateBehavior()
    {
        if (myCamera == null)
        {
            GetCamera();
        }

        if (myCamera != null)
        {
            // LookAt aims the local +z axis at the camera and uses world up.
            gameObject.transform.LookAt(myCamera.transform);
        }
    }

    private void GetCamera()
    {
        QCARBehaviour qcar = FindObjectOfType(typeof (QCARBehaviour)) as QCARBehaviour;
        if (qcar != null) myCamera = qcar.gameObject;
    }
}
