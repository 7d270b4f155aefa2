// Stand-in for FingerGestures: ScreenRaycaster, which finds the object under a screen point through its cameras (physics raycast against colliders).
using UnityEngine;

public struct ScreenRaycastData
{
	public RaycastHit Hit3D;

	public GameObject GameObject { get { return Hit3D.collider != null ? Hit3D.collider.gameObject : null; } }
}

public class ScreenRaycaster : MonoBehaviour
{
	// Tried in order; none set means the main camera.
	public Camera[] Cameras;
	public LayerMask IgnoreLayerMask;

	// The nearest collider on the ray through the point of the first camera that hits one. A camera sees only the layers
	// it renders and only the points in its viewport.
	public bool Raycast(Vector2 screenPos, out ScreenRaycastData hitData)
	{
		hitData = default;
		Camera[] cameras = Cameras != null && Cameras.Length > 0 ? Cameras : new[] { Camera.main };
		foreach (Camera cam in cameras)
		{
			if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy || !cam.pixelRect.Contains(screenPos)) continue;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, cam.cullingMask & ~IgnoreLayerMask.value))
			{
				hitData.Hit3D = hit;
				return true;
			}
		}
		return false;
	}
}
