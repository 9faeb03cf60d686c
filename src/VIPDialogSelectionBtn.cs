/*
 * 3D button for one VIP slot; when touched, it reports its vipName to the controller, and it also
 * shows the lock stars.
 */
using UnityEngine;
using System.Collections.Generic;

public class VIPDialogSelectionBtn:GUI3D_Button
{
	public VIPDialogController vipDialogController;
	public string vipName;
	public Renderer btnIcon;
	
	public List<GameObject> star;
	public GameObject go_Lock;
	
	private void FingerBegin(FingerTouch fingerTouch){
		ClickButton();
	}
	
	private void ClickButton(){
		vipDialogController.clickedSelectionBtn(vipName);
	}
	
	public void unlockedLv(){
		go_Lock.SetActiveRecursively(false);
	}
	
	public void unlockLvByStar(int numOfStar){
		// Star i is shown only when i is below numOfStar; for example, 3 shows the first three
		// stars.
		for(int i=0;i<star.Count;i++){
			star[i].SetActiveRecursively(i<numOfStar);
		}
	}
}
