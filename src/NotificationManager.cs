/// <summary>
/// Local and remote notifications. CNIOSNotificationManager does this job, so each call is passed
/// to it (it acts only on iOS).
/// </summary>
public class NotificationManager
{
	private static NotificationManager _instance;

	public static NotificationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NotificationManager();
			}
			return _instance;
		}
	}

	public void RegisterRemoteNotification()
	{
		CNIOSNotificationManager.Instance.RegistNotification();
	}

	public void ClearLocalNotifications()
	{
		CNIOSNotificationManager.Instance.CleanNotification();
	}

	/// <summary>
	/// Called when the app quits.
	/// </summary>
	public void AddLocalNofifications()
	{
		CNIOSNotificationManager.Instance.QuitNotification();
	}
}
