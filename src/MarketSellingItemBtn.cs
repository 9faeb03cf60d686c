/*
 * Touch-end button that passes its Yes or No type to the assigned MarketSystem.
 */
using UnityEngine;

public class MarketSellingItemBtn : MonoBehaviour {
	
	public MarketSellingItemBtnType marketSellingItemBtnType;
	public MarketSystem marketSystem;
	
	void FingerEnd( FingerTouch fingerTouch )
	{
		ClickButton();
	}
	
	void ClickButton()
	{
		marketSystem.clickedSellingBtn( marketSellingItemBtnType );
	}
}
