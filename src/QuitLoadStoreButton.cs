/*
 * On touch end, it stops neighbour-save fetching, blocks repeat taps, shows the loading screen,
 * resets data to the player's shop and loads Store.
 */
using UnityEngine;

public class QuitLoadStoreButton : GUI3D_Button
{
	public GameObject loadingScreen;
	
	void FingerEnd(FingerTouch fingerTouch)
	{
		ServerSyncController.StopNeighbourSavesFetching();
		collider.enabled = false;
		loadingScreen.SetActiveRecursively(true);
		GameData.Init(ShopOwnerType.Player);
		LoadScene.LoadLevel("Store");
	}
		
}
