/// <summary>
/// The level scene's sound player.
/// </summary>
public class GameSoundManager : SoundManager
{
	public void PlaySlashWrong()
	{
		Play("Slash Wrong");
	}

	public void PlayIronCollide()
	{
		Play("Iron Collide");
	}
}
