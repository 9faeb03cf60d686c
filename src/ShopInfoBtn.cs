/*
 * Forwards its configured button type to ShopInfoViewController.clickedBtn as soon as a finger
 * touch begins.
 */
using UnityEngine;

public class ShopInfoBtn : MonoBehaviour {

	public ShopInfoBtnType shopInfoBtnType;
	public ShopInfoViewController shopInfoViewController;
	
	void FingerBegin(FingerTouch fingerTouch)
	{
		ClickButton();
	}
	private void ClickButton()
	{	
		shopInfoViewController.clickedBtn(shopInfoBtnType);
	}
}
