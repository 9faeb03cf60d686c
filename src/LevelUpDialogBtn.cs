/*
 * Forwards a touch on a level-up dialog button to its controller, passing the button's configured
 * type.
 */
using UnityEngine;

/// <summary>
/// Level up dialog btn.
/// </summary>
public class LevelUpDialogBtn : MonoBehaviour {
	
	public LevelUpDialogBtnType levelUpDialogBtnType;
	public LevelUpDialogController levelUpDialogController;
	
	void FingerBegin(FingerTouch fingerTouch) {

		ClickButton();
				
	}
	
	void ClickButton() {
		
		levelUpDialogController.clickedOptionsBtn(levelUpDialogBtnType);
		
	}
	
}
