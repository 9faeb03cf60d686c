/*
 * Holds one reward slot's lock marker, item renderer and bound item ID.
 */
using UnityEngine;

public class RewardIconInfo : MonoBehaviour {
	
	public GameObject go_LockIcon;
	public Renderer ren_ItemIcon;

	public string itemID;

}
