// Stand-in for TextMesh Pro's TMPro.TextContainer (text component plug-in): the box a text is laid out in.
using System;
using UnityEngine;

namespace TMPro
{
	[Serializable]
	public class TextContainer
	{
		[SerializeField] float _width = 20f;
		[SerializeField] float _height = 5f;

		public float width
		{
			get { return _width; }
			set { _width = value; }
		}

		public Vector2 size
		{
			get { return new Vector2(_width, _height); }
		}
	}
}
