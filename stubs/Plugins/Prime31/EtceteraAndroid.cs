// Stands in for the Prime31 Etcetera plug-in's Android binding (EtceteraAndroid): device dialogs and
// the gallery are not here, so alerts, review prompts, toasts and saved images are written to the log.
// The alert shown last is kept until a test presses one of its buttons (PressAlertButton).
using UnityEngine;

public static class EtceteraAndroid
{
	private static string[] _alertButtons;

	/// <summary>
	/// For tests only: presses the shown alert's positive or negative button; the manager raises
	/// alertButtonClickedEvent with its text on the next frame. Nothing in the game or the start calls it.
	/// </summary>
	public static void PressAlertButton(bool positive)
	{
		string button = _alertButtons[positive ? 0 : 1];
		_alertButtons = null;
		ServiceAnswers.NextFrame(() => EtceteraAndroidManager.alertButtonClicked(button));
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("EtceteraAndroid: alert \"" + title + "\": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
		_alertButtons = new string[] { positiveButton, negativeButton };
	}

	public static void showToast(string text, bool useShortDuration)
	{
		Debug.Log("EtceteraAndroid: toast: " + text);
	}

	public static void askForReviewNow(string title, string message, string bundleId, bool isAmazonAppStore)
	{
		Debug.Log("EtceteraAndroid: review prompt \"" + title + "\": " + message + " (" + bundleId + ")");
	}

	public static void resetAskForReview()
	{
		Debug.Log("EtceteraAndroid: review prompt reset");
	}

	public static void saveImageToGallery(string pathToPhoto, string title)
	{
		Debug.Log("EtceteraAndroid: image saved to gallery: " + pathToPhoto + " (" + title + ")");
	}
}
