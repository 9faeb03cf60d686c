using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The café's jobs in the store scene (shared/JOBS.md (ii) 8-15): selecting facilities, cooking,
/// coins and trash, functional items, offline earnings, levels, VIP guests and host events, driven
/// with the player loop and the touch messages the touch layer sends.
/// </summary>
public class CafeTests : GameTest
{
	const string Table = "0", Chair = "1", HostTable = "0", Counter = "7", Appliance = "6", Robot = "3", Dish = "13";

	readonly StoreScene scene;
	Store store;

	public CafeTests()
	{
		scene = new StoreScene();
	}

	public override void Dispose()
	{
		if (store)
		{
			scene.Leave();
		}
		base.Dispose();
	}

	//============================================================================
	//	Cook a dish, serve it, gain mastery; manage appliances and counters
	//============================================================================

	[Fact]
	public void DishChosenInTheBookIsPaidCookedServedOnACounterAndCounted()
	{
		Open(Item(Appliance, "1_0", 2, 2), Item(Counter, "1_0", 5, 5));
		ProductCreator stove = store.productCreators[0];
		PlayerData player = GameData.CurrentPlayerData;
		int coins = player.basicCoins, premium = player.premiumCoins, exp = player.playerExp;

		// the empty stove opens its book on the second tap; the dish is picked once the book takes taps
		TapTwice(stove.actionSelectableItem);
		ProductBookController book = scene.productSystem.productBookController;
		Assert.True(book.tweenElement.mainObject.activeSelf);
		Wait(1f);
		Click(book.productSelection[0]);
		Assert.False(book.tweenElement.mainObject.activeSelf);
		Assert.Equal(coins - 10, player.basicCoins);
		ProductLifeCycle dish = stove.productLifeCycle;
		Assert.Equal("OMELETTE", dish.productPool.product.productData.name);
		Assert.Equal(ProductLifeCycleState.InProgress, dish.state);

		// each stage: two taps, the progress bar fills, a star of exp, the next stage
		Wait(2f);
		TapTwice(stove.actionSelectableItem);
		Wait(2f);
		Assert.Equal(ProductLifeCycleState.Waiting, dish.state);

		// cooking takes a minute: finished at once for 5 premium coins on the appliance's panel
		TapTwice(stove.actionSelectableItem);
		Click(Button<ProductCreator_ManageAppliance_Button>(b => b.manageType == ProductCreator_ManageAppliance_Button.ManageType.InstantFinishProductCreation));
		Assert.Equal(premium - 5, player.premiumCoins);
		Assert.Equal(ProductLifeCycleState.WaitCompleted, dish.state);
		TapTwice(stove.actionSelectableItem);
		Wait(2f);
		Assert.Equal(ProductLifeCycleState.Prepared, dish.state);
		TapTwice(stove.actionSelectableItem);
		Wait(2f);

		// served: four plates on the counter, the stove free, the dish made once, its first mastery
		// level paid (50 coins) in the dialog, and the dish's 5 exp earned over the stages
		Assert.True(dish == null);
		Assert.Null(stove.productLifeCycle);
		ProductCounter counter = store.nonEmptyProductCounters[0];
		Assert.Equal("OMELETTE", counter.productPool.product.productData.name);
		Assert.Equal(4, counter.productPool.quantity);
		Assert.Equal(1, ProductSystem.GetCurrentProductDrillData(Dish, "1_0"));
		Assert.True(Panel(GameDialogPanelType.ProductLevelUpDialog).contentContainer.activeSelf);
		Assert.Equal(coins - 10 + 50, player.basicCoins);
		Assert.Equal(exp + 5, player.playerExp);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ProgressBarFillsOverItsScaleTime()
	{
		// a dish left in its first stage when the shop was saved
		ProductLifeCycleData saved = new ProductLifeCycleData();
		saved.categoryIndex = Dish;
		saved.itemIndex = "1_0";
		saved.row = 2;
		saved.col = 2;
		Open(new[] { saved }, Item(Appliance, "1_0", 2, 2));
		ProductCreator stove = store.productCreators[0];

		TapTwice(stove.actionSelectableItem);
		// 1.5 s, not iTween's default second
		Wait(1.1f);
		Assert.Equal(ProductLifeCycleState.InProgress, stove.productLifeCycle.state);
		Wait(0.5f);
		Assert.Equal(ProductLifeCycleState.Waiting, stove.productLifeCycle.state);
	}

	[Fact]
	public void ProductLevelUpDialogShowsTheIconOfEachLevelsGift()
	{
		Open();
		GameObject content = Panel(GameDialogPanelType.ProductLevelUpDialog).contentContainer;
		ProductLevelUpDialog dialog = content.transform.parent.GetComponent<ProductLevelUpDialog>();
		int exp = GameData.CurrentPlayerData.playerExp;

		// the first dish pays coins, the second exp, on the same dialog
		ProductSystem.FinishProduct(Dish, "1_0");
		Assert.True(dialog.coinsIcon.activeSelf);
		Assert.False(dialog.expIcon.activeSelf);
		ProductSystem.FinishProduct(Dish, "1_0");
		Assert.False(dialog.coinsIcon.activeSelf);
		Assert.True(dialog.expIcon.activeSelf);
		Assert.Equal("+20", dialog.giftExpText.text);
		Assert.Equal(exp + 20, GameData.CurrentPlayerData.playerExp);
	}

	//============================================================================
	//	Scene, data and touches
	//============================================================================

	static ParkingItemData Item(string categoryIndex, string itemIndex, int row, int col)
	{
		ParkingItemData pid = new ParkingItemData();
		pid.categoryIndex = categoryIndex;
		pid.itemIndex = itemIndex;
		pid.row = row;
		pid.col = col;
		return pid;
	}

	void Open(params ParkingItemData[] items)
	{
		Open(new ProductLifeCycleData[0], items);
	}

	/// <summary>
	/// The shop saved with these items, opened, its items generated.
	/// </summary>
	void Open(ProductLifeCycleData[] dishes, params ParkingItemData[] items)
	{
		StoreData data = new StoreData();
		data.parkingItemDatas.AddRange(items);
		data.productLifeCycleDatas.AddRange(dishes);
		GameSerializer.SerializeObject<StoreData>(data, CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml", true);
		store = scene.Open().store;
		Assert.True(PlayerLoop.RunUntil(() => store.areAllPropsGenerated, 100));
	}

	static void Wait(float seconds)
	{
		PlayerLoop.RunFrames((int)Math.Ceiling(seconds / PlayerLoop.frameTime));
	}

	/// <summary>
	/// A finger put down on the object and lifted, as the touch layer reports it.
	/// </summary>
	static void Tap(Component c)
	{
		Input.touches = new Touch[] { new Touch() };
		c.SendMessage("FingerBegin", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
		Input.touches = new Touch[0];
		c.SendMessage("FingerEnd", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
	}

	static void Click(GameObject go)
	{
		Tap(go.transform);
	}

	/// <summary>
	/// The first tap selects the item and shows its notes, the second takes its action.
	/// </summary>
	static void TapTwice(SelectableItem item)
	{
		Tap(item);
		Wait(0.2f);
		Tap(item);
		Wait(0.2f);
	}

	static GameObject Button<T>(Predicate<T> which) where T : Component
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(T)))
		{
			if (which((T)o))
			{
				return ((T)o).gameObject;
			}
		}
		return null;
	}

	static GameDialogPanel Panel(GameDialogPanelType type)
	{
		return GameController.ManagePanelMaps[type];
	}
}
