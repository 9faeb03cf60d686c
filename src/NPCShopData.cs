/*
 * Serializable record of an NPC shop ID and its player, staff and store text assets.
 */
using UnityEngine;

[System.Serializable]
public class NPCShopData
{
	public string ID;
	
	public TextAsset playerData;
	public TextAsset staffData;
	public TextAsset storeData;
}
