/// <summary>
/// Core state of a star; Star.Freeze sets Freezed.
/// </summary>
public enum StarStatus
{
	Normal,
	Freezed
}
