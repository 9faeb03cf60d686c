using System;

/// <summary>
/// Wall-clock time of the device, so timers run on while the game is closed.
/// </summary>
public static class TimeManager
{
	public static DateTime GetCurrentDateTime()
	{
		return DateTime.Now;
	}

	public static DateTime GetTargetDateTime(int seconds)
	{
		return DateTime.Now.AddSeconds(seconds);
	}

	// Seconds left until the given time; negative once it is past.
	public static float GetRemainingTime(DateTime target)
	{
		return (float)(target - DateTime.Now).TotalSeconds;
	}
}
