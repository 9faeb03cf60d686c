/*
 * Forwards a finger touch to the photo system's clickedBtn with this button's configured type.
 */
using UnityEngine;

public class TakePhotoModeBtn : GUI3D {
	public TakePhotoModeBtnType takePhotoModeBtnType;
	public PhotoTakingAndUploadSystem photoTakingAndUploadSystem;
	
	void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	private void ClickButton(){
		photoTakingAndUploadSystem.clickedBtn(takePhotoModeBtnType);
	}
}
