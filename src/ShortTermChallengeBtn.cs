/*
 * Forwards its configured button type to ShortTermChallengeViewController.clickedBtn when a finger
 * touch ends on it.
 */
using UnityEngine;

public class ShortTermChallengeBtn : MonoBehaviour {

	public ShortTermChallengeViewController shortTermChallengeViewController;
	
	public ShortTermChallengeBtnType shortTermChallengeBtnType;
	
	void FingerEnd(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	private void ClickButton()
	{
		shortTermChallengeViewController.clickedBtn(shortTermChallengeBtnType);
	}
}
