/*
 * A notification button that passes its NotificationBtnType to its controller when a finger
 * begins.
 */
using UnityEngine;

public class NotificationBtn : GUI3D
{
	public NotificationBtnType notificationBtnType;
	public NotificationOptionsController notificationOptionsController;
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton()
	{
		notificationOptionsController.clickedOptionsBtn(notificationBtnType);
	}
}
