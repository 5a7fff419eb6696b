/// <summary>
/// Stored as an int in the level data ("rt", left out for None). STATIC is another name of None.
/// </summary>
public enum MoveableRotateType
{
	None = 0,
	STATIC = None,
	CW = 1
}
