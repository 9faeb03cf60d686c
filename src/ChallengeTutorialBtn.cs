/*
 * When a finger touch begins on this 3D button, it sends its configured button type to the
 * tutorial view controller.
 */
using UnityEngine;

public class ChallengeTutorialBtn : GUI3D {
	
	public ChallengeTutorBtnType challengeTutorBtnType;
	public ChallengeTutorialViewController challengeTutorialViewController;
	
	void FingerBegin (FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton ()
	{
		challengeTutorialViewController.clickedBtn(challengeTutorBtnType);
	}
}
