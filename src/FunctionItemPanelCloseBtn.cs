/*
 * Hides the assigned functional item panel when a touch begins on this button.
 */
using UnityEngine;

public class FunctionItemPanelCloseBtn : GUI3D 
{
	public FunctionalItemPanel panel;
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		panel.enable(false);
	}
}
