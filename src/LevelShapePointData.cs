/*
 * Holds one shape vertex and its point type, and turns it into "x,y,type" text or an independent
 * copy.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelShapePointData
{
	public Vector2 point;
	public iSlash.ShapePointType type;

	public LevelShapePointData(Vector2 aPoint)
	{
		point = aPoint;
		type = iSlash.ShapePointType.Normal;
	}

	public LevelShapePointData(Vector2 aPoint, iSlash.ShapePointType aType)
	{
		point = aPoint;
		type = aType;
	}

	public string GetXMLString()
	{
		// Emits no enclosing tag, so the caller joins points with commas. Three values per point
		// are written.
		return point.x + "," + point.y + "," + (int)type;
	}

	public LevelShapePointData Clone()
	{
		return new LevelShapePointData(point, type);
	}
}
