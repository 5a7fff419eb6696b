/// <summary>
/// Stored as an int in the level data ("at", left out for Fixed). Fixed uses the star's angle,
/// Random any angle, Range one between angleStart and angleStart + angle.
/// </summary>
public enum StarAngleType
{
	Fixed,
	Random,
	Range
}
