/// <summary>
/// The keys Crypto is given: GP11 to encrypt saves, GP12 to decrypt them, GP21 and GP22 for the
/// game data. The keys are hidden, so each one is null.
/// </summary>
public static class UserDData
{
	public static string GP11()
	{
		return null;
	}

	public static string GP12()
	{
		return null;
	}

	public static string GP21()
	{
		return null;
	}

	public static string GP22()
	{
		return null;
	}
}
