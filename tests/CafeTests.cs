/*
 * Drives the café's store scene through xUnit facts: each test opens the scene on saved data built
 * with helpers such as Parking, Stock, Shop, ServingShop and Cooking, then runs frames, waits and
 * taps, and asserts on player data, statistics, saves, panels and scene objects. Open, Tap, Wait,
 * Leave, Panel, ItemsOf and the store and scene fields come from the StoreSceneTest base, while
 * the helpers at the end build a saved dish, a double tap and a button lookup. Many tests end by
 * asserting that PlayerLoop.exceptions is empty, so an exception thrown in any frame fails the
 * test even when its other asserts pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The café's jobs in the store scene: selecting facilities, cooking,
/// coins and trash, functional items, offline earnings, levels, VIP guests and host events, driven
/// with the player loop and the touch messages the touch layer sends.
/// </summary>
public class CafeTests : StoreSceneTest
{
	/// <summary>
	/// Category indices, as strings, of the facilities and the dish the tests place or cook; they
	/// pair with item indices such as "1_0" or "52_0" in Parking and ProductSystem calls, and Dish
	/// is the category written into Cooking's saved record.
	/// </summary>
	const string Table = "0", Counter = "7", Appliance = "6", Robot = "3", Dish = "13";

	public CafeTests()
	{
		// xUnit builds a new instance of the test class for each fact, so every test gets its own
		// StoreScene here before Open loads it.
		scene = new StoreScene();
	}

	//============================================================================
	//	Cook a dish, serve it, gain mastery; manage appliances and counters
	//============================================================================

	[Fact]
	public void DishChosenInTheBookIsPaidCookedServedOnACounterAndCounted()
	{
		Open(Parking(Appliance, "1_0", 2, 2), Parking(Counter, "1_0", 5, 5));
		ProductCreator stove = store.productCreators[0];
		PlayerData player = GameData.CurrentPlayerData;
		// Read after Open so each later assert is a difference from this point: 10 coins off for
		// the dish, 50 back for its first mastery level, 5 premium off for the instant finish, and
		// 5 exp gained.
		int coins = player.basicCoins, premium = player.premiumCoins, exp = player.playerExp;

		// the empty stove opens its book on the second tap; the dish is picked once the book takes taps
		TapTwice(stove.actionSelectableItem);
		ProductBookController book = scene.productSystem.productBookController;
		Assert.True(book.tweenElement.mainObject.activeSelf);
		Wait(1f);
		Tap(book.productSelection[0]);
		Assert.False(book.tweenElement.mainObject.activeSelf);
		Assert.Equal(coins - 10, player.basicCoins);
		ProductLifeCycle dish = stove.productLifeCycle;
		Assert.Equal("OMELETTE", dish.productPool.product.productData.name);
		Assert.Equal(ProductLifeCycleState.InProgress, dish.state);

		// each stage: two taps, the progress bar fills, a star of exp, the next stage
		Wait(2f);
		TapTwice(stove.actionSelectableItem);
		Wait(2f);
		// Two taps and 2 s take the dish out of its first stage into Waiting, the long cook that
		// the panel button below cuts short.
		Assert.Equal(ProductLifeCycleState.Waiting, dish.state);

		// cooking takes a minute: finished at once for 5 premium coins on the appliance's panel
		TapTwice(stove.actionSelectableItem);
		// Button looks up the live manage button whose manageType is InstantFinishProductCreation,
		// and Tap is handed its game object.
		Tap(Button<ProductCreator_ManageAppliance_Button>(b => b.manageType == ProductCreator_ManageAppliance_Button.ManageType.InstantFinishProductCreation));
		Assert.Equal(premium - 5, player.premiumCoins);
		Assert.Equal(ProductLifeCycleState.WaitCompleted, dish.state);
		TapTwice(stove.actionSelectableItem);
		Wait(2f);
		// The stages run Waiting, WaitCompleted, Prepared, then served; each later step needs its
		// own double tap and a 2 s wait.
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
		// Worked total: the coins read at the start, less 10 for the omelette, plus 50 for its
		// first mastery level.
		Assert.Equal(coins - 10 + 50, player.basicCoins);
		Assert.Equal(exp + 5, player.playerExp);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ProgressBarFillsOverItsScaleTime()
	{
		// a dish left in its first stage when the shop was saved
		Open(Cooking(Shop(Parking(Appliance, "1_0", 2, 2)), 2, 2, 0));
		ProductCreator stove = store.productCreators[0];

		TapTwice(stove.actionSelectableItem);
		// 1.5 s, not iTween's default second
		Wait(1.1f);
		// At 1.1 s a tween on iTween's default time of 1 s would already be over, yet the stage is
		// still InProgress, so its time is longer.
		Assert.Equal(ProductLifeCycleState.InProgress, stove.productLifeCycle.state);
		Wait(0.5f);
		// At 1.6 s in total the dish is Waiting, so the stage ends between 1.1 s and 1.6 s, which
		// fits the 1.5 s it should take.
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
		// FinishProduct is called directly, with no cooking; each call switches which of the
		// dialog's two gift icons is active.
		Assert.True(dialog.coinsIcon.activeSelf);
		Assert.False(dialog.expIcon.activeSelf);
		ProductSystem.FinishProduct(Dish, "1_0");
		Assert.False(dialog.coinsIcon.activeSelf);
		Assert.True(dialog.expIcon.activeSelf);
		Assert.Equal("+20", dialog.giftExpText.text);
		// The exp is checked against the value read before both finishes, so the first level added
		// none and the second exactly 20.
		Assert.Equal(exp + 20, GameData.CurrentPlayerData.playerExp);
	}

	[Fact]
	public void VoidedDishIsRecoveredForPremiumCoinsAndACounterIsCleared()
	{
		Open(Cooking(Shop(Parking(Appliance, "1_0", 2, 2), Parking(Counter, "1_0", 5, 5)), 2, 2, -1));
		ProductCreator stove = store.productCreators[0];
		// Cycle index -1 loads the saved dish as Voided; recovery costs 5 premium coins and moves
		// it straight to WaitCompleted, skipping the cooking stages.
		Assert.Equal(ProductLifeCycleState.Voided, stove.productLifeCycle.state);
		int premium = GameData.CurrentPlayerData.premiumCoins;

		TapTwice(stove.actionSelectableItem);
		Tap(Button<ProductCreator_ManageAppliance_Button>(b => b.manageType == ProductCreator_ManageAppliance_Button.ManageType.RecoverVoidedProduct));
		Assert.Equal(premium - 5, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(ProductLifeCycleState.WaitCompleted, stove.productLifeCycle.state);

		// the cooked dish on the counter, then the counter cleared from its panel
		TapTwice(stove.actionSelectableItem);
		Wait(2f);
		TapTwice(stove.actionSelectableItem);
		Wait(2f);
		ProductCounter counter = store.nonEmptyProductCounters[0];
		TapTwice(counter.actionSelectableItem);
		Tap(Button<ProductCounterManagePanel_Button>(b => b.manageType == ProductCounterManagePanel_Button.ManageType.ClearCounter));
		// One more frame after the ClearCounter tap, then the counter has left
		// nonEmptyProductCounters and its productPool reads as null.
		PlayerLoop.RunFrame();
		Assert.Empty(store.nonEmptyProductCounters);
		Assert.True(counter.productPool == null);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Select a facility
	//============================================================================

	[Fact]
	public void SelectedFacilitiesShowTheirNamesAndStockAndOneStaysSelected()
	{
		// Stock puts 3 plates on the counter at (5, 5), which its note shows as "3 STORE_LEFT".
		Open(Stock(Shop(Parking(Table, "1_0", 2, 2), Parking(Counter, "1_0", 5, 5)), 5, 5, 3));
		Table table = store.tables[0];
		ProductCounter counter = store.nonEmptyProductCounters[0];

		Tap(table.simpleSelectableItem);
		Wait(0.2f);
		Assert.Same(table.simpleSelectableItem, SelectionSystem.SelectedItem);
		Assert.Equal("TABLE_1", table.simpleSelectableItem.normalNote.tm_texts[0].text);

		// another item takes the selection; a stocked counter shows its dish, the plates left and
		// its action
		Tap(counter.actionSelectableItem);
		Wait(0.2f);
		PlayerLoop.RunFrame();
		// Checked after an extra frame once the selection has moved; == goes through
		// UnityEngine.Object's equality, which counts a destroyed object as null, while
		// Assert.Null would see only the reference.
		Assert.True(table.simpleSelectableItem.normalNote == null);
		Assert.Same(counter.actionSelectableItem, SelectionSystem.SelectedItem);
		TextMesh[] texts = counter.actionSelectableItem.normalNote.tm_texts;
		Assert.Equal("OMELETTE", texts[0].text);
		Assert.Equal("3 STORE_LEFT", texts[1].text);
		Assert.Equal("STORE_TAP_AGAIN_TO\nSTORE_MANAGE", counter.actionSelectableItem.actionNote.tm_texts[0].text);

		// notes follow the camera's zoom
		Vector3 scale = counter.actionSelectableItem.normalNote.transform.localScale;
		scene.cam.orthographicSize = 10f;
		PlayerLoop.RunFrame();
		// Setting orthographicSize to 10 must double the note's x scale from before; the trailing
		// 3 is xUnit's decimal precision, allowing for float rounding.
		Assert.Equal(scale.x * 2f, counter.actionSelectableItem.normalNote.transform.localScale.x, 3);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Collect coins and trash
	//============================================================================

	[Fact]
	public void FifthPayingCustomerDropsABonusCoinThatATouchCredits()
	{
		OpenServingShop(Stock(ServingShop(), 7, 5, 5));
		// Four guests already served, so the next paying one is the fifth and drops the bonus
		// coin.
		GameData.GameStatisticsDatas.numCustomersServed = 4;
		// 6000 bounds the wait; the message names what failed to happen.
		Assert.True(PlayerLoop.RunUntil(() => scene.gameController.container_coins.GetComponentInChildren<CoinsReward>(), 6000), "a bonus coin drops");
		Assert.Equal(5, GameData.GameStatisticsDatas.numCustomersServed);
		Assert.Equal(1, scene.gameController.currentBonusCoin);

		CoinsReward coin = scene.gameController.container_coins.GetComponentInChildren<CoinsReward>();
		PlayerData player = GameData.CurrentPlayerData;
		int coins = player.basicCoins, premium = player.premiumCoins;
		Tap(coin);
		PlayerLoop.RunFrame();
		// the first 200 picks pay double
		bool isPremium = coin.currencyType == CurrencyType.PremiumCoin;
		// No picks yet, so the pay is doubled: 20 basic coins or 2 premium, whichever currency the
		// coin has.
		Assert.Equal(coins + (isPremium ? 0 : 20), player.basicCoins);
		Assert.Equal(premium + (isPremium ? 2 : 0), player.premiumCoins);
		// == rather than Assert.Null, so the destroyed coin counts as null.
		Assert.True(coin == null);
		Assert.Equal(0, scene.gameController.currentBonusCoin);
		Assert.Equal(1, GameData.GameStatisticsDatas.numOfPickBonus);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void TimeAwayLeavesOnePieceOfTrashPer90SecondsUpTo20()
	{
		GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now.AddSeconds(-300);
		Open();
		PlayerLoop.RunFrames(10);
		// Worked: 300 s away at one piece per 90 s is 300 / 90 = 3.33, so 3 pieces.
		Assert.Equal(3, scene.offlineRewards.GetComponentsInChildren<CoinsReward>().Length);
		// The second Open below must read the new timestamp, so the scene is left first.
		Leave();

		GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now.AddHours(-2);
		Open();
		PlayerLoop.RunFrames(30);
		CoinsReward[] trash = scene.offlineRewards.GetComponentsInChildren<CoinsReward>();
		// Two hours is 7200 / 90 = 80 pieces, held at the cap of 20.
		Assert.Equal(20, trash.Length);
		int coins = GameData.CurrentPlayerData.basicCoins;
		Tap(trash[0]);
		// A piece of trash is worth 2, doubled to 4 under the first picks.
		Assert.Equal(coins + 4, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(1, GameData.GameStatisticsDatas.numOfPickOfflineBonus);
	}

	[Fact]
	public void PickedCoinsPayDoubleThenOneAndAHalfThenTheirValue()
	{
		Open();
		int coins = GameData.CurrentPlayerData.basicCoins;
		foreach (int picks in new[] { 200, 400, 401 })
		{
			// Each pass sets the pick count, then makes and taps one coin: at 200 it still pays
			// double (4), at 400 one and a half (3), at 401 its value (2), 9 in all.
			GameData.GameStatisticsDatas.numOfPickBonus = picks;
			CoinsRewardCreator.CreateRewardCoin(Vector3.zero, RewardType.Offline, null);
			Tap((CoinsReward)UnityEngine.Object.FindObjectOfType(typeof(CoinsReward)));
			PlayerLoop.RunFrame();
		}
		// trash worth 2: 4, 3, 2
		Assert.Equal(coins + 9, GameData.CurrentPlayerData.basicCoins);
	}

	[Fact]
	public void CustomerWaitingInVainForFoodShowsHisWaitThenLeavesAngry()
	{
		OpenServingShop(ServingShop());
		// With no dish stocked the guest sits and waits in vain.
		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count > 0, 200), "a guest comes in");
		Customer customer = store.customers[0];
		EmoticonSwitcher emoticon = customer.emoticonSwitcher;
		Assert.True(PlayerLoop.RunUntil(() => customer.state == CustomerState.WaitToUseProduct, 3000), "the guest sits");
		// Hidden when he first sits; then the Wait texture shows, then Angry, with the icon still
		// enabled.
		Assert.False(emoticon.r_icon.enabled);
		Assert.True(PlayerLoop.RunUntil(() => emoticon.r_icon.enabled, 500), "the guest shows he waits");
		Assert.Same(emoticon.t_emoticons[(int)EmotionType.Wait], emoticon.r_icon.material.mainTexture);
		Assert.True(PlayerLoop.RunUntil(() => emoticon.r_icon.material.mainTexture == emoticon.t_emoticons[(int)EmotionType.Angry], 1000), "no dish comes");
		Assert.True(emoticon.r_icon.enabled);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void CustomerWhoFindsASeatEndsTheRunOfCustomersLeavingForWantOfSeats()
	{
		OpenServingShop(Stock(ServingShop(), 7, 5, 5));
		// Preset to 1 so its reset to 0, once a guest takes the only chair, can be seen.
		GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession = 1;
		Assert.True(PlayerLoop.RunUntil(() => store.availableChairs.Count == 0, 4000), "a guest takes the chair");
		Assert.Equal(0, GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession);
	}

	//============================================================================
	//	Functional items
	//============================================================================

	[Fact]
	public void CoinMagnetFromTheItemPanelCollectsTheCoinsOnTheFloor()
	{
		// A robot of item 52_0 at (6, 5); 30 frames run before the three coins are dropped on the
		// floor container.
		Open(Parking(Robot, "52_0", 6, 5));
		PlayerLoop.RunFrames(30);
		Transform floor = scene.gameController.container_coins;
		foreach (Vector3 at in new[] { new Vector3(1f, 0f, 1f), new Vector3(3f, 0f, 7f), new Vector3(6f, 0f, 2f) })
		{
			CoinsRewardCreator.CreateRewardCoin(at, RewardType.Online, floor);
		}
		// the magnet lies idle until its button is touched
		CoinsReward far = floor.GetComponentsInChildren<CoinsReward>()[1];
		Vector3 farAt = far.transform.position;
		Wait(2f);
		// Still in place after 2 s: the magnet pulls nothing before its button is touched.
		Assert.Equal(farAt, far.transform.position);
		PlayerData player = GameData.CurrentPlayerData;
		// Premium coins count as 100 basic so one number covers both currencies; each coin's worth
		// is doubled, as these are the first picks.
		int before = player.basicCoins + 100 * player.premiumCoins;
		int worth = 0;
		foreach (CoinsReward c in floor.GetComponentsInChildren<CoinsReward>())
		{
			worth += 2 * c.coinAmount * (c.currencyType == CurrencyType.PremiumCoin ? 100 : 1);
		}

		// the HUD's item panel, its coin button
		Tap(scene.gameView.functionalPanelBtn);
		Assert.True(scene.gameView.functionalItemPanel.gameObject.activeSelf);
		Tap(Button<FunctionalItemBtn>(b => b.itemType == FunctionalItemType.PickAllCoins));
		Assert.False(scene.gameView.functionalItemPanel.gameObject.activeSelf);
		Wait(2f);
		Assert.Empty(floor.GetComponentsInChildren<CoinsReward>());
		Assert.Equal(before + worth, player.basicCoins + 100 * player.premiumCoins);
		// Each of the three coins the magnet collects counts as one bonus pick.
		Assert.Equal(3, GameData.GameStatisticsDatas.numOfPickBonus);

		// the magnet stops after its time and the coins are saved then
		Wait(4f);
		// 4 s later the magnet has stopped, and the versioned save holds the same basic coins as
		// memory.
		PlayerData saved = ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml");
		Assert.Equal(player.basicCoins, saved.basicCoins);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Offline earnings
	//============================================================================

	[Fact]
	public void TimeAwayEarnsOnceAndNoMoreThanTheDishesInStock()
	{
		OpenServingShop(Stock(ServingShop(), 7, 5, 4));
		// Stopped so no guest eats the four plates before the pause.
		store.customerGenerator.stopGenerateRoutine();
		int coins = GameData.CurrentPlayerData.basicCoins;

		// ten hours away: the four plates (4 x 20) with the staff's tips (x 1.5), less 13 %
		PlayerLoop.SendApplicationPause(true);
		// Set between pause and resume, so the resume reads ten hours away.
		GameData.CurrentPlayerData.lastLogoutTime = DateTime.Now.AddHours(-10);
		PlayerLoop.SendApplicationPause(false);
		// Worked: 4 x 20 = 80, x 1.5 = 120, less 13 % = 104.4, paid and shown as 104; all four
		// plates are used up, so no counter is left stocked.
		Assert.Equal(coins + 104, GameData.CurrentPlayerData.basicCoins);
		Assert.Empty(store.nonEmptyProductCounters);
		GameDialogPanel dialog = Panel(GameDialogPanelType.OfflineEarning);
		Assert.True(dialog.contentContainer.activeSelf);
		Assert.Equal("104", dialog.contentContainer.GetComponent<GameDialogInfo>().description1.text);

		// A second pause and resume with no time away must pay nothing more.
		PlayerLoop.SendApplicationPause(true);
		PlayerLoop.SendApplicationPause(false);
		Assert.Equal(coins + 104, GameData.CurrentPlayerData.basicCoins);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Exp and levels
	//============================================================================

	[Fact]
	public void ExpPastTheNeedsRaisesTheLevelPaysItsGiftsAndOpensTheDialog()
	{
		Open();
		PlayerData player = GameData.CurrentPlayerData;
		player.playerLevel = 2;
		// Level 2 with 200 exp; 900 more makes 1100, past the needs of levels 3, 4 and 5 at once.
		player.playerExp = 200;
		int coins = player.basicCoins, premium = player.premiumCoins;

		// past the needs of levels 3 (300 coins), 4 (400 coins) and 5 (5 premium coins) at once
		GameController.GainExp(900);
		Assert.Equal(5, player.playerLevel);
		// Worked: 300 + 400 = 700 basic coins from levels 3 and 4, and 5 premium from level 5, all
		// shown on one level-up dialog.
		Assert.Equal(coins + 700, player.basicCoins);
		Assert.Equal(premium + 5, player.premiumCoins);
		Assert.Equal(3, player.ownProductCreatorSlot);
		GameDialogPanel dialog = Panel(GameDialogPanelType.LevelUpDialog);
		Assert.True(dialog.contentContainer.activeSelf);
		LevelUpDialogController controller = dialog.GetComponent<LevelUpDialogController>();
		Assert.Equal("700", controller.coinsText.text);
		Assert.Equal("5", controller.pCoinsText.text);
		Assert.Equal("5", scene.gameView.tm_lv.text);
		// The new level is already in the versioned save, with no frame run since GainExp.
		Assert.Equal(5, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").playerLevel);

		// reaching level 3 scatters 20 premium coins
		PlayerLoop.RunFrames(30);
		// The 20 premium coins of level 3 are among the offline rewards after 30 frames.
		Assert.Equal(20, scene.offlineRewards.GetComponentsInChildren<CoinsReward>().Length);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AtTheTopLevelNoMoreExpIsGained()
	{
		Open();
		PlayerData player = GameData.CurrentPlayerData;
		// The level is set to the count of level entries, the top one; the exp stays at 20000 and
		// the level text reads Max.
		player.playerLevel = GameData.LevelExpRequestDatas.Count;
		player.playerExp = 20000;
		GameController.GainExp(1000);
		Assert.Equal(20000, player.playerExp);
		Assert.Equal("Max", scene.gameView.updateLvText());
	}

	//============================================================================
	//	VIP guests
	//============================================================================

	[Fact]
	public void VipIsShownOffGivesHisBonusesWhileInTheShopAndTakesThemAway()
	{
		OpenServingShop(Stock(ServingShop(), 7, 5, 5));
		store.customerGenerator.stopGenerateRoutine();
		// past the first minute of play, and the VIP is due
		PlayerLoop.frameTime = 1f;
		// 61 frames of 1 s pass the first minute quickly; frames go back to 0.02 s for the walk
		// and the timed waits that follow.
		PlayerLoop.RunFrames(61);
		PlayerLoop.frameTime = 0.02f;
		VIPSystem.VIPSave.nextVIPTime = DateTime.Now;
		store.customerGenerator.startGenerateRoutine();
		Assert.True(PlayerLoop.RunUntil(() => store.customers.Count > 0, 200), "a guest comes in");
		// Stopped again at once, so the first guest, the VIP, stays the only one.
		store.customerGenerator.stopGenerateRoutine();
		Customer vip = store.customers[0];
		Assert.Equal("prefabs/customers/vip_1", vip.vipData.assetPath);
		// His bonuses while inside: guests come twice as often and use their dishes in half the
		// time; both go back to 1 when he leaves.
		Assert.Equal(2f, store.customerGenerationFreqMultiplier);
		Assert.Equal(0.5f, store.customerUseProductTimeMutliplier);
		Assert.Single(VIPSystem.CurrentVIPDatasInEffect);
		Assert.Equal(1, VIPSystem.VIPSave.numAppearances["prefabs/customers/vip_1"]);
		Assert.NotNull(Button<RemindIconInfo>(r => r.remindIconType == RemindIconType.VIP));

		// first appearance: the camera follows him, his name, then the OK button
		Assert.True(VIPSystem.IsVIPViewOn);
		// 8.5 s for the camera to follow him before his name shows and OK can be tapped.
		Wait(8.5f);
		Assert.Equal("VIP_1", scene.vipSystem.tm_vipNames[0].text);
		Tap(Button<GameViewBtn>(b => b.gameViewBtnType == GameViewBtnType.VIP_OK));
		Assert.False(VIPSystem.IsVIPViewOn);

		// served, he pays his fixed tips and exp, and his bonuses leave with him
		int exp = GameData.CurrentPlayerData.playerExp;
		Assert.True(PlayerLoop.RunUntil(() => VIPSystem.CurrentVIPDatasInEffect.Count == 0, 6000), "the VIP leaves");
		Assert.Equal(1f, store.customerGenerationFreqMultiplier);
		Assert.Equal(1f, store.customerUseProductTimeMutliplier);
		Assert.Null(Button<RemindIconInfo>(r => r.remindIconType == RemindIconType.VIP));
		// His fixed 10 exp, measured from the value read before he leaves.
		Assert.Equal(exp + 10, GameData.CurrentPlayerData.playerExp);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Host events
	//============================================================================

	[Fact]
	public void HostEventAppearsWhenDueIsActivatedByTouchAndPays()
	{
		Open();
		PlayerLoop.RunFrame();
		InteractiveEventAnimationController hostEvent = scene.eventSpots[0].GetComponentInChildren<InteractiveEventAnimationController>();
		Assert.NotNull(hostEvent);
		Assert.NotNull(Button<RemindIconInfo>(r => r.remindIconType == RemindIconType.InteractiveEvent));
		// the next one is due in five minutes
		Assert.InRange((GameData.InteractiveEventNextActiveData.nextInteractiveEventDateTime - DateTime.Now).TotalSeconds, 290, 300);
		// The InRange above allows up to ten seconds since the next event was scheduled; ten
		// frames later there is still a single host event.
		PlayerLoop.RunFrames(10);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(InteractiveEventAnimationController)));

		PlayerData player = GameData.CurrentPlayerData;
		int coins = player.basicCoins, premium = player.premiumCoins, exp = player.playerExp;
		Tap(hostEvent.GetComponent<InteractiveEventActiveBtn>());
		// Two frames for the event to pay and be destroyed: 50 coins and 10 exp, no premium.
		PlayerLoop.RunFrames(2);
		Assert.True(hostEvent == null);
		Assert.Equal(coins + 50, player.basicCoins);
		Assert.Equal(exp + 10, player.playerExp);
		Assert.Equal(premium, player.premiumCoins);
		Assert.Null(Button<RemindIconInfo>(r => r.remindIconType == RemindIconType.InteractiveEvent));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void RemindIconsCloseUpPastTheHostEventTutorPointer()
	{
		Open();
		RemindSystem remind = RemindSystem._Instance;
		remind.onFinishInteractiveEvent(null, Vector3.zero);	// no icon left from the start
		remind.tutorBtnA = StoreScene.Prefab("test/remindTutorA");
		remind.tutorBtnB = StoreScene.Prefab("test/remindTutorB");
		// a VIP's icon, a step before the host event tutorial (step 10)
		for (int i = 0; i < GameData.TutorFinishedDatas.Count; i++)
		{
			// Steps 0 to 8 finished and the rest not, before step 9 is finished below.
			GameData.TutorFinishedDatas[i].isFinished = i < 9;
		}
		remind.onVIPAppeared();
		TutorSystem.FinishedTutorStep(9);

		// the event's icon with the tutor pointer beside it, which becomes step 11's pointer
		remind.onCreatedInteractiveEvent();
		// Slot 1 holds both the event's icon and the tutor pointer.
		Assert.Equal(2, remind.remindIconPlace[1].transform.childCount);
		TutorSystem.FinishedTutorStep(10);
		// 1.1 s after step 10, then the event ends; only the pointer stays in slot 1.
		Wait(1.1f);
		remind.onFinishInteractiveEvent(null, Vector3.zero);
		Assert.Equal(1, remind.remindIconPlace[1].transform.childCount);

		// the VIP leaves: the slot below the pointer empties
		remind.onVIPDisappeared();
		// Slot 0 held the VIP's icon.
		Assert.Equal(0, remind.remindIconPlace[0].transform.childCount);
		Assert.Null(Button<RemindIconInfo>(r => r.remindIconType == RemindIconType.VIP));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void NoChanceOfPremiumCoinsNeverPaysThem()
	{
		for (int i = 0; i < 1000; i++)
		{
			// A chance of 0 is tried 1000 times and must fail each time; a chance of 100 must
			// succeed.
			Assert.False(InteractiveEventSystem.CanGetPremiumCoins(0));
		}
		Assert.True(InteractiveEventSystem.CanGetPremiumCoins(100));
	}

	//============================================================================
	//	Scene, data and touches
	//============================================================================

	/// <summary>An omelette in the stage given, on the appliance at (row, col).</summary>
	static StoreData Cooking(StoreData data, int row, int col, int cycleIndex)
	{
		// One saved dish record of category Dish, item 1_0, at the appliance's cell; cycleIndex
		// sets its stage, 0 the first and -1 the Voided state the tests load.
		ProductLifeCycleData plcd = new ProductLifeCycleData();
		plcd.categoryIndex = Dish;
		plcd.itemIndex = "1_0";
		plcd.cycleIndex = cycleIndex;
		plcd.row = row;
		plcd.col = col;
		data.productLifeCycleDatas.Add(plcd);
		return data;
	}

	/// <summary>
	/// The first tap selects the item and shows its notes, the second takes its action.
	/// </summary>
	static void TapTwice(SelectableItem item)
	{
		Tap(item);
		// 0.2 s after each tap lets the selection and its notes show before the next tap.
		Wait(0.2f);
		Tap(item);
		Wait(0.2f);
	}

	static GameObject Button<T>(Predicate<T> which) where T : Component
	{
		// Find takes the first of the listed T components that matches.
		T found = ItemsOf<T>().Find(which);
		// Component's bool conversion is false for a missing or destroyed object, so either gives
		// null, which tests use to check that a button is gone.
		return found ? found.gameObject : null;
	}
}
