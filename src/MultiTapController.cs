using UnityEngine;

/// <summary>
/// Counts taps that start within tapInterval of each other and raises OnMultiTapDetected from the
/// second one on. FingerManagerSystem reports every touch that begins.
/// </summary>
public static class MultiTapController
{
	public delegate void MultiTapDelegate(int tapCount, Vector2 lastTouchPos);
	public static event MultiTapDelegate OnMultiTapDetected;
	
	public static float tapInterval = 0.3f;
	
	private static int _tapCount = 0;
	private static float _lastTapTime = -1f;
	
	public static void registerTap(Vector2 touchPos)
	{
		if(_tapCount > 0 && Time.time - _lastTapTime <= tapInterval)
		{
			_tapCount++;
		}
		else
		{
			_tapCount = 1;
		}
		_lastTapTime = Time.time;
		
		if(_tapCount > 1 && OnMultiTapDetected != null)
		{
			OnMultiTapDetected(_tapCount, touchPos);
		}
	}
}
