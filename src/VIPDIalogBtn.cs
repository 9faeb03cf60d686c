/*
 * Relays a finger touch on this 3D button to the dialog controller, passing its button type.
 */
using UnityEngine;

public class VIPDIalogBtn : GUI3D {

	public VIPDialogController vipDialogController;
	public VIPDialogBtnType vipDialogBtn;

	void FingerBegin( FingerTouch fingerTouch )
	{ 
		ClickButton();
	}

	void ClickButton()
	{
		vipDialogController.clickedBtn(vipDialogBtn);
	}
}
