// Stand-in for Unity's UnityEngine.SpriteRenderer (engine stand-in, not the real engine). Keeps the values set on it.

namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		private Sprite _sprite;
		private Color _color = Color.white;
		private bool _flipX;
		private bool _flipY;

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

		public bool flipX
		{
			get { return _flipX; }
			set { _flipX = value; }
		}

		public bool flipY
		{
			get { return _flipY; }
			set { _flipY = value; }
		}

		internal override bool GetLocalBounds(out Bounds local)
		{
			if (_sprite == null)
			{
				local = new Bounds();
				return false;
			}
			local = _sprite.bounds;
			Vector3 c = local.center;
			if (_flipX)
				c.x = -c.x;
			if (_flipY)
				c.y = -c.y;
			local.center = c;
			return true;
		}
	}
}
