using UnityEngine;

/// <summary>
/// 3D button that turns its touch messages into TouchBeginAction/TouchEndAction for subclasses to
/// override. A subclass that declares its own FingerBegin or FingerEnd gets that message instead,
/// as the message goes to the most derived method of that name.
/// </summary>
public class GUI3D_Button : GUI3D
{
	void FingerBegin(FingerTouch fingerTouch)
	{
		TouchBeginAction();
	}
	
	void FingerEnd(FingerTouch fingerTouch)
	{
		TouchEndAction();
	}
	
	public virtual void TouchBeginAction()
	{
	}
	
	public virtual void TouchEndAction()
	{
	}
}
