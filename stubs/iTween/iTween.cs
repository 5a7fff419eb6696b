// Stand-in for the iTween animation plug-in's iTween class: the point at a fraction along a Catmull-Rom path.
using UnityEngine;

public class iTween
{
	// percent 0 is the first point of the path and 1 the last; the curve passes through every point.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		Vector3[] pts = new Vector3[path.Length + 2];
		System.Array.Copy(path, 0, pts, 1, path.Length);
		// End control points continue the first and last segments, or wrap round a closed path.
		pts[0] = pts[1] + (pts[1] - pts[2]);
		pts[pts.Length - 1] = pts[pts.Length - 2] + (pts[pts.Length - 2] - pts[pts.Length - 3]);
		if (pts[1] == pts[pts.Length - 2]) {
			pts[0] = pts[pts.Length - 3];
			pts[pts.Length - 1] = pts[2];
		}

		int sections = pts.Length - 3;
		int current = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - current;
		Vector3 a = pts[current];
		Vector3 b = pts[current + 1];
		Vector3 c = pts[current + 2];
		Vector3 d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
