/// <summary>
/// Three outcomes of a play, in lowercase: win, lose, retry.
/// </summary>
public enum DPGamePlayResult
{
	win,
	lose,
	retry
}
