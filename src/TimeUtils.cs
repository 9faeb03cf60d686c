/*
 * Turns a duration in seconds into display text in three styles: zero-padded clock text, stacked
 * hour/minute/second lines, or the largest unit alone. Each method splits the seconds with the
 * shared unit constants below, and hours never wrap at a day.
 */
using UnityEngine;

public static class TimeUtils {

	public static int daySeconds = 86400;
	public static int hourSeconds = 3600;
	public static int minSeconds = 60;


	public static string ConvertTimeToString (float seconds)
	{
		return ConvertTimeToString(seconds, false);
	}

	/**
	 * convert seconds to text in format HH:MM:SS format  
	 */
	public static string ConvertTimeToString (float seconds, bool useTextSeparater)
	{
		int hours, minutes;
		int remainingSeconds = 0;
		string str = string.Empty;


		string hourSeparator = useTextSeparater? "h " : " : ";
		string minSeparator = useTextSeparater? "m " : " : ";
		string secSeparator = useTextSeparater? "s" : string.Empty;

		//calculate time
		hours = (int)Mathf.Floor(seconds/ hourSeconds);		//each hour have '3600 seconds'
		minutes = (int)Mathf.Floor((seconds % hourSeconds) / minSeconds);		
		// Taking seconds modulo a day, then an hour, then a minute, leaves the same value as
		// seconds modulo 60. For example, 3725 gives hours 1, minutes 2 and seconds 5, so the
		// result is "01 : 02 : 05", or "01h 02m 05s" with text separators.
		remainingSeconds = (int)Mathf.Floor(seconds % daySeconds % hourSeconds % minSeconds);

		//convert time values to formatted string
		str = (hours < 10? "0" : string.Empty) + hours + hourSeparator +  (minutes < 10? "0" : string.Empty) + minutes + minSeparator +
			((remainingSeconds < 10)? "0" : string.Empty) + remainingSeconds + secSeparator;
		return str;
	}

	/**
	 * convert seconds to text in format H M S format  
	 */
	public static string GetHoursMinsString (float seconds)
	{
		int hours, minutes;
		int remainingSeconds = 0;
		string str = string.Empty;

		string hourSeparator = "H";
		string minSeparator = "M";
		string secSeparator = "S";
		
		//calculate time
		hours = (int)Mathf.Floor(seconds/ hourSeconds);		//each hour have '3600 seconds'
		minutes = (int)Mathf.Floor((seconds % hourSeconds) / minSeconds);		
		remainingSeconds = (int)Mathf.Floor(seconds % daySeconds % hourSeconds % minSeconds);

		// Values are not zero-padded, and the hours line is dropped under an hour: 125 seconds
		// gives "2M\n5S", while 3725 gives "1H\n2M\n5S".
		if (hours == 0)
		{
			str = minutes + minSeparator + "\n" + (remainingSeconds) + secSeparator;
		}
		else
		{
			str = hours + hourSeparator + "\n" + minutes + minSeparator + "\n" + (remainingSeconds) + secSeparator;
		}


		return str;
	}

	/// <summary>
	/// Shows only the largest unit, e.g. 7300 seconds gives "3\nHours" and 90 gives "1\nMin".
	/// </summary>
	public static string GetTimeString (int seconds)
	{
		int originalTime;
		string unitText = string.Empty;
		string returnValue = string.Empty;

		if (seconds >= hourSeconds)
		{
			// Hours round up but minutes truncate, so 3601 seconds gives 2 Hours while 119 gives 1
			// Min. Values of 1 or less use the singular unit, so 0 gives "0\nSecond".
			originalTime = (int) Mathf.Ceil(seconds/ (float)hourSeconds);

			if (originalTime > 1)
				unitText = "Hours";
			else
				unitText = "Hour";
		}
		else if (seconds >= minSeconds)
		{
			originalTime = seconds / minSeconds;
			if (originalTime > 1)
				unitText = "Mins";
			else
				unitText = "Min";
		}
		else
		{
			originalTime = seconds;
			if (originalTime > 1)
				unitText = "Seconds";
			else
				unitText = "Second";
		}

		returnValue = originalTime.ToString() + "\n" + unitText;

		return returnValue;
	}
	
}
