/*
 * Passes the first touch on this 3D button to EnvironmentBonusSystem; the _isClicked flag ignores
 * later touches.
 */
using UnityEngine;

public class EnvironmentBonusActiveBtn : GUI3D{
	public EnvironmentBonusSystem environmentBonusSystem;
	
	private bool _isClicked;
	
	private void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	private void ClickButton(){
		if(!_isClicked){
			environmentBonusSystem.clickedActive();
			_isClicked = true;
		}
	}
}
