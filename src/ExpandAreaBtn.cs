/*
 * Opens the expand-area dialog on touch begin, through MarketSystem.
 */
using UnityEngine;

public class ExpandAreaBtn : GUI3D {

	void FingerBegin( FingerTouch fingerTouch ) {
		ClickButton();
	}
	
	void ClickButton() {
		MarketSystem.clickedExpandBtn();
	}
}
