/*
 * Forwards touches to the book controller: upgrade buttons act when the finger lifts, all other
 * buttons when it presses.
 */
using UnityEngine;

public class StaffBookBtn : GUI3D {

	public StaffBookBtnType			staffBookBtnType;

	public StaffBookController		staffBookController;
	

	void FingerEnd(FingerTouch fingerTouch)
	{
		if(staffBookBtnType == StaffBookBtnType.upgrade)act();
	}

	void FingerBegin(FingerTouch fingerTouch)
	{
		if(staffBookBtnType != StaffBookBtnType.upgrade)act();
	}

	private void act()
	{
			staffBookController.clickedStaffBookBtn(staffBookBtnType);
	}
}
