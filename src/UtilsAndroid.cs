using UnityEngine;

public class UtilsAndroid
{
	/*** C# side of UtilsAndroid that exposes API that you can call from within Unity ***/
	
	private static AndroidJavaObject _plugin;
	
	/// <summary>
	/// Runs once on first use; off Android, _plugin stays null and every method returns early.
	/// </summary>
	static UtilsAndroid()
	{
		if (Application.platform != RuntimePlatform.Android) return;
		// Find the plugin instance
		using (var pluginClass = new AndroidJavaClass("com.dratero.UtilsAndroid"))
			_plugin = pluginClass.CallStatic<AndroidJavaObject> ("instance");
	}
	
	public static void ShowStatusBarNotification(string title, string message, int timeInSecAfter, string notificationType)
	{
		if (Application.platform != RuntimePlatform.Android) return;
		// The wait is in whole seconds; the type string goes to the plugin as given.
		_plugin.Call("showStatusBarNotification", title, message, timeInSecAfter, notificationType); 
	}
	public static void StopAllStatusBarNotifications()
	{
		if (Application.platform != RuntimePlatform.Android) return;
		_plugin.Call("stopAllStatusBarNotifications");
	}
	
}
