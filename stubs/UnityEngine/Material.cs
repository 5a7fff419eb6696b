// Stand-in for Unity's UnityEngine.Material (engine stand-in, not the real engine).
// Keeps the colours and textures set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		private Material()
		{
		}

		public Material(Shader shader)
		{
			if (shader != null)
				name = shader.name;
		}

		public Material(Material source)
		{
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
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

		public void SetFloat(string propertyName, float value)
		{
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

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return _textures.TryGetValue(propertyName, out value) ? value : null;
		}
	}
}
