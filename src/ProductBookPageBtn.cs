/*
 * Touching this button switches the product book to category tab page.
 */
using UnityEngine;

public class ProductBookPageBtn : GUI3D {
	public ProductBookController productBookController;
	public int page;
	
	void FingerBegin(FingerTouch fingerTouch){
		productBookController.clickedCategory(page);
	}
}
