/*
 * Touching this 3D button opens the product book of its configured type through ProductSystem.
 */
using UnityEngine;

public class OpenProductBookBtn : GUI3D {
	public string productBookType;
	void FingerBegin (FingerTouch fingerTouch)
	{
		ClickButton();
	}
	
	void ClickButton(){
		ProductSystem.InitProductBook(productBookType);
	}

}
