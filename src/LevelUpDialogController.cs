/*
 * Fills the level-up dialog with the basic and premium coin rewards, hiding each icon whose amount
 * is zero. It closes the owning panel when Ok is pressed.
 */
using UnityEngine;

/// <summary>
/// Level up dialog controller.
/// </summary>
public class LevelUpDialogController : MonoBehaviour {
	
	public TextMesh coinsText, pCoinsText;
	
	public GameObject coinsIcon, pCoinsIcon;
	
	public GameDialogPanel belongedPanel;

	public void initLevelUpDialog(int upToLv, int coins, int pCoins) {
		
		if (coins != 0) {
			
			// Text is written only for a non-zero amount, so a hidden icon keeps its earlier text.
			coinsIcon.SetActiveRecursively(true);
		
			coinsText.text = coins.ToString();
			
		}
		else {
			
			coinsIcon.SetActiveRecursively(false);
			
		}
		
		if (pCoins != 0) {
			
			pCoinsIcon.SetActiveRecursively(true);
		
			pCoinsText.text = pCoins.ToString();
			
		}
		else {
			
			pCoinsIcon.SetActiveRecursively(false);
						
		}
		
	}
	
	public void clickedOptionsBtn(LevelUpDialogBtnType ludbt) {
		
		// Only Ok is handled, and other types do nothing. It plays the click and level-up sounds,
		// then hides the panel.
		switch (ludbt) {			
			case LevelUpDialogBtnType.Ok:
				AudioController.PlayOneShot(SoundType.Btn);
				AudioController.PlayOneShot(SoundType.LvUpHappy);
				belongedPanel.enable(false, TweeningType.Hide, false);
				break;
		}
		
	}
}
