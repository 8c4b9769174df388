// Stand-in for Unity's renderers, materials, shaders, meshes, textures, sprites and cameras: plain state
// holders (no renderer); Camera does the real orthographic screen/world conversion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
		/// <summary>
		/// Unity returns one fixed id per property name, but here the id is the string's hash,
		/// which can collide between names and changes between runs on .NET Core. No Material
		/// method here takes such an id.
		/// </summary>
		public static int PropertyToID(string name) => name.GetHashCode();
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			properties = new Dictionary<string, object>(source.properties);
		}
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => Get("_MainTex_ST", Vector2.one); set => properties["_MainTex_ST"] = value; }
		T Get<T>(string key, T fallback) => properties.TryGetValue(key, out object v) && v is T t ? t : fallback;
		public void SetColor(string name, Color value) => properties[name] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float value) => properties[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetInt(string name, int value) => properties[name] = (float)value;
		public void SetVector(string name, Vector4 value) => properties[name] = value;
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
		public void SetTexture(string name, Texture value) => properties[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetTextureOffset(string name, Vector2 value) => properties[name + "_Offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "_Offset", Vector2.zero);
		public bool HasProperty(string name) => properties.ContainsKey(name);
		/// <summary>Not Unity API: the values that were set, for the host to show.</summary>
		public IEnumerable<KeyValuePair<string, object>> Values() => properties;
		internal override Object CloneAsset() => new Material(this);
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>A texture's pixels, held in memory.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[width * height];
		}
		public TextureFormat format { get; private set; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(a, b, fy);
		}
		public void SetPixels(Color[] colors) { if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available"); pixels = (Color[])colors.Clone(); }
		public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
		public bool Resize(int w, int h, TextureFormat f, bool mip) { format = f; return Resize(w, h); }
		/// <summary>
		/// Both overloads are empty because the pixels live only in this array and GetPixel already
		/// sees them, whereas Unity's Apply uploads them to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>The pixels as 8-bit RGBA rows behind a small header (not PNG: no image codec here).</summary>
		public byte[] EncodeToPNG()
		{
			var bytes = new List<byte>(BitConverter.GetBytes(width).Concat(BitConverter.GetBytes(height)));
			foreach (Color c in pixels) bytes.AddRange(new[] { c.r, c.g, c.b, c.a }.Select(v => (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255)));
			return bytes.ToArray();
		}
		/// <summary>
		/// Only the width, height and RGBA bytes that EncodeToPNG writes can be read back; Unity
		/// decodes real PNG or JPG files instead.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data.Length < 8) return false;
			int w = BitConverter.ToInt32(data, 0), h = BitConverter.ToInt32(data, 4);
			if (data.Length != 8 + w * h * 4) return false;
			Resize(w, h);
			for (int i = 0; i < w * h; i++) pixels[i] = new Color(data[8 + i * 4] / 255f, data[9 + i * 4] / 255f, data[10 + i * 4] / 255f, data[11 + i * 4] / 255f);
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Bounds bounds { get; set; }
		/// <summary>
		/// The pivot is ignored and the bounds are centred on the origin at a fixed 100 pixels per
		/// unit, so a 64×32 rect gives a size of 0.64×0.32. Unity places the bounds relative to the
		/// pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, bounds = new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0) / 100f) };
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount => vertices.Length;
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; triangles = new int[0]; }
		public void Clear(bool keepVertexLayout) => Clear();
		public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
		/// <summary>
		/// Only channel 0 is kept and UVs for any other channel are dropped, whereas Unity stores
		/// each channel.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); }
		public void SetColors(List<Color> c) => colors = c.ToArray();
		/// <summary>
		/// The submesh index is ignored, so each call replaces all triangles, whereas Unity keeps a
		/// triangle list per submesh.
		/// </summary>
		public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
		public void SetTriangles(int[] t, int submesh) => triangles = (int[])t.Clone();
		public void MarkDynamic() { }
		/// <summary>
		/// Every normal becomes Vector3.back whatever the triangles are, whereas Unity computes
		/// normals from the triangles.
		/// </summary>
		public void RecalculateNormals() => normals = vertices.Select(_ => Vector3.back).ToArray();
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = default; return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		internal override Object CloneAsset() => new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone(), normals = (Vector3[])normals.Clone(), colors = (Color[])colors.Clone(), triangles = (int[])triangles.Clone(), bounds = bounds };
	}

	public class MeshFilter : Component
	{
		Mesh meshInstance;
		public Mesh sharedMesh { get; set; }
		// like Unity: reading mesh gives this filter its own copy of the shared mesh
		public Mesh mesh
		{
			get
			{
				if (meshInstance == null || meshInstance != sharedMesh)
					meshInstance = sharedMesh = sharedMesh != null ? (Mesh)sharedMesh.CloneAsset() : new Mesh();
				return meshInstance;
			}
			set => sharedMesh = meshInstance = value;
		}
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool ownMaterials;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public Material sharedMaterial { get => shared.FirstOrDefault(); set { shared = new[] { value }; ownMaterials = false; } }
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); ownMaterials = false; } }
		// like Unity: reading material gives this renderer its own copies
		public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
		public Material[] materials
		{
			get
			{
				if (!ownMaterials) { shared = shared.Select(m => m == null ? null : new Material(m)).ToArray(); ownMaterials = true; }
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); ownMaterials = true; }
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
				if (m == null || m.vertexCount == 0) return base.bounds;
				var b = new Bounds(transform.TransformPoint(m.vertices[0]), Vector3.zero);
				foreach (Vector3 v in m.vertices) b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}
	public class LineRenderer : Renderer
	{
		Vector3[] positions = { Vector3.zero, Vector3.forward };
		public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public void SetPosition(int index, Vector3 p) => positions[index] = p;
		public Vector3 GetPosition(int index) => positions[index];
		public void SetPositions(Vector3[] p) { positions = (Vector3[])p.Clone(); }
		public void SetVertexCount(int count) => positionCount = count;
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	/// <summary>An orthographic camera: converts between screen pixels and world points.</summary>
	public class Camera : Behaviour
	{
		public static Camera main => UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public static Camera[] allCameras => UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public float aspect => pixelWidth / (float)Math.Max(1, pixelHeight);
		public int pixelWidth => (int)(Screen.width * rect.width);
		public int pixelHeight => (int)(Screen.height * rect.height);
		public Shader replacementShader { get; private set; }
		public void SetReplacementShader(Shader shader, string tag) => replacementShader = shader;
		public void ResetReplacementShader() => replacementShader = null;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			var local = new Vector3((p.x / Math.Max(1, pixelWidth) * 2 - 1) * w, (p.y / Math.Max(1, pixelHeight) * 2 - 1) * h, p.z);
			return transform.TransformPoint(new Vector3(local.x / transform.lossyScale.x, local.y / transform.lossyScale.y, local.z / transform.lossyScale.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Vector3.Scale(transform.InverseTransformPoint(p), transform.lossyScale);
			float h = orthographicSize, w = h * aspect;
			return new Vector3((local.x / w + 1) / 2 * pixelWidth, (local.y / h + 1) / 2 * pixelHeight, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z));
		public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
	}
}
