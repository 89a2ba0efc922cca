// Stand-in for Unity's rendering parts: renderers, materials, textures, cameras and lights hold
// their state and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_enabled = true;
		Material m_material;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Material sharedMaterial { get { return m_material ?? (m_material = new Material((Shader)null)); } set { m_material = value; } }
		/// <summary>
		/// Gives the shared material itself, unlike Unity, which copies it for this renderer on
		/// first access so that changes do not reach other renderers.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { m_material = value; } }
		public Material[] materials { get { return new[] { material }; } set { m_material = value.FirstOrDefault(); } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public bool isVisible { get { return m_enabled && gameObject.activeInHierarchy; } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public int sortingOrder { get; set; }
		/// <summary>
		/// A box from position and scale only, not from the mesh as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never null here, even for an unknown name, whereas Unity returns null.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public int renderQueue { get; set; } = 2000;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; m_props = new Dictionary<string, object>(source.m_props); name = source.name; }
		Material() { }
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST", Vector2.one); } set { m_props["_MainTex_ST"] = value; } }
		public int renderQueue { get; set; }
		T Get<T>(string key, T fallback) { return m_props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public void SetColor(string name, Color value) { m_props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { m_props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture value) { m_props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 offset) { m_props[name + "_Offset"] = offset; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 scale) { m_props[name + "_ST"] = scale; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST", Vector2.one); }
		/// <summary>
		/// Always true, unlike Unity, which checks the shader for the property.
		/// </summary>
		public bool HasProperty(string name) { return true; }
		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color[width * height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		Texture2D() : this(1, 1) { }
		/// <summary>
		/// Nothing is decoded: width, height and pixels stay as they were, and any non-empty array
		/// gives true, while Unity loads the image and resizes the texture to it.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public void SetPixels(Color[] colors) { if (colors.Length == m_pixels.Length) colors.CopyTo(m_pixels, 0); }
		public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? m_pixels[y * width + x] : Color.clear; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public void Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; }
	}
	public class RenderTexture : Texture { }
	public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
		float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Abs(transform.position.z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			// Camera rotation is ignored here: the point is offset from the camera's position as
			// if the camera looked down +z, while Unity uses the full transform.
			float hh = orthographic ? orthographicSize : Mathf.Max(1e-3f, (p.z - transform.position.z)) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 d = p - transform.position;
			return new Vector3((d.x / (hh * aspect) + 1f) * 0.5f * Screen.width, (d.y / hh + 1f) * 0.5f * Screen.height, d.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float hh = orthographic ? orthographicSize : Mathf.Max(1e-3f, s.z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return transform.position + new Vector3((s.x / Screen.width * 2f - 1f) * hh * aspect, (s.y / Screen.height * 2f - 1f) * hh, s.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
		public void Render() { }
	}
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public class Font : Object { }
}
