/*
 * Touch-begin button that sends its type to the assigned SharedBuyCoinsController.
 */
using UnityEngine;

public class SharedBuyCoinBtn: GUI3D_Button{
	
	public SharedBuyCoinsBtnType sharedBuyCoinsBtnType;
	public SharedBuyCoinsController sharedBuyCoinsController;
	
	void FingerBegin( FingerTouch fingerTouch ) {
		ClickButton();
	}
	
	void ClickButton() {
		
		sharedBuyCoinsController.clickedBtn ( sharedBuyCoinsBtnType );
	}
}
