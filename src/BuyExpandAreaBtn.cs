/*
 * Forwards a touch on this 3D button to the expand-area dialog controller, tagged with the
 * button's configured buy type.
 */
using UnityEngine;

public class BuyExpandAreaBtn : GUI3D_Button {
	
	public ExpandAreaDialogController expandAreaDialogController;
	public ExpandAreaBuyBtnType expandAreaBuyBtnType;

	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}

	private void ClickButton(){
		expandAreaDialogController.clickedExpandAreaBuyBtn(expandAreaBuyBtnType);
	}

}
