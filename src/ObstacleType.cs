/// <summary>
/// Stored as an int in the level data.
/// </summary>
public enum ObstacleType
{
	Iron,
	FlatIron,
	Wood
}
