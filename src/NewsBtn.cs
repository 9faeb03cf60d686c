/*
 * A news button that passes its NewsBtnType to its NewsSystem when a finger begins.
 */
using UnityEngine;

public class NewsBtn : GUI3D
{
	public NewsBtnType newsBtnType;
	public NewsSystem newsSystem;
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton()
	{
		newsSystem.clickedBtn(newsBtnType);
	}
}
