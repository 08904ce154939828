// Part of the engine stand-in (UnityEngine): rendering objects. They keep the values set and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		static readonly HashSet<string> _globalKeywords = new HashSet<string>();

		public static int globalMaximumLOD { get; set; }

		public int maximumLOD { get; set; }

		/// <summary>
		/// This stub always gives true; Unity reports whether the shader can run on the current
		/// graphics hardware.
		/// </summary>
		public bool isSupported
		{
			get { return true; }
		}

		Shader(string name)
		{
			this.name = name;
			maximumLOD = int.MaxValue;
		}

		/// <summary>A placeholder shader with the name (the same object for the same name).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader shader;
			// Any non-null name gets a shader here, built on first use and rebuilt once destroyed;
			// Unity gives null for a name that matches no shader.
			if (!_shaders.TryGetValue(name, out shader) || shader._destroyed)
			{
				shader = new Shader(name);
				_shaders[name] = shader;
			}
			return shader;
		}

		public static void EnableKeyword(string keyword)
		{
			_globalKeywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			_globalKeywords.Remove(keyword);
		}

		public static bool IsKeywordEnabled(string keyword)
		{
			return _globalKeywords.Contains(keyword);
		}

		/// <summary>
		/// These global setters drop their values in this stub; Unity stores them for every shader
		/// to read.
		/// </summary>
		public static void SetGlobalVector(string propertyName, Vector4 vec) { }
		public static void SetGlobalColor(string propertyName, Color color) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalTexture(string propertyName, Texture tex) { }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }

		public static int PropertyToID(string name)
		{
			return Animator.StringToHash(name);
		}

		internal static void ResetState()
		{
			_shaders.Clear();
			_globalKeywords.Clear();
			globalMaximumLOD = int.MaxValue;
		}

		static Shader()
		{
			globalMaximumLOD = int.MaxValue;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();
		readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, string> _tags = new Dictionary<string, string>();
		string[] _keywords = new string[0];

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
			renderQueue = 2000;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			CopyPropertiesFromMaterial(source);
		}

		/// <summary>
		/// The contents are ignored and the material uses the shader named "Diffuse"; Unity builds
		/// the shader from the given source.
		/// </summary>
		public Material(string contents)
		{
			shader = Shader.Find("Diffuse");
			renderQueue = 2000;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; }

		public string[] shaderKeywords
		{
			get { return (string[])_keywords.Clone(); }
			set { _keywords = value != null ? (string[])value.Clone() : new string[0]; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		/// <summary>
		/// This is true only for a float, vector, color, texture or matrix set on this material;
		/// texture offsets and scales are not checked. Unity asks the shader whether it declares
		/// the property.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return _floats.ContainsKey(propertyName) || _vectors.ContainsKey(propertyName) || _colors.ContainsKey(propertyName)
				|| _textures.ContainsKey(propertyName) || _matrices.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return _floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetInt(string propertyName, int value) { _floats[propertyName] = value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetVector(string propertyName, Vector4 vector) { _vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return _vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return _colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return _textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { _matrices[propertyName] = matrix; }
		public Matrix4x4 GetMatrix(string propertyName) { Matrix4x4 m; return _matrices.TryGetValue(propertyName, out m) ? m : Matrix4x4.identity; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }

		public string GetTag(string tag, bool searchFallbacks)
		{
			return GetTag(tag, searchFallbacks, string.Empty);
		}

		/// <summary>
		/// searchFallbacks is ignored and only tags set through SetOverrideTag are found; Unity
		/// also reads the tags of the shader and its fallbacks.
		/// </summary>
		public string GetTag(string tag, bool searchFallbacks, string defaultValue)
		{
			string value;
			return _tags.TryGetValue(tag, out value) ? value : defaultValue;
		}

		public void SetOverrideTag(string tag, string val)
		{
			_tags[tag] = val;
		}

		public void EnableKeyword(string keyword)
		{
			if (Array.IndexOf(_keywords, keyword) >= 0) return;
			List<string> list = new List<string>(_keywords);
			list.Add(keyword);
			_keywords = list.ToArray();
		}

		public void DisableKeyword(string keyword)
		{
			List<string> list = new List<string>(_keywords);
			list.Remove(keyword);
			_keywords = list.ToArray();
		}

		public bool IsKeywordEnabled(string keyword)
		{
			return Array.IndexOf(_keywords, keyword) >= 0;
		}

		public void CopyPropertiesFromMaterial(Material source)
		{
			Copy(source._floats, _floats);
			Copy(source._vectors, _vectors);
			Copy(source._colors, _colors);
			Copy(source._textures, _textures);
			Copy(source._matrices, _matrices);
			Copy(source._offsets, _offsets);
			Copy(source._scales, _scales);
			Copy(source._tags, _tags);
			_keywords = (string[])source._keywords.Clone();
		}

		static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
		{
			foreach (KeyValuePair<string, T> pair in from) to[pair.Key] = pair.Value;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height);
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			_pixels[y * width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return _pixels[y * width + x];
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be width * height");
			Array.Copy(colors, _pixels, colors.Length);
		}

		public Color[] GetPixels()
		{
			return (Color[])_pixels.Clone();
		}

		/// <summary>
		/// The Apply overloads do nothing here; Unity uploads the pixels to the graphics card.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public bool Resize(int width, int height)
		{
			this.width = Math.Max(0, width);
			this.height = Math.Max(0, height);
			_pixels = new Color[this.width * this.height];
			return true;
		}

		/// <summary>Takes the size from PNG or JPEG data (the pixels are not decoded: the image stays blank).</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) return false;
			Resize(w, h);
			return true;
		}

		/// <summary>
		/// This stub returns an empty array; Unity returns the texture encoded as PNG data.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}

		static bool ImageSize(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return w > 0 && h > 0;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Renderer : Component
	{
		// a prefab names its renderer's materials by their Resources paths
		[SerializeField] Material[] _materials = new Material[0];
		bool _instanced;

		public bool enabled { get; set; }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; }
		public int lightmapIndex { get; set; }

		public Renderer()
		{
			enabled = true;
		}

		/// <summary>
		/// This is always false here; Unity gives true while any camera sees the renderer.
		/// </summary>
		public bool isVisible
		{
			get { return false; }
		}

		/// <summary>
		/// The box has zero size at the transform's position; Unity gives the world-space box
		/// around the rendered geometry.
		/// </summary>
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0) _materials = new Material[1];
				_materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// <summary>The renderer's own copies of its materials (made on first use, as the engine does).</summary>
		public Material material
		{
			get
			{
				Instantiate();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				_instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Instantiate();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				_instanced = true;
			}
		}

		void Instantiate()
		{
			if (_instanced) return;
			_instanced = true;
			for (int i = 0; i < _materials.Length; i++)
			{
				if (_materials[i] == null) continue;
				Material copy = new Material(_materials[i]);
				copy.name = _materials[i].name + " (Instance)";
				_materials[i] = copy;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; }
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }

		public SkinnedMeshRenderer()
		{
			bones = new Transform[0];
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];

		public bool useWorldSpace { get; set; }
		public float startWidth { get; private set; }
		public float endWidth { get; private set; }
		public Color startColor { get; private set; }
		public Color endColor { get; private set; }

		public int positionCount
		{
			get { return _positions.Length; }
		}

		public void SetVertexCount(int count)
		{
			Array.Resize(ref _positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= _positions.Length) return;
			_positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return _positions[index];
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; }
		public float startWidth { get; set; }
		public float endWidth { get; set; }
		public bool autodestruct { get; set; }
	}

	public class MeshFilter : Component
	{
	}

	public class Light : Behaviour
	{
		public Light()
		{
			color = Color.white;
			intensity = 1f;
			range = 10f;
			spotAngle = 30f;
			type = LightType.Point;
			cullingMask = -1;
		}

		public LightType type { get; set; }
		public Color color { get; set; }
		public float intensity { get; set; }
		public float range { get; set; }
		public float spotAngle { get; set; }
		public int cullingMask { get; set; }
		public LightShadows shadows { get; set; }
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public class GUISkin : ScriptableObject
	{
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
