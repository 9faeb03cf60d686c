/*
 * Base for placed furniture. It finds ItemData on the same object if none is set, then binds the
 * selectable item and labels it with the localized name.
 */
using UnityEngine;

public class NormalFacility : MonoBehaviour
{
	[HideInInspector]
	public ItemData	facilityData;	// to make it easier to setting prefab
	public SimpleSelectableItem simpleSelectableItem;
	
	public void Start()
	{
		if (!facilityData)
		{
			facilityData = GetComponent<ItemData>();
		}
		
		simpleSelectableItem.setBelongTo(gameObject);
		simpleSelectableItem.setText(0, Language.Get(facilityData.name, "Furniture"));
	}
}
