/*
 * Management dialog for a product counter. It registers itself in ProductCounter's panel map on
 * Awake. enable shows or hides it, adds it to or removes it from the game's dialog list, and loads
 * or clears its background material.
 */
using UnityEngine;

public class ProductCounterManagePanel : MonoBehaviour {
	public ProductCounterManageType panelType;
	public GameObject contentContainer;
	public TweenElement tweenElement;
	public Renderer bgDialog;
	string dialogPath="UI/Materials/btn_generics_5";
	
	void Awake(){
		ProductCounter.SetManagePanel(panelType, this);
	}
	
	public void enable(bool b){
		TweenController.NoTweenMovementDispaly(tweenElement, (b?TweenType.ActiveDisplay:TweenType.DeactiveDisplay));
		if(b){
			GameController.AddDialog(gameObject);
			bgDialog.material=(Material)Resources.Load(dialogPath);
		}else{
			GameController.DeductDialog(gameObject);
			bgDialog.material=null;
		}
	}
}
