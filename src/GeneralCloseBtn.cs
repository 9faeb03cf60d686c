/*
 * On finger release, deactivates the target hierarchy, then runs the overridable close hook.
 */
using UnityEngine;

public class GeneralCloseBtn : GUI3D_Button 
{
	public GameObject toBeClosed;
	
	void FingerEnd()
	{
		toBeClosed.SetActiveRecursively(false);
			
		closeAction();
	}
	
	virtual protected void closeAction() {}
}
