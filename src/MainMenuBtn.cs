/*
 * A menu button that passes its MainMenuBtnType to its MainMenuController when a finger begins.
 */
using UnityEngine;

public class MainMenuBtn : GUI3D_Button
{
	public MainMenuBtnType mainMenuBtnType;
	public MainMenuController mainMenuController;
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton()
	{
		mainMenuController.clickedMainMenuBtn(mainMenuBtnType);
	}
}
