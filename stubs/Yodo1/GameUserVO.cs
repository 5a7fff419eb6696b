// Stand-in for the publisher SDK's GameUserVO: the signed-in user a login answer carries.

public class GameUserVO
{
	public string playedId;
}
