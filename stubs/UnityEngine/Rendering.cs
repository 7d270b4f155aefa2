// Stand-in for the Unity engine: renderers, meshes, materials, shaders, lights, line and text meshes (state only, nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = Array.Empty<Material>();

		public bool enabled { get; set; } = true;

		// The array is never changed in place, so copies made by Instantiate may share it.
		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? Array.Empty<Material>() : (Material[])value.Clone(); }
		}
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { SetSlot(0, value); }
		}

		// Unity's instancing: the first access gives this renderer its own copy of each shared material.
		public Material material
		{
			get { return shared.Length > 0 ? Own(0) : null; }
			set { SetSlot(0, value); }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++) Own(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		void SetSlot(int index, Material m)
		{
			var copy = new Material[Math.Max(shared.Length, index + 1)];
			Array.Copy(shared, copy, shared.Length);
			copy[index] = m;
			shared = copy;
		}

		Material Own(int index)
		{
			Material m = shared[index];
			if (m == null || ReferenceEquals(m.owner, this)) return m;
			var instance = (Material)m.CloneAsset();
			instance.name = m.name.EndsWith(" (Instance)") ? m.name : m.name + " (Instance)";
			instance.owner = this;
			SetSlot(index, instance);
			return instance;
		}

		// World bounds: the mesh bounds through the transform.
		public virtual Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
				return Physics.TransformBounds(transform.localToWorldMatrix, local);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		Mesh meshValue;

		public Mesh sharedMesh { get { return meshValue; } set { meshValue = value; } }
		// Unity's instancing: the first access gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (meshValue == null || ReferenceEquals(meshValue.owner, this)) return meshValue;
				var instance = (Mesh)meshValue.CloneAsset();
				instance.name = meshValue.name + " Instance";
				instance.owner = this;
				meshValue = instance;
				return instance;
			}
			set { meshValue = value; }
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] verticesValue = Array.Empty<Vector3>();
		Vector3[] normalsValue = Array.Empty<Vector3>();
		Vector2[] uvValue = Array.Empty<Vector2>();
		int[][] submeshes = { Array.Empty<int>() };
		internal MeshFilter owner;

		public Mesh() { }

		public Bounds bounds { get; set; }
		internal Vector3[] VerticesRaw { get { return verticesValue; } }
		internal Vector2[] UvRaw { get { return uvValue; } }
		internal int[] TrianglesRaw { get { return submeshes.Length == 1 ? submeshes[0] : triangles; } }

		// Every array property hands out and takes copies, as in Unity; setting the vertices recalculates the bounds.
		public Vector3[] vertices
		{
			get { return (Vector3[])verticesValue.Clone(); }
			set { verticesValue = value == null ? Array.Empty<Vector3>() : (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		public Vector3[] normals { get { return (Vector3[])normalsValue.Clone(); } set { normalsValue = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])uvValue.Clone(); } set { uvValue = Copy(value); } }
		static T[] Copy<T>(T[] a) { return a == null ? Array.Empty<T>() : (T[])a.Clone(); }

		public int subMeshCount
		{
			get { return submeshes.Length; }
			set
			{
				var next = new int[Math.Max(1, value)][];
				for (int i = 0; i < next.Length; i++) next[i] = i < submeshes.Length ? submeshes[i] : Array.Empty<int>();
				submeshes = next;
			}
		}
		public int[] triangles
		{
			get { return submeshes.SelectMany(s => s).ToArray(); }
			// Indices are stored without checking them against the vertex count, while Unity
			// rejects a triangle array with an index past the vertices and logs an error.
			set { submeshes = new[] { Copy(value) }; }
		}
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= submeshes.Length) subMeshCount = submesh + 1;
			var next = (int[][])submeshes.Clone();
			next[submesh] = Copy(triangles);
			submeshes = next;
		}

		public void RecalculateBounds()
		{
			if (verticesValue.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			var b = new Bounds(verticesValue[0], Vector3.zero);
			foreach (Vector3 v in verticesValue) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			var n = new Vector3[verticesValue.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = verticesValue[tris[i]], b = verticesValue[tris[i + 1]], c = verticesValue[tris[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normalsValue = n;
		}

		internal override Object CloneAsset()
		{
			var copy = (Mesh)base.CloneAsset();
			copy.owner = null;
			return copy;
		}

		// The vertex sets of Unity's built-in primitives (Cube 1x1x1, Sphere diameter 1, Plane 10x10 on XZ, Quad 1x1 on XY facing -z).
		internal static Mesh Primitive(PrimitiveType type)
		{
			var mesh = new Mesh { name = type.ToString() };
			var v = new List<Vector3>();
			var uv = new List<Vector2>();
			var t = new List<int>();
			switch (type)
			{
				case PrimitiveType.Quad:
					v.AddRange(new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) });
					uv.AddRange(new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) });
					t.AddRange(new[] { 0, 2, 1, 2, 3, 1 });
					break;
				case PrimitiveType.Plane:
					for (int z = 0; z <= 10; z++)
						for (int x = 0; x <= 10; x++)
						{
							v.Add(new Vector3(5f - x, 0f, 5f - z));
							uv.Add(new Vector2(1f - x / 10f, 1f - z / 10f));
						}
					for (int z = 0; z < 10; z++)
						for (int x = 0; x < 10; x++)
						{
							int i = z * 11 + x;
							t.AddRange(new[] { i, i + 1, i + 11, i + 1, i + 12, i + 11 });
						}
					break;
				case PrimitiveType.Sphere:
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder:
				{
					const int rings = 12, segments = 24;
					float halfHeight = type == PrimitiveType.Sphere ? 0f : 0.5f;
					for (int r = 0; r <= rings; r++)
					{
						float phi = Mathf.PI * r / rings;
						float y = 0.5f * Mathf.Cos(phi), ring = 0.5f * Mathf.Sin(phi);
						// For a cylinder every ring has radius 0.5 and y steps from 1 down to -1
						// (r = 6 gives 1 - 2 * 6 / 12 = 0), so only the side wall is built, while
						// Unity's built-in cylinder also has closed end caps.
						if (type == PrimitiveType.Cylinder) { ring = 0.5f; y = 1f - 2f * r / rings; }
						else y += r <= rings / 2 ? halfHeight : -halfHeight;
						for (int s = 0; s <= segments; s++)
						{
							float theta = 2f * Mathf.PI * s / segments;
							v.Add(new Vector3(ring * Mathf.Cos(theta), y, ring * Mathf.Sin(theta)));
							uv.Add(new Vector2((float)s / segments, 1f - (float)r / rings));
						}
					}
					for (int r = 0; r < rings; r++)
						for (int s = 0; s < segments; s++)
						{
							int i = r * (segments + 1) + s;
							t.AddRange(new[] { i, i + 1, i + segments + 1, i + 1, i + segments + 2, i + segments + 1 });
						}
					break;
				}
				default:
				{
					Vector3[] normals = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
					foreach (Vector3 n in normals)
					{
						Vector3 a = n.y != 0f ? Vector3.right : Vector3.up;
						Vector3 b = Vector3.Cross(n, a);
						int start = v.Count;
						foreach (Vector2 c in new[] { new Vector2(-1f, -1f), new Vector2(1f, -1f), new Vector2(-1f, 1f), new Vector2(1f, 1f) })
						{
							v.Add((n + a * c.x + b * c.y) * 0.5f);
							uv.Add(new Vector2((c.x + 1f) * 0.5f, (c.y + 1f) * 0.5f));
						}
						t.AddRange(new[] { start, start + 2, start + 1, start + 2, start + 3, start + 1 });
					}
					break;
				}
			}
			mesh.vertices = v.ToArray();
			mesh.uv = uv.ToArray();
			mesh.triangles = t.ToArray();
			mesh.RecalculateNormals();
			return mesh;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// The names of the properties the shader declares (the prefab JSON may list them).
		public string[] properties { get; set; } = Array.Empty<string>();

		public Shader() { }

		// Every shader the project names exists here: one Shader object per name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			// An unknown name still gives a shader here, unlike Unity, where Find returns null for
			// a shader it does not know.
			if (!found.TryGetValue(name, out Shader s) || !s) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal Renderer owner;

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			CopyFrom(source);
			name = source.name;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// Most shaders declare _Color and _MainTex; others are known when the shader lists them or a value was set.
		public bool HasProperty(string propertyName)
		{
			if (propertyName == "_Color" || propertyName == "_MainTex") return true;
			if (shader != null && shader.properties.Contains(propertyName)) return true;
			// A value set on the material makes the property count as present here, while Unity
			// answers only from the properties its shader declares.
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		// An unset color gives the usual default of Unity's built-in shaders.
		public Color GetColor(string propertyName)
		{
			if (colors.TryGetValue(propertyName, out Color c)) return c;
			switch (propertyName)
			{
				case "_Color": case "_ReflectColor": return Color.white;
				case "_TintColor": return new Color(0.5f, 0.5f, 0.5f, 0.5f);
				case "_SpecColor": return new Color(0.5f, 0.5f, 0.5f, 1f);
				default: return new Color(0f, 0f, 0f, 0f);
			}
		}
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }

		void CopyFrom(Material source)
		{
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		internal override Object CloneAsset() { return new Material(this); }
	}

	public enum LightType { Spot, Directional, Point, Area }

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions = Array.Empty<Vector3>();

		public bool useWorldSpace { get; set; } = true;
		Color startColor = Color.white, endColor = Color.white;
		float startWidth = 1f, endWidth = 1f;

		public void SetVertexCount(int count)
		{
			var next = new Vector3[Math.Max(0, count)];
			Array.Copy(positions, next, Math.Min(positions.Length, next.Length));
			positions = next;
		}
		public void SetPosition(int index, Vector3 position)
		{
			var next = (Vector3[])positions.Clone();
			next[index] = position;
			positions = next;
		}
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

		public override Bounds bounds
		{
			get
			{
				if (positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Vector3 World(Vector3 p) => useWorldSpace ? p : transform.TransformPoint(p);
				var b = new Bounds(World(positions[0]), Vector3.zero);
				foreach (Vector3 p in positions) b.Encapsulate(World(p));
				return b;
			}
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
