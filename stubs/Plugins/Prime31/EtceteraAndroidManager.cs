// Stands in for the Prime31 Etcetera plug-in's Android event manager (EtceteraAndroidManager). No
// dialog is shown: alertButtonClickedEvent is raised only when a test presses a button of the alert
// kept by EtceteraAndroid; the review prompt's events are never raised.
using System;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action askForReviewDontAskAgainEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewWillOpenMarketEvent;

	internal static void alertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
	}
}
