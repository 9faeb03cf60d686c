/*
 * Touch-end button that forwards its configured pack to ConvertAndPurchaseController. A custom
 * pack also passes buyAmount and first hides its owning panel.
 */
using UnityEngine;

public class ConvertGameCoinsBtn : GUI3D_Button {
	
	public GameDialogPanel belongedPanel;
	public ConvertGameCoinsBtnType convertGameCoinsBtnType;
	public bool isConvertToPP = false;
	public int buyAmount;
	
	void FingerEnd( FingerTouch fingerTouch ) {
		ClickButton();
	}
	
	void ClickButton() {
		if ( convertGameCoinsBtnType != ConvertGameCoinsBtnType.CustomPack ) {
			ConvertAndPurchaseController.ConvertPCoinsToCoins( convertGameCoinsBtnType, isConvertToPP );
		}
		else {
			// The panel is hidden before the conversion runs, whether or not the player can afford
			// it.
			belongedPanel.enable( false );
			ConvertAndPurchaseController.ConvertPCoinsToCoins( convertGameCoinsBtnType, buyAmount, isConvertToPP );
		}
	}
}
