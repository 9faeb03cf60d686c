using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the tests in the store scene (StoreScene): the scene left at the end of each test, the
/// shop opened from saved data, and the saves and panels the tests set and read.
/// </summary>
public abstract class StoreSceneTest : GameTest
{
	protected StoreScene scene;
	protected Store store;

	public override void Dispose()
	{
		Leave();
		base.Dispose();
	}

	/// <summary>Leaves the store if it is open.</summary>
	protected void Leave()
	{
		if (scene != null && scene.store)
		{
			scene.Leave();
		}
		store = null;
	}

	/// <summary>The store opened, its props generated.</summary>
	protected void Open()
	{
		store = scene.Open().store;
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
	}

	/// <summary>Runs frames until the store is loaded again, for this owner, its props generated.</summary>
	protected bool Reopened(ShopOwnerType owner)
	{
		Store left = scene.store;
		return PlayerLoop.RunUntil(() => scene.store != left && scene.store && GameData.StoreOwnerType == owner && scene.store.areAllPropsGenerated, 200);
	}

	/// <summary>The shop saved with this data, opened, its items generated.</summary>
	protected void Open(StoreData data)
	{
		SaveStoreData(data);
		Open();
	}

	protected void Open(params ParkingItemData[] items)
	{
		Open(Shop(items));
	}

	protected static StoreData Shop(params ParkingItemData[] items)
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.AddRange(items);
		return data;
	}

	protected static ParkingItemData Parking(string categoryIndex, string itemIndex, int row, int col, float angle = 0f)
	{
		ParkingItemData pid = new ParkingItemData();
		pid.categoryIndex = categoryIndex;
		pid.itemIndex = itemIndex;
		pid.row = row;
		pid.col = col;
		pid.angle = new Vector3(0f, angle, 0f);
		return pid;
	}

	/// <summary>A counter at (row, col) stocked with plates of the omelette.</summary>
	protected static StoreData Stock(StoreData data, int row, int col, int quantity)
	{
		ProductPoolData ppd = new ProductPoolData();
		ppd.poolCategoryIndex = "10";
		ppd.poolItemIndex = "2_0";
		ppd.lifeCycleCategoryIndex = "13";
		ppd.lifeCycleItemIndex = "1_0";
		ppd.quantity = quantity;
		ppd.row = row;
		ppd.col = col;
		data.productPoolDatas.Add(ppd);
		return data;
	}

	/// <summary>
	/// Host table (guests queue at (1, 3)), a table with a chair facing it, a counter at (7, 5).
	/// </summary>
	protected static StoreData ServingShop()
	{
		return Shop(Parking("0", "2_0", 2, 3), Parking("0", "1_0", 5, 2), Parking("1", "1_0", 4, 2), Parking("7", "1_0", 7, 5));
	}

	/// <summary>With waiter0 on duty; the shop opened, a guest a second.</summary>
	protected void OpenServingShop(StoreData data)
	{
		StaffOnDuty("waiter0");
		Open(data);
		store.customerGenerationPerMin = 60f;
		Assert.True(PlayerLoop.RunUntil(() => store.state == StoreState.Running, 2000), "the shop opens");
	}

	protected static void SaveStoreData(StoreData data)
	{
		GameSerializer.SerializeObject<StoreData>(data, CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
	}

	/// <summary>The staff's save: on duty for three more hours.</summary>
	protected static void StaffOnDuty(params string[] staffIDs)
	{
		SerializableDictionary<string, StaffSaveData> saves = new SerializableDictionary<string, StaffSaveData>();
		foreach (string staffID in staffIDs)
		{
			StaffSaveData ssd = new StaffSaveData();
			ssd.staffID = staffID;
			ssd.isOnDuty = true;
			ssd.isFirstTimeOnDuty = true;
			ssd.staffDutyState = StaffDutyState.Working;
			ssd.workFinishTime = DateTime.Now.AddHours(3);
			ssd.restFinishTime = DateTime.Now;
			saves[staffID] = ssd;
		}
		GameSerializer.SerializeObject(saves, CrossPlatformManager.DocumentRoot() + "StaffSaveDatas_versioned.xml", true);
	}

	protected static List<T> ItemsOf<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(T)))
		{
			list.Add((T)o);
		}
		return list;
	}

	protected static GameDialogPanel Panel(GameDialogPanelType type)
	{
		return GameController.ManagePanelMaps[type];
	}

	protected static bool Shown(GameDialogPanelType type)
	{
		return Panel(type).contentContainer.activeSelf;
	}
}
