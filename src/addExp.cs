/*
 * On touch, grants the experience GetLevelRequiredExp reports for the next level, minus the
 * player's current experience.
 */
using UnityEngine;

public class addExp : GUI3D {

	void FingerBegin(FingerTouch fingerTouch) {

		ClickButton();
				
	}
	
	void ClickButton() {
		
		GameController.GainExp(GameController.GetLevelRequiredExp(GameData.CurrentPlayerData.playerLevel + 1) - GameData.CurrentPlayerData.playerExp);
		
	}
}
