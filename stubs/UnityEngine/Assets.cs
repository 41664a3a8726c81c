// Stand-in for Unity's rendering, audio, animation and particles: plain holders of what the code
// sets and reads back. Nothing is drawn or played; a Mesh keeps its vertices and triangles, and a
// camera computes its rays and screen points from its transform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub, unlike Unity, where a name that matches no
		/// shader gives null.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Texture : Object
	{
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; }
		public int anisoLevel { get; set; }
	}
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }
		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
		public void Apply() { }
		/// Reads from the screen, which the stand-in never draws: the pixels read are blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++) for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}
		/// A real PNG of the pixels, 8-bit RGBA, top row first, written by StbImageWriteSharp.
		public byte[] EncodeToPNG()
		{
			var rgba = new List<byte>();
			for (int y = height - 1; y >= 0; y--)
				for (int x = 0; x < width; x++) { var c = GetPixel(x, y); foreach (var f in new[] { c.r, c.g, c.b, c.a }) rgba.Add((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255)); }
			var png = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(rgba.ToArray(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public static RenderTexture active { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool generateMips { get; set; }
	}
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32, Depth }

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetFloat(string prop, float value) { props[prop] = value; }
		public float GetFloat(string prop) { return props.TryGetValue(prop, out var v) ? (float)v : 0; }
		public void SetTexture(string prop, Texture value) { props[prop] = value; }
		public void SetTextureOffset(string prop, Vector2 offset) { props[prop + "_ST"] = offset; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		readonly List<int[]> subMeshes = new List<int[]> { new int[0] };
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Bounds bounds;
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public int vertexCount { get { return verts.Length; } }
		public int[] triangles { get { return subMeshes.SelectMany(t => t).ToArray(); } set { subMeshes.Clear(); subMeshes.Add((int[])value.Clone()); } }
		public int subMeshCount { get { return subMeshes.Count; } set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value > 0 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value); } }
		public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }
		public void SetTriangles(int[] tris, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); subMeshes[submesh] = (int[])tris.Clone(); }
		public void Clear() { verts = new Vector3[0]; uv = new Vector2[0]; normals = new Vector3[0]; subMeshes.Clear(); subMeshes.Add(new int[0]); bounds = default(Bounds); }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = default(Bounds); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Every normal comes out as a zero vector here, unlike Unity, which computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[verts.Length]; }
		public void Optimize() { }
		/// Joins the meshes into this one, each moved by its matrix, as one submesh when merged.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var vs = new List<Vector3>(); var uvs = new List<Vector2>(); var subs = new List<int[]>();
			foreach (var c in combine)
			{
				if (c.mesh == null) continue;
				int at = vs.Count;
				vs.AddRange(c.mesh.verts.Select(v => useMatrices ? c.transform.MultiplyPoint3x4(v) : v));
				uvs.AddRange(c.mesh.uv.Length == c.mesh.verts.Length ? c.mesh.uv : new Vector2[c.mesh.verts.Length]);
				subs.Add(c.mesh.GetTriangles(c.subMeshIndex).Select(i => i + at).ToArray());
			}
			// The combined normals are all zero here, whereas Unity carries the source meshes'
			// normals over.
			verts = vs.ToArray(); uv = uvs.ToArray(); normals = new Vector3[verts.Length];
			subMeshes.Clear();
			if (mergeSubMeshes) subMeshes.Add(subs.SelectMany(t => t).ToArray()); else subMeshes.AddRange(subs);
			if (subMeshes.Count == 0) subMeshes.Add(new int[0]);
			RecalculateBounds();
		}
		internal override Object CloneAsset()
		{
			var m = new Mesh { verts = (Vector3[])verts.Clone(), uv = (Vector2[])uv.Clone(), normals = (Vector3[])normals.Clone(), bounds = bounds };
			m.subMeshes.Clear(); m.subMeshes.AddRange(subMeshes.Select(t => (int[])t.Clone()));
			return m;
		}
	}
	public struct CombineInstance { public Mesh mesh; public int subMeshIndex; public Matrix4x4 transform; }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			// As the engine does: a filter with no mesh gets a new one; a shared one is copied for this filter.
			get { if (sharedMesh == null) { sharedMesh = new Mesh(); owned = true; } else if (!owned) { sharedMesh = (Mesh)Instantiate(sharedMesh); owned = true; } return sharedMesh; }
			set { sharedMesh = value; owned = true; }
		}
		bool owned;
	}

	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true;
		Material[] mats = new Material[0];
		bool instanced;
		/// Copies of the array, as the engine hands them out; material and materials make this renderer's own instances first.
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial { get { return mats.FirstOrDefault(); } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; instanced = false; } }
		public Material material { get { Instance(); return mats.FirstOrDefault(); } set { sharedMaterial = value; instanced = true; } }
		public Material[] materials { get { Instance(); return (Material[])mats.Clone(); } set { sharedMaterials = value; instanced = true; } }
		void Instance()
		{
			if (instanced) return;
			mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
			instanced = true;
		}
		internal virtual Bounds LocalBounds { get { var f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); } }
		/// The world bounds: the box around the local bounds' corners carried through the transform.
		public Bounds bounds
		{
			get
			{
				var lb = LocalBounds; var m = transform.localToWorldMatrix;
				var b = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public Bounds localBounds;
		internal override Bounds LocalBounds { get { return localBounds; } }
	}
	public class TrailRenderer : Renderer { public float time; }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth, aspect = (float)Screen.width / Screen.height;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];
		public Color backgroundColor;
		public RenderTexture targetTexture;
		public static Camera main { get { return Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
		Rect? rect;
		public Rect pixelRect { get { return rect ?? new Rect(0, 0, Screen.width, Screen.height); } set { rect = value; } }
		public void Render() { }
		/// <summary>
		/// Maps from the whole screen size and ignores pixelRect and aspect, whereas Unity maps
		/// screen points through the camera's own pixel rect.
		/// </summary>
		Vector3 View(Vector3 screen)
		{
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3((screen.x / Screen.width * 2 - 1) * t * Screen.width / Screen.height, (screen.y / Screen.height * 2 - 1) * t, 1);
		}
		public Ray ScreenPointToRay(Vector3 screen) { return new Ray(transform.position, transform.rotation * View(screen)); }
		public Vector3 ScreenToWorldPoint(Vector3 screen) { return transform.position + transform.rotation * (View(screen) * screen.z); }
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			var v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = v.z == 0 ? 1e-5f : v.z;
			return new Vector3((v.x / z / (t * Screen.width / Screen.height) + 1) * 0.5f * Screen.width, (v.y / z / t + 1) * 0.5f * Screen.height, v.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1, range = 10, shadowStrength = 1;
		public LightShadows shadows;
	}
	public enum LightShadows { None, Hard, Soft }

	public class AudioClip : Object
	{
		public float length { get; internal set; } = 1;
	}
	/// Keeps what it is told to play: a clip plays from Play until its length has passed (or for good when looped).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, pan, dopplerLevel = 1, time;
		public bool loop, mute, playOnAwake = true;
		public AudioVelocityUpdateMode velocityUpdateMode;
		float playedAt = float.NegativeInfinity; bool paused;
		public bool isPlaying { get { return clip != null && !paused && (loop || Time.time - playedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)); } }
		public void Play() { playedAt = Time.time; paused = false; }
		/// <summary>
		/// The scheduled time is ignored: the clip counts as playing from this call.
		/// </summary>
		public void PlayScheduled(double time) { Play(); }
		public void Pause() { paused = true; }
		public void Stop() { playedAt = float.NegativeInfinity; paused = false; }
		/// <summary>
		/// One-shots are dropped and never make isPlaying true, unlike Unity, where a one-shot that
		/// is sounding counts as playing.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		internal override void Awakened() { if (playOnAwake && clip != null) Play(); }
	}
	/// <summary>
	/// Real time since startup here, not the audio system's own clock as in Unity.
	/// </summary>
	public static class AudioSettings { public static double dspTime { get { return Time.realtimeSinceStartup; } } }
	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }
	public class AudioListener : Behaviour { public static float volume { get; set; } = 1; public static bool pause { get; set; } }

	/// Keeps the parameters, layer weights and the state last played.
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		internal string state;
		public float speed = 1;
		// The pose of the bones under it, kept when it starts and put back whenever it is switched on again, as animating does.
		Transform[] bones; Vector3[] bonePos; Quaternion[] boneRot;
		internal override void Awakened()
		{
			bones = GetComponentsInChildren<Transform>(true).Where(t => t != transform).ToArray();
			bonePos = bones.Select(t => t.localPos).ToArray(); boneRot = bones.Select(t => t.localRot).ToArray();
		}
		internal override void Switched(bool on)
		{
			if (on && bones != null) for (int i = 0; i < bones.Length; i++) if (bones[i]) { bones[i].localPos = bonePos[i]; bones[i].localRot = boneRot[i]; }
		}
		public static int StringToHash(string name) { unchecked { int h = 5381; foreach (var ch in name) h = h * 33 + ch; return h; } }
		public void SetBool(string name, bool v) { values[StringToHash(name)] = v; }
		public void SetBool(int id, bool v) { values[id] = v; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return values.TryGetValue(id, out var v) && (bool)v; }
		public void SetFloat(string name, float v) { values[StringToHash(name)] = v; }
		public void SetFloat(int id, float v) { values[id] = v; }
		/// <summary>
		/// Damping is ignored: the value is set at once, where Unity moves it toward the target
		/// over dampTime.
		/// </summary>
		public void SetFloat(string name, float v, float dampTime, float deltaTime) { SetFloat(name, v); }
		public float GetFloat(string name) { return values.TryGetValue(StringToHash(name), out var v) ? (float)v : 0; }
		public float GetLayerWeight(int layer) { return weights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1 : 0; }
		public void SetLayerWeight(int layer, float w) { weights[layer] = w; }
		/// <summary>
		/// Never in a transition here: CrossFade only switches the state at once, without Unity's
		/// blend over the duration.
		/// </summary>
		public bool IsInTransition(int layer) { return false; }
		public void Play(string s) { state = s; }
		public void Play(string s, int layer) { state = s; }
		public void Play(string s, int layer, float time) { state = s; }
		public void CrossFade(string s, float duration) { state = s; }
		public void CrossFade(string s, float duration, int layer) { state = s; }
		public void CrossFade(string s, float duration, int layer, float time) { state = s; }
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1, startSpeed = 5, startLifetime = 5;
		public bool loop = true, playOnAwake = true;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { }
		internal override void Awakened() { playing = playOnAwake; }
	}

	public class TextMesh : Component { public string text = ""; public float characterSize = 1; public Color color = Color.white; }

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1);
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static Material skybox { get; set; }
	}
	public static class QualitySettings
	{
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
		public static float shadowDistance { get; set; } = 150;
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;
	}
	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
	}
}
