/*
 * Sends a touch start on this object to the cafe naming view as a press of its button type.
 */
using UnityEngine;

public class InputCafeNameBtn : GUI3D 
{
	public InputCafeNameBtnType inputCafeNameBtnType;
	
	public InputCafeNameViewController inputCafeNameViewController;
	
	void FingerBegin (FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	void ClickButton ()
	{
		inputCafeNameViewController.clickedBtn(inputCafeNameBtnType);
	}
}
