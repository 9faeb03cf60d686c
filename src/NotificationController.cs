/// <summary>
/// Local notifications, shown as Android status-bar notifications by UtilsAndroid (which does
/// nothing on other platforms).
/// </summary>
public static class NotificationController
{
	// action is the button label of an iOS alert; the status bar has none.
	public static void ScheduleLocalNotification(int seconds, string title, string message, string action, string type)
	{
		UtilsAndroid.ShowStatusBarNotification(title, message, seconds, type);
	}

	public static void CancelAllLocalNotifications()
	{
		UtilsAndroid.StopAllStatusBarNotifications();
	}
}
