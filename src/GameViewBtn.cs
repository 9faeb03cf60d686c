/*
 * Passes a finger release on this 3D control to GameView, with its button type.
 */
using UnityEngine;

public class GameViewBtn : GUI3D
{
	public GameView gameView;
	public GameViewBtnType gameViewBtnType;
	
	void FingerEnd( FingerTouch fingerTouch )
	{
		gameView.onGameViewBtnClicked(gameViewBtnType);
	}
}
