/*
 * Runs whole shop scenarios on a scene built by StoreSceneTest. Items are parked on the floor grid
 * through StoreData, and the player loop is stepped frame by frame until a condition holds or a
 * frame limit runs out. Results are then read back from the Store, its grids, the player's coins
 * and experience, and the save files on disk. Input reaches the game as the same FingerBegin and
 * touch messages the touch layer sends. Most tests end by checking that PlayerLoop caught no
 * exceptions while the frames ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop (Store, FurnishingSystem, CustomerGenerator) with the player loop: the scene's objects
/// and the prefabs are built here as the store scene and the prefabs would hold them; the data comes
/// from Resources/XML.
/// </summary>
public class StoreTests : StoreSceneTest
{
	/// <summary>
	/// Category indices passed to Parking and InventorySystem; the item index beside them picks the
	/// model, so Table with "2_0" is the host table these tests use and Table with "1_0" a guest
	/// table.
	/// </summary>
	const string Table = "0", Chair = "1", Counter = "7";

	public StoreTests()
	{
		// xUnit builds a new instance of the class for each test, so every test starts on its own
		// fresh StoreScene.
		scene = new StoreScene();
	}

	//============================================================================
	//	Tests
	//============================================================================

	[Fact]
	public void ShopServesAGeneratedCustomerWhoPaysAndLeaves()
	{
		// host table, a table with a chair facing it, a counter with 5 plates
		OpenServingShop(Stock(ServingShop(), 7, 5, 5));
		// Read before the store runs, so the payment is checked as a difference rather than as an
		// absolute amount.
		int coins = GameData.CurrentPlayerData.basicCoins;
		bool paid = false;
		// OnCustomerPaid is static; this flag is what the long wait below polls.
		Customer.OnCustomerPaid += c => paid = true;
		// With one host table and one chair, that host table becomes the active one and the single
		// chair is offered.
		Assert.Same(store.hostTables[0], store.activeHostTable);
		Assert.Single(store.availableChairs);

		// RunUntil steps frames until the condition holds or 200 frames pass, and returns whether
		// it held.
		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count > 0, 200), "a guest comes in");
		Customer customer = store.customers[0];
		// Generation stops as soon as the first guest exists, so exactly one customer is behind
		// the coin, popularity and plate counts checked below.
		store.customerGenerator.stopGenerateRoutine();

		Assert.True(PlayerLoop.RunUntil(() => paid, 6000), "the guest is served and pays");
		// 20 for the dish, tips of 0.5 x 20 from each of the host and the waiter (the same staff)
		Assert.Equal(coins + 40, GameData.CurrentPlayerData.basicCoins);
		// one happy bonus at reception, one at the table
		Assert.Equal(4f, store.storeData.popularity);
		// Five plates were stocked and one was served.
		Assert.Equal(4, store.nonEmptyProductCounters[0].productPool.quantity);

		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count == 0, 3000), "the guest leaves");
		// Unity's overloaded == reports a destroyed object as null even though the C# reference is
		// still set, which Assert.Null would not see.
		Assert.True(customer == null);
		// The chair the guest used is available again.
		Assert.Single(store.availableChairs);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void HostTableFacingTheFrontWallEndsThePathChecksAndPutsTheStaffOnDuty()
	{
		// the host table's entrance, one cell in front of it, lies outside the floor
		StaffOnDuty("waiter0");
		// Row 0 is the front edge, so an entrance one cell in front of this table falls off the
		// grid.
		Open(Parking(Table, "2_0", 0, 5));

		// Staff come on duty even though the store never reaches Running.
		Assert.True(PlayerLoop.RunUntil(() => StaffManager.OnDutyActiveStaffs.Count == 1, 200), "the staff come on duty");
		Assert.True(store.hostTables[0].getEntrancePoints()[0].isBlocked);
		Assert.Null(store.activeHostTable);
		Assert.NotEqual(StoreState.Running, store.state);
		// No CheckPathHelper is left in the scene once the path checks have ended.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(CheckPathHelper)));
	}

	[Fact]
	public void WaiterWhoServedTheTableLastServesItAgain()
	{
		// two waiters: one receives the guests, the other carries the dishes to the one table
		StaffOnDuty("waiter0", "waiter2");
		Open(Stock(ServingShop(), 7, 5, 5));
		// Sixty guests per minute brings the second guest quickly, so both can be served within
		// the frame limit.
		store.customerGenerationPerMin = 60f;
		int paid = 0;
		Customer.OnCustomerPaid += c => paid++;
		HashSet<Staff> carriers = new HashSet<Staff>();

		Assert.True(PlayerLoop.RunUntil(() =>
		{
			// Each frame adds every Staff carrying a product at that moment, tested through
			// Unity's object-to-bool conversion; the set keeps anyone seen carrying at any frame
			// of the run.
			carriers.UnionWith(ItemsOf<Staff>().FindAll(s => s.productBeingCarried));
			return paid == 2;
		}, 12000), "both guests are served and pay");
		// Across both guests, only one staff member ever carried a dish.
		Assert.Single(carriers);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StoreDataSavedAndLoadedAgainHoldsTheSameItems()
	{
		// Host table at (2, 3), guest table at (5, 2), a chair at (4, 2) turned 90 degrees, and a
		// counter at (7, 5) stocked with 3 plates.
		StoreData data = Stock(Shop(Parking(Table, "2_0", 2, 3), Parking(Table, "1_0", 5, 2), Parking(Chair, "1_0", 4, 2, 90f), Parking(Counter, "1_0", 7, 5)), 7, 5, 3);
		data.popularity = 12f;
		Open(data);

		// One host table ("2_0") and one guest table ("1_0") sum to 2.
		Assert.Equal(2, Store.GetNumParkingItems(Table, "1_0") + Store.GetNumParkingItems(Table, "2_0"));
		Store.SaveCurrentStoreData(true, true, true);

		// Leaving and re-initialising GameData drops what memory holds, so Open() without data has
		// to build the store from the files just saved.
		Leave();
		GameData.Init(ShopOwnerType.Player);
		Open();

		StoreData loaded = store.storeData;
		Assert.Equal(12f, loaded.popularity);
		// Describe makes the comparison independent of list order and of float noise in the
		// angles.
		Assert.Equal(Describe(data.parkingItemDatas), Describe(loaded.parkingItemDatas));
		Assert.Equal(3, store.nonEmptyProductCounters[0].productPool.quantity);
		Assert.Equal(1, Store.GetNumParkingItems(Chair, "1_0"));
		// The saved turn is applied to the chair's own transform, not only kept in the data.
		Assert.Equal(90f, Mathf.Round(ItemsOf<Chair>()[0].transform.eulerAngles.y));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ItemSavedAtAlmostAFullTurnIsPlacedUnturnedOnItsCells()
	{
		// Saved at 359.99 degrees, just under a full turn.
		Open(Parking(Table, "1_0", 5, 2, 359.99f));
		GridObject gridObject = ItemsOf<Table>()[0].GetComponent<GridObject>();
		// The table is taken as unturned, state 0, and its footprint owns the very cell it was
		// saved on.
		Assert.Equal(0, gridObject.rotationState);
		Assert.Same(gridObject, store.furnishingSystem.gridSystems[0].getGrids()[5, 2].ownedGridObject);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ItemBoughtInDesignModeIsPlacedRotatedStoredAndSoldBack()
	{
		Open();
		int coins = GameData.CurrentPlayerData.basicCoins;
		FurnishingSystem furnishing = store.furnishingSystem;
		GridSystem floor = furnishing.gridSystems[0];
		// design mode as GameController.ChangeState(InInventory) sets it
		ItemNote.MasterEnabled = false;
		ActionSelectableItem.MasterLockAction = true;
		SelectionSystem.DragToCancelSelection = false;
		// Switches the furnishing system into design mode, so items can be selected, moved and
		// bought.
		furnishing.enable(true);

		// bought: put on the first free cells, paid on Buy
		InventorySystem.SelectedMarketItem(Table, "1_0");
		Table table = ItemsOf<Table>()[0];
		GridObject gridObject = table.GetComponent<GridObject>();
		// Taking an item from the market places it at once on the first free cell, which is (0, 0)
		// on an empty floor.
		Assert.Same(gridObject, floor.getGrids()[0, 0].ownedGridObject);
		// The table is not counted in store.tables until Buy is pressed.
		Assert.Empty(store.tables);
		Click(FurishingItemPanel_ButtonType.Buy);
		// Buy costs 100 coins and gives 5 experience points.
		Assert.Equal(coins - 100, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(5, GameData.CurrentPlayerData.playerExp);
		Assert.Single(store.tables);
		PlayerLoop.RunFrame();

		// moved with the finger to the cell (3, 4), then turned; the camera looks straight down on
		// the floor, and SelectionSystem reports the drag in LateUpdate
		Select(table.gameObject);
		// An orthographic camera shows orthographicSize world units on each side of the screen
		// centre vertically, so one world unit spans (Screen.height / 2) / orthographicSize pixels
		// on both axes. Here world x 4 and world z 3, which the asserts below show as cell (3, 4),
		// are turned into pixels from the centre. For example, with the camera over the origin,
		// size 5 and a 600-pixel-high screen, x 4 lands 4 / 5 × 300 = 240 pixels right of the
		// centre.
		Camera cam = Camera.main;
		float half = Screen.height * 0.5f;
		TouchFrame(TouchPhase.Began, new Vector2((4f - cam.transform.position.x) / cam.orthographicSize * half + Screen.width * 0.5f,
			(3f - cam.transform.position.z) / cam.orthographicSize * half + half));
		// Clearing the touches leaves no finger down for later frames.
		Input.touches = new Touch[0];
		// The drag moved the footprint off (0, 0) and onto (3, 4).
		Assert.Same(gridObject, floor.getGrids()[3, 4].ownedGridObject);
		Assert.Null(floor.getGrids()[0, 0].ownedGridObject);
		Click(FurishingItemPanel_ButtonType.Rotate);
		// Rotate turns the table a quarter turn in place: state 1, 90 degrees, same cell.
		Assert.Equal(1, gridObject.rotationState);
		Assert.Equal(90f, Mathf.Round(table.transform.eulerAngles.y));
		Assert.Same(gridObject, floor.getGrids()[3, 4].ownedGridObject);

		// stored: off the grid and counted in storage
		Click(FurishingItemPanel_ButtonType.Store);
		PlayerLoop.RunFrame();
		Assert.True(table == null);
		Assert.Null(floor.getGrids()[3, 4].ownedGridObject);
		// Stored items are counted under category_item, here "0" + "_" + "1_0".
		Assert.Equal(1, InventorySystem.NumOfStoredItem("0_1_0"));

		// placed again from storage
		InventorySystem.SelectedMarketItem(Table, "1_0");
		table = ItemsOf<Table>()[0];
		Click(FurishingItemPanel_ButtonType.Place);
		Assert.Equal(0, InventorySystem.NumOfStoredItem("0_1_0"));
		Assert.Equal(coins - 100, GameData.CurrentPlayerData.basicCoins);
		Assert.Same(table, store.tables[0]);
		PlayerLoop.RunFrame();

		// the sale refused, then sold back
		Select(table.gameObject);
		Click(FurishingItemPanel_ButtonType.Sell);
		GameObject denied = null;
		MarketSystem.OnItemSellingDenied += go => denied = go;
		MarketSystem._Instance.clickedSellingBtn(MarketSellingItemBtnType.No);
		Assert.Same(table.gameObject, denied);
		Assert.Null(MarketSystem.ToBeSoldItem);
		Click(FurishingItemPanel_ButtonType.Sell);
		Assert.Same(table.gameObject, MarketSystem.ToBeSoldItem);
		MarketSystem._Instance.clickedSellingBtn(MarketSellingItemBtnType.Yes);
		PlayerLoop.RunFrame();
		Assert.True(table == null);
		Assert.Empty(store.tables);
		// Selling refunds half the price, 50 of the 100 paid, so coins end 50 below the start.
		Assert.Equal(coins - 50, GameData.CurrentPlayerData.basicCoins);
		Assert.Null(floor.getGrids()[0, 0].ownedGridObject);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Theory]
	[InlineData(ExpandAreaBuyBtnType.BuyByCoins, 500, 0)]
	[InlineData(ExpandAreaBuyBtnType.BuyByPremiumCoins, 0, 20)]
	public void FloorExpandsWhenBought(ExpandAreaBuyBtnType buyBtn, int coinPrice, int premiumPrice)
	{
		// Set before Open, so the store starts with enough premium coins for the premium-coin
		// case.
		GameData.CurrentPlayerData.premiumCoins = 20;
		Open(Parking(Table, "1_0", 8, 6));
		int coins = GameData.CurrentPlayerData.basicCoins;
		GridSystem floor = store.furnishingSystem.gridSystems[0];
		// The floor starts with 9 rows, and the table sits on the last one, row 8.
		Assert.Equal(9, floor.numRows);

		// the book's Special page holds the premium-coin expansion too
		InventorySystem.PresetCategoryIndex = (int)InventoryPage.Special;
		// Page and item are preset before the book opens, so the first selection entry shown is
		// item "1_1".
		InventorySystem.PresetItemIndex = "1_1";
		InventorySystem.OpenMarketInventoryWithSelectedCategory();
		Assert.Equal("1_1", scene.inventory.inventoryBookController.inventorySelectionItem[0].GetComponent<InventoryItemSelectionInfo>().inventoryItemInfo.itemIndex);
		// The book is closed by a tap on a Close button wired to this book, before the expand
		// button is used.
		Tap<InventoryBtn>("FingerBegin", b => { b.inventoryBookController = scene.inventory.inventoryBookController; b.inventoryBtnType = InventoryBtnType.Close; });

		// the expand button's dialog offers 10 x 8 for coins and for premium coins
		Tap<ExpandAreaBtn>("FingerBegin", b => { });
		ExpandAreaDialogController dialog = Panel(GameDialogPanelType.ExpendAreaDialog).GetComponent<ExpandAreaDialogController>();
		Assert.Contains("500", dialog.coinsDialog_Text.text);
		Assert.Contains("20", dialog.premiumCoinsDialo_Text.text);
		// The buy button's type, taken from the theory data, picks the currency.
		Tap<BuyExpandAreaBtn>("FingerBegin", b => { b.expandAreaDialogController = dialog; b.expandAreaBuyBtnType = buyBtn; });

		Assert.False(Shown(GameDialogPanelType.ExpendAreaDialog));
		Assert.Equal(coins - coinPrice, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(20 - premiumPrice, GameData.CurrentPlayerData.premiumCoins);
		// The new 10 x 8 size is held both in StoreData and in the live grid, and the store's
		// width follows the column count.
		Assert.Equal(10, store.storeData.numRow);
		Assert.Equal(8, store.storeData.numCols);
		Assert.Equal(10, floor.numRows);
		Assert.Equal(8, floor.numCols);
		Assert.Equal(8f, store.width);
		// the table keeps its cell, the new cells are free
		Assert.NotNull(floor.getGrids()[8, 6].ownedGridObject);
		// (9, 7), the new corner cell, is free.
		Assert.True(floor.isGridAvailable(9, 7));
		// Owned expansions are keyed by rows_cols.
		Assert.True(InventorySystem.OwnExpansionDatas["10_8"]);
		// Reading the file on disk shows the bought size is already saved.
		Assert.Equal(10, LoadStoreData().numRow);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void CountersTakeCookedDishesUntilFullAndOfflineSalesEmptyThemEvenly()
	{
		// Two counters, of which only the one at (7, 5) is stocked with 5 plates, so the other is
		// empty.
		Open(Stock(Shop(Parking(Counter, "1_0", 7, 5), Parking(Counter, "1_0", 7, 3)), 7, 5, 5));
		Assert.Single(store.emptyProductCounters);

		// as ProductCreator makes a dish
		ProductLifeCycle dish = GameController.Instantiate("13", "1_0").GetComponent<ProductLifeCycle>();
		// Start is called directly instead of waiting for a frame, so the dish is set up before it
		// is offered.
		dish.Start();
		Assert.True(store.canServeProductPoolOnCounter(dish));
		// The dish goes onto the empty counter, so both counters now hold plates.
		Assert.True(store.serveProductPoolOnCounter(dish));
		Assert.Equal(2, store.nonEmptyProductCounters.Count);
		// With no empty counter left, both the check and the attempt refuse the dish.
		Assert.False(store.canServeProductPoolOnCounter(dish));
		Assert.False(store.serveProductPoolOnCounter(dish));

		// 5 + 4 plates; 6 sold while away leaves 3 in all, no counter below 1
		store.consumeRandomProductsEvenly(6);
		Assert.Equal(3, store.nonEmptyProductCounters[0].productPool.quantity + store.nonEmptyProductCounters[1].productPool.quantity);
		// Both pools are written to the save, since each still holds at least one plate.
		Assert.Equal(2, LoadStoreData().productPoolDatas.Count);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void UnreadableStoreSaveOpensAnEmptyShopAndAsksForTheOnlineCopy()
	{
		// The save file is overwritten, before the store opens, with text that is not a versioned
		// save.
		File.WriteAllText(CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", "not a save");
		Open();

		// The store falls back to an empty floor of the default 9 rows and will not open while the
		// data is marked corrupt.
		Assert.True(GameData.IsCriticalDataCorrupted);
		Assert.Empty(store.storeData.parkingItemDatas);
		Assert.Equal(9, store.storeData.numRow);
		Assert.False(store.canOpenStore);
	}

	[Fact]
	public void DesignModeKeepsTheLastHostTableAndDropsAnItemNotBought()
	{
		// A single host table at (2, 3).
		Open(Parking(Table, "2_0", 2, 3));
		int coins = GameData.CurrentPlayerData.basicCoins;
		GridSystem floor = store.furnishingSystem.gridSystems[0];
		SelectionSystem.DragToCancelSelection = false;
		store.furnishingSystem.enable(true);

		Select(store.hostTables[0].gameObject);
		// Store and Sell on the only host table are both refused: it stays placed and nothing
		// reaches storage.
		Click(FurishingItemPanel_ButtonType.Store);
		Click(FurishingItemPanel_ButtonType.Sell);
		PlayerLoop.RunFrame();
		Assert.Single(store.hostTables);
		Assert.Equal(0, InventorySystem.NumOfStoredItem("0_2_0"));

		// a table taken from the market but not bought goes when design mode closes
		InventorySystem.SelectedMarketItem(Table, "1_0");
		Assert.NotNull(floor.getGrids()[0, 0].ownedGridObject);
		// Closing design mode removes the unbought table from the grid and the scene without
		// charging for it.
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

	static StoreData LoadStoreData()
	{
		// Reads the store save straight from disk, so checks see what was written rather than what
		// the store holds in memory.
		return ServerSyncController.GetInstanceFromVersionedSave<StoreData>("storeData_versioned.xml");
	}

	/// <summary>
	/// Turns each item into category_item@row,col/angle, with the y angle rounded, then sorts and
	/// joins the strings so two lists match whatever their order. For example a chair of item "1_0"
	/// at (4, 2) turned 90 degrees gives "1_1_0@4,2/90".
	/// </summary>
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

	//============================================================================
	//	Touches (what the touch layer and the panels send)
	//============================================================================

	static void Click(FurishingItemPanel_ButtonType type)
	{
		// Sends FingerBegin to a furnishing panel button of the given type, as a tap on that
		// button does.
		Tap<FurnishingItemPanel_Button>("FingerBegin", b => b.furishingItemPanel_BtnType = type);
	}

	/// <summary>
	/// Puts one default touch into Input.touches so the item's SelectableItem sees a finger down
	/// when FingerBegin arrives.
	/// </summary>
	static void Select(GameObject item)
	{
		Input.touches = new Touch[] { new Touch() };
		item.GetComponentInChildren<SelectableItem>().SendMessage("FingerBegin");
	}
}
