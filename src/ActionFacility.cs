/*
 * Puts the localized furniture name from this object's ItemData on its selectable action item, and
 * fetches the ItemData on Start if it is not assigned.
 */
using UnityEngine;

public class ActionFacility : MonoBehaviour {
	
	[HideInInspector]
	public ItemData facilityData;
	public ActionSelectableItem actionSelectableItem;
	
	public void Start(){
		if(!facilityData){
			facilityData = GetComponent<ItemData>();
		}
		actionSelectableItem.setBelongTo(gameObject);
		actionSelectableItem.setText(0,Language.Get(facilityData.name,"Furniture"));
	}
}
