/*
 * Unity component holding an inventory entry's category index, item index and owned count; both
 * indexes start null.
 */
using UnityEngine;

public class InventoryItemData : MonoBehaviour {

	public string categoryIndex = null;
	public string itemIndex = null;
	public int numOwned;
}
