/*
 * Forwards its configured button type to LongTermChallengeViewController.clickedBtn when a finger
 * touch ends on it.
 */
using UnityEngine;

public class LongTermChallengeBtn : MonoBehaviour {
	
	public LongTermChallengeViewController longTermChallengeViewController;
	public LongTermChallengeBtnType longTermChallengeeBtnType;
	
	void FingerEnd(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	private void ClickButton()
	{
		longTermChallengeViewController.clickedBtn(longTermChallengeeBtnType);
	}
}
