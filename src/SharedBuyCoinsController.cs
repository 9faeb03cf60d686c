/*
 * Routes shared buy-coin buttons to the convert or purchase panel with a click sound. The panel
 * opens only while the "store" scene is loaded, since ConvertAndPurchaseController checks that.
 */
using UnityEngine;

public class SharedBuyCoinsController : MonoBehaviour
{
	public GameDialogPanel belongedPanel;
		
	public void clickedBtn(SharedBuyCoinsBtnType sbcb) {
		switch (sbcb) {
		case SharedBuyCoinsBtnType.ConvertCoins:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			ConvertAndPurchaseController.ToConvertPage(  );
			break;
		
		case SharedBuyCoinsBtnType.BuyPremiumCoins:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			ConvertAndPurchaseController.ToPurchasePage();
			break;
		}
	}
}
