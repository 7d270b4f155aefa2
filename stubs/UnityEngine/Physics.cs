// Stand-in for the Unity engine: colliders (box, sphere, mesh) with world bounds, Physics.Raycast against them, Rigidbody state, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Colliders here answer ray queries by plain geometry: Physics.RaycastAll walks every collider
	/// found in the scene, keeps the enabled ones on active objects whose layer bit is in the mask,
	/// asks each for its nearest entry point and sorts the hits. Rigidbody, ConstantForce and
	/// Collision only hold values, and no simulation step moves anything.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal Vector2 uv;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
		public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
		public Vector2 textureCoord { get { return uv; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			if (Hit(ray, out hitInfo) && hitInfo.distance <= maxDistance) return true;
			hitInfo = default;
			return false;
		}

		// The nearest entry point of the ray into this collider; a ray that starts inside does not hit.
		internal virtual bool Hit(Ray ray, out RaycastHit hit) { return Physics.RayBox(this, Matrix4x4.identity, bounds, ray, out hit); }
	}

	public class BoxCollider : Collider
	{
		Vector3? centerValue, sizeValue;

		// Unity sizes a new box to the mesh of its object; here that happens on first use.
		void Fit()
		{
			if (centerValue.HasValue && sizeValue.HasValue) return;
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			bool fromMesh = mesh != null && !centerValue.HasValue && !sizeValue.HasValue;
			if (!centerValue.HasValue) centerValue = fromMesh ? mesh.bounds.center : Vector3.zero;
			if (!sizeValue.HasValue) sizeValue = fromMesh ? mesh.bounds.size : Vector3.one;
		}
		public Vector3 center { get { Fit(); return centerValue.Value; } set { centerValue = value; } }
		public Vector3 size { get { Fit(); return sizeValue.Value; } set { sizeValue = value; } }

		public override Bounds bounds { get { return Physics.TransformBounds(transform.localToWorldMatrix, new Bounds(center, size)); } }
		internal override bool Hit(Ray ray, out RaycastHit hit) { return Physics.RayBox(this, transform.localToWorldMatrix, new Bounds(center, size), ray, out hit); }
	}

	public class SphereCollider : Collider
	{
		Vector3? centerValue;
		float? radiusValue;

		void Fit()
		{
			if (centerValue.HasValue && radiusValue.HasValue) return;
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			bool fromMesh = mesh != null && !centerValue.HasValue && !radiusValue.HasValue;
			if (!centerValue.HasValue) centerValue = fromMesh ? mesh.bounds.center : Vector3.zero;
			if (!radiusValue.HasValue) radiusValue = fromMesh ? Mathf.Max(mesh.bounds.extents.x, Mathf.Max(mesh.bounds.extents.y, mesh.bounds.extents.z)) : 0.5f;
		}
		public Vector3 center { get { Fit(); return centerValue.Value; } set { centerValue = value; } }
		public float radius { get { Fit(); return radiusValue.Value; } set { radiusValue = value; } }

		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

		internal override bool Hit(Ray ray, out RaycastHit hit)
		{
			hit = default;
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), cc = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - cc;
			if (disc < 0f || cc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return false;
			Vector3 p = ray.GetPoint(t);
			hit = new RaycastHit { hitCollider = this, point = p, distance = t, normal = r > 0f ? (p - c) / r : -ray.direction };
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh meshValue;
		bool meshSet;

		// Unity takes the mesh of the object's MeshFilter when the collider is added; here while none was set.
		public Mesh sharedMesh
		{
			get
			{
				if (meshSet) return meshValue;
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
			set { meshValue = value; meshSet = true; }
		}

		public override Bounds bounds
		{
			get
			{
				Mesh mesh = sharedMesh;
				return mesh != null ? Physics.TransformBounds(transform.localToWorldMatrix, mesh.bounds) : base.bounds;
			}
		}

		// Against the mesh triangles (both sides), with the uv of the hit; a mesh without triangles counts as its bounds box.
		internal override bool Hit(Ray ray, out RaycastHit hit)
		{
			hit = default;
			Mesh mesh = sharedMesh;
			if (mesh == null) return false;
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			if (mesh.TrianglesRaw.Length < 3) return Physics.RayBox(this, toWorld, mesh.bounds, ray, out hit);
			Matrix4x4 toLocal = toWorld.inverse;
			if (toLocal == Matrix4x4.zero) return Physics.RayBox(this, toWorld, mesh.bounds, ray, out hit);
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
			Vector3[] v = mesh.VerticesRaw;
			Vector2[] uv = mesh.UvRaw;
			int[] tris = mesh.TrianglesRaw;
			float best = float.PositiveInfinity;
			// Triangles are hit from both faces, unlike Unity, where raycasts skip the back faces
			// of a mesh collider unless Physics.queriesHitBackfaces is set.
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
				Vector3 pv = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, pv);
				if (Mathf.Abs(det) < 1e-12f) continue;
				Vector3 tv = o - a;
				float u = Vector3.Dot(tv, pv) / det;
				if (u < 0f || u > 1f) continue;
				Vector3 qv = Vector3.Cross(tv, e1);
				float w = Vector3.Dot(d, qv) / det;
				if (w < 0f || u + w > 1f) continue;
				float t = Vector3.Dot(e2, qv) / det;
				if (t < 0f || t >= best) continue;
				best = t;
				Vector3 n = toLocal.transpose.MultiplyVector(Vector3.Cross(e1, e2)).normalized;
				if (Vector3.Dot(n, ray.direction) > 0f) n = -n;
				Vector2 tex = uv.Length == v.Length ? uv[tris[i]] * (1f - u - w) + uv[tris[i + 1]] * u + uv[tris[i + 2]] * w : Vector2.zero;
				hit = new RaycastHit { hitCollider = this, point = ray.GetPoint(t), distance = t, normal = n, uv = tex };
			}
			return best < float.PositiveInfinity;
		}
	}

	public class Rigidbody : Component
	{
		bool sleeping;

		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		/// <summary>
		/// Velocity and angular velocity are only stored and nothing integrates them, unlike Unity,
		/// whose physics step moves a non-kinematic body and applies gravity and drag.
		/// </summary>
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		/// <summary>
		/// Sleep and WakeUp only flip a flag, whereas in Unity a sleeping body stops being
		/// simulated until something wakes it.
		/// </summary>
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }

		// No physics engine: forces only wake the body.
	}

	public class ConstantForce : Behaviour
	{
		/// <summary>
		/// The forces and torque are only stored here, while Unity applies them to the attached
		/// Rigidbody on each physics step.
		/// </summary>
		public Vector3 force { get; set; }
		public Vector3 relativeForce { get; set; }
		public Vector3 torque { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collision() { }
		internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
		{
			collider = other;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts ?? Array.Empty<ContactPoint>();
		}

		public Vector3 relativeVelocity { get; private set; }
		public Collider collider { get; private set; }
		public ContactPoint[] contacts { get; private set; } = Array.Empty<ContactPoint>();
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct LayerMask
	{
		// Unity's built-in layers and the user layers the project names (from 8 up).
		static readonly string[] names = BuildNames();
		static string[] BuildNames()
		{
			var n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			n[8] = "GUI"; n[9] = "GUI (3D)"; n[10] = "Background";
			return n;
		}

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default;
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(new Ray(origin, direction), out _); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(new Ray(origin, direction), out _, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out _, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
		// Every enabled collider of an active object on the mask, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Hit(ray, out RaycastHit hit) && hit.distance <= distance) hits.Add(hit);
			}
			// Sorted by distance here, while Unity gives RaycastAll results in no set order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }

		// The axis-aligned box around a local box put through a transform.
		internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
		{
			Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
			var ext = new Vector3(
				Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
				Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
				Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
			return new Bounds(c, ext * 2f);
		}

		// Ray against a local box placed by a transform (an oriented box); the uv runs 0..1 across the face that is hit.
		internal static bool RayBox(Collider collider, Matrix4x4 toWorld, Bounds box, Ray ray, out RaycastHit hit)
		{
			hit = default;
			Matrix4x4 toLocal = toWorld.inverse;
			if (toLocal == Matrix4x4.zero)
			{
				// A flattened transform: the world box around it.
				Bounds world = TransformBounds(toWorld, box);
				if (!world.IntersectRay(ray, out float enter) || enter < 0f) return false;
				hit = new RaycastHit { hitCollider = collider, point = ray.GetPoint(enter), distance = enter, normal = -ray.direction };
				return true;
			}
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
			Vector3 lo = box.min, hi = box.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
			}
			if (axis < 0 || tmin > tmax || tmin < 0f) return false;
			Vector3 p = o + d * tmin;
			var n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			int ua = axis == 0 ? 2 : 0, va = axis == 1 ? 2 : 1;
			Vector3 size = box.size;
			// A box hit gets a face uv here, unlike Unity, whose textureCoord is Vector2.zero for
			// any collider other than a MeshCollider.
			var uv = new Vector2(size[ua] == 0f ? 0f : (p[ua] - lo[ua]) / size[ua], size[va] == 0f ? 0f : (p[va] - lo[va]) / size[va]);
			hit = new RaycastHit { hitCollider = collider, point = toWorld.MultiplyPoint3x4(p), distance = tmin, normal = toLocal.transpose.MultiplyVector(n).normalized, uv = uv };
			return true;
		}
	}
}
