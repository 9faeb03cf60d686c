using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The shop: builds the placed items from its StoreData (the player's own save, a neighbour's or an
/// NPC's), keeps them sorted by kind, runs the path checks that decide which seats can be used,
/// spawns customers and settles what they eat and pay. Cell (row, col) of the floor has its centre
/// at (col, 0, row) * GridSize; rows grow along z, columns along x.
/// </summary>
public class Store : MonoBehaviour
{
	public static Store CurrentStore;
	
	public static event Action OnAllPropsGenerated;
	public static event Action InitialPathCheckCompleted;
	
	public static float GridSize = 1f;
	
	/// <summary>
	/// Floor area of a new shop, StoreData's default 9 x 7.
	/// </summary>
	public static int MinArea = 63;
	
	public Door door;
	public FurnishingSystem furnishingSystem;
	public CustomerGenerator customerGenerator;
	public VIPSystem vipSystem;
	public PathGridComponent gridComponent;
	
	public GameObject[] p_customers;
	public GameObject[] groundProps;	// props lying on the floor, hidden while furnishing
	
	public float customerGenerationPerMin = 3f;
	public float customerGenerationPerMinPerPopularity = 0.02f;
	public float doorCloseDelay = 1f;
	
	[HideInInspector] public StoreData storeData;
	[HideInInspector] public StoreState state = StoreState.Closed;
	[HideInInspector] public bool areAllPropsGenerated;
	[HideInInspector] public bool canOpenStore;
	[HideInInspector] public int initialNumAvailableChairs;
	[HideInInspector] public float customerUseProductTimeMutliplier = 1f;
	[HideInInspector] public float customerGenerationFreqMultiplier = 1f;
	
	[HideInInspector] public List<HostTable> hostTables = new List<HostTable>();
	[HideInInspector] public HostTable activeHostTable;
	[HideInInspector] public EntrancePoint closestAvailableHostTableEntrancePoint;
	[HideInInspector] public List<Table> tables = new List<Table>();
	[HideInInspector] public List<Chair> availableChairs = new List<Chair>();
	[HideInInspector] public List<ProductCreator> productCreators = new List<ProductCreator>();
	[HideInInspector] public List<ProductCounter> emptyProductCounters = new List<ProductCounter>();
	[HideInInspector] public List<ProductCounter> nonEmptyProductCounters = new List<ProductCounter>();
	[HideInInspector] public List<int[]> availableGrids = new List<int[]>();
	[HideInInspector] public List<Customer> customers = new List<Customer>();
	
	private List<Chair> _chairs = new List<Chair>();
	private List<GameObject> _items = new List<GameObject>();
	private Dictionary<string, List<GameObject>> _itemsByCategory = new Dictionary<string, List<GameObject>>();
	private float _productPoolQuantityMultiplier = 1f;
	private bool _areStaffsOnDuty;
	
	private static string _SaveFileName = "storeData_versioned.xml";
	
	//============================================================================
	//	Statics
	//============================================================================
	
	/// <summary>
	/// Writes the store data as the other saves are written (versioned, encrypted, own shop only).
	/// The flags choose which lists are first rebuilt from the items in the shop; while the items are
	/// still being generated the loaded lists are kept as they are.
	/// </summary>
	public static void SaveCurrentStoreData(bool saveParkingItems, bool saveProductLifeCycles, bool saveProductPools)
	{
		Store s = CurrentStore;
		if (s.areAllPropsGenerated)
		{
			if (saveParkingItems)
			{
				s.storeData.parkingItemDatas = s.getParkingItemDatas();
			}
			if (saveProductLifeCycles)
			{
				s.storeData.productLifeCycleDatas = s.getProductLifeCycleDatas();
			}
			if (saveProductPools)
			{
				s.storeData.productPoolDatas = s.getProductPoolDatas();
			}
		}
		
		GameSerializer.SerializeObject<StoreData>(s.storeData, CrossPlatformManager.DocumentRoot() + _SaveFileName, true);
	}
	
	public static void DeleteStoreData()
	{
		if (File.Exists(CrossPlatformManager.DocumentRoot() + _SaveFileName))
		{
			File.Delete(CrossPlatformManager.DocumentRoot() + _SaveFileName);
		}
	}
	
	public static int GetNumActiveProductCreators()
	{
		return CurrentStore.productCreators.Count;
	}
	
	/// <summary>
	/// Number of items of this kind placed in the shop now.
	/// </summary>
	public static int GetNumParkingItems(string categoryIndex, string itemIndex)
	{
		int num = 0;
		if (CurrentStore._itemsByCategory.ContainsKey(categoryIndex))
		{
			foreach (GameObject go in CurrentStore._itemsByCategory[categoryIndex])
			{
				if (go.GetComponent<ItemData>().itemIndex == itemIndex)
				{
					num++;
				}
			}
		}
		return num;
	}
	
	//============================================================================
	//	Object Initialization
	//============================================================================
	
	/// <summary>
	/// The data is read here, before the Start of GameController and GameView, which read its size.
	/// </summary>
	void Awake()
	{
		CurrentStore = this;
		loadStoreData();
		
		ProductCounter.OnQuantityChanged += onProductCounterQuantityChanged;
	}
	
	void Start()
	{
		furnishingSystem.resizeFloorGrid(storeData.numRow, storeData.numCols);
		StartCoroutine(generateProps());
	}
	
	void OnDestroy()
	{
		ProductCounter.OnQuantityChanged -= onProductCounterQuantityChanged;
		if (CurrentStore == this)
		{
			CurrentStore = null;
		}
	}
	
	private void loadStoreData()
	{
		switch (GameData.StoreOwnerType)
		{
		case ShopOwnerType.Player:
			if (File.Exists(CrossPlatformManager.DocumentRoot() + _SaveFileName))
			{
				storeData = ServerSyncController.GetInstanceFromVersionedSave<StoreData>(_SaveFileName);
				
				// for data recovery
				if (storeData == null)
				{
					GameData.IsCriticalDataCorrupted = true;
					ServerSyncController.MarkVersionedSaveAsDirty(_SaveFileName);
					FlurryController.LogEvent("Data Recovery", "Data Type", "StoreData");
					Debug.LogWarning("Data Recovery: StoreData");
				}
			}
			break;
		case ShopOwnerType.Neighbour:
			// A neighbour without a store save shows an empty shop.
			if (ServerSyncController.NeighbourSaves[_SaveFileName] != null)
			{
				storeData = GameSerializer.DeserializeObject2<StoreData>(SecurityUtils.Decrypt(ServerSyncController.NeighbourSaves[_SaveFileName].data));
				if (storeData == null)
				{
					Debug.Log("Error getting instance from neighbour's versioned save: " + _SaveFileName);
					FlurryController.LogEvent("Neighbour: Null instance deserialized from versioned save", "file", _SaveFileName);
					GameData.IsCriticalNeighbourDataCorrupted = true;
				}
			}
			break;
		case ShopOwnerType.NPC:
			storeData = GameSerializer.DeserializeObject2<StoreData>(SecurityUtils.Decrypt(NPCShopController.SharedInstance.getData().storeData.text));
			break;
		}
		
		// a new shop
		if (storeData == null)
		{
			storeData = new StoreData();
		}
	}
	
	/// <summary>
	/// One placed item a frame, then the dishes on the counters and the appliances, then the path
	/// checks.
	/// </summary>
	private IEnumerator generateProps()
	{
		foreach (ParkingItemData pid in storeData.parkingItemDatas)
		{
			GameObject go = GameController.Instantiate(pid.categoryIndex, pid.itemIndex);
			if (go)
			{
				go.transform.eulerAngles = pid.angle;
				GridObject gridObject = go.GetComponent<GridObject>();
				if (gridObject)
				{
					// measured again in the saved rotation
					gridObject.init(gridObject.gridSystem);
					furnishingSystem.placeGridObject(gridObject, pid.row, pid.col);
				}
				else
				{
					go.transform.position = new Vector3(pid.col * GridSize, 0f, pid.row * GridSize);
				}
				registerItem(go, pid.categoryIndex);
			}
			yield return null;
		}
		
		foreach (ProductPoolData ppd in storeData.productPoolDatas)
		{
			ProductCounter pc = getItemAt<ProductCounter>(ppd.row, ppd.col);
			if (pc)
			{
				GameObject productPoolObj = GameController.Instantiate(ppd.poolCategoryIndex, ppd.poolItemIndex);
				pc.productPool = productPoolObj.GetComponent<ProductPool>();
				pc.productPool.init(ppd.lifeCycleCategoryIndex, ppd.lifeCycleItemIndex);
				pc.productPool.transform.parent = pc.attachPoint.transform;
				pc.productPool.transform.localPosition = Vector3.zero;
				pc.productPool.transform.localEulerAngles = Vector3.zero;
				pc.setProductPoolQuantity(ppd.quantity);
			}
		}
		
		foreach (ProductLifeCycleData plcd in storeData.productLifeCycleDatas)
		{
			ProductCreator pc = getItemAt<ProductCreator>(plcd.row, plcd.col);
			if (pc)
			{
				ProductLifeCycle plc = GameController.Instantiate(plcd.categoryIndex, plcd.itemIndex).GetComponent<ProductLifeCycle>();
				// the saved deadlines are kept: the state is set before Start, which starts no timer
				plc.cycleIndex = plcd.cycleIndex;
				plc.completePreparationDateTime = plcd.completePreparationDateTime;
				plc.voidDateTime = plcd.voidDateTime;
				plc.updateStateFromCycleIndex();
				pc.assignProductLifeCycle(plc);
				plc.Start();
			}
		}
		
		areAllPropsGenerated = true;
		if (OnAllPropsGenerated != null)
		{
			OnAllPropsGenerated();
		}
		
		processPropsData();
	}
	
	//============================================================================
	//	Items
	//============================================================================
	
	public void registerItem(GameObject go, string categoryIndex)
	{
		_items.Add(go);
		if (!_itemsByCategory.ContainsKey(categoryIndex))
		{
			_itemsByCategory.Add(categoryIndex, new List<GameObject>());
		}
		_itemsByCategory[categoryIndex].Add(go);
		
		addIfHas(go, hostTables);
		addIfHas(go, tables);
		addIfHas(go, _chairs);
		addIfHas(go, productCreators);
		ProductCounter pc = go.GetComponent<ProductCounter>();
		if (pc)
		{
			if (pc.productPool)
			{
				nonEmptyProductCounters.Add(pc);
			}
			else
			{
				emptyProductCounters.Add(pc);
			}
		}
	}
	
	private static void addIfHas<T>(GameObject go, List<T> list) where T : Component
	{
		T t = go.GetComponent<T>();
		if (t)
		{
			list.Add(t);
		}
	}
	
	/// <summary>
	/// Takes the item out of every list and off the grid; the caller destroys it.
	/// </summary>
	public void unregisterItem(GameObject go, string categoryIndex)
	{
		_items.Remove(go);
		if (_itemsByCategory.ContainsKey(categoryIndex))
		{
			_itemsByCategory[categoryIndex].Remove(go);
		}
		
		hostTables.Remove(go.GetComponent<HostTable>());
		tables.Remove(go.GetComponent<Table>());
		_chairs.Remove(go.GetComponent<Chair>());
		availableChairs.Remove(go.GetComponent<Chair>());
		productCreators.Remove(go.GetComponent<ProductCreator>());
		emptyProductCounters.Remove(go.GetComponent<ProductCounter>());
		nonEmptyProductCounters.Remove(go.GetComponent<ProductCounter>());
		
		if (go.GetComponent<GridObject>())
		{
			furnishingSystem.unregisterGridObject(go);
		}
	}
	
	private T getItemAt<T>(int row, int col) where T : Component
	{
		foreach (GameObject go in _items)
		{
			T t = go.GetComponent<T>();
			GridObject gridObject = go.GetComponent<GridObject>();
			if (t && gridObject && gridObject.occupyingGrids.Length > 0
				&& gridObject.occupyingGrids[0].row == row && gridObject.occupyingGrids[0].col == col)
			{
				return t;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The saved cell of an item is the top-left cell it occupies.
	/// </summary>
	private int[] getRowCol(GameObject go)
	{
		GridObject gridObject = go.GetComponent<GridObject>();
		if (gridObject && gridObject.occupyingGrids.Length > 0)
		{
			return new int[]{gridObject.occupyingGrids[0].row, gridObject.occupyingGrids[0].col};
		}
		return new int[]{(int)Mathf.Round(go.transform.position.z / GridSize), (int)Mathf.Round(go.transform.position.x / GridSize)};
	}
	
	private List<ParkingItemData> getParkingItemDatas()
	{
		List<ParkingItemData> datas = new List<ParkingItemData>();
		foreach (GameObject go in _items)
		{
			ItemData itemData = go.GetComponent<ItemData>();
			int[] rowCol = getRowCol(go);
			
			ParkingItemData pid = new ParkingItemData();
			pid.categoryIndex = itemData.categoryIndex;
			pid.itemIndex = itemData.itemIndex;
			pid.row = rowCol[0];
			pid.col = rowCol[1];
			pid.angle = go.transform.eulerAngles;
			datas.Add(pid);
		}
		return datas;
	}
	
	private List<ProductLifeCycleData> getProductLifeCycleDatas()
	{
		List<ProductLifeCycleData> datas = new List<ProductLifeCycleData>();
		foreach (ProductCreator pc in productCreators)
		{
			if (pc.productLifeCycle)
			{
				int[] rowCol = getRowCol(pc.gameObject);
				
				ProductLifeCycleData plcd = new ProductLifeCycleData();
				plcd.categoryIndex = pc.productLifeCycle.getItemData().categoryIndex;
				plcd.itemIndex = pc.productLifeCycle.getItemData().itemIndex;
				plcd.cycleIndex = pc.productLifeCycle.cycleIndex;
				plcd.completePreparationDateTime = pc.productLifeCycle.completePreparationDateTime;
				plcd.voidDateTime = pc.productLifeCycle.voidDateTime;
				plcd.row = rowCol[0];
				plcd.col = rowCol[1];
				datas.Add(plcd);
			}
		}
		return datas;
	}
	
	private List<ProductPoolData> getProductPoolDatas()
	{
		List<ProductPoolData> datas = new List<ProductPoolData>();
		foreach (ProductCounter pc in nonEmptyProductCounters)
		{
			ItemData poolItemData = pc.productPool.GetComponent<ItemData>();
			int[] rowCol = getRowCol(pc.gameObject);
			
			ProductPoolData ppd = new ProductPoolData();
			ppd.poolCategoryIndex = poolItemData.categoryIndex;
			ppd.poolItemIndex = poolItemData.itemIndex;
			ppd.lifeCycleCategoryIndex = pc.productPool.lifeCycleCategoryIndex;
			ppd.lifeCycleItemIndex = pc.productPool.lifeCycleItemIndex;
			ppd.quantity = pc.productPool.quantity;
			ppd.row = rowCol[0];
			ppd.col = rowCol[1];
			datas.Add(ppd);
		}
		return datas;
	}
	
	public void showGroundProps(bool b)
	{
		foreach (GameObject go in groundProps)
		{
			go.SetActiveRecursively(b);
		}
	}
	
	//============================================================================
	//	Path checks
	//============================================================================
	
	/// <summary>
	/// Chairs claim the tables in front of them, then the door checks which entrances of the host
	/// tables and seated chairs can be reached (answered in initialFacilityPathCheckCompleted).
	/// </summary>
	public void processPropsData()
	{
		state = StoreState.Closed;
		
		foreach (Table t in tables)
		{
			t.init();
		}
		
		List<Enterable> toBeTested = new List<Enterable>();
		foreach (HostTable h in hostTables)
		{
			resetEntrancePoints(h.getEntrancePoints());
			toBeTested.Add(h);
		}
		foreach (Chair c in _chairs)
		{
			c.belongTo = null;
			c.checkAndSetBelongTo();
			if (c.belongTo)
			{
				resetEntrancePoints(c.getEntrancePoints());
				toBeTested.Add(c);
			}
		}
		
		door.checkIsPathClearTo(toBeTested);
	}
	
	private void resetEntrancePoints(List<EntrancePoint> eps)
	{
		foreach (EntrancePoint ep in eps)
		{
			ep.checkedBlocking = false;
			ep.isBlocked = false;
		}
	}
	
	/// <summary>
	/// The first host table reachable from the door receives the guests; chairs at a table with a
	/// reachable entrance are the seats. Then the staff go on duty and their own checks run.
	/// </summary>
	public void initialFacilityPathCheckCompleted(bool anyPathChecked)
	{
		activeHostTable = null;
		closestAvailableHostTableEntrancePoint = null;
		foreach (HostTable h in hostTables)
		{
			h.init();
			h.closestAvailableEntrancePointToDoor = null;
			float minSqrDist = Mathf.Infinity;
			foreach (EntrancePoint ep in h.getAvailableEntrancePoints())
			{
				float sqrDist = (ep.transform.position - door.transform.position).sqrMagnitude;
				if (sqrDist < minSqrDist)
				{
					h.closestAvailableEntrancePointToDoor = ep;
					minSqrDist = sqrDist;
				}
			}
			
			if (!activeHostTable && h.closestAvailableEntrancePointToDoor)
			{
				activeHostTable = h;
				closestAvailableHostTableEntrancePoint = h.closestAvailableEntrancePointToDoor;
			}
		}
		
		availableChairs = new List<Chair>();
		foreach (Chair c in _chairs)
		{
			c.init(door.transform);
			if (c.belongTo && c.closestAvailableEntrancePointToDoor && !c.isOccupied)
			{
				availableChairs.Add(c);
			}
		}
		initialNumAvailableChairs = availableChairs.Count;
		canOpenStore = activeHostTable && initialNumAvailableChairs > 0;
		
		availableGrids = furnishingSystem.gridSystems[0].getAllAvailableGrids();
		
		// the staff on duty in the save come to work once
		if (!_areStaffsOnDuty)
		{
			_areStaffsOnDuty = true;
			foreach (KeyValuePair<string, StaffSaveData> kvp in StaffManager.StaffSaveDatas)
			{
				if (kvp.Value.isOnDuty)
				{
					StaffManager.SetStaffOnDuty(kvp.Key, true, false);
				}
			}
		}
		
		StaffManager.InitPathFinding();
		StaffManager.InitReachableLists();
	}
	
	public void initialStaffPathCheckCompleted()
	{
		if (InitialPathCheckCompleted != null)
		{
			InitialPathCheckCompleted();
		}
		
		if (canOpenStore)
		{
			state = StoreState.Running;
			
			// during the tutorial guests come once it is finished (GameController.FinishTutorSetting)
			if (TutorSystem.FinishedAllTutor())
			{
				StartGenCustomer();
			}
		}
	}
	
	//============================================================================
	//	Customers
	//============================================================================
	
	public void StartGenCustomer()
	{
		customerGenerator.startGenerateRoutine();
	}
	
	public float getCustomerGenerationPerMin(float multiplier)
	{
		return (customerGenerationPerMin + storeData.popularity * customerGenerationPerMinPerPopularity) * multiplier;
	}
	
	/// <summary>
	/// A guest walks in at the door; when VIPSystem allows, it is a VIP, whose bonuses hold until
	/// cancelVIPEffect.
	/// </summary>
	public void addCustomer()
	{
		VIPData vipData = null;
		if (vipSystem.canGenerateVIP())
		{
			vipData = VIPSystem.GetRandomVIPData(GameData.CurrentPlayerData.playerLevel);
		}
		
		GameObject p_customer;
		if (vipData != null)
		{
			p_customer = Resources.Load(vipData.assetPath) as GameObject;
		}
		else
		{
			p_customer = p_customers[UnityEngine.Random.Range(0, p_customers.Length)];
		}
		
		GameObject go = Instantiate(p_customer, door.enterPoint.transform.position, door.enterPoint.transform.rotation) as GameObject;
		Customer c = go.GetComponent<Customer>();
		customers.Add(c);
		
		if (vipData != null)
		{
			c.setVIPData(vipData);
			vipSystem.genVIP(go.transform, vipData);
			
			customerGenerationFreqMultiplier = vipData.customerGenerationFreqMultiplier;
			customerUseProductTimeMutliplier = vipData.customerUseProductTimeMutliplier;
			_productPoolQuantityMultiplier = vipData.productPoolQuantityMultiplier;
			foreach (Customer customer in customers)
			{
				customer.scaleUseProductTime(customerUseProductTimeMutliplier);
			}
		}
		
		c.init(this);
		openAndCloseDoor();
	}
	
	public void cancelVIPEffect(VIPData vipData)
	{
		vipSystem.removeVIP(vipData);
		
		customerGenerationFreqMultiplier = 1f;
		customerUseProductTimeMutliplier = 1f;
		_productPoolQuantityMultiplier = 1f;
	}
	
	public void removeCustomer(Customer c)
	{
		customers.Remove(c);
		// a VIP sent away before reaching the door
		if (c.vipData != null && VIPSystem.CurrentVIPDatasInEffect.Contains(c.vipData))
		{
			cancelVIPEffect(c.vipData);
		}
		c.destroy();
	}
	
	public void removeCustomer()
	{
		if (customers.Count > 0)
		{
			removeCustomer(customers[0]);
		}
	}
	
	public void removeAllCustomers()
	{
		while (customers.Count > 0)
		{
			removeCustomer(customers[0]);
		}
	}
	
	public Chair getRandomAvailableChair()
	{
		if (availableChairs.Count > 0)
		{
			return availableChairs[UnityEngine.Random.Range(0, availableChairs.Count)];
		}
		return null;
	}
	
	public void setChairOccupied(Chair c, bool b)
	{
		c.isOccupied = b;
		if (b)
		{
			availableChairs.Remove(c);
		}
		else if (_chairs.Contains(c) && c.belongTo && c.closestAvailableEntrancePointToDoor && !availableChairs.Contains(c))
		{
			availableChairs.Add(c);
		}
	}
	
	public void setPopularity(float popularity)
	{
		storeData.popularity = popularity;
		GameController.UpdateGameView();
	}
	
	public void openAndCloseDoor()
	{
		door.open();
		door.closeAfter(doorCloseDelay);
	}
	
	/// <summary>
	/// Closing the door closes the shop until the next path check opens it.
	/// </summary>
	public void closeDoorNow()
	{
		state = StoreState.Closed;
		door.closeAfter(0f);
	}
	
	//============================================================================
	//	Dishes
	//============================================================================
	
	private void onProductCounterQuantityChanged(ProductCounter pc, int amount)
	{
		if (!emptyProductCounters.Contains(pc) && !nonEmptyProductCounters.Contains(pc))
		{
			return;
		}
		
		emptyProductCounters.Remove(pc);
		nonEmptyProductCounters.Remove(pc);
		if (amount > 0)
		{
			nonEmptyProductCounters.Add(pc);
		}
		else
		{
			emptyProductCounters.Add(pc);
		}
	}
	
	public bool canServeProductPoolOnCounter(ProductLifeCycle plc)
	{
		return emptyProductCounters.Count > 0;
	}
	
	/// <summary>
	/// A cooked dish fills the first empty counter; false when every counter holds a dish.
	/// </summary>
	public bool serveProductPoolOnCounter(ProductLifeCycle plc)
	{
		if (emptyProductCounters.Count == 0)
		{
			return false;
		}
		
		ProductCounter pc = emptyProductCounters[0];
		pc.assignProductPool(plc);
		// a VIP's bonus on the number of plates
		if (_productPoolQuantityMultiplier != 1f)
		{
			pc.setProductPoolQuantity((int)Mathf.Round(pc.productPool.quantity * _productPoolQuantityMultiplier));
		}
		
		GameController.SaveProductPools();
		return true;
	}
	
	/// <summary>
	/// Takes plates from the counter and answers the dish they are copies of.
	/// </summary>
	public Product consumeProduct(ProductCounter pc, int amount)
	{
		Product p = pc.productPool.product;
		pc.reduceProductPoolQuantity(amount);
		return p;
	}
	
	/// <summary>
	/// Plates sold while the player was away: one from each stocked counter in turn, the counters
	/// in random order.
	/// </summary>
	public void consumeRandomProductsEvenly(int num)
	{
		List<ProductCounter> counters = new List<ProductCounter>(nonEmptyProductCounters);
		for (int i = 0; i < counters.Count; i++)
		{
			int j = UnityEngine.Random.Range(i, counters.Count);
			ProductCounter pc = counters[i];
			counters[i] = counters[j];
			counters[j] = pc;
		}
		
		while (num > 0 && counters.Count > 0)
		{
			for (int i = counters.Count - 1; i >= 0 && num > 0; i--)
			{
				counters[i].reduceProductPoolQuantity(1);
				num--;
				if (counters[i].productPool.quantity <= 0)
				{
					counters.RemoveAt(i);
				}
			}
		}
		
		GameController.SaveProductPools();
	}
	
	public void putProductOnTable(Table t, Product p)
	{
		t.putObjectOnTable(p);
	}
	
	public void removeProductFromTable(Table t)
	{
		t.removeObjectFromTable();
	}
	
	public void clearAllTables()
	{
		foreach (Table t in tables)
		{
			t.removeObjectFromTable();
		}
	}
	
	/// <summary>
	/// The guest pays the dish on the table plus the tips; the coins go to the player in the own
	/// shop only.
	/// </summary>
	public void earnProductGainFromTable(Table t, int tips)
	{
		Product p = t.objectServed as Product;
		ProductGenericData d = ProductSystem.GetProductGenericData(p.productLifeCycleCategoryIndex, p.productLifeCycleItemIndex);
		int coins = tips;
		if (d != null)
		{
			coins += d.coinsEarnedPerDish;
		}
		
		if (GameData.IsCurrentPlayerShop())
		{
			GameController.AddCoins(CurrencyType.BasicCoin, coins);
			RecieveAndSpendCoinEffController.CreateGainCoinsEff(t.transform.position, coins);
		}
	}
	
	public IEnumerator earnProductExpGainFromTable(Table t, int exp, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (GameData.IsCurrentPlayerShop())
		{
			GameController.GainExp(exp);
			RewardStarCreator.CreateRewardStar(t.transform.position);
		}
	}
	
	//============================================================================
	//	Size
	//============================================================================
	
	public float width
	{
		get { return storeData.numCols * GridSize; }
	}
	
	public float height
	{
		get { return storeData.numRow * GridSize; }
	}
	
	/// <summary>
	/// Each expansion adds as many columns as rows; the placed items keep their cells.
	/// </summary>
	public void expandArea(int increaseCount)
	{
		storeData.numRow += increaseCount;
		storeData.numCols += increaseCount;
		furnishingSystem.resizeFloorGrid(storeData.numRow, storeData.numCols);
		
		SaveCurrentStoreData(true, true, true);
	}
	
	/// <summary>
	/// Called before the scene is left.
	/// </summary>
	public void destroy()
	{
		customerGenerator.stopGenerateRoutine();
		removeAllCustomers();
		ProductCounter.OnQuantityChanged -= onProductCounterQuantityChanged;
	}
}
