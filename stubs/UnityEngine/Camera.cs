// Stand-in for the Unity engine: Camera (Unity's perspective and orthographic projection math, nothing renders) and GeometryUtility.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		float? aspectValue;
		Matrix4x4? projectionValue;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		// The normalized viewport rect.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				// Falls back to the first active camera when none is tagged MainCamera, whereas
				// Unity returns null in that case.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}
		public static Camera[] allCameras
		{
			get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); }
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				float w = Screen.width, h = Screen.height;
				float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
			set
			{
				float w = Screen.width, h = Screen.height;
				rect = w > 0f && h > 0f ? new Rect(value.x / w, value.y / h, value.width / w, value.height / h) : rect;
			}
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// From the pixel rect until a script sets it.
		public float aspect
		{
			get
			{
				if (aspectValue.HasValue) return aspectValue.Value;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { aspectValue = value; }
		}

		// OpenGL convention, as in Unity: camera space looks down -z.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projectionValue.HasValue) return projectionValue.Value;
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float w = orthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
			set { projectionValue = value; }
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 noScale = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * noScale;
			}
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		// Nothing renders here.
		public void Render() { }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		// position.z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			Vector3 a = inv.MultiplyPoint(new Vector3(nx, ny, -1f)), b = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			float t = b.z == a.z ? 0f : (-position.z - a.z) / (b.z - a.z);
			return cameraToWorldMatrix.MultiplyPoint(a + (b - a) * t);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width == 0f ? 0f : (position.x - p.x) / p.width, p.height == 0f ? 0f : (position.y - p.y) / p.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		// The ray starts on the near plane and runs from the camera through the point (along forward when orthographic).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}

		// Gribb-Hartmann: left, right, bottom, top, near, far, normals pointing into the frustum.
		public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
		{
			Matrix4x4 m = worldToProjectionMatrix;
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Vector4[] p = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			var planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				var n = new Vector3(p[i].x, p[i].y, p[i].z);
				float len = n.magnitude;
				planes[i] = new Plane { normal = len > 0f ? n / len : n, distance = len > 0f ? p[i].w / len : p[i].w };
			}
			return planes;
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal, e = bounds.extents;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (Vector3.Dot(n, bounds.center) + plane.distance + reach < 0f) return false;
			}
			return true;
		}
	}
}
