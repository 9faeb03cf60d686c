/*
 * Product slot button. A press shrinks it to ScaleRatio of its starting scale over duringTime.
 * Lifting the finger restores that scale and asks the controller to select the slot's product.
 */
using UnityEngine;

public class ProductBookSelectionBtn : GUI3D {
	public ProductBookSelectionInfo productBookSelectionInfo;
	public ProductBookController productBookController;
	
	private Vector3 _orgScale;

	private float scrollStartPoint;
	private float scrollingPoint;
	private float scrollLenght;
	
	public float ScaleRatio = 0.85f;
	public float duringTime = 0.5f;
	
	void Start () {
		// _orgScale is captured once here and is the base for both tweens.
		_orgScale = gameObject.transform.localScale;
	}

	void FingerBegin (FingerTouch fingerTouch)
	{
		ClickButton(fingerTouch);
	}
	
	void ClickButton(FingerTouch fingerTouch){
		pressed();
	}

	void FingerEnd (FingerTouch fingerTouch)
	{	
		touchEndAction();
	}

	void touchEndAction(){
		handsUp();
		productBookController.selectedProduct(productBookSelectionInfo.categoryIndex, productBookSelectionInfo.itemIndex);
	}

	void pressed(){
		iTween.ScaleTo(gameObject, iTween.Hash("x", _orgScale.x*ScaleRatio, "y", _orgScale.y*ScaleRatio, "z", _orgScale.z*ScaleRatio, "time", duringTime));
	}
	
	void handsUp(){
		// The press tween is stopped first, so the two scale tweens never run together.
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("x", _orgScale.x, "y", _orgScale.y, "z", _orgScale.z, "time", duringTime));
	}
}
