/*
 * Holds one product slot's text meshes, icon, level bar, rating stars and lock overlay, plus the
 * category and item keys that the selection button passes to the controller.
 */
using UnityEngine;

public class ProductBookSelectionInfo : MonoBehaviour {
	public string categoryIndex;
	public string itemIndex;
	public TextMesh productName;
	public TextMesh productionFee;
	public TextMesh expGain;
	public TextMesh coinsEarn;
	public TextMesh preparationTime;
	public TextMesh numPlatesPerPreparation;
	public TextMesh lvDisplay;
	public TextMesh unlockLvDisplayText;
	public Renderer productIcon;
	public GameObject lvBar;
	public GameObject lvLock;
	public GameObject[] productLvRating;
	public void productSelectionLock(bool isOn){
		lvLock.SetActiveRecursively(isOn);
	}
}
