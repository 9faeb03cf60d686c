using UnityEngine;
using Xunit;

/// <summary>
/// MobileSettings, which the Platform members bring into the build: the screen never sleeps except
/// on the BlackBerry build, and the screen turns with the device.
/// </summary>
public class EnumsTests : GameTest
{
	[Theory]
	[InlineData(Platform.Android, SleepTimeout.NeverSleep)]
	[InlineData(Platform.BlackBerry, 30)]
	public void MobileSettings_KeepsScreenAwakeExceptOnBlackBerry(Platform platform, int expectedTimeout)
	{
		Platform saved = CurrentPlatformSetting.currentPlatform;
		try
		{
			CurrentPlatformSetting.currentPlatform = platform;
			Screen.sleepTimeout = 30;
			Input.deviceOrientation = DeviceOrientation.LandscapeRight;
			Screen.orientation = ScreenOrientation.LandscapeLeft;

			new GameObject("settings").AddComponent<MobileSettings>();
			PlayerLoop.RunFrame();

			Assert.Equal(expectedTimeout, Screen.sleepTimeout);
			Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		}
		finally
		{
			CurrentPlatformSetting.currentPlatform = saved;
			Input.deviceOrientation = DeviceOrientation.Unknown;
		}
	}
}
