/*
 * Forwards a finger press on this object, tagged with its button type, to the news view
 * controller's click handler.
 */
using UnityEngine;

public class ChallengeNewsBtn : MonoBehaviour
{
	public ChallengeNewsViewController challengeNewsViewController;

	public ChallengeNewsBtnType challengeNewsBtnType;

	private void FingerBegin(FingerTouch fingerTouch)
	{
		this.ClickButton();
	}

	private void ClickButton()
	{
		this.challengeNewsViewController.clickedBtn(this.challengeNewsBtnType);
	}
}
