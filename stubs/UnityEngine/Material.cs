// Stand-in for Unity's UnityEngine.Material (engine stand-in, not the real engine).
// Keeps the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		private Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			if (shader != null)
				name = shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			_floats = new Dictionary<string, float>(source._floats);
			_colors = new Dictionary<string, Color>(source._colors);
			_vectors = new Dictionary<string, Vector4>(source._vectors);
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; }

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

		public bool HasProperty(string propertyName)
		{
			return _floats.ContainsKey(propertyName) || _colors.ContainsKey(propertyName) || _vectors.ContainsKey(propertyName) || _textures.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value)
		{
			_floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float value;
			return _floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public int GetInt(string propertyName)
		{
			return (int)GetFloat(propertyName);
		}

		// A colour never set reads as white, the usual default of a shader's colour property.
		public void SetColor(string propertyName, Color color)
		{
			_colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color value;
			return _colors.TryGetValue(propertyName, out value) ? value : Color.white;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			_vectors[propertyName] = vector;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 value;
			return _vectors.TryGetValue(propertyName, out value) ? value : Vector4.zero;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return _textures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			Vector4 v = GetTextureST(propertyName);
			SetVector(propertyName + "_ST", new Vector4(v.x, v.y, offset.x, offset.y));
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector4 v = GetTextureST(propertyName);
			return new Vector2(v.z, v.w);
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			Vector4 v = GetTextureST(propertyName);
			SetVector(propertyName + "_ST", new Vector4(scale.x, scale.y, v.z, v.w));
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector4 v = GetTextureST(propertyName);
			return new Vector2(v.x, v.y);
		}

		private Vector4 GetTextureST(string propertyName)
		{
			Vector4 value;
			return _vectors.TryGetValue(propertyName + "_ST", out value) ? value : new Vector4(1f, 1f, 0f, 0f);
		}
	}
}
