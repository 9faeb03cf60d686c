using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop (Store, FurnishingSystem, CustomerGenerator) with the player loop: the scene's objects
/// and the prefabs are built here as the store scene and the prefabs would hold them; the data comes
/// from Resources/XML.
/// </summary>
public class StoreTests : GameTest
{
	const string Table = "0", Chair = "1", Counter = "7";

	Store store;
	GameController gameController;

	public StoreTests()
	{
		GameData.Init(ShopOwnerType.Player);
	}

	public override void Dispose()
	{
		if (store)
		{
			LeaveStore();
		}
		Store.CurrentStore = null;
		base.Dispose();
	}

	/// <summary>
	/// As GameController.ResetGameData leaves the store, then the level load.
	/// </summary>
	void LeaveStore()
	{
		store.destroy();
		StaffServiceManager.Reset();
		InventorySystem.Reset();
		ProductSystem.Reset();
		StaffManager.Reset();
		WorldPresetData.Reset();
		VIPSystem.Reset();
		ItemNote.MasterEnabled = true;
		ActionSelectableItem.MasterLockAction = false;
		SelectionSystem.DragToCancelSelection = true;
		SelectionSystem.SelectedItem = null;
		Input.touches = new Touch[0];
		Application.LoadLevel("initialization");
		PlayerLoop.RunFrame();
	}

	//============================================================================
	//	Tests
	//============================================================================

	[Fact]
	public void ShopServesAGeneratedCustomerWhoPaysAndLeaves()
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.Add(Parking(Table, "2_0", 2, 3));		// host table, guests queue at (1, 3)
		data.parkingItemDatas.Add(Parking(Table, "1_0", 5, 2));		// table
		data.parkingItemDatas.Add(Parking(Chair, "1_0", 4, 2));		// chair facing the table
		data.parkingItemDatas.Add(Parking(Counter, "1_0", 7, 5));	// counter with 5 plates
		data.productPoolDatas.Add(Pool(7, 5, 5));
		SaveStoreData(data);
		StaffOnDuty("waiter0");
		BuildScene();
		store.customerGenerationPerMin = 60f;

		int coins = GameData.CurrentPlayerData.basicCoins;
		bool paid = false;
		Customer.OnCustomerPaid += c => paid = true;

