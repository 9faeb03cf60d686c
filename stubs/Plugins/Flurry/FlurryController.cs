// Stands in for FlurryController, the game's wrapper over the Flurry analytics SDK: each event is
// written to the log instead of being sent.
using UnityEngine;

public static class FlurryController
{
	public static void LogEvent(string eventName)
	{
		Debug.Log("Analytics: " + eventName);
	}

	public static void LogEvent(string eventName, string key, string value)
	{
		Debug.Log("Analytics: " + eventName + " {" + key + ": " + value + "}");
	}
}
