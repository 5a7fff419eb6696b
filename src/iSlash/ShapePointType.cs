namespace iSlash
{
	/// <summary>
	/// Kind of the edge that starts at a shape point. The level data writes the value as an int:
	/// 0 is Normal and any other value is read back as Curve.
	/// </summary>
	public enum ShapePointType
	{
		Normal,
		Curve,
		Iron
	}
}
