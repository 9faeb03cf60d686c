/*
 * An options button that passes its OptionsBtnType to its OptionsController when a finger begins.
 */
using UnityEngine;

public class OptionsBtn : GUI3D
{
	public OptionsBtnType optionsBtnType;
	public OptionsController optionsController;
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton()
	{
		optionsController.clickedOptionsBtn(optionsBtnType);
	}
}
