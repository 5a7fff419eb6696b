/// <summary>
/// Stored as an int in the level data.
/// </summary>
public enum StarType
{
	Bamboo,
	Doom
}
