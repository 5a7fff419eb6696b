/// <summary>
/// A player's best result in one level.
/// </summary>
public class LevelProgressData
{
	public int score;
	public int stars;

	public LevelProgressData(int aScore, int aStars)
	{
		score = aScore;
		stars = aStars;
	}
}
