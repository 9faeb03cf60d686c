/*
 * Passes a touch start on this object to the DelegateController as a click of its button type.
 */
using UnityEngine;

public class DelegateBtn : GUI3D
{
	public DelegateBtnType delegateBtnType;
	
	public DelegateController dc;
	
	void FingerBegin (FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	void ClickButton ()
	{
		Debug.Log("clicked");
		dc.clickedBtn(delegateBtnType);
	}
}
