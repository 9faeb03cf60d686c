/*
 * These tests drive the store scene through its button handlers, touch messages and the player
 * loop, then check player data, game state, open dialogs and the versioned save files. Most tests
 * set player data before calling Open, tap a button that Tap<T> builds and wires or a scene
 * object, run frames, and end by asserting that the player loop collected no exceptions.
 * SavedStoreVersion reads the saved store version, so a test can tell whether an action wrote a
 * newer save.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Design mode and the economy: the catalogue, stove slots, currency conversion,
/// premium coins and the robot trial, in the store scene (StoreScene) with the data from
/// Resources/XML.
/// </summary>
public class EconomyTests : StoreSceneTest
{
	public EconomyTests()
	{
		// xUnit constructs the class once per test, so every test starts from a new StoreScene.
		scene = new StoreScene();
	}

	//============================================================================
	//	Design mode and the catalogue
	//============================================================================

	[Fact]
	public void CatalogueOpensInDesignModeAndClosesWithTheShopSaved()
	{
		Open(Parking("0", "2_0", 2, 3),	// host table
			Parking("0", "1_0", 5, 2),	// table
			Parking("1", "1_0", 4, 2));	// chair
		// Sixty guests a minute makes one arrive within the 400-frame bound, so the test can then
		// check that opening design mode clears the guests out.
		store.customerGenerationPerMin = 60f;
		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count > 0, 400), "a guest comes in");

		Tap<GameViewBtn>("FingerEnd", b => { b.gameView = scene.gameView; b.gameViewBtnType = GameViewBtnType.DesignMenu; });
		PlayerLoop.RunFrame();

		Assert.Equal(GameState.InInventory, GameController.State);
		Assert.Equal(InventoryDisplayMode.Open, InventorySystem.CurrentInventoryDisplayMode);
		Assert.Empty(store.customers);
		Assert.Empty(ItemsOf<Customer>());
		// Recorded before closing, so the later comparison proves that the close itself wrote a
		// newer store save.
		int version = SavedStoreVersion();

		// The close button reacts to FingerBegin, while the design menu button above reacts to
		// FingerEnd.
		Tap<InventoryBtn>("FingerBegin", b => { b.inventoryBookController = scene.inventory.inventoryBookController; b.inventoryBtnType = InventoryBtnType.Close; });

		Assert.Equal(GameState.InProgress, GameController.State);
		Assert.Equal(InventoryDisplayMode.Close, InventorySystem.CurrentInventoryDisplayMode);
		Assert.True(SavedStoreVersion() > version, "the shop is saved");
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StoveSlotIsBoughtForPremiumCoinsWhenTheStovesFillTheOwnedSlots()
	{
		GameData.CurrentPlayerData.premiumCoins = 40;
		Open(Parking("6", "1_0", 6, 1), Parking("6", "1_0", 6, 3));
		// Two stoves on two owned slots leave no free slot, which is why the lock and its buy
		// button are shown.
		Assert.Equal(2, Store.GetNumActiveProductCreators());
		InventoryLimitedItemLock slotLock = scene.inventory.inventoryBookController.inventoryLimitedItemLock;

		// the stove page: both owned slots are used, the third comes at level 4 or for 36
		InventorySystem.PresetCategoryIndex = (int)InventoryPage.ProductCreator;
		InventorySystem.OpenMarketInventoryWithSelectedCategory();
		PlayerLoop.RunFrame();
		Assert.True(slotLock.buyBtn.activeSelf);
		Assert.Equal("4", slotLock.unlockLv.text);

		// Buying spends 36 of the 40 premium coins, leaving 4, and raises the owned slots from 2
		// to 3.
		slotLock.buyBtn.SendMessage("FingerBegin", new FingerTouch());

		Assert.Equal(3, GameData.CurrentPlayerData.ownProductCreatorSlot);
		Assert.Equal(4, GameData.CurrentPlayerData.premiumCoins);
		Assert.True(Shown(GameDialogPanelType.MsgDialog));
		Assert.False(slotLock.gameObject.activeSelf);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Coins and premium coins
	//============================================================================

	[Fact]
	public void PremiumCoinsConvertAtTheTableRateAndAShortfallOpensTheNotEnoughDialog()
	{
		// With 150 premium coins, the first tap converts 100 into 10000 coins and leaves 50. The
		// second tap needs 100 again, so it only opens the shortfall dialog and changes no
		// balance.
		GameData.CurrentPlayerData.premiumCoins = 150;
		int coins = GameData.CurrentPlayerData.basicCoins;
		Open();

		// the book's Special page, at the slot converting 100 premium coins
		InventorySystem.PresetCategoryIndex = (int)InventoryPage.Special;
		InventorySystem.PresetItemIndex = "31_0";
		InventorySystem.OpenMarketInventoryWithSelectedCategory();
		PlayerLoop.RunFrame();
		// The test treats the first selection slot as the preset item "31_0".
		GameObject slot = scene.inventory.inventoryBookController.inventorySelectionItem[0];
		Tap(slot);

		Assert.Equal(coins + 10000, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(50, GameData.CurrentPlayerData.premiumCoins);
		Assert.False(Shown(GameDialogPanelType.NotEnoughPremiumCoinsDialog));

		Tap(slot);

		Assert.True(Shown(GameDialogPanelType.NotEnoughPremiumCoinsDialog));
		Assert.Equal(coins + 10000, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(50, GameData.CurrentPlayerData.premiumCoins);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void PremiumCoinsBoughtAreCreditedOnlyWhenThePurchaseIsPaid()
	{
		Open();
		int premium = GameData.CurrentPlayerData.premiumCoins;

		// the billing service answers unpaid
		Tap<PurchaseBtn>("FingerEnd", b => b.purchaseBtnType = PurchaseBtnType.Product0);
		Assert.True(Shown(GameDialogPanelType.PurchaseLoadingDialog));
		PlayerLoop.RunFrames(2);
		Assert.False(Shown(GameDialogPanelType.PurchaseLoadingDialog));
		Assert.True(Shown(GameDialogPanelType.MsgDialog2));
		Assert.Equal(premium, GameData.CurrentPlayerData.premiumCoins);
		GameController.CloseManagePanel(GameDialogPanelType.MsgDialog2);

		// Only the next purchase is answered as paid, so the earlier unpaid attempt stays
		// uncredited.
		Muneris.PayNextPurchase();
		Tap<PurchaseBtn>("FingerEnd", b => b.purchaseBtnType = PurchaseBtnType.Product0);
		PlayerLoop.RunFrames(2);

		// product 1 is the "1.99" price entry
		Assert.Equal(premium + 20, GameData.CurrentPlayerData.premiumCoins);
		// Reading the versioned player save shows the 20 coins were written to disk, not only held
		// in memory.
		Assert.Equal(premium + 20, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").premiumCoins);
		Assert.True(Shown(GameDialogPanelType.MsgDialog));
		Assert.False(Shown(GameDialogPanelType.MsgDialog2));
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Robot trial
	//============================================================================

	[Fact]
	public void TrashRobotTrialIsOfferedAfterOfflineRewardsAndLeadsToItsCataloguePage()
	{
		GameData.CurrentPlayerData.playerLevel = 10;
		// A last pickable generation an hour ago makes offline rewards at start, after which the
		// sales dialog is offered.
		GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now.AddHours(-1);
		Open();

		Assert.True(PlayerLoop.RunUntil(() => Shown(GameDialogPanelType.SalesTutor), 100), "the sales dialog opens");
		SalesTutorDialogInfo sales = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();
		Assert.Equal("TrashRobot", sales.currentSalesTutorData.tutorID);
		// Offering the dialog uses up the TrashRobot trial, while the CoinRobot trial keeps its
		// one remaining use.
		Assert.Equal(0, FeatureTrialController.GetNumTrialsLeft("TrashRobot"));
		Assert.Equal(1, FeatureTrialController.GetNumTrialsLeft("CoinRobot"));

		sales.button.SendMessage("FingerBegin", new FingerTouch());

		Assert.False(Shown(GameDialogPanelType.SalesTutor));
		Assert.Equal(GameState.InInventory, GameController.State);
		Assert.Equal(InventoryDisplayMode.Open, InventorySystem.CurrentInventoryDisplayMode);
		// The Assets tab carrying the selected material shows that the book opened on that page.
		Assert.Same(scene.inventory.inventoryBookController.categoryPageSelectedMat, scene.inventory.inventoryBookController.inventoryCategoryPage[(int)InventoryPage.Assets].GetComponent<Renderer>().sharedMaterial);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TrashRobotTrialIsNotOfferedWhenTheRobotIsOwned()
	{
		GameData.CurrentPlayerData.playerLevel = 10;
		GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now.AddHours(-1);
		Open();
		// Setting the store data for item "3_53_0" to 1 is the ownership that should suppress the
		// offer.
		InventorySystem.InventoryItemStoreDatas["3_53_0"] = 1;
		bool rewardsCreated = false;
		// Waiting for the rewards event, plus one more frame, gives the dialog the same chance to
		// appear that it had in the previous test.
		GenOfflineRewardSystem.OnOfflineRewardsCreated += n => rewardsCreated = true;

		Assert.True(PlayerLoop.RunUntil(() => rewardsCreated, 100));
		PlayerLoop.RunFrame();

		Assert.False(Shown(GameDialogPanelType.SalesTutor));
		// The trial count stays at 1 because no offer was made.
		Assert.Equal(1, FeatureTrialController.GetNumTrialsLeft("TrashRobot"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	The editor script that wires wall decorations
	//============================================================================

	[Fact]
	public void EachWallDecorationIsWiredToItsOwnSelectableItem()
	{
		GameObject wall = new GameObject("wall");
		GameObject[] decorations = new GameObject[2];
		// Each decoration gets a model child with a Renderer, which the attach step looks for.
		for (int i = 0; i < decorations.Length; i++)
		{
			decorations[i] = new GameObject("decoration" + i);
			decorations[i].transform.parent = wall.transform;
			GameObject model = new GameObject("model" + i);
			model.transform.parent = decorations[i].transform;
			model.AddComponent<Renderer>();
		}
		wall.AddComponent<Temp_attachWallDecoration>();

		// the editor's context menu "attach scripts"
		wall.SendMessage("attach");

		foreach (GameObject decoration in decorations)
		{
			// The selectable item must sit on this decoration's own first child and be the one its
			// WallDecoration references, not a sibling's.
			SimpleSelectableItem own = decoration.transform.GetChild(0).GetComponent<SimpleSelectableItem>();
			Assert.NotNull(own);
			Assert.Same(own, decoration.GetComponent<WallDecoration>().simpleSelectableItem);
		}
	}

	//============================================================================
	//	Saves
	//============================================================================

	static int SavedStoreVersion()
	{
		// The store save is read from the document root, the same folder the game writes it to.
		return GameSerializer.DeserializeObject<VersionedSave>(CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", false, true).version;
	}
}
