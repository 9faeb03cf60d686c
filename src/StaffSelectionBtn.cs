/*
 * Passes a touch on this 3D button to its StaffSelection, along with this button's type.
 */
using UnityEngine;


/// <summary>
/// Staff selection button.
/// </summary>
public class StaffSelectionBtn:GUI3D
{	
	public StaffSelection staffSelection;
	public StaffSelectionBtnType staffSelectionBtnType;
	
	/// <summary>
	/// A touch counts as a click as soon as it begins.
	/// </summary>
	void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	
	// Button clicked.
	void ClickButton()
    {
		staffSelection.clickedSelectionBtn(staffSelectionBtnType);
    }
}
