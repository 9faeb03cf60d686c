/*
 * A touch button that passes its FacebookOptionsBtnType to its controller as soon as a finger
 * begins, not when it lifts.
 */
using UnityEngine;

public class FacebookOptionsBtn : GUI3D
{
	public FacebookOptionsBtnType facebookOptionsBtnType;
	public FacebookOptionsController facebookOptionsController;
	
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton()
	{
		facebookOptionsController.clickedOptionsBtn(facebookOptionsBtnType);
	}
}
