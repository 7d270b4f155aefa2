/*
 * When fired, lays a mesh flat in front of a camera so it fills the view without distortion. It
 * picks the mesh filter and camera, turns the mesh toward the camera plus an extra Euler rotation,
 * and places it at the view centre just beyond the near clip plane. It then scales the mesh to the
 * size of the view at that distance, keeping the mesh's width-to-height ratio and any mirroring.
 */
using UnityEngine;

public abstract class MeshToCameraViewReactorImpl : FireReactorBase
{
	public Camera camera;
	public MeshFilter meshFilter = null;
	public Vector3 rotation = Vector3.zero;

	// while ARVE doesn't have a GUI Camera, NGUI stuff will show up too far from the camera, so this is a hack to get 
	// around this limitation at the moment.
	private static bool useGUICam = false;

	public override void Fire()
	{
        // An assigned meshFilter wins; otherwise the one on this object is used.
        MeshFilter mf = (meshFilter != null ? meshFilter : this.GetComponent<MeshFilter>());
        if (mf == null)
        {
            Utilities.Log.Warning("MeshToCameraViewReactor: Fire: The MeshRender did not have a MeshFilter.");
            return;
        }
        if (useGUICam)
        {
            mf.gameObject.layer = LayerMask.NameToLayer("GUI");
        }

        // Camera order: the assigned camera, then the GUI camera when useGUICam is set, then the
        // camera that renders the mesh's layer.
        Camera cam = (this.camera != null ? this.camera : (useGUICam ? ApplicationManager.GUICamera : NGUITools.FindCameraForLayer(mf.gameObject.layer)));
        if (cam == null)
        {
            Utilities.Log.Warning("MeshToCameraViewReactor: Fire: Did not have, or was able to find, a Camera to align with the MeshRenderer.");
            return;
        }

        Transform gameObjectTransform = mf.transform;

        // The signs of the local scale are kept so a mirrored mesh stays mirrored after the new
        // scale is set.
        Vector3 sign = new Vector3(gameObjectTransform.localScale.x < 0.0f ? -1 : 1,
                                   gameObjectTransform.localScale.y < 0.0f ? -1 : 1,
                                   gameObjectTransform.localScale.z < 0.0f ? -1 : 1);

        // LookRotation with the reversed camera forward turns the mesh's forward axis back toward
        // the camera.
        gameObjectTransform.rotation = Quaternion.LookRotation(-cam.transform.forward, cam.transform.up) * Quaternion.Euler(rotation);

        float offset = 0.1f;
        float distanceFromCamera = cam.nearClipPlane + offset;

        Vector3 absoluteScale = new Vector3(gameObjectTransform.lossyScale.x < 0.0f ? -gameObjectTransform.lossyScale.x : gameObjectTransform.lossyScale.x,
                                            gameObjectTransform.lossyScale.y < 0.0f ? -gameObjectTransform.lossyScale.y : gameObjectTransform.lossyScale.y,
                                            gameObjectTransform.lossyScale.z < 0.0f ? -gameObjectTransform.lossyScale.z : gameObjectTransform.lossyScale.z);
        Vector3 meshBounds = Vector3.Scale(mf.sharedMesh.bounds.size, absoluteScale);

        // The position is pushed back by half the scaled mesh depth beyond the near clip plane
        // plus 0.1.
        gameObjectTransform.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distanceFromCamera + meshBounds.z * 0.5f));

        Transform prnt = gameObjectTransform.parent;

        // The mesh is detached so the localScale set below is its world size; the parent is
        // restored at the end.
        if (prnt != null)
        {
            gameObjectTransform.parent = null;
        }

        float meshAspectRatio = meshBounds.x / meshBounds.y;

        float distance = Vector3.Distance(gameObjectTransform.position, cam.transform.position);
        Vector2 facePlaneSize;
        // In landscape, the frustum height is used as the width and the height is value / aspect;
        // otherwise the height is the frustum height and the width is height × aspect.
        if ((Input.deviceOrientation == DeviceOrientation.LandscapeLeft) || (Input.deviceOrientation == DeviceOrientation.LandscapeRight))
        {
            float value = useGUICam ? cam.orthographicSize * 2.0f : cam.HeightOfFrustumAtCameraDistance(distance);
            facePlaneSize = new Vector2(value, value / cam.aspect);
        }
        else
        {
            float value = useGUICam ? cam.orthographicSize * 2.0f : cam.HeightOfFrustumAtCameraDistance(distance);
            facePlaneSize = new Vector2(value * cam.aspect, value);
        }

        float cameraAspectRatio = facePlaneSize.x / facePlaneSize.y;

        Vector3 newScale = meshBounds;
        // Example: a 2×1 mesh (ratio 2) in a 4×3 view (ratio 1.33) fits by width, giving x 4 and y
        // 2. A 1×1 mesh fits by height, giving 3×3.
        if (meshAspectRatio <= cameraAspectRatio)
        { // mesh aspect ratio is shorter than camera, so have to fit to camera height

            newScale.y = facePlaneSize.y;
            newScale.x = newScale.y * meshAspectRatio;
        }
        else
        { // else have to fit to camera width

            newScale.x = facePlaneSize.x;
            newScale.y = newScale.x / meshAspectRatio;
        }

        // Depth is fixed at 0.1 whatever the mesh's own depth.
        newScale.z = 0.1f;

        newScale = Vector3.Scale(newScale, sign);

        gameObjectTransform.localScale = newScale;

        if (prnt != null)
        {
            gameObjectTransform.parent = prnt;
        }
    }
}