		Assert.True(PlayerLoop.RunUntil(() => store.state == StoreState.Running, 2000), "the shop opens");
		Assert.Same(store.hostTables[0], store.activeHostTable);
		Assert.Single(store.availableChairs);

		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count > 0, 200), "a guest comes in");
		Customer customer = store.customers[0];
		store.customerGenerator.stopGenerateRoutine();

		Assert.True(PlayerLoop.RunUntil(() => paid, 6000), "the guest is served and pays");
		// 20 for the dish, tips of 0.5 x 20 from each of the host and the waiter (the same staff)
		Assert.Equal(coins + 40, GameData.CurrentPlayerData.basicCoins);
		// one happy bonus at reception, one at the table
		Assert.Equal(4f, store.storeData.popularity);
		Assert.Equal(4, store.nonEmptyProductCounters[0].productPool.quantity);

		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count == 0, 3000), "the guest leaves");
		Assert.True(customer == null);
		Assert.Single(store.availableChairs);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StoreDataSavedAndLoadedAgainHoldsTheSameItems()
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.Add(Parking(Table, "2_0", 2, 3));
		data.parkingItemDatas.Add(Parking(Table, "1_0", 5, 2));
		data.parkingItemDatas.Add(Parking(Chair, "1_0", 4, 2, 90f));
		data.parkingItemDatas.Add(Parking(Counter, "1_0", 7, 5));
		data.productPoolDatas.Add(Pool(7, 5, 3));
		data.popularity = 12f;
		SaveStoreData(data);
		BuildScene();

		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		Assert.Equal(2, Store.GetNumParkingItems(Table, "1_0") + Store.GetNumParkingItems(Table, "2_0"));
		Store.SaveCurrentStoreData(true, true, true);

		LeaveStore();
		GameData.Init(ShopOwnerType.Player);
		BuildScene();
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));

		StoreData loaded = store.storeData;
		Assert.Equal(12f, loaded.popularity);
		Assert.Equal(Describe(data.parkingItemDatas), Describe(loaded.parkingItemDatas));
		Assert.Equal(3, store.nonEmptyProductCounters[0].productPool.quantity);
		Assert.Equal(1, Store.GetNumParkingItems(Chair, "1_0"));
		Assert.Equal(90f, Mathf.Round(ItemsOf<Chair>()[0].transform.eulerAngles.y));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ItemBoughtInDesignModeIsPlacedRotatedStoredAndSoldBack()
	{
		BuildScene();
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		int coins = GameData.CurrentPlayerData.basicCoins;
		FurnishingSystem furnishing = store.furnishingSystem;
		GridSystem floor = furnishing.gridSystems[0];
		// design mode as GameController.ChangeState(InInventory) sets it
		ItemNote.MasterEnabled = false;
		ActionSelectableItem.MasterLockAction = true;
		SelectionSystem.DragToCancelSelection = false;
		furnishing.enable(true);

		// bought: put on the first free cells, paid on Buy
		InventorySystem.SelectedMarketItem(Table, "1_0");
		Table table = ItemsOfScene<Table>()[0];
		GridObject gridObject = table.GetComponent<GridObject>();
		Assert.Same(gridObject, floor.getGrids()[0, 0].ownedGridObject);
		Assert.Empty(store.tables);
		Click(FurishingItemPanel_ButtonType.Buy);
		Assert.Equal(coins - 100, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(5, GameData.CurrentPlayerData.playerExp);
		Assert.Single(store.tables);
		PlayerLoop.RunFrame();

		// moved with the finger to the cell (3, 4), then turned
		Select(table.gameObject);
		Drag(new Vector3(4f, 0f, 3f));
		Assert.Same(gridObject, floor.getGrids()[3, 4].ownedGridObject);
		Assert.Null(floor.getGrids()[0, 0].ownedGridObject);
		Click(FurishingItemPanel_ButtonType.Rotate);
		Assert.Equal(1, gridObject.rotationState);
		Assert.Equal(90f, Mathf.Round(table.transform.eulerAngles.y));
		Assert.Same(gridObject, floor.getGrids()[3, 4].ownedGridObject);

		// stored: off the grid and counted in storage
		Click(FurishingItemPanel_ButtonType.Store);
		PlayerLoop.RunFrame();
		Assert.True(table == null);
		Assert.Null(floor.getGrids()[3, 4].ownedGridObject);
		Assert.Equal(1, InventorySystem.NumOfStoredItem("0_1_0"));

		// placed again from storage
		InventorySystem.SelectedMarketItem(Table, "1_0");
		table = ItemsOfScene<Table>()[0];
		Click(FurishingItemPanel_ButtonType.Place);
		Assert.Equal(0, InventorySystem.NumOfStoredItem("0_1_0"));
		Assert.Equal(coins - 100, GameData.CurrentPlayerData.basicCoins);
		Assert.Same(table, store.tables[0]);
		PlayerLoop.RunFrame();

		// sold back
		Select(table.gameObject);
		Click(FurishingItemPanel_ButtonType.Sell);
		Assert.Same(table.gameObject, MarketSystem.ToBeSoldItem);
		MarketSystem._Instance.clickedSellingBtn(MarketSellingItemBtnType.Yes);
		PlayerLoop.RunFrame();
		Assert.True(table == null);
		Assert.Empty(store.tables);
		Assert.Equal(coins - 50, GameData.CurrentPlayerData.basicCoins);
		Assert.Null(floor.getGrids()[0, 0].ownedGridObject);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void FloorExpandsWhenBought()
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.Add(Parking(Table, "1_0", 8, 6));
		SaveStoreData(data);
		BuildScene();
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		int coins = GameData.CurrentPlayerData.basicCoins;
		GridSystem floor = store.furnishingSystem.gridSystems[0];
		Assert.Equal(9, floor.numRows);

		MarketSystem.ConfirmExpandArea("8", "1_0");

		Assert.Equal(coins - 500, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(10, store.storeData.numRow);
		Assert.Equal(8, store.storeData.numCols);
		Assert.Equal(10, floor.numRows);
		Assert.Equal(8, floor.numCols);
		Assert.Equal(8f, store.width);
		// the table keeps its cell, the new cells are free
		Assert.NotNull(floor.getGrids()[8, 6].ownedGridObject);
		Assert.True(floor.isGridAvailable(9, 7));
		Assert.True(InventorySystem.OwnExpansionDatas["10_8"]);
		Assert.Equal(10, LoadStoreData().numRow);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void CountersTakeCookedDishesUntilFullAndOfflineSalesEmptyThemEvenly()
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.Add(Parking(Counter, "1_0", 7, 5));
		data.parkingItemDatas.Add(Parking(Counter, "1_0", 7, 3));
		data.productPoolDatas.Add(Pool(7, 5, 4));
		SaveStoreData(data);
		BuildScene();
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		Assert.Single(store.emptyProductCounters);

		// as ProductCreator makes a dish
		ProductLifeCycle dish = GameController.Instantiate("9", "1_0").GetComponent<ProductLifeCycle>();
		dish.Start();
		Assert.True(store.canServeProductPoolOnCounter(dish));
		Assert.True(store.serveProductPoolOnCounter(dish));
		Assert.Equal(2, store.nonEmptyProductCounters.Count);
		Assert.False(store.canServeProductPoolOnCounter(dish));
		Assert.False(store.serveProductPoolOnCounter(dish));

		// 4 + 5 plates; 6 sold while away leaves 3 in all, no counter below 1
		store.consumeRandomProductsEvenly(6);
		Assert.Equal(3, store.nonEmptyProductCounters[0].productPool.quantity + store.nonEmptyProductCounters[1].productPool.quantity);
		Assert.Equal(2, LoadStoreData().productPoolDatas.Count);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void NeighbourShopOpensFromTheFetchedSaveAndWritesNothing()
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.Add(Parking(Table, "2_0", 2, 3));
		data.parkingItemDatas.Add(Parking(Chair, "1_0", 4, 2));
		SaveStoreData(data);
		// the neighbour's files as ServerSyncController fetches them
		string path = CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml";
		ServerSyncController.NeighbourSaves["storeData_versioned.xml"] = GameSerializer.DeserializeObject<VersionedSave>(path, false, true);
		ServerSyncController.NeighbourSaves["playerData_versioned.xml"] = null;
		ServerSyncController.NeighbourSaves["StaffSaveDatas_versioned.xml"] = null;
		File.Delete(path);
		GameData.Init(ShopOwnerType.Neighbour);
		BuildScene();

		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		Assert.Single(store.hostTables);
		Assert.Equal(1, Store.GetNumParkingItems(Chair, "1_0"));
		Store.SaveCurrentStoreData(true, true, true);
		Assert.False(File.Exists(path));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void UnreadableStoreSaveOpensAnEmptyShopAndAsksForTheOnlineCopy()
	{
		File.WriteAllText(CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", "not a save");
		BuildScene();

		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		Assert.True(GameData.IsCriticalDataCorrupted);
		Assert.Empty(store.storeData.parkingItemDatas);
		Assert.Equal(9, store.storeData.numRow);
		Assert.False(store.canOpenStore);
	}

	[Fact]
	public void DesignModeKeepsTheLastHostTableAndDropsAnItemNotBought()
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.Add(Parking(Table, "2_0", 2, 3));
		SaveStoreData(data);
		BuildScene();
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
		int coins = GameData.CurrentPlayerData.basicCoins;
		GridSystem floor = store.furnishingSystem.gridSystems[0];
		SelectionSystem.DragToCancelSelection = false;
		store.furnishingSystem.enable(true);

		Select(store.hostTables[0].gameObject);
		Click(FurishingItemPanel_ButtonType.Store);
		Click(FurishingItemPanel_ButtonType.Sell);
		PlayerLoop.RunFrame();
		Assert.Single(store.hostTables);
		Assert.Equal(0, InventorySystem.NumOfStoredItem("0_2_0"));

		// a table taken from the market but not bought goes when design mode closes
		InventorySystem.SelectedMarketItem(Table, "1_0");
		Assert.NotNull(floor.getGrids()[0, 0].ownedGridObject);
		store.furnishingSystem.enable(false);
		PlayerLoop.RunFrame();
		Assert.Empty(ItemsOf<Table>());
		Assert.Null(floor.getGrids()[0, 0].ownedGridObject);
		Assert.Equal(coins, GameData.CurrentPlayerData.basicCoins);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Data
	//============================================================================

	static ParkingItemData Parking(string categoryIndex, string itemIndex, int row, int col, float angle = 0f)
	{
		ParkingItemData pid = new ParkingItemData();
		pid.categoryIndex = categoryIndex;
		pid.itemIndex = itemIndex;
		pid.row = row;
		pid.col = col;
		pid.angle = new Vector3(0f, angle, 0f);
		return pid;
	}

	static ProductPoolData Pool(int row, int col, int quantity)
	{
		ProductPoolData ppd = new ProductPoolData();
		ppd.poolCategoryIndex = "10";
		ppd.poolItemIndex = "1_0";
		ppd.lifeCycleCategoryIndex = "9";
		ppd.lifeCycleItemIndex = "1_0";
		ppd.quantity = quantity;
		ppd.row = row;
		ppd.col = col;
		return ppd;
	}

	static void SaveStoreData(StoreData data)
	{
		GameSerializer.SerializeObject<StoreData>(data, CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
	}

	static StoreData LoadStoreData()
	{
		return ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml");
	}

	static string Describe(List<ParkingItemData> items)
	{
		List<string> s = new List<string>();
		foreach (ParkingItemData pid in items)
		{
			s.Add(pid.categoryIndex + "_" + pid.itemIndex + "@" + pid.row + "," + pid.col + "/" + Mathf.Round(pid.angle.y));
		}
		s.Sort();
		return string.Join(" ", s);
	}

	static void StaffOnDuty(string staffID)
	{
		SerializableDictionary<string, StaffSaveData> saves = new SerializableDictionary<string, StaffSaveData>();
		StaffSaveData ssd = new StaffSaveData();
		ssd.staffID = staffID;
		ssd.isOnDuty = true;
		ssd.isFirstTimeOnDuty = true;
		ssd.staffDutyState = StaffDutyState.Working;
		ssd.workFinishTime = DateTime.Now.AddHours(3);
		ssd.restFinishTime = DateTime.Now;
		saves[staffID] = ssd;
		GameSerializer.SerializeObject(saves, CrossPlatformManager.DocumentRoot() + "StaffSaveDatas_versioned.xml", true);
	}

	//============================================================================
	//	Touches (what the touch layer and the panels send)
	//============================================================================

	static void Click(FurishingItemPanel_ButtonType type)
	{
		GameObject go = new GameObject("btn");
		go.SetActive(false);
		FurnishingItemPanel_Button btn = go.AddComponent<FurnishingItemPanel_Button>();
		btn.furishingItemPanel_BtnType = type;
		go.SetActive(true);
		go.SendMessage("FingerBegin", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
		UnityEngine.Object.DestroyImmediate(go);
	}

	static void Select(GameObject item)
	{
		Input.touches = new Touch[] { TouchAt(new Vector2(0f, 0f)) };
		item.GetComponentInChildren<SelectableItem>().SendMessage("FingerBegin");
	}

	/// <summary>
	/// The finger moves over the floor point; SelectionSystem reports the drag in LateUpdate.
	/// </summary>
	static void Drag(Vector3 floorPoint)
	{
		// the camera looks straight down on the floor
		Camera cam = Camera.main;
		float half = Screen.height * 0.5f;
		Vector2 screen = new Vector2(
			(floorPoint.x - cam.transform.position.x) / cam.orthographicSize * half + Screen.width * 0.5f,
			(floorPoint.z - cam.transform.position.z) / cam.orthographicSize * half + half);
		Input.touches = new Touch[] { TouchAt(screen) };
		PlayerLoop.RunFrame();
		Input.touches = new Touch[0];
	}

	static Touch TouchAt(Vector2 position)
	{
		Touch t = new Touch();
		t.position = position;
		return t;
	}

	static List<T> ItemsOf<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(T)))
		{
			list.Add((T)o);
		}
		return list;
	}

	static List<T> ItemsOfScene<T>() where T : Component
	{
		return ItemsOf<T>();
	}

	//============================================================================
	//	Scene and prefabs
	//============================================================================

	static GameObject Prefab(string path)
	{
		GameObject go = new GameObject(path);
		Resources.Register(path, go);
		return go;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// A piece of furniture fills its cell and blocks it for walking.
	/// </summary>
	static void Body(GameObject go)
	{
		BoxCollider bc = go.AddComponent<BoxCollider>();
		bc.size = new Vector3(0.9f, 1f, 0.9f);
		bc.center = new Vector3(0f, 0.5f, 0f);
		go.AddComponent<FootprintComponent>();
	}

	static void RegisterPrefabs()
	{
		GameObject note = Prefab("prefabs/notes/normalNote");
		NormalNote normalNote = note.AddComponent<NormalNote>();
		normalNote.tm_texts = new TextMesh[2];
		Resources.Register("prefabs/notes/normalNote", normalNote);
		GameObject actionNoteGO = Prefab("prefabs/notes/actionNote");
		NormalNote actionNote = actionNoteGO.AddComponent<NormalNote>();
		actionNote.tm_texts = new TextMesh[1];
		Resources.Register("prefabs/notes/actionNote", actionNote);

		GameObject host = Prefab("prefabs/furniture/hostTable_1");
		GameObject hostEntrance = Child(host, "entrance", new Vector3(0f, 0f, -1f));
		GameObject hostStay = Child(host, "stay", new Vector3(0f, 0f, 1f));
		GameObject hostSelectable = Child(host, "selectable", Vector3.zero);
		Body(host);
		HostTable h = host.AddComponent<HostTable>();
		h.entrancePoints = new List<EntrancePoint> { hostEntrance.AddComponent<EntrancePoint>() };
		h.stayPoint = hostStay.AddComponent<StayPoint>();
		h.focusPoint = host.transform;
		h.staffDutyStatus = new StaffDutyStatus();
		h.simpleSelectableItem = hostSelectable.AddComponent<SimpleSelectableItem>();

		GameObject table = Prefab("prefabs/furniture/table_1");
		GameObject tableAttach = Child(table, "attachPoint", new Vector3(0f, 1f, 0f));
		GameObject tableSelectable = Child(table, "selectable", Vector3.zero);
		Body(table);
		Table t = table.AddComponent<Table>();
		t.attachPoint = tableAttach.AddComponent<AttachPoint>();
		t.staffDutyStatus = new StaffDutyStatus();
		t.simpleSelectableItem = tableSelectable.AddComponent<SimpleSelectableItem>();
		tableSelectable.AddComponent<BoxCollider>();

		// the table is in front (+z); guests come from the sides or behind
		GameObject chair = Prefab("prefabs/furniture/chair_1");
		GameObject chairStay = Child(chair, "stay", new Vector3(0f, 0.3f, 0f));
		GameObject chairTablePoint = Child(chair, "tablePoint", new Vector3(0f, 0f, 1f));
		GameObject ep0 = Child(chair, "entranceLeft", new Vector3(-1f, 0f, 0f));
		GameObject ep1 = Child(chair, "entranceRight", new Vector3(1f, 0f, 0f));
		GameObject ep2 = Child(chair, "entranceBack", new Vector3(0f, 0f, -1f));
		GameObject chairSelectable = Child(chair, "selectable", Vector3.zero);
		Body(chair);
		Chair c = chair.AddComponent<Chair>();
		c.stayPoint = chairStay.AddComponent<StayPoint>();
		c.tablePoint = chairTablePoint.transform;
		c.checkTableMask = ~0;
		c.entrancePoints = new List<EntrancePoint> { ep0.AddComponent<EntrancePoint>(), ep1.AddComponent<EntrancePoint>(), ep2.AddComponent<EntrancePoint>() };
		c.simpleSelectableItem = chairSelectable.AddComponent<SimpleSelectableItem>();

		GameObject counter = Prefab("prefabs/furniture/counter_1");
		GameObject counterAttach = Child(counter, "attachPoint", new Vector3(0f, 1f, 0f));
		GameObject counterSelectable = Child(counter, "selectable", Vector3.zero);
		Body(counter);
		ProductCounter pc = counter.AddComponent<ProductCounter>();
		pc.attachPoint = counterAttach.AddComponent<AttachPoint>();
		ActionSelectableItem asi = counterSelectable.AddComponent<ActionSelectableItem>();
		asi.pt_normalNote = counterSelectable.transform;
		asi.pt_actionNote = counterSelectable.transform;
		pc.actionSelectableItem = asi;

		GameObject pool = Prefab("prefabs/products/dishPool_1");
		GameObject dish = Child(pool, "dish", Vector3.zero);
		ProductPool pp = pool.AddComponent<ProductPool>();
		pp.product = dish.AddComponent<Product>();
		pp.product.productData = dish.AddComponent<ProductData>();
		pp.product.productData.name = "DISH_1";

		GameObject lifeCycle = Prefab("prefabs/products/dish_1");
		GameObject lifeCyclePool = Child(lifeCycle, "pool", Vector3.zero);
		ProductLifeCycle plc = lifeCycle.AddComponent<ProductLifeCycle>();
		plc.productPool = lifeCyclePool.AddComponent<ProductPool>();
		plc.productProgresses = new ProductProgress[] { Prefab("test/progress0").AddComponent<ProductProgress>(), Prefab("test/progress1").AddComponent<ProductProgress>() };
		plc.voidedProductProgress = Prefab("test/voided").AddComponent<ProductProgress>();

		GameObject staff = Prefab("prefabs/staffs/waiter0");
		GameObject carry = Child(staff, "carry", new Vector3(0f, 1f, 0.3f));
		staff.AddComponent<SimpleWalkAgentComponent>();
		Interaction_Patrol staffPatrol = staff.AddComponent<Interaction_Patrol>();
		Staff s = staff.AddComponent<Staff>();
		s.patrolAgent = staffPatrol;
		s.pathAgent = staff.GetComponent<NavigationAgentComponent>();
		s.pt_productCarried = carry.transform;
		s.animation = staff.AddComponent<Animation>();
		s.renderer = staff.AddComponent<Renderer>();

		Prefab("prefabs/visual/particle_refill_counter");
		GameObject heart = Prefab("prefabs/visual/particle_heart");
		heart.AddComponent<ParticleEmitter>();

		GameObject coinsDisplay = Prefab("prefabs/visual/coinsDisplay");
		GameObject sign = Child(coinsDisplay, "sign", Vector3.zero);
		GameObject amount = Child(coinsDisplay, "amount", Vector3.zero);
		coinsDisplay.AddComponent<Rigidbody>();
		CoinsDisplayInfo cdi = coinsDisplay.AddComponent<CoinsDisplayInfo>();
		cdi.gainOrSpendIconText = sign.AddComponent<TextMesh>();
		cdi.coinsText = amount.AddComponent<TextMesh>();
	}

	/// <summary>
	/// The catalogue: nine category tabs and one item slot.
	/// </summary>
	static InventoryBookController Book()
	{
		GameObject bookGO = Inactive("InventoryBook");
		InventoryBookController book = bookGO.AddComponent<InventoryBookController>();
		book.inventoryCategoryPage = new GameObject[9];
		for (int i = 0; i < 9; i++)
		{
			book.inventoryCategoryPage[i] = Child(bookGO, "category" + i, Vector3.zero);
			book.inventoryCategoryPage[i].AddComponent<Renderer>();
		}
		book.categoryPageSelectedMat = (Material)Resources.Load("UI/Materials/selected", typeof(Material));
		book.cateogoryPageUnselectedMat = (Material)Resources.Load("UI/Materials/unselected", typeof(Material));
		book.prevPageBtn = Child(bookGO, "prev", Vector3.zero);
		book.nextPageBtn = Child(bookGO, "next", Vector3.zero);
		book.inventoryLimitedItemLock = Child(bookGO, "lock", Vector3.zero).AddComponent<InventoryLimitedItemLock>();

		GameObject slot = Child(bookGO, "slot", Vector3.zero);
		InventoryItemSelectionInfo info = slot.AddComponent<InventoryItemSelectionInfo>();
		info.coinIcon = Child(slot, "coin", Vector3.zero);
		info.premiumCoinIcon = Child(slot, "premium", Vector3.zero);
		info.storeIcon = Child(slot, "store", Vector3.zero);
		info.lockLvBg = Child(slot, "lock", Vector3.zero);
		info.itemname = Child(slot, "name", Vector3.zero).AddComponent<TextMesh>();
		info.itemPrice = Child(slot, "price", Vector3.zero).AddComponent<TextMesh>();
		info.numOfStored = Child(slot, "stored", Vector3.zero).AddComponent<TextMesh>();
		info.unlockLvText = Child(slot, "unlock", Vector3.zero).AddComponent<TextMesh>();
		info.ItemIcon = Child(slot, "icon", Vector3.zero).AddComponent<Renderer>();
		book.inventorySelectionItem = new GameObject[] { slot };
		return book;
	}

	static GameObject CustomerPrefab()
	{
		GameObject customer = Prefab("test/customer");
		GameObject icon = Child(customer, "emoticon", new Vector3(0f, 2f, 0f));
		customer.AddComponent<SimpleWalkAgentComponent>();
		Interaction_Patrol patrol = customer.AddComponent<Interaction_Patrol>();
		EmoticonSwitcher emoticon = customer.AddComponent<EmoticonSwitcher>();
		emoticon.r_icon = icon.AddComponent<Renderer>();
		emoticon.t_emoticons = new Texture[4];
		Customer c = customer.AddComponent<Customer>();
		c.patrolAgent = patrol;
		c.pathAgent = customer.GetComponent<NavigationAgentComponent>();
		c.animation = customer.AddComponent<Animation>();
		c.emoticonSwitcher = emoticon;
		return customer;
	}

	static CheckPathHelper CheckPathHelperPrefab()
	{
		GameObject helper = Prefab("test/checkPathHelper");
		Interaction_RequestOnce requestOnce = helper.AddComponent<Interaction_RequestOnce>();
		// a saved prefab holds empty arrays
		requestOnce.m_patrolNodes = new GameObject[0];
		requestOnce.m_plannerIDs = new string[0];
		CheckPathHelper cph = helper.AddComponent<CheckPathHelper>();
		cph.patrolAgent = requestOnce;
		cph.navigationAgent = helper.GetComponent<NavigationAgentComponent>();
		cph.pathAgent = cph.navigationAgent;
		return cph;
	}

	/// <summary>
	/// The store scene: a 9 x 7 floor (cells at x 0..6, z 0..8) with the door in the front wall at
	/// x 3; the walking grid reaches two cells out into the street.
	/// </summary>
	void BuildScene()
	{
		RegisterPrefabs();
		GameObject p_customer = CustomerPrefab();
		CheckPathHelper p_checkPathHelper = CheckPathHelperPrefab();
		GameObject tile = Prefab("test/tile");
		tile.AddComponent<Renderer>();

		GameObject camGO = new GameObject("Main Camera");
		camGO.tag = "MainCamera";
		Camera cam = camGO.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 5f;
		camGO.transform.position = new Vector3(3f, 20f, 4f);
		camGO.transform.eulerAngles = new Vector3(90f, 0f, 0f);

		GameObject gridGO = Inactive("PathGrid");
		gridGO.transform.position = new Vector3(-0.5f, 0f, -2.5f);
		PathGridComponent pathGrid = gridGO.AddComponent<PathGridComponent>();
		pathGrid.m_numberOfRows = 14;
		pathGrid.m_numberOfColumns = 8;
		gridGO.SetActive(true);

		GameObject pmGO = Inactive("PathManager_quick");
		PathManagerComponent pm = pmGO.AddComponent<PathManagerComponent>();
		pm.m_pathGridComponent = pathGrid;
		pm.m_maxNumberOfRequestsPerFrame = 20;
		pmGO.SetActive(true);

		GameObject spcGO = Inactive("StaffPathChecker");
		StaffPathChecker spc = spcGO.AddComponent<StaffPathChecker>();
		spc.terrainComponent = pathGrid;
		spc.p_checkPathHelper = p_checkPathHelper;
		spcGO.SetActive(true);

		GameObject smGO = Inactive("StaffManager");
		StaffManager sm = smGO.AddComponent<StaffManager>();
		sm.staffPathChecker = spc;
		sm.container_staffs = new GameObject("staffs").transform;
		smGO.SetActive(true);
		StaffManager.OnHaveStaffSleeping += n => { };

		new GameObject("StaffServiceManager").AddComponent<StaffServiceManager>();
		new GameObject("ProductSystem").AddComponent<ProductSystem>();

		GameObject vipGO = Inactive("VIPSystem");
		VIPSystem vip = vipGO.AddComponent<VIPSystem>();
		vip.tm_vipNames = new TextMesh[0];
		vip.focusCam = new GameObject("focusCam").transform;
		vipGO.SetActive(true);

		GameObject navigationGO = Inactive("NavigationPanel");
		NavigationPanelController navigation = navigationGO.AddComponent<NavigationPanelController>();
		navigation.tweenElement = new TweenElement[3];
		for (int i = 0; i < navigation.tweenElement.Length; i++)
		{
			navigation.tweenElement[i] = new TweenElement();
			navigation.tweenElement[i].mainObject = Child(navigationGO, "btn" + i, Vector3.zero);
		}
		navigationGO.SetActive(true);
		new GameObject("ExpendAreaIcon").AddComponent<ExpendAreaIcon_Controller>();

		GameObject selectionGO = new GameObject("SelectionSystem");
		selectionGO.AddComponent<SelectionSystem>().displayIcon = tile;

		GameObject inventoryGO = Inactive("InventorySystem");
		InventorySystem inventory = inventoryGO.AddComponent<InventorySystem>();
		inventory.tweenElement = new TweenElement[6];
		for (int i = 0; i < inventory.tweenElement.Length; i++)
		{
			inventory.tweenElement[i] = new TweenElement();
			inventory.tweenElement[i].mainObject = new GameObject("panel" + i);
			inventory.tweenElement[i].transitionTime = 0.1f;
		}
		foreach (int i in new[] { 2, 5 })
		{
			FurnishingItemPanel_Controller panel = inventory.tweenElement[i].mainObject.AddComponent<FurnishingItemPanel_Controller>();
			panel.btn = new GameObject[3];
			for (int j = 0; j < 3; j++)
			{
				panel.btn[j] = Child(inventory.tweenElement[i].mainObject, "btn" + j, Vector3.zero);
				panel.btn[j].AddComponent<BoxCollider>();
				panel.btn[j].AddComponent<Renderer>();
			}
		}
		inventory.inventoryBookController = Book();
		inventory.ib_basicCoins = new GameObject("coins").AddComponent<TextMesh>();
		inventory.ib_premiumCoins = new GameObject("premium").AddComponent<TextMesh>();
		inventoryGO.SetActive(true);

		GameObject marketGO = Inactive("MarketSystem");
		MarketSystem market = marketGO.AddComponent<MarketSystem>();
		GameObject sellingPanelGO = Inactive("SellingDialog");
		// the selling dialog is not built: the test answers it as MarketSellingItemBtn does
		market.sellingBelongedPanel = sellingPanelGO.AddComponent<GameDialogPanel>();
		market.sellingBelongedPanel.contentContainer = Inactive("content");
		marketGO.SetActive(true);

		// the floor grid, laid out by the store
		GameObject floorGO = Inactive("FloorGrid");
		GridSystem floor = floorGO.AddComponent<GridSystem>();
		floor.ID = "Floor";
		floor.pt_left = Child(floorGO, "left", Vector3.zero).transform;
		floor.pt_right = Child(floorGO, "right", Vector3.zero).transform;
		floor.pt_up = Child(floorGO, "up", Vector3.zero).transform;
		floor.pt_down = Child(floorGO, "down", Vector3.zero).transform;
		floor.p_grid1 = tile.transform;
		floor.p_grid2 = tile.transform;
		floorGO.SetActive(true);

		GameObject storeGO = Inactive("Store");
		store = storeGO.AddComponent<Store>();
		FurnishingSystem furnishing = storeGO.AddComponent<FurnishingSystem>();
		furnishing.gridSystems = new GridSystem[] { floor };
		CustomerGenerator generator = storeGO.AddComponent<CustomerGenerator>();
		generator.store = store;

		GameObject doorGO = Inactive("Door");
		doorGO.transform.position = new Vector3(3f, 0f, -0.5f);
		PathChecker pathChecker = Child(doorGO, "pathChecker", new Vector3(0f, 0f, 0.5f)).AddComponent<PathChecker>();
		pathChecker.p_checkPathHelp = p_checkPathHelper;
		Door door = doorGO.AddComponent<Door>();
		door.store = store;
		door.enterPoint = Child(doorGO, "enter", new Vector3(0f, 0f, -1.5f)).AddComponent<StayPoint>();
		door.leavePoint = Child(doorGO, "leave", new Vector3(0f, 0f, 0.5f)).AddComponent<StayPoint>();
		door.pathChecker = pathChecker;
		door.doorPivot = Child(doorGO, "pivot", Vector3.zero);

		store.door = door;
		store.furnishingSystem = furnishing;
		store.customerGenerator = generator;
		store.vipSystem = vip;
		store.gridComponent = pathGrid;
		store.p_customers = new GameObject[] { p_customer };
		store.groundProps = new GameObject[0];
		doorGO.SetActive(true);
		storeGO.SetActive(true);

		// GameController waits on the whole HUD; its static item creation needs only its store
		GameObject gcGO = Inactive("GameController");
		gameController = gcGO.AddComponent<GameController>();
		gameController.store = store;
		typeof(GameController).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, gameController);
		CurrencyController.InitAmount(GameData.CurrentPlayerData.basicCoins, GameData.CurrentPlayerData.premiumCoins);
	}
}
