/*
 * Prices a deserialized save set by summing the market-data cost of its items, expansion, staff
 * and balances, with the tables loaded from Resources. StartCalculateTotalValue stores the four
 * inputs in static fields, resets the totals, loads the tables and runs each Calculate method in
 * turn. Those methods add to the shared _Coins, _PCoins and _ExceptionItems, reading the Current
 * fields that StartCalculateTotalValue set. The totals are then scaled and reported through
 * OnFinishGettingValue before the call returns.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TotalMarketValueCalculator  
{
	/// <summary>
	/// Number of category files loaded, Category_0 through Category_8.
	/// </summary>
	private static int _categoryOwnedPage = 9;
	/// <summary>
	/// Keyed by GameData.GetFullItemID of category and item index, the same key form used for
	/// parked items, expansions and inventory entries.
	/// </summary>
	public static Dictionary<string,MarketItemData> MarketingItemDatas = new Dictionary<string,MarketItemData> ();
	public static Dictionary<string,ExpansionBluePrint> ExpansionBluePrintDatas = new Dictionary<string, ExpansionBluePrint> ();

	public static event Action<int, int, int> OnFinishGettingValue;

	public static Dictionary<string,StaffData> StaffDatasMap = new Dictionary<string,StaffData>();

	public static SerializableDictionary<string,StaffSaveData> CurrentStaffSaveData;
	public static SerializableDictionary<string,int> CurrentInventoryStoreDatas;
	public static PlayerData CurrentPlayerData;
	public static StoreData CurrentStoreData;

	/// <summary>
	/// Applied to both totals at the end and truncated toward zero: 1001 coins become (int)600.6 =
	/// 600.
	/// </summary>
	private static float _FinalMarketValueMultiplier = 0.6f;

	private static int _Coins = 0;
	private static int _PCoins = 0;
	/// <summary>
	/// Counts items that could not be priced; a missing store or inventory save adds 100 each.
	/// </summary>
	private static int _ExceptionItems = 0;

	public static void StartCalculateTotalValue(StoreData sd,SerializableDictionary<string,StaffSaveData> ssd,SerializableDictionary<string,int> inventoryStoreDatas, PlayerData pd)
	{
		CurrentStaffSaveData = ssd;
		CurrentStoreData = sd;
		CurrentInventoryStoreDatas = inventoryStoreDatas;
		CurrentPlayerData = pd;
		// Totals are reset on every run, but the static lookup tables persist, and InitXML skips
		// keys already present.
		_Coins = 0;
		_PCoins = 0;
		_ExceptionItems = 0;
		InitXML ();
		CalculateInventoryItemTotalValue ();
		CalculateStoreTotalValue ();
		CalculateExpansionTotalValue ();
		CalculateStaffTotalValue ();
		CalculatePlayerData ();

		if(OnFinishGettingValue != null)
		{
			OnFinishGettingValue((int)(_Coins * _FinalMarketValueMultiplier), (int)(_PCoins * _FinalMarketValueMultiplier), _ExceptionItems);
		}
	}

	/// <summary>
	/// Same scaled values as the event reports, read from the last run's totals.
	/// </summary>
	public static int GetTotalCoins()
	{
		return (int)(_Coins * _FinalMarketValueMultiplier);
	}
	public static int GetTotalPCoins()
	{
		return (int)(_PCoins * _FinalMarketValueMultiplier);
	}
	public static int GetExpectionItem()
	{
		return _ExceptionItems;
	}

	public static void InitXML()
	{
		
		TextAsset tAsset;
		// Loads each category table; later duplicates of an item key are ignored, so the first
		// entry seen wins and repeated runs don't make Add throw.
		for(int i=0;i<_categoryOwnedPage;i++)
		{
			tAsset = (TextAsset)Resources.Load("XML/MarketData/Category_" + i);
			List<MarketItemData> categoryDatas = new List<MarketItemData> (GameSerializer.DeserializeObject2<MarketItemData[]> (tAsset.text));
			int count = categoryDatas.Count;
			
			for(int j=0;j<count;j++)
			{
				if(!MarketingItemDatas.ContainsKey(GameData.GetFullItemID(categoryDatas[j].categoryIndex,categoryDatas[j].itemIndex)))
				{
					MarketingItemDatas.Add(GameData.GetFullItemID(categoryDatas[j].categoryIndex,categoryDatas[j].itemIndex),categoryDatas[j]);
					

				}
				
			}
			
			
		}
		
		
		// Expansion entries come from the blueprint list, keyed the same way so
		// CalculateExpansionTotalValue can find each one in MarketingItemDatas.
		List<ExpansionBluePrint> expansionBluePrints = GameSerializer.DeserializeObject2<List<ExpansionBluePrint>>((((TextAsset)Resources.Load("XML/MarketData/ExpansionBluePrint")).text));
		int countExpansionBluePrint = expansionBluePrints.Count;
		for (int i=0; i<countExpansionBluePrint ;i++)
		{
			if(!ExpansionBluePrintDatas.ContainsKey(GameData.GetFullItemID (expansionBluePrints[i].categoryIndex, expansionBluePrints[i].itemIndex)))
			{
				ExpansionBluePrintDatas.Add(GameData.GetFullItemID (expansionBluePrints[i].categoryIndex, expansionBluePrints[i].itemIndex),expansionBluePrints[i]);
				
			}
			else
			{
				Debug.Log("expansion datas repeated");
			}
			
		}
		
		tAsset = (TextAsset)Resources.Load("XML/StaffData");
		List<StaffData> staffDatas = new List<StaffData> (GameSerializer.DeserializeObject2<StaffData[]> (tAsset.text));
		
		for(int i=0;i<staffDatas.Count;i++)
		{
			if(!StaffDatasMap.ContainsKey(staffDatas[i].staffID))
			{
				StaffDatasMap.Add(staffDatas[i].staffID,staffDatas[i]);
				
				
			}
			else
			{
				Debug.LogWarning("Staff Datas Map repeated");
			}
		}
		
	}

	/// <summary>
	/// Each placed item is priced once; an item key missing from the tables counts as one
	/// exception.
	/// </summary>
	public static void CalculateStoreTotalValue()
	{
		if(CurrentStoreData == null)
		{
			Debug.Log("Calculate Inventory Item Total Value is Null Current Store Datas");
			FlurryController.LogEvent("Add Total Value", "Error", "Null Current Store Datas");
			_ExceptionItems += 100;
			return;
		}
		List<ParkingItemData> list = CurrentStoreData.parkingItemDatas;
		for(int i=0;i<list.Count;i++)
		{
			if (MarketingItemDatas.ContainsKey (GameData.GetFullItemID (list[i].categoryIndex, list[i].itemIndex))) 
			{
				
				MarketItemData it = MarketingItemDatas[GameData.GetFullItemID (list[i].categoryIndex, list[i].itemIndex)];
				CalculateMarketItem (it);
				
			}
			else
			{
				_ExceptionItems++;
				Debug.Log("- Calaulate Store Total Value " + list[i].categoryIndex +" "+list[i].itemIndex+" -");
				FlurryController.LogEvent("Add Total Value", "Error", "Calculate Store Total Value " + list[i].categoryIndex +" "+list[i].itemIndex );
			}
		}

	}

	/// <summary>
	/// Inventory values map item keys to counts, so each entry is priced count times: 3 of an item
	/// with buyPrice 50 gives 150 coins.
	/// </summary>
	public static void CalculateInventoryItemTotalValue()
	{
		if(CurrentInventoryStoreDatas == null)
		{
			Debug.Log("Calculate Inventory Item Total Value is Null Current Inventory Store Datas");
			FlurryController.LogEvent("Add Total Value", "Error", "Null Current Inventory Store Datas");
			_ExceptionItems += 100;
			return;
		}
		foreach (KeyValuePair<string , int> pair in CurrentInventoryStoreDatas) 
		{
			if(MarketingItemDatas.ContainsKey(pair.Key))
			{
				MarketItemData it = MarketingItemDatas[pair.Key];
				CalculateMarketItem(it,pair.Value);
			}
			else
			{
				_ExceptionItems++;
				Debug.Log("Calaulate Inventory Item Total Value " + pair.Key);
				FlurryController.LogEvent("Add Total Value", "Error", "Calculate Inventory Item Total Value " + pair.Key );
			}
		}
	}


	/// <summary>
	/// Adds the premium-priced blueprints whose cols equals the store's numCols. A store with
	/// numCols 9 adds nothing, and a null store is skipped here because CalculateStoreTotalValue
	/// has already counted it.
	/// </summary>
	public static void CalculateExpansionTotalValue()
	{
		if(CurrentStoreData == null)
		{
			return;
		}
		if(CurrentStoreData.numCols == 9)
		{
			return;
		}
		foreach(KeyValuePair<string,ExpansionBluePrint> ex in ExpansionBluePrintDatas)
		{
			if(ex.Value.cols == CurrentStoreData.numCols)
			{
				if(MarketingItemDatas.ContainsKey(ex.Key))
				{
					// Blueprints with a zero premium price add nothing.
					if(MarketingItemDatas[ex.Key].buyPremiumPrice != 0)
					{
						MarketItemData it = MarketingItemDatas[ex.Key];
						CalculateMarketItem(it);
					}
				}
				else
				{
					_ExceptionItems ++;
					Debug.Log("Calaulate Expansion Total Value " + ex.Key);
					FlurryController.LogEvent("Add Total Value", "Error", "Calculate Expansion Total Value " + ex.Key);
				}
			}
		}
	}
	

	public static void CalculateMarketItem(MarketItemData mid)
	{
		CalculateMarketItem(mid,1);
	}

	/// <summary>
	/// A nonzero buyPrice puts the value in basic coins; otherwise buyPremiumPrice goes to premium
	/// coins, so an item is never counted in both.
	/// </summary>
	public static void CalculateMarketItem(MarketItemData mid,int totalPiece)
	{
		
		if(mid == null)
		{
			_ExceptionItems ++;
			Debug.Log("Calaulate Market Item");
			FlurryController.LogEvent("Add Total Value", "Error", "Calculate Market Item" );
			return;
		}
		if(mid.buyPrice != 0)
		{
			_Coins += (int)(mid.buyPrice * totalPiece);
		}
		else
		{
			_PCoins += (int)(mid.buyPremiumPrice * totalPiece);
		}
	}




	/// <summary>
	/// A null staff save adds no exceptions, unlike a null store or inventory save.
	/// </summary>
	public static void CalculateStaffTotalValue()
	{
		if(CurrentStaffSaveData == null)
		{
			Debug.Log("Calculate Staff Total Value - Null Current Staff Save Datas");
			return;
		}
		foreach(KeyValuePair<string,StaffSaveData> pair in CurrentStaffSaveData)
		{
			if(StaffDatasMap.ContainsKey(pair.Key))
			{
				// A currencyType of 0 goes to _Coins and any other value to _PCoins; the same
				// split applies to each upgrade below.
				if((int)StaffDatasMap[pair.Key].currencyType == 0)
				{
					_Coins += StaffDatasMap[pair.Key].hirePrice;
				}
				else
				{
					_PCoins += StaffDatasMap[pair.Key].hirePrice;
				}
				// Adds the upgrade price of each level reached: currentLv 2 adds staffLvData[0]
				// and staffLvData[1] on top of the hire price.
				for(int i = 0; i < pair.Value.currentLv; i++)
				{
					if((int)StaffDatasMap[pair.Key].staffLvData[i].currencyType == 0)
					{
						_Coins += StaffDatasMap[pair.Key].staffLvData[i].upgradePrice;
					}
					else
					{
						_PCoins += StaffDatasMap[pair.Key].staffLvData[i].upgradePrice;
					}
				}
			}
			else
			{
				_ExceptionItems++;
				Debug.Log("Calculate Staff Total Value " + pair.Key);
				FlurryController.LogEvent("Add Total Value", "Error", "Calculate Staff Total Value " + pair.Key );
			}

		}
	}

	public static void CalculatePlayerData()
	{
		if(CurrentPlayerData == null)
		{
			Debug.Log("Calculate Player Data - Null Player data");
			FlurryController.LogEvent("Add Total Value", "Error", "Null Player Data" );
			return;
		}
		// Negative balances count as zero, so they cannot reduce the total.
		_PCoins += Mathf.Max(CurrentPlayerData.premiumCoins, 0);
		_Coins += Mathf.Max(CurrentPlayerData.basicCoins, 0);
	}
}
