/// <summary>
/// CloudController counts down to the next clouds only while Playing.
/// </summary>
public enum GameStatus
{
	Initializing,
	Starting,
	Playing,
	LevelCompleted,
	GameOver
}
