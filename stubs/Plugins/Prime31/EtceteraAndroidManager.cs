// Stands in for the Prime31 Etcetera plug-in's Android event manager (EtceteraAndroidManager). No
// dialog is shown, so no button is ever pressed and these events are never raised.
using System;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action askForReviewDontAskAgainEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewWillOpenMarketEvent;
}
