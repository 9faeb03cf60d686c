using UnityEngine;

public enum Platform
{
	IPhone = 0,
	IPad =1,
	Android = 2,
	Universal = 3,
	Kindle = 4,
	iOS = 5,
	AppStore = 6,
	Amazon = 7,
	Android_Amazon = 8,
	KindleFire = 9,
	BlackBerry = 10,
	NORDAMAZON = 11,
	NORDGOOGLE = 12
}

public enum UIInterfaceOrientation
{
	/// <summary>
	/// Values are not in declaration order: LandscapeLeft is 4 and LandscapeRight is 3.
	/// </summary>
	Portrait = 1, // Home button at bottom.
	PortraitUpsideDown = 2, // Home button at top.
	LandscapeLeft = 4, // Home button on left.
	LandscapeRight = 3 // Home button on right
}
