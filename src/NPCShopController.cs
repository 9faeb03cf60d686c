/*
 * Scene singleton that indexes NPC shop data by ID from the list set in the inspector; if two
 * entries share an ID, the later one wins. getData looks up currentID and throws if that key is
 * absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCShopController : MonoBehaviour 
{	
	private static NPCShopController _Instance;
	
	public List<NPCShopData> npcShopData = new List<NPCShopData>();

	private Dictionary<string, NPCShopData> _npcShopData = new Dictionary<string, NPCShopData>();

	public string currentID { get; set; }
		
	void Awake()
	{
		_Instance = this;
		
		foreach(NPCShopData data in npcShopData)
		{
			_npcShopData[data.ID] = data;
		}
	}
	
	static public NPCShopController SharedInstance
	{
		get
		{
			return _Instance;
		}
	}
	
	public NPCShopData getData()
	{
		return _npcShopData[currentID];
	}
}
