/// <summary>
/// News from the game's server. No news source is reachable in this build, so there is never news
/// to show.
/// </summary>
public class NewsManager
{
	private static NewsManager _instance;

	public static NewsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NewsManager();
			}
			return _instance;
		}
	}

	public bool ShouldShowNews()
	{
		return false;
	}

	public void ShowCurrentNews()
	{
	}
}
