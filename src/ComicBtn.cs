/*
 * Forwards a touch-release on this button to the comic controller, tagged with its button type.
 */
using UnityEngine;

public class ComicBtn : GUI3D_Button 
{
	public ComicController comicController;
	
	public ComicBtnType comicBtnType;
	
	public override void TouchEndAction ()
	{
		ClickButton();
		
	}
	

	private void ClickButton()
	{
		comicController.clickedBtn(comicBtnType);
	}
}
