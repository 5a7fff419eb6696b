// Stand-in for Vectrosity's Vectrosity.VectorLine (line drawing plug-in): a line's settings and its game object; draws nothing.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public GameObject vectorObject;
		public Material material;
		public float textureScale;
		public int sortingOrder;
		public int sortingLayerID;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins = Joins.None)
		{
			vectorObject = new GameObject(name);
			this.material = material;
		}

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
		{
			vectorObject = new GameObject(name);
			this.material = material;
		}

		// The layer of the line's game object.
		public int layer
		{
			get { return vectorObject.layer; }
			set { vectorObject.layer = value; }
		}

		public void Draw3D()
		{
		}

		// Draw3D again every frame.
		public void Draw3DAuto()
		{
		}
	}
}
