/*
 * Stops the screen from sleeping on every platform except BlackBerry. Each frame the display
 * follows the device between landscape left and right; other device orientations leave it
 * unchanged.
 */
using UnityEngine;

public class MobileSettings : MonoBehaviour {

	void Awake()
	{
		if(CurrentPlatformSetting.currentPlatform != Platform.BlackBerry)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}

	void Update ()
	{
		if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}else if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
	}
}
