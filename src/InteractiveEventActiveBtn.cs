/*
 * Passes a touch on this 3D button to the animation controller once, but only after the tutorial
 * check passes.
 */
using UnityEngine;

public class InteractiveEventActiveBtn : GUI3D{
	public InteractiveEventAnimationController interactiveEventAnimationController;

	bool _isClicked = false;
	
	void FingerBegin(FingerTouch fingerTouch) {
		ClickButton();
	}
	
	void ClickButton(){
		if(!TutorSystem.CheckTutorFinish(10)){
			return;
		}
		// The flag is never reset, so every later touch does nothing.
		if(!_isClicked){
			AudioController.PlayOneShot(AUD.UI_Sound3);
			interactiveEventAnimationController.clickedActive();
			_isClicked = true;
		}
	}
}
