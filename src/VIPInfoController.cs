/*
 * Fills the VIP info page with a VIP's description, icon, name and up to five bonus bars.
 * initVIPInfo resets currentPlacePos, opens the panel and runs the check methods in a fixed order.
 * Each check either shows its bar with a formatted value and moves it to the next free slot in
 * genInfoPos, or hides it. The call order therefore decides which bar lands in which slot, and
 * genInfoPos needs as many entries as there are bars that can show at once.
 */
using UnityEngine;

public class VIPInfoController : MonoBehaviour {
	public TextMesh descirptionText;
	public Renderer vipIcon;
	public TextMesh vipName;
	
	public GameObject expBar;
	public GameObject tipsBar;
	public GameObject customerFreqBar;
	public GameObject refillFoodBar;
	
	public GameObject eatingSpeedBar;
	
	public GameObject[] genInfoPos;
	
	public Material increaseMat;
	public Material decreaseMat;
	
	private int currentPlacePos;
	
	public void initVIPInfo(VIPData vd){
		currentPlacePos = 0;
		
		GameController.ShowManagePanel(GameDialogPanelType.VIPInfoDialog);
		
		descirptionText.text = LocalizedTextUtils.WordWrap(vd.localizedDesc,30);
		
		vipIcon.material.mainTexture = (Texture)Resources.Load(vd.thumbnailPath);
		vipName.text = vd.localizedName;
		
		checkTips(vd);
		checkExp(vd);
		checkCustomerGenFreq(vd);
		checkCustomerUseProductTime(vd);
		checkQuantity(vd);
	}
	
	private void checkTips(VIPData vd){
		if(vd.productBuyTips>0){
			tipsBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = tipsBar.GetComponent<VIPInfoDisplay>();
			// Tips show the raw value with a plus sign; for example, 5 shows +5.
			_vid.theDisplayValueText.text = "+"+vd.productBuyTips;
			// Each bar that is shown takes the next free slot and advances currentPlacePos, so the
			// bars stack in call order.
			tipsBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else{
			tipsBar.SetActiveRecursively(false);
		}
	}
	
	private void checkExp(VIPData vd){
		if(vd.expReward>0){
			expBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = expBar.GetComponent<VIPInfoDisplay>();
			_vid.theDisplayValueText.text = ""+vd.expReward;
			expBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else{
			expBar.SetActiveRecursively(false);
		}
	}
	
	private void checkCustomerGenFreq(VIPData vd){
		
		if(vd.customerGenerationFreqMultiplier>1){
			customerFreqBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = customerFreqBar.GetComponent<VIPInfoDisplay>();
			Renderer _r = _vid.theDisplayValueText.GetComponent<Renderer>();
			// The multiplier is shown as a percent gain; for example, 1.25 becomes +25%.
			int _value = (int)Mathf.Round((vd.customerGenerationFreqMultiplier-1)*100);
			_vid.theDisplayValueText.text = "+"+_value+"%";
			customerFreqBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else if(vd.customerGenerationFreqMultiplier<0){
			customerFreqBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = customerFreqBar.GetComponent<VIPInfoDisplay>();
			Renderer _r = _vid.theDisplayValueText.GetComponent<Renderer>();
			_vid.theDisplayValueText.text = "-100%";
			customerFreqBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else{
			customerFreqBar.SetActiveRecursively(false);
		}
	}
	
	private void checkCustomerUseProductTime(VIPData vd){
		// A time multiplier below 1 reads as a gain, so 0.8 gives +20%, while 1.3 gives -30%.
		if(vd.customerUseProductTimeMutliplier<1){
			eatingSpeedBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = eatingSpeedBar.GetComponent<VIPInfoDisplay>();
			Renderer _r = _vid.theDisplayValueText.GetComponent<Renderer>();
			int _value = (int)Mathf.Round((1-vd.customerUseProductTimeMutliplier)*100);
			_vid.theDisplayValueText.text = "+"+_value+"%";
			eatingSpeedBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else if(vd.customerUseProductTimeMutliplier>1){
			eatingSpeedBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = eatingSpeedBar.GetComponent<VIPInfoDisplay>();
			Renderer _r = _vid.theDisplayValueText.GetComponent<Renderer>();
			int _value = (int)Mathf.Round((vd.customerUseProductTimeMutliplier-1)*100);
			_vid.theDisplayValueText.text = "-"+_value+"%";
			eatingSpeedBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else if(vd.customerUseProductTimeMutliplier==1){
			eatingSpeedBar.SetActiveRecursively(false);
		}
	}
	
	private void checkQuantity(VIPData vd){
		if(vd.productPoolQuantityMultiplier>1){
			refillFoodBar.SetActiveRecursively(true);
			VIPInfoDisplay _vid = refillFoodBar.GetComponent<VIPInfoDisplay>();
			// For example, 1.5 shows +50%, and 1 or less hides the bar.
			int _value = (int)Mathf.Round((vd.productPoolQuantityMultiplier-1)*100);
			_vid.theDisplayValueText.text = "+"+_value+"%";
			refillFoodBar.transform.position = genInfoPos[currentPlacePos].transform.position;
			currentPlacePos++;
		}else{
			refillFoodBar.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Closes only the info panel; VIPDialogController reopens the selection dialog itself.
	/// </summary>
	public void closeVIPInfo(){
		GameController.CloseManagePanel(GameDialogPanelType.VIPInfoDialog);
	}
}
