/*
 * Store button that starts the purchase or offer flow for its type on touch end. Awake hides
 * buttons that do not apply to the platform.
 */
using UnityEngine;

public class PurchaseBtn : GUI3D_Button {
	
	public PurchaseBtnType purchaseBtnType;

	void Awake() {
		init();	
	}
	
	public void init() {
		// Tapjoy is hidden on AppStore and shown elsewhere. Product5 is shown only on AppStore.
		// Other types keep their active state.
		if ( purchaseBtnType == PurchaseBtnType.Tapjoy ) {
			if (CurrentPlatformSetting.currentPlatform == Platform.AppStore){
				gameObject.SetActiveRecursively (false);
			} else if ( Application.platform == RuntimePlatform.Android ) {
				gameObject.SetActiveRecursively (true);
			} else {
				gameObject.SetActiveRecursively (true);
			}
		}
		else if ( purchaseBtnType == PurchaseBtnType.Product5 ) {
			gameObject.SetActiveRecursively (CurrentPlatformSetting.currentPlatform == Platform.AppStore);
		}
	}
	
	void FingerEnd( FingerTouch fingerTouch ) {
		ClickButton();
	}
	
	void ClickButton()
	{
		ConvertAndPurchaseController.PurchasePremiumCoins( purchaseBtnType );
	}
}
