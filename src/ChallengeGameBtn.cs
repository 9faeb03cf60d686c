/*
 * Forwards a finger release on this object to the challenge view controller, tagged with this
 * button's type so that one handler can serve several buttons.
 */
using UnityEngine;

public class ChallengeGameBtn : MonoBehaviour
{
	public ChallengeSystemViewController challengeSystemViewController;

	public ChallengeGameBtnType challengeGameBtnType;

	private void FingerEnd(FingerTouch fingerTouch)
	{
		this.ClickButton();
	}

	private void ClickButton()
	{
		this.challengeSystemViewController.clickedBtn(this.challengeGameBtnType);
	}
}
