// Stand-in for the engine: meshes, renderers and bounds hold state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 a = min, b = max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 a = min, b = max;
			a = new Vector3(Mathf.Min(a.x, point.x), Mathf.Min(a.y, point.y), Mathf.Min(a.z, point.z));
			b = new Vector3(Mathf.Max(b.x, point.x), Mathf.Max(b.y, point.y), Mathf.Max(b.z, point.z));
			center = (a + b) * 0.5f;
			extents = (b - a) * 0.5f;
		}

		/// <summary>The world box around this local box seen through the transform.</summary>
		internal Bounds ToWorld(Transform t)
		{
			Vector3 a = min, b = max;
			Bounds w = new Bounds(t.TransformPoint(a), Vector3.zero);
			for (int i = 1; i < 8; i++)
				w.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? b.x : a.x, (i & 2) != 0 ? b.y : a.y, (i & 4) != 0 ? b.z : a.z)));
			return w;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.vertices = (Vector3[])vertices.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.colors = (Color[])colors.Clone();
			m.triangles = (int[])triangles.Clone();
			m.bounds = bounds;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>The copy this filter made, and the filter it was made by (a clone makes its own).</summary>
		Mesh instance;
		int ownerId;

		/// <summary>This filter's own copy of the mesh, made on first read.</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && (!ReferenceEquals(sharedMesh, instance) || ownerId != GetInstanceID()))
				{
					instance = sharedMesh.Copy();
					sharedMesh = instance;
					ownerId = GetInstanceID();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		/// <summary>The materials this renderer made for itself, and the renderer they were made by (a
		/// clone starts without its own).</summary>
		List<Material> owned = new List<Material>();
		int ownerId;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set
			{
				if (sharedMaterials.Length == 0)
					sharedMaterials = new Material[1];
				sharedMaterials[0] = value;
			}
		}

		/// <summary>This renderer's own copies of its materials, made on first read.</summary>
		public Material[] materials
		{
			get
			{
				if (ownerId != GetInstanceID())
				{
					owned.Clear();
					ownerId = GetInstanceID();
				}
				for (int i = 0; i < sharedMaterials.Length; i++)
				{
					Material m = sharedMaterials[i];
					if (m != null && !owned.Exists(o => ReferenceEquals(o, m)))
					{
						sharedMaterials[i] = new Material(m);
						sharedMaterials[i].name = m.name + " (Instance)";
						owned.Add(sharedMaterials[i]);
					}
				}
				return (Material[])sharedMaterials.Clone();
			}
			set { sharedMaterials = (Material[])value.Clone(); }
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; }
		}

		/// <summary>The world box of the mesh, or a point at the object when there is none.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				if (f != null && f.sharedMesh != null)
					return f.sharedMesh.bounds.ToWorld(transform);
				return new Bounds(transform.position, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		/// <summary>Two points, as a new line renderer has.</summary>
		Vector3[] positions = new Vector3[2];

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TrailRenderer : Renderer
	{
	}

	/// <summary>Immediate drawing: holds the current state, draws nothing.</summary>
	public static class GL
	{
		public const int QUADS = 7;

		static int matrixDepth;
		static int mode = -1;
		static UnityEngine.Color color = UnityEngine.Color.white;
		static int vertexCount;

		public static void PushMatrix() { matrixDepth++; }
		public static void PopMatrix() { matrixDepth--; }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { GL.mode = mode; vertexCount = 0; }
		public static void End() { mode = -1; }
		public static void Color(UnityEngine.Color c) { color = c; }
		public static void Vertex(Vector3 v) { vertexCount++; }
	}

	/// <summary>Editor gizmos: nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
