/*
 * Exercises the challenge feature end to end on the engine imitation. Each test writes save files,
 * calls Boot to create the persistent first-scene objects, then either opens the store or loads
 * "ChallengeGame" directly. It then presses buttons, advances frames with PlayerLoop and checks
 * coins, pages, texts and saved rewards. The "ChallengeGame" scene is built in code by
 * BuildChallengeGame, which the constructor and OpenStore hook into Application.sceneBuilder so
 * that every load of that name creates it. The fields view, game, shortPage, tutorial and gameBtns
 * hold that scene's parts for Tap and GoHome. Dispose takes the scene down and resets the static
 * systems the tests touch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

using Session = ChallengeSystemController.ChallengeSessionType;
using Status = ChallengeSystemController.ChallengeStartStatus;

/// <summary>
/// The challenges (jobs 27-31): the store (StoreScene, with the first scene's ChallengeSystemController
/// and the store's challenge pages), the "ChallengeGame" scene's objects built here as that scene
/// would hold them, the data from Resources/XML.
/// </summary>
public class ChallengeTests : StoreSceneTest
{
	/// <summary>
	/// Taken from the shared instance in Boot, so it is null in any test until Boot runs.
	/// </summary>
	ChallengeSystemController challenge;

	// the "ChallengeGame" scene
	int rewardSlots = 4;
	/// <summary>
	/// Assigned each time BuildChallengeGame runs, which is on every load of "ChallengeGame", so
	/// after a reload they refer to the newest scene's objects.
	/// </summary>
	ChallengeSystemViewController view;
	ChallengeGameController game;
	ShortTermChallengeViewController shortPage;
	ChallengeTutorialViewController tutorial;
	Dictionary<ChallengeGameBtnType, ChallengeGameBtn> gameBtns;

	/// <summary>
	/// Installs the builder at once, so tests that load "ChallengeGame" without opening the store
	/// (EnterChallengeGame) still get the scene. OpenStore installs it again around whatever
	/// builder scene.Open leaves in place.
	/// </summary>
	public ChallengeTests()
	{
		GameData.Init(ShopOwnerType.Player);
		LoadScene.PreviousScene = string.Empty;
		// The session type is static and outlives a test, so it is set back to Short before each
		// one.
		ChallengeSystemViewController.currentChallengeSessionType = Session.Short;
		Application.sceneBuilder = ChallengeGameBuilder(null);
	}

	public override void Dispose()
	{
		// With the store scene up, Leave takes it down. Otherwise the builder is cleared first so
		// the "initialization" load builds nothing from this class, and one frame lets the old
		// objects go.
		if (scene != null && scene.store)
		{
			scene.Leave();
		}
		else
		{
			Application.sceneBuilder = null;
			Application.LoadLevel("initialization");	// the scene's objects drop their static listeners
			PlayerLoop.RunFrame();
		}
		// These systems hold static state, so they are reset after the scene is gone, before the
		// base class cleans up.
		StaffManager.Reset();
		ProductSystem.Reset();
		InventorySystem.Reset();
		LoadScene.PreviousScene = string.Empty;
		base.Dispose();
	}

	//============================================================================
	//	Job 27: the challenge pages
	//============================================================================

	[Fact]
	public void ShortChallengeWaitsForEnergyThenStartsForItsFee()
	{
		// The last match ended now, so the test expects Enter to stay in the store and offer the
		// refill instead of starting a match.
		SaveShortChallenge("product_level", null, null, DateTime.Now);	// a match just ended
		Boot();
		OpenStore();

		scene.gameView.onGameViewBtnClicked(GameViewBtnType.ShortTermChallenge);
		Assert.True(scene.shortChallengePage.root_UI.activeSelf);
		Assert.Equal("100", scene.shortChallengePage.tm_ChallengeFee.text);
		Assert.True(scene.shortChallengePage.go_Refill.activeSelf);
		// Entering without energy takes no fee: after a frame the level is still "store" and the
		// coins are still 5000.
		scene.shortChallengePage.clickedBtn(ShortTermChallengeBtnType.EnterChallenge);
		PlayerLoop.RunFrame();
		Assert.Equal("store", Application.loadedLevelName);
		Assert.Equal(5000, GameData.CurrentPlayerData.basicCoins);

		// The refill costs 10 premium coins (500 to 490) and the entry fee 100 coins (5000 to
		// 4900). Both are taken before the load, so two frames are needed for the load to finish
		// and the new scene to wake.
		scene.shortChallengePage.clickedBtn(ShortTermChallengeBtnType.PayForNextChallenge);	// refill, then enter
		Assert.Equal(490, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(4900, GameData.CurrentPlayerData.basicCoins);
		PlayerLoop.RunFrames(2);
		Assert.Equal("ChallengeGame", Application.loadedLevelName);
		// PreviousScene records where the match returns to.
		Assert.Equal("store", LoadScene.PreviousScene);
		Assert.True(view.go_VSPage.activeSelf);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void LongChallengeIsRefusedBeforeItsWindowOpens()
	{
		PlayerPrefs.SetInt("longChallengeInited", 1);	// a returning player: the next long challenge rests first
		Boot();
		OpenStore();	// the controller's Start draws the long challenge

		scene.gameView.onGameViewBtnClicked(GameViewBtnType.LongTermChallenge);

		// The status is asked directly to show the page stayed shut because of the time window,
		// not for want of coins, which are still 5000.
		Assert.Equal(Status.StartTimeNotReached, challenge.canStartChallenge(Session.Long));
		Assert.False(scene.longChallengePage.root_UI.activeSelf);
		Assert.True(Shown(GameDialogPanelType.LongChallengeAvaiableTimeDialog));
		Assert.Equal(5000, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal("store", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void LongChallengePageInItsWindowShowsTheFeeAndLaysOutThreeRewards()
	{
		Boot();
		OpenStore();	// the first long challenge ever opens at once
		List<ChallengeRewardInfo> slots = scene.longChallengePage.challengeRewardIconList;
		// Every slot is hidden first, so the checks below prove the page itself showed the three
		// it laid out.
		foreach (ChallengeRewardInfo slot in slots) slot.gameObject.SetActive(false);

		scene.gameView.onGameViewBtnClicked(GameViewBtnType.LongTermChallenge);

		Assert.Equal(Status.Ready, challenge.canStartChallenge(Session.Long));
		Assert.True(scene.longChallengePage.root_UI.activeSelf);
		Assert.Equal("200", scene.longChallengePage.tm_ChallengeFee.text);
		// Three rewards spaced 1.2 apart and centred on zero give 1.2, 0 and -1.2.
		float[] x = { 1.2f, 0f, -1.2f };	// coins, premium coins, exp; the item finds no slot
		for (int i = 0; i < 3; i++)
		{
			Assert.True(slots[i].gameObject.activeSelf);
			Assert.Equal(x[i], slots[i].transform.localPosition.x, 3);
		}
		Assert.Equal("+300", slots[0].tm_NumOfReward.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Job 28: a match in "ChallengeGame", the rewards at home
	//============================================================================

	[Fact]
	public void StaffMatchWonWithTheBoostBringsItsRewardsAndATrophyHome()
	{
		SaveStaffs("waiter1");
		// Levels are Env 1, Product 1, Staff 0, with Staff at 0.6 progress. A win lifts Staff to
		// 1, leaving every category at 1, so the rating (the lowest level) reaches 1 and a
		// Kitchelin paper follows.
		SaveShortChallenge("staff_HP", new[] { 1, 1, 0 }, new[] { 0f, 0f, 0.6f });	// Staff is the lowest
		Boot();
		OpenStore();
		EnterFromStore();

		Assert.True(view.go_StaffSelectionPage.activeSelf);
		// Staff cards are pressed with FingerBegin, while the match buttons are pressed with
		// FingerEnd through Tap.
		view.challengeStaffSelectionBtn[0].SendMessage("FingerBegin", new FingerTouch());
		Assert.True(view.go_VSPage.activeSelf);
		Assert.Equal("waiter1", ((StaffData)challenge.getParticipant()).staffID);
		int theirs = ((StaffData)challenge.getOpponent()).staffLvData[0].health;
		// The player's percentage is floor(100 × mine / (mine + theirs)), with the player's health
		// at 3. For example, an opponent with health 2 gives floor(300 / 5) = "60%".
		Assert.Equal(Mathf.Floor(300f / (3 + theirs)) + "%", view.tm_VSPagePlayerWinPercentage.text);
		// The boost costs 100 premium coins (500 to 400) and fixes the outcome at BigWin.
		Tap(ChallengeGameBtnType.BuyConsumableItem);
		Assert.Equal(400, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(ChallengeSystemController.ChallengeWinLoseStatus.BigWin, challenge.getWinLoseStatus());

		Tap(ChallengeGameBtnType.StartVs);
		// RunUntil gives up after 1000 frames; the match plays out over frames before the result
		// page opens.
		Assert.True(PlayerLoop.RunUntil(() => view.go_ResultPage.activeSelf, 1000), "the match ends on the result page");
		Assert.True(view.go_Win.activeSelf);
		Assert.Equal(5000, GameData.CurrentPlayerData.basicCoins);	// fee 100, reward 100
		// Premium coins are 400 after the boost, plus the 1-premium-coin reward from
		// SaveShortChallenge, giving 401.
		Assert.Equal(401, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(1, challenge.getLevel(ChallengeCategory.Staff));
		Assert.Equal("+100", view.challengeRewardIconList[0].tm_NumOfReward.text);
		// Must be set before GoHome, which loads the store.
		scene.withChallengeNewspaper = true;

		GoHome();

		Assert.Equal("store", Application.loadedLevelName);
		// The item reward is already in the inventory on arrival, so redeemPendingGifts has
		// nothing left to give.
		Assert.Equal(1, InventorySystem.InventoryItemStoreDatas[StoreScene.ChallengeReward]);
		Assert.Equal(1, InventorySystem.InventoryItemStoreDatas["3_23_0"]);	// the staff trophy for level 1
		Assert.Contains("3_23_0", GameData.CurrentPlayerData.trophiesGot);
		Assert.Empty(challenge.redeemPendingGifts());
		// the staff newspaper, then the Kitchelin one: the rating rose to 1
		Assert.Equal("NewStaff_1", scene.challengeNews.tm_CategorySetTitle.text);
		scene.challengeNews.clickedBtn(ChallengeNewsBtnType.Close);
		// The second paper only appears after the first closes, so 0.2 s of frames are waited.
		Wait(0.2f);
		Assert.True(Shown(GameDialogPanelType.ChallengeNewsPaper));
		Assert.Equal("NewMichelin_1", scene.challengeNews.tm_MichelinSetTitle.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ProductMatchWonNormallyPlaysTheNormalWinOnThePlayer()
	{
		// By the same formula as the staff match, 15 dishes against 10 give floor(100 × 15 / 25) =
		// 60%.
		SaveDrills(15);
		SaveShortChallenge("product_level");
		Boot();
		EnterChallengeGame();

		Assert.True(view.go_VSPage.activeSelf);
		Assert.Equal("60%", view.tm_VSPagePlayerWinPercentage.text);	// 15 dishes against the benchmark of 10
		// No boost is bought, so the outcome is drawn. It is drawn again until it is a plain Win,
		// for at most 50 draws.
		for (int i = 0; i < 50 && challenge.getWinLoseStatus() != ChallengeSystemController.ChallengeWinLoseStatus.Win; i++)
		{
			challenge.computeChallengeResult(Session.Short, false);
		}
		Tap(ChallengeGameBtnType.StartVs);
		// Waits until the third place's player anchor gets a child; one more frame lets the
		// figures ask for their clips.
		Assert.True(PlayerLoop.RunUntil(() => game.challengeSceneSettings[2].pt_player.childCount > 0, 100));
		PlayerLoop.RunFrame();

		Animation player = game.challengeSceneSettings[2].pt_player.GetChild(0).GetComponent<ChallengeStaff>().ani;
		Animation opponent = game.challengeSceneSettings[2].pt_opponent.GetChild(0).GetComponent<ChallengeStaff>().ani;
		// clipsAsked lists the clips requested in order: idle, then the win or lose reaction, then
		// the final clip.
		Assert.Equal(new List<string> { "idle", "activeWin", "win" }, player.clipsAsked);
		Assert.Equal(new List<string> { "idle", "activeLose", "lose" }, opponent.clipsAsked);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StaffPageNextTakesTheFirstStaffShown()
	{
		SaveStaffs("waiter1");
		SaveShortChallenge("staff_speed");
		Boot();
		EnterChallengeGame();

		Tap(ChallengeGameBtnType.StaffPageNext);

		Assert.True(view.go_VSPage.activeSelf);
		Assert.Equal("waiter1", ((StaffData)challenge.getParticipant()).staffID);
		int theirs = ((StaffData)challenge.getOpponent()).staffLvData[0].speed;
		// The player's speed is 2 here, so an opponent with speed 2 would give floor(200 / 4) =
		// "50%".
		Assert.Equal(Mathf.Floor(200f / (2 + theirs)) + "%", view.tm_VSPagePlayerWinPercentage.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ResultPageLaysOutTheRewardsThatFitItsSlots()
	{
		// rewardSlots must be set before the scene is built, because BuildChallengeGame reads it.
		rewardSlots = 3;	// coins, premium coins and exp fill them; the item finds no slot
		SaveDrills(15);
		SaveShortChallenge("product_level");
		Boot();
		EnterChallengeGame();
		foreach (ChallengeRewardInfo slot in view.challengeRewardIconList) slot.gameObject.SetActive(false);

		Tap(ChallengeGameBtnType.BuyConsumableItem);
		Tap(ChallengeGameBtnType.StartVs);
		Assert.True(PlayerLoop.RunUntil(() => view.go_ResultPage.activeSelf, 1000));

		for (int i = 0; i < 3; i++)
		{
			Assert.True(view.challengeRewardIconList[i].gameObject.activeSelf);
			// The slots step 1.5 to the left from 0, giving 0, -1.5 and -3.
			Assert.Equal(-1.5f * i, view.challengeRewardIconList[i].transform.localPosition.x);
		}
		// The third slot holds the exp reward of 10 that SaveShortChallenge saves (coins 100,
		// premium 1, exp 10, item).
		Assert.Equal("+10", view.challengeRewardIconList[2].tm_NumOfReward.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void EveryOpponentShopNameCanBeDrawn()
	{
		Boot();
		HashSet<string> names = new HashSet<string>();
		// If each of 14 names is equally likely, the chance that 500 draws miss one is about 14 ×
		// (13/14)^500, which is near 1e-15.
		for (int i = 0; i < 500; i++)
		{
			names.Add(challenge.getOpponentShopName());
		}
		Assert.Equal(14, names.Count);
		Assert.Contains("Soft Rock", names);
	}

	//============================================================================
	//	Job 29: the challenge tutorial
	//============================================================================

	[Fact]
	public void PowerUpTutorialIsReadToTheEndBuysTheBoostAndIsRemembered()
	{
		SaveDrills(15);
		SaveShortChallenge("product_level");
		// Level 3 keeps the player before the challenge tutorials, which Boot's default of 12
		// skips.
		Boot(3);
		EnterChallengeGame();

		// The page is taken before the tutorial ends, because ending it destroys the page.
		ChallengeTutorialDialogInfo page = tutorial.GetComponentInChildren<ChallengeTutorialDialogInfo>();
		Assert.True(ChallengeTutorialViewController.IsInChallengeTutorial);
		Assert.Equal("TUTOR_1", page.tutorialMsg.text);
		GameObject next = tutorial.tutorial_root.transform.Find("next").gameObject;
		next.SendMessage("FingerBegin", new FingerTouch());
		Assert.Equal("TUTOR_2", page.tutorialMsg.text);
		next.SendMessage("FingerBegin", new FingerTouch());
		PlayerLoop.RunFrame();

		Assert.False(ChallengeTutorialViewController.IsInChallengeTutorial);
		// The == here is Unity's overloaded equality, which is true once the object is destroyed;
		// Assert.Null would only see the C# reference.
		Assert.True(page == null);
		Assert.Equal(1, PlayerPrefs.GetInt("ShortChallengeBuyPowerUp", 0));
		Assert.True(challenge.isUsingConsumableItem());
		// Premium coins are 500, plus 5 given by the tutorial, minus 100 for the boost, giving
		// 405.
		Assert.Equal(405, GameData.CurrentPlayerData.premiumCoins);	// 5 given, 100 for the boost

		// Reloading shows that the finish is kept in PlayerPrefs and the tutorial does not start
		// again.
		Application.LoadLevel("ChallengeGame");
		PlayerLoop.RunFrames(2);
		Assert.True(ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.ShortChallengeBuyPowerUp));
		Assert.False(ChallengeTutorialViewController.IsInChallengeTutorial);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Job 30: the challenge newspaper
	//============================================================================

	[Fact]
	public void NewspaperAfterAWonMatchTellsOfTheDishLevelReached()
	{
		SaveDrills(15);
		// Product starts at 0.6 progress, so the boosted win lifts it to level 1, while the other
		// categories keep their defaults.
		SaveShortChallenge("product_level", null, new[] { 0f, 0.6f, 0f });
		Boot();
		OpenStore();
		EnterFromStore();
		Tap(ChallengeGameBtnType.BuyConsumableItem);
		Tap(ChallengeGameBtnType.StartVs);
		Assert.True(PlayerLoop.RunUntil(() => view.go_ResultPage.activeSelf, 1000));
		scene.withChallengeNewspaper = true;
		GoHome();

		ChallengeNewsViewController news = scene.challengeNews;
		Assert.True(Shown(GameDialogPanelType.ChallengeNewsPaper));
		Assert.True(news.go_CategorySet.activeSelf);
		Assert.False(news.go_MichelinSet.activeSelf);
		Assert.Equal("NewProduct_1", news.tm_CategorySetTitle.text);
		// The entry for level 1 records that this newspaper was given.
		Assert.True(GameData.ChallengeNewsRewardDatas.productNews[1]);
		news.clickedBtn(ChallengeNewsBtnType.Close);
		Wait(0.2f);
		Assert.False(Shown(GameDialogPanelType.ChallengeNewsPaper));	// the rating stays 0: no Kitchelin paper
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void RandomVIPNewsShowsAVIPBackground()
	{
		// The textures are registered before Boot so the newspaper loads these exact instances,
		// and Assert.Same can tell which background it chose.
		Texture shopBg = new Texture2D(1, 1, TextureFormat.RGB24, false), vipBg = new Texture2D(1, 1, TextureFormat.RGB24, false);
		Resources.Register("UI/news_shop", shopBg);
		Resources.Register("UI/news_vip", vipBg);
		Boot();
		scene.withChallengeNewspaper = true;
		scene.Open();	// Awake has run: the VIPs the store read are held by the newspaper too
		VIPSystem.VIPDatas.Add(new VIPData { vipName = "VIP_A", thumbnailPath = "VIP/vip_a" });
		UnityEngine.Random.seed = 2;	// random news come 2 times in 3
		// One frame lets the newspaper draw its news with the seeded random numbers.
		PlayerLoop.RunFrame();

		Assert.Equal("VIP_A", scene.challengeNews.tm_NormalNewsSubTitle.text);
		Assert.Same(vipBg, scene.challengeNews.ren_NewsPhotoBg.material.mainTexture);
		Assert.True(scene.challengeNews.ren_VIPPhoto.enabled);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Job 31: the rating pages
	//============================================================================

	[Fact]
	public void RatingPageShowsAsManyStarsAsTheLowestCategoryLevel()
	{
		// The lowest of Env 3, Product 2 and Staff 4 is 2, so two of the five stars are lit.
		SaveShortChallenge("staff_HP", new[] { 3, 2, 4 }, new[] { 0f, 0.25f, 0f });
		Boot();
		OpenStore();

		scene.gameView.onGameViewBtnClicked(GameViewBtnType.CafeStarInfo);

		Assert.Equal(2, MichelinController.sharedInstance.getLevel());
		List<GameObject> stars = scene.shopInfo.shopInfoStarBarController.go_Star;
		Assert.Equal(new[] { true, true, false, false, false }, stars.ConvertAll(star => star.activeSelf).ToArray());
		Assert.StartsWith("2", scene.shopInfo.product_TypeLvBarController.tm_NextLv.text);	// 0.75 to go at 0.5 a win
		Assert.True(Shown(GameDialogPanelType.ShopStarInfo));
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void VipBookShowsAMetGuestsBonusesAndTheKitchelinLevelThatUnlocksAnother()
	{
		SaveShortChallenge("staff_HP", new[] { 1, 1, 1 });
		Boot();
		OpenStore();
		// vip_1 is marked as met once; vip_2 has no entry, so it counts as never met.
		VIPSystem.VIPSave.numAppearances = new SerializableDictionary<string, int>();
		VIPSystem.VIPSave.numAppearances["prefabs/customers/vip_1"] = 1;
		VIPDialogController book = scene.vipBook;
		VIPDialogSelectionBtn slot = book.vipSelectionBtn[0].GetComponent<VIPDialogSelectionBtn>();
		scene.gameView.onGameViewBtnClicked(GameViewBtnType.CafeStarInfo);

		// a guest a page: the first, met and unlocked at Kitchelin 1
		Tap<ShopInfoBtn>("FingerBegin", b => { b.shopInfoViewController = scene.shopInfo; b.shopInfoBtnType = ShopInfoBtnType.VIPPage; });
		Assert.False(Shown(GameDialogPanelType.ShopStarInfo));
		Assert.True(Shown(GameDialogPanelType.VIPSelectionDialog));
		// A met and unlocked guest is drawn in white with no lock; the next page shows the other
		// case in gray with a lock.
		Assert.Equal(Color.white, slot.btnIcon.material.color);
		Assert.False(slot.go_Lock.activeSelf);
		Tap(slot);
		Assert.False(Shown(GameDialogPanelType.VIPSelectionDialog));
		Assert.True(Shown(GameDialogPanelType.VIPInfoDialog));
		VIPInfoController info = book.vipInfoController;
		Assert.Equal("VIP_1", info.vipName.text);
		// The bars are read in the order tips, exp, customer frequency, eating speed and refill
		// food.
		Assert.Equal(new[] { "+30", "10", "+100%", "+50%", "+100%" }, Array.ConvertAll(new[] { info.tipsBar, info.expBar, info.customerFreqBar, info.eatingSpeedBar, info.refillFoodBar },
			bar => bar.GetComponent<VIPInfoDisplay>().theDisplayValueText.text));
		// The fifth bar is placed at the fifth layout position.
		Assert.Equal(info.genInfoPos[4].transform.position, info.refillFoodBar.transform.position);

		// back, and the next page: a guest never met, locked until Kitchelin 2
		Tap<VIPDIalogBtn>("FingerBegin", b => { b.vipDialogController = book; b.vipDialogBtn = VIPDialogBtnType.InfoPageClose; });
		Tap<VIPDIalogBtn>("FingerBegin", b => { b.vipDialogController = book; b.vipDialogBtn = VIPDialogBtnType.NextPage; });
		Assert.False(Shown(GameDialogPanelType.VIPInfoDialog));
		Assert.Equal("prefabs/customers/vip_2", slot.vipName);
		Assert.Equal(Color.gray, slot.btnIcon.material.color);
		Assert.True(slot.go_Lock.activeSelf);
		// Two of three stars lit stands for the Kitchelin level 2 that unlocks this guest, the
		// level the message below ends with.
		Assert.Equal(new[] { true, true, false }, slot.star.ConvertAll(star => star.activeSelf).ToArray());
		Assert.False(book.nextPageBtn.activeSelf);
		Assert.True(book.prevPageBtn.activeSelf);
		// A locked guest opens no info page; the selection stays and a message names the level
		// required.
		Tap(slot);
		Assert.True(Shown(GameDialogPanelType.VIPSelectionDialog));
		Assert.EndsWith("2", Panel(GameDialogPanelType.MsgDialog).contentContainer.GetComponent<GameDialogInfo>().description1.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Rules the jobs rest on
	//============================================================================

	[Fact]
	public void CategoryLevelRisesOneAtATimeStopsAtTheTopAndProgressDecaysWithTime()
	{
		// Staff starts at level 4 with 0.5 progress, one below the top level of 5.
		SaveShortChallenge("staff_HP", new[] { 0, 0, 4 }, new[] { 0f, 0f, 0.5f });
		Boot();
		List<int> raised = new List<int>();
		// The event is static, so the handler is removed in finally even when an assert fails.
		ChallengeSystemController.OnChallengeCategoryLevelChanged += raised.Add;
		try
		{
			// 0.5 + 2.7 = 3.2, and one level up uses 1, leaving 2.2 at level 5.
			challenge.advanceProgress(ChallengeCategory.Staff, 2.7f);
			Assert.Equal(5, challenge.getLevel(ChallengeCategory.Staff));
			Assert.Equal(2.2f, challenge.getProgress(ChallengeCategory.Staff), 3);	// one level a call
			// At the top level, progress is capped to 1 instead of reaching 2.3.
			challenge.advanceProgress(ChallengeCategory.Staff, 0.1f);
			Assert.Equal(5, challenge.getLevel(ChallengeCategory.Staff));
			Assert.Equal(1f, challenge.getProgress(ChallengeCategory.Staff));	// the top level holds at 1
			// Only the single rise, to 5, raised the event.
			Assert.Equal(new List<int> { 5 }, raised);

			// Sixty minutes take 60 times the per-minute decay from 1.
			challenge.updateProgress(ChallengeCategory.Staff, TimeSpan.FromMinutes(60));
			Assert.Equal(1f - 60 * challenge.challengeTargetProgressDecayPerMin, challenge.getProgress(ChallengeCategory.Staff), 4);
			// Reducing by more than is held stops at 0.
			challenge.reduceProgress(ChallengeCategory.Staff, 5f);
			Assert.Equal(0f, challenge.getProgress(ChallengeCategory.Staff));
			Assert.Equal(5, challenge.getLevel(ChallengeCategory.Staff));	// levels never drop
		}
		finally
		{
			ChallengeSystemController.OnChallengeCategoryLevelChanged -= raised.Add;
		}
	}

	[Fact]
	public void ShopMatchWeighsTheShopsPlacedItemsByTheirMarketValue()
	{
		// 200 + 100 + 50 + 150
		SaveStoreData(Shop(Parking("0", "2_0", 2, 3), Parking("0", "1_0", 3, 3), Parking("1", "1_0", 4, 3), Parking("7", "1_0", 5, 3)));
		SaveShortChallenge("env_value");
		Boot();
		OpenStore();
		EnterFromStore();

		Assert.True(view.go_VSPage.activeSelf);
		// The player's placed items are worth 200 + 100 + 50 + 150 = 500.
		Assert.Equal(500f, challenge.getMyStoreValue());
		Assert.Equal(150f, challenge.getOpponentStoreValue());	// a table and a chair at level 0
		// floor(100 × 500 / (500 + 150)) = floor(76.9) = 76.
		Assert.Equal("76%", view.tm_VSPagePlayerWinPercentage.text);
		Tap(ChallengeGameBtnType.BuyConsumableItem);
		Tap(ChallengeGameBtnType.StartVs);
		Assert.True(PlayerLoop.RunUntil(() => view.go_ResultPage.activeSelf, 1000));
		Assert.True(view.go_Win.activeSelf);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void UnreadableChallengeSaveIsReplacedByTheDefaults()
	{
		// The unreadable file is written before Boot, which reads the challenge save.
		System.IO.File.WriteAllText(CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", "not a save");
		Boot();

		Assert.Equal(0, challenge.getLevel(ChallengeCategory.Env));
		// Reading the file again now succeeds, so Boot wrote a readable save in its place.
		Assert.NotNull(ServerSyncController.GetInstanceFromVersionedSave<ChallengeStatus>("ChallengeData_versioned.xml"));
		Assert.NotNull(challenge.getChallengeTarget(Session.Short));
	}

	//============================================================================
	//	Helpers: the first scene, the saves, the way home
	//============================================================================

	/// <summary>
	/// The first scene's persistent objects (ChallengeSystemController with its Inspector values
	/// among them) and the data; the player has coins and is past the challenge tutorials unless a
	/// lower level is given.
	/// </summary>
	void Boot(int playerLevel = 12)
	{
		// Creating the store scene object creates the persistent first-scene objects, including
		// the challenge controller that is taken next.
		scene = new StoreScene();
		challenge = ChallengeSystemController.sharedInstance;
		PlayerData player = GameData.CurrentPlayerData;
		player.basicCoins = 5000;
		player.premiumCoins = 500;
		player.playerLevel = playerLevel;
		player.lastLogoutTime = DateTime.Now;
		// The data is saved, then the currency controller is given the same amounts, so both
		// agree.
		GameData.SavePlayerData();
		CurrencyController.InitAmount(player.basicCoins, player.premiumCoins);	// as GameController.Start does
	}

	void OpenStore()
	{
		scene.Open();
		// Wrapped after Open, so "ChallengeGame" is built here and every other name goes to the
		// builder in place after Open.
		Application.sceneBuilder = ChallengeGameBuilder(Application.sceneBuilder);
		PlayerLoop.RunFrame();
	}

	Action<string> ChallengeGameBuilder(Action<string> other)
	{
		// Chains builders: this one answers only to "ChallengeGame" and passes every other name to
		// the one it wraps, if any.
		return name =>
		{
			if (name == "ChallengeGame") BuildChallengeGame();
			else if (other != null) other(name);
		};
	}

	/// <summary>From the store, into a match: the short challenge page's Enter.</summary>
	void EnterFromStore()
	{
		scene.gameView.onGameViewBtnClicked(GameViewBtnType.ShortTermChallenge);
		scene.shortChallengePage.clickedBtn(ShortTermChallengeBtnType.EnterChallenge);
		// Two frames let the load finish and the new scene's objects wake.
		PlayerLoop.RunFrames(2);
	}

	/// <summary>From the result page: back to the short page, closed, and home to the store.</summary>
	void GoHome()
	{
		Tap(ChallengeGameBtnType.ResultFinish);
		shortPage.clickedBtn(ShortTermChallengeBtnType.CloseShortTermPage);
		// The close starts the trip to the store; three frames cover the load and the store's
		// first updates.
		PlayerLoop.RunFrames(3);
	}

	/// <summary>The short-challenge save as the controller keeps it, on the given challenge type
	/// (levels and progress given in the order Env, Product, Staff).</summary>
	static void SaveShortChallenge(string type, int[] levels = null, float[] progress = null, DateTime lastEnd = default(DateTime))
	{
		// Starts from the default targets so fields not set here keep their default values.
		ChallengeStatus status = GameSerializer.DeserializeObject2<ChallengeStatus>(((TextAsset)Resources.Load("XML/DefaultChallengeTargets")).text);
		status.currentChallengeTypeID = type;
		status.currentRewards = StoreScene.ChallengeRewards(100, 1, 10, StoreScene.ChallengeReward);
		// With no date given, default(DateTime) (DateTime.MinValue) is saved.
		status.LastChallengeEndTime = lastEnd;
		foreach (ChallengeCategory category in Enum.GetValues(typeof(ChallengeCategory)))
		{
			// Arrays are indexed by (int)category, so they must follow the enum's order Env,
			// Product, Staff and hold three entries.
			if (levels != null) status.challengeLevels[category] = levels[(int)category];
			if (progress != null) status.challengeProgress[category] = progress[(int)category];
		}
		// Written where the controller reads it during Boot, so this must run before Boot.
		GameSerializer.SerializeObject(status, CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", true);
	}

	/// <summary>The dishes cooked so far, and the product tables as the last store scene left them.</summary>
	static void SaveDrills(int dishes)
	{
		SerializableDictionary<string, int> drills = new SerializableDictionary<string, int>();
		drills[StoreScene.ChallengeDish] = dishes;
		GameSerializer.SerializeObject(drills, CrossPlatformManager.DocumentRoot() + "ProductDrill_versioned.xml", true);
		// The ProductSystem object is made after the file exists, so it can find the drills;
		// Dispose resets ProductSystem afterwards.
		new GameObject("ProductSystem").AddComponent<ProductSystem>();
	}

	/// <summary>Hired staff, and the staff tables as the last store scene left them.</summary>
	static void SaveStaffs(params string[] staffIDs)
	{
		SerializableDictionary<string, StaffSaveData> saves = new SerializableDictionary<string, StaffSaveData>();
		foreach (string id in staffIDs)
		{
			// Both finish times are set to the present.
			saves[id] = new StaffSaveData { staffID = id, restFinishTime = DateTime.Now, workFinishTime = DateTime.Now };
		}
		GameSerializer.SerializeObject(saves, CrossPlatformManager.DocumentRoot() + "StaffSaveDatas_versioned.xml", true);
		// Reloads the staff tables from the file just written.
		StaffManager.InitXML();
	}

	//============================================================================
	//	Helpers: the "ChallengeGame" scene
	//============================================================================

	/// <summary>The store's way there (GameController.GotoChallengeScene) ends in this load.</summary>
	void EnterChallengeGame()
	{
		// Skips the store: the test starts straight in the match scene.
		LoadScene.LoadLevel("ChallengeGame");
		PlayerLoop.RunFrames(2);
	}

	/// <summary>
	/// The scene's objects: the match view with its pages (hidden), reward slots, three staff cards
	/// and a button of each kind; the match controller with a place per challenge type; the short
	/// challenge page; the challenge tutorial.
	/// </summary>
	void BuildChallengeGame()
	{
		GameObject root = new GameObject("ChallengeGame");
		// The root stays inactive while the parts are wired, so, as in Unity, they only wake at
		// root.SetActive(true), once every reference is set.
		root.SetActive(false);

		shortPage = Part<ShortTermChallengeViewController>(root, "ShortTermChallenge");
		StoreScene.Wire(shortPage, 0);

		view = Part<ChallengeSystemViewController>(root, "ChallengeSystemView");
		view.shortTermChallengeViewController = shortPage;
		view.challengeStaffSelectionBtn = new List<ChallengeStaffSelectionBtn>();
		StoreScene.Wire(view, 1);
		// The number of slots comes from rewardSlots, which tests set before the scene is built.
		view.challengeRewardIconList = StoreScene.RewardSlots(view.go_ResultPage, rewardSlots);
		for (int i = 0; i < 3; i++)
		{
			ChallengeStaffSelectionBtn btn = Part<ChallengeStaffSelectionBtn>(view.go_StaffSelectionPage, "staff" + i);
			btn.challengeSystemViewController = view;
			StoreScene.Wire(btn, 1);
			view.challengeStaffSelectionBtn.Add(btn);
		}
		gameBtns = new Dictionary<ChallengeGameBtnType, ChallengeGameBtn>();
		// One button for each enum value, kept by type for Tap.
		foreach (ChallengeGameBtnType type in Enum.GetValues(typeof(ChallengeGameBtnType)))
		{
			ChallengeGameBtn btn = Part<ChallengeGameBtn>(root, type.ToString());
			btn.challengeSystemViewController = view;
			btn.challengeGameBtnType = type;
			gameBtns[type] = btn;
		}

		game = Part<ChallengeGameController>(root, "ChallengeGameController");
		game.challengeSystemViewController = view;
		// Falls back to a generated prefab when no resource is registered under that path.
		GameObject boost = Resources.Load("test/effect_boost") as GameObject ?? StoreScene.Prefab("test/effect_boost");
		List<ChallengeGameController.ChallengeSceneSetting> settings = new List<ChallengeGameController.ChallengeSceneSetting>();
		// One place per challenge type, each with its own player and opponent anchors.
		foreach (string type in StoreScene.ChallengeTypes)
		{
			settings.Add(new ChallengeGameController.ChallengeSceneSetting
			{
				challengeTypeID = type, effect_boost = boost,
				pt_player = StoreScene.Child(root, type + "_player").transform, pt_opponent = StoreScene.Child(root, type + "_opponent").transform
			});
		}
		game.challengeSceneSettings = settings.ToArray();
		StoreScene.Wire(game, 0);

		tutorial = Part<ChallengeTutorialViewController>(root, "ChallengeTutorial");
		tutorial.shortTermChallengeViewController = shortPage;
		tutorial.challengeSystemViewController = view;
		tutorial.challengeTutorialSet = StoreScene.ChallengeTutorialSets(tutorial.transform);
		StoreScene.Wire(tutorial, 0);
		// Named "next" under tutorial_root, which is how the tutorial test finds it.
		ChallengeTutorialBtn next = Part<ChallengeTutorialBtn>(tutorial.tutorial_root, "next");
		next.challengeTutorialViewController = tutorial;
		next.challengeTutorBtnType = ChallengeTutorBtnType.NextPage;

		// the pages start hidden
		foreach (GameObject page in new[] { view.go_GamePlayUI, view.go_NotEnoughPremiumCoinsPage, view.go_NotEnoughCoinsPage,
			view.go_purchaseLoadingPage, view.go_PurchaseIAPPage, view.go_ResultPage, view.go_StaffSelectionPage, view.go_VSPage,
			view.go_MsgDialog, view.go_ConvertCoinsPage, shortPage.root_UI, tutorial.tutorial_root })
		{
			page.SetActive(false);
		}
		root.SetActive(true);
	}

	/// <summary>
	/// Creates a named child of parent and adds the component to it.
	/// </summary>
	static T Part<T>(GameObject parent, string name) where T : Component
	{
		return StoreScene.Child(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// Match buttons act on FingerEnd; a type with no button throws KeyNotFoundException.
	/// </summary>
	void Tap(ChallengeGameBtnType type)
	{
		gameBtns[type].SendMessage("FingerEnd", new FingerTouch());
	}
}
