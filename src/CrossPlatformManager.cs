using UnityEngine;

public static class CrossPlatformManager
{
	/// <summary>
	/// The data folder, ending in a separator: callers append file names.
	/// </summary>
	public static string DocumentRoot()
	{
		string path = Application.persistentDataPath;
		if (path.EndsWith("/") || path.EndsWith("\\"))
		{
			return path;
		}
		return path + "/";
	}

	public static string GetUDID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	// Analytics key naming the build's platform.
	public static string GetFlurryPlatformIdentifier()
	{
		return CurrentPlatformSetting.currentPlatform.ToString();
	}
}
