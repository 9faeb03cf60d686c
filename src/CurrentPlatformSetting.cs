/// <summary>
/// The game's build settings. Store ids and URLs are placeholders. The platform is the Google Play
/// (Android) store build: no iOS-only start-up sync wait, no Amazon parental notice, Google billing
/// names, the default (not Kindle) player data.
/// </summary>
public static class CurrentPlatformSetting
{
	public static string version = "1.0.0";
	// Also the app id of every save-server request.
	public static string bundleID = "com.example.cafe";
	public static Platform currentPlatform = Platform.Android;

	public static string facebookID = "000000000000000";
	public static string facebookPostPicPath = "https://example.com/cafe/share.png";
	public static string itunesURL = "https://example.com/cafe/app";

	// Localisation keys passed to Language.Get.
	public static string premiumPointNameID = "PREMIUM_COINS";
	public static string appTitleID = "APP_TITLE";

	// Indexed by PurchaseManager.PurchaseInAppProduct's index (1..6); slot 0 is not bought.
	public static string[] productIds = new string[] {
		"com.example.cafe.pack0",
		"com.example.cafe.pack1",
		"com.example.cafe.pack2",
		"com.example.cafe.pack3",
		"com.example.cafe.pack4",
		"com.example.cafe.pack5",
		"com.example.cafe.pack6"
	};
}
