/*
 * Keeps toCam's projection in step with fromCam. A coroutine polls once per frame until a
 * QCARBehaviour exists, then registers as its tracker event handler. Initialization starts the
 * ARManager's Vuforia setup. Each trackables update copies the viewport, clip planes, field of
 * view, projection mode and projection matrix.
 */
using System.Collections;
using UnityEngine;

public class RenderCamera : MonoBehaviour, ITrackerEventHandler
{
    public Camera fromCam;
    public Camera toCam;

    void Start()
    {
        StartCoroutine(Register());
    }

    IEnumerator Register()
    {
        QCARBehaviour qcarBehaviour = null;
        while (qcarBehaviour == null)
        {
            qcarBehaviour = (QCARBehaviour) FindObjectOfType(typeof(QCARBehaviour));
            yield return null;
        }

        qcarBehaviour.RegisterTrackerEventHandler(this, false);
    }

    public void OnInitialized()
    {
        ARManager.BeginVuforiaInitialization();
    }

    public void OnTrackablesUpdated()
    {
        toCam.rect = fromCam.rect;
        toCam.nearClipPlane = fromCam.nearClipPlane;
        toCam.farClipPlane = fromCam.farClipPlane;
        toCam.fieldOfView = fromCam.fieldOfView;
        toCam.isOrthoGraphic = fromCam.isOrthoGraphic;
        toCam.projectionMatrix = fromCam.projectionMatrix;
    }

}
