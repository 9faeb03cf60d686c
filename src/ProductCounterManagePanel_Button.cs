/*
 * Panel button acting on finger release. ClearCounter empties the currently selected counter's
 * pool, and both actions then close the owning panel.
 */
using UnityEngine;

public class ProductCounterManagePanel_Button : MonoBehaviour {
	public ProductCounterManagePanel belongedPanel;
	public ManageType manageType;
	
	void FingerEnd(){
		switch(manageType){
			case ManageType.ClearCounter:
				ProductSystem.CurrentSelectedProductCounter.clearProductPool();
			break;
			case ManageType.Quit:
				belongedPanel.enable(false);
				return;
		}
		belongedPanel.enable(false);
	}
	
	public enum ManageType{
		Quit,
		ClearCounter
	}
}
