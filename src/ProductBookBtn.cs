/*
 * A touchable 3D button that forwards its configured type to the product book controller.
 */
using UnityEngine;

public class ProductBookBtn : GUI3D {
	
	public ProductBookBtnType productBookBtnType;
	public ProductBookController productBookController;
	
	void FingerBegin(FingerTouch fingerTouch) {

		ClickButton();
				
	}
	
	void ClickButton() {
		
		productBookController.clickedProductBook(productBookBtnType);
		
	}
	
}
