// Stands in for the Prime31 Etcetera plug-in's Android binding (EtceteraAndroid): device dialogs and
// the gallery are not here, so alerts, review prompts, toasts and saved images are written to the log.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("EtceteraAndroid: alert \"" + title + "\": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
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
