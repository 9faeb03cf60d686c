/*
 * Serializable save record for one store: popularity, grid size and lists of parking, product pool
 * and product life-cycle data, plus an empty StoreGUI behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoreData
{
	public float popularity = 0;
	/// <summary>
	/// Defaults give a 9-row by 7-column grid; Store_Test reads these to pick random floor
	/// positions.
	/// </summary>
	public int numRow = 9;
	public int numCols = 7;
	public List<ParkingItemData> parkingItemDatas = new List<ParkingItemData>();
	public List<ProductPoolData> productPoolDatas = new List<ProductPoolData>();
	public List<ProductLifeCycleData> productLifeCycleDatas = new List<ProductLifeCycleData>();
	
	public StoreData ()
	{
	}
}

public class StoreGUI : MonoBehaviour {

	public StoreGUI()
	{

	}


	void OnGUI() {
	}
}
