using UnityEngine;

public static class LoadScene
{
	// The scene that was loaded when the last LoadLevel was asked for.
	public static string PreviousScene = string.Empty;

	// Kept across scenes (DontDestroyOnLoad) but inactive between loads, where it can't be found.
	private static TitleScreen _titleScreen;

	public static void LoadLevel(string name)
	{
		LoadLevel(name, true, true);
	}

	/// <summary>
	/// showLoadingScreen: bring back the title screen, which fades out once the scene is loaded.
	/// unloadAssets: free unused resource assets first.
	/// </summary>
	public static void LoadLevel(string name, bool showLoadingScreen, bool unloadAssets)
	{
		if (_titleScreen == null)
		{
			_titleScreen = Object.FindObjectOfType(typeof(TitleScreen)) as TitleScreen;
		}
		if (showLoadingScreen && _titleScreen != null)
		{
			_titleScreen.enableLoadingScreen();
		}
		if (unloadAssets)
		{
			OptimizationUtils.UnloadResourceAssets();
		}
		PreviousScene = Application.loadedLevelName;
		Application.LoadLevel(name);
	}
}
