/*
 * Builds a translucent box mesh that matches the attached camera's view frustum in the camera's
 * local space, and places a sphere on each frustum plane of ApplicationManager.ObjectCamera.
 * Update calls UpdateMesh every frame. UpdateMesh compares the camera's field of view and clip
 * planes with the values cached at the last rebuild. When they match, it only pushes the alpha
 * slider into the material's _Color. Otherwise it regenerates the vertices, normals, triangles and
 * debug spheres, reusing the mesh filter, renderer and material once they exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Debugs
{
	public class CameraFrustum : MonoBehaviour
	{
		/// <summary>Maps the vertex indices to two rectangles</summary>
		static int[] vertOrder = {
			0, 1, 2, 3, 6, 5, 4, 7, // front and back
			0, 4, 5, 1, 3, 2, 6, 7, // top and bottom
			1, 5, 6, 2, 0, 3, 7, 4 // left and right
		};
		/// <summary>Maps the rectangles to triangles</summary>
		static int[] indices = {
			0, 1, 2, 3, 0, 2, //front, back
			4, 5, 6, 7, 4, 6, //top, bottom
			8, 9, 10, 11, 8, 10, //left, right
			12, 13, 14, 15, 12, 14,
			16, 17, 18, 19, 16, 18,
			20, 21, 22, 23, 20, 22
		};

		/// <summary>
		/// Filled by the camera property on first read; GetComponent looks only on this GameObject,
		/// so the Camera has to sit on the same object as this script.
		/// </summary>
		private Camera _camera;
		private Camera camera
		{
			get { return _camera != null ? _camera : _camera = GetComponent<Camera>(); }
		}

		private MeshFilter _meshFilter;
		/// <summary>
		/// Returns the cached filter, else an existing MeshFilter, else a newly added one, so a
		/// rebuild always has a filter to write into; the renderer property below works the same
		/// way.
		/// </summary>
		private MeshFilter meshFilter
		{
			get { return _meshFilter != null ? _meshFilter : _meshFilter = GetComponent<MeshFilter>() != null ? GetComponent<MeshFilter>() : gameObject.AddComponent<MeshFilter>(); }
		}

		private MeshRenderer _meshRenderer;
		private MeshRenderer meshRenderer
		{
			get { return _meshRenderer != null ? _meshRenderer : _meshRenderer = GetComponent<MeshRenderer>() != null ? GetComponent<MeshRenderer>() : gameObject.AddComponent<MeshRenderer>(); }
		}

		/// <summary>
		/// Null until the first rebuild, so the comparison in UpdateMesh fails on the first Update
		/// and the mesh is built then.
		/// </summary>
		private float? lastFov;
		private float? lastNearClipPlane;
		private float? lastFarClipPlane;

		private Material material;

		/// <summary>
		/// Used as the alpha of a magenta _Color, but only on frames where the three camera values
		/// are unchanged.
		/// </summary>
		[RangeProperty(0f, 1f)] [SerializeField] private float alpha;

		private readonly List<GameObject> planePos = new List<GameObject>();

		private void Update()
		{
			UpdateMesh();
		}

		private void UpdateMesh()
		{
			// only update the mesh if it's changed
			if (camera != null
				&& lastFov != null
				&& lastNearClipPlane != null
				&& lastFarClipPlane != null
				&& lastFov.Value == camera.fieldOfView
				&& lastNearClipPlane.Value == camera.nearClipPlane
				&& lastFarClipPlane.Value == camera.farClipPlane)
			{
				if (material != null)
				{
					material.SetColor("_Color", new Color(1, 0, 1, alpha));
				}
				return;
			}
			lastFov = camera.fieldOfView;
			lastNearClipPlane = camera.nearClipPlane;
			lastFarClipPlane = camera.farClipPlane;

			Mesh mesh = meshFilter.sharedMesh;
			if (mesh == null)
			{
				mesh = new Mesh();
			}

			material = meshRenderer.sharedMaterial;
			if (material == null)
			{
				// Used only when the renderer has no material yet; if the shader is not found,
				// material stays null and the renderer is given null.
				Shader shader = Shader.Find("Unlit/Tinted Transparent");
				if (shader != null)
				{
					material = new Material(shader);
					material.shader = shader;
					material.mainTexture = new Texture2D(1, 1, TextureFormat.ARGB32, true);
					((Texture2D)material.mainTexture).SetPixels(new[] { Color.white });
				}
			}

			// Generate Mesh data
			Vector3[] verts = new Vector3[8];
			// Corners are viewport coordinates, from (0,0) at bottom-left to (1,1) at top-right;
			// indices 0-3 and 4-7 share the same x and y and differ only in depth.
			verts[0] = verts[4] = Vector3.zero;
			verts[1] = verts[5] = Vector3.up;
			verts[2] = verts[6] = new Vector3(1, 1, 0);
			verts[3] = verts[7] = Vector3.right;

			// The z of a viewport point is its distance from the camera, so corners 0-3 land on
			// the near plane and 4-7 on the far plane.
			verts[0].z = verts[1].z = verts[2].z = verts[3].z = lastNearClipPlane.Value;
			verts[4].z = verts[5].z = verts[6].z = verts[7].z = lastFarClipPlane.Value;

			// Frustum Size
			for (int i = 0, iC = verts.Length; i < iC; i++)
			{
				// Going to world space and back into the camera's local space lets the mesh move
				// with the camera; for example, viewport (1,1,far) becomes the far top-right
				// corner relative to the camera.
				verts[i] = camera.transform.InverseTransformPoint(camera.ViewportToWorldPoint(verts[i]));
			}

			Vector3[] orderedVerts = new Vector3[24];
			Vector3[] orderedNormals = new Vector3[24];

			// generate normals and the ordered vertex list
			for (int i = 0, iC = orderedVerts.Length; i < iC; i++)
			{
				// Expands the 8 shared corners into 24 vertices, four per face, so that each face
				// can carry its own flat normal.
				orderedVerts[i] = verts[vertOrder[i]];
			}

			for (int i = 0, iC = orderedNormals.Length / 4; i < iC; i++)
			{
				// Each face's normal is the cross product of its two edges meeting at the face's
				// second vertex, and all four vertices get it; it is not normalized.
				Vector3 normal = Vector3.Cross(orderedVerts[i * 4 + 2] - orderedVerts[i * 4 + 1], orderedVerts[i * 4] - orderedVerts[i * 4 + 1]);
				orderedNormals[i * 4] = orderedNormals[i * 4 + 1] = orderedNormals[i * 4 + 2] = orderedNormals[i * 4 + 3] = normal;
			}

			// Apply to Mesh
			mesh.vertices = orderedVerts;
			mesh.normals = orderedNormals;
			mesh.triangles = indices;

			meshFilter.sharedMesh = mesh;
			meshRenderer.sharedMaterial = material;

			// Spheres from the previous rebuild are destroyed first, so only one set exists at a
			// time.
			foreach (GameObject go in planePos)
			{
				Destroy(go);
			}

			planePos.Clear();

			// The planes come from ApplicationManager.ObjectCamera, which need not be the camera
			// on this object.
			Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(ApplicationManager.ObjectCamera);

			int c = 0;
			foreach (Plane plane in cameraPlanes)
			{
				GameObject planeDebug = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				planeDebug.name = string.Format("Plane {0}", c);
				// With Unity's plane form dot(n,p)+d=0, -normal*distance is the point on the plane
				// nearest the world origin; the sphere's up axis is then turned to the plane
				// normal.
				planeDebug.transform.position = (-plane.normal) * plane.distance;
				planeDebug.transform.rotation = Quaternion.FromToRotation(Vector3.up, plane.normal);
				// The parent is set after the world position, so the sphere keeps its world
				// placement.
				planeDebug.transform.parent = transform;
				planePos.Add(planeDebug);
				++c;
			}
		}
	}
}
