/*
 * Forwards the start of a touch to TutorSystem.clicked with this button's configured type.
 */
using UnityEngine;

public class TutorBtn : GUI3D {

	public TutorBtnType tutorBtnType;

	public TutorSystem tutorSystem;

	void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}

	void ClickButton(){
		tutorSystem.clicked(tutorBtnType);
	}

}
