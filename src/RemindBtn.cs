/*
 * A touch beginning on this 3D element reports its remind icon type to RemindSystem.
 */
using UnityEngine;

public class RemindBtn : GUI3D {

	public RemindIconType remindIconType;

	#region function

	private void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}

	private void ClickButton()
	{
		// RemindSystem tells buttons apart only by remindIconType.
		RemindSystem.ClickedBtn(remindIconType);
	}


	#endregion
}
