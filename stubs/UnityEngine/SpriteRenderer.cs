// Stand-in for Unity's UnityEngine.SpriteRenderer (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		private Sprite _sprite;
		private Color _color = Color.white;

		public Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		internal override bool GetLocalBounds(out Bounds local)
		{
			if (_sprite == null)
			{
				local = new Bounds();
				return false;
			}
			local = _sprite.bounds;
			return true;
		}
	}
}
