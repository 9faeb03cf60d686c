using UnityEngine;

public static class OptimizationUtils
{
	private static float _lastUnloadTime = float.NegativeInfinity;

	// Frees unused resource assets now.
	public static void UnloadResourceAssets()
	{
		UnloadResourceAssets(0f);
	}

	// Frees unused resource assets unless that was done less than `seconds` ago.
	public static void UnloadResourceAssets(float seconds)
	{
		if (Time.time - _lastUnloadTime < seconds)
		{
			return;
		}
		_lastUnloadTime = Time.time;
		Resources.UnloadUnusedAssets();
	}
}
