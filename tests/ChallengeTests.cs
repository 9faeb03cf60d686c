using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

using Session = ChallengeSystemController.ChallengeSessionType;
using Status = ChallengeSystemController.ChallengeStartStatus;

/// <summary>
/// The challenges (jobs 27-31): the persistent ChallengeSystemController with the values the first
/// scene gives it, the "ChallengeGame" scene's objects built as the scene would hold them, the pages
/// the store shows (short and long challenge, newspaper, rating pages), the data from Resources/XML.
/// </summary>
public class ChallengeTests : GameTest
{
	static readonly string[] Types = { "staff_speed", "staff_HP", "product_level", "env_value" };
	const string Reward = "3_10_0", LongReward = "3_11_0", Dish = "9_2_0";

	ChallengeSystemController challenge;
	MichelinController michelin;

	// the "ChallengeGame" scene
	int rewardSlots = 4;
	ChallengeSystemViewController view;
	ChallengeGameController game;
	ShortTermChallengeViewController shortPage;
	ChallengeTutorialViewController tutorial;
	Dictionary<ChallengeGameBtnType, ChallengeGameBtn> gameBtns;
	Dictionary<ShortTermChallengeBtnType, ShortTermChallengeBtn> shortBtns;

	public ChallengeTests()
	{
		GameData.Init(ShopOwnerType.Player);
		SetCoins(5000, 500);
		GameData.CurrentPlayerData.playerLevel = 12;	// past the challenge tutorials
		GameData.CurrentPlayerData.lastLogoutTime = DateTime.Now;
		LoadScene.PreviousScene = string.Empty;
		ChallengeSystemViewController.currentChallengeSessionType = Session.Short;
		Application.sceneBuilder = name =>
		{
			if (name == "ChallengeGame") BuildChallengeGame();
			else if (name.ToLower() == "store") BuildStorePages();
		};
	}

	public override void Dispose()
	{
		StaffManager.Reset();
		ProductSystem.Reset();
		InventorySystem.Reset();
		GameController.ManagePanelMaps.Clear();
		base.Dispose();
	}

	//============================================================================
	//	Job 27: the challenge pages
	//============================================================================

	[Fact]
	public void LongChallengeIsRefusedBeforeItsWindowOpens()
	{
		PlayerPrefs.SetInt("longChallengeInited", 1);	// a returning player: the next long challenge rests first
		Boot();
		PlayerLoop.RunFrames(2);	// Start: the first long challenge is drawn
		LongTermChallengeViewController page = LongPage();

		page.enableChallengePage(true);
		page.clickedBtn(LongTermChallengeBtnType.EnterChallenge);

		Assert.Equal(Status.StartTimeNotReached, challenge.canStartChallenge(Session.Long));
		Assert.False(challenge.isLongChallengeShowable());
		Assert.False(page.root_UI.activeSelf);
		Assert.Equal(5000, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal("initialization", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void LongChallengePageInItsWindowShowsTheFeeAndLaysOutThreeRewards()
	{
		Boot();
		PlayerLoop.RunFrames(2);	// Start: the first long challenge ever opens at once
		LongTermChallengeViewController page = LongPage();
		foreach (ChallengeRewardInfo slot in page.challengeRewardIconList) slot.gameObject.SetActive(false);

		page.enableChallengePage(true);

		Assert.Equal(Status.Ready, challenge.canStartChallenge(Session.Long));
		Assert.True(page.root_UI.activeSelf);
		Assert.Equal("200", page.tm_ChallengeFee.text);
		float[] x = { 1.2f, 0f, -1.2f };	// coins, premium coins, exp; the item finds no slot
		for (int i = 0; i < 3; i++)
		{
			Assert.True(page.challengeRewardIconList[i].gameObject.activeSelf);
			Assert.Equal(x[i], page.challengeRewardIconList[i].transform.localPosition.x, 3);
		}
		Assert.Equal("+300", page.challengeRewardIconList[0].tm_NumOfReward.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Job 28: a match in "ChallengeGame"
	//============================================================================

	[Fact]
	public void StaffMatchIsPlayedToAWinWithTheBoostAndTheNextOneIsPaidFor()
	{
		SaveStaffs("waiter1");
		SaveShortChallenge("staff_HP");
		Boot();
		EnterChallengeGame();

		Assert.True(view.go_StaffSelectionPage.activeSelf);
		view.challengeStaffSelectionBtn[0].SendMessage("FingerBegin", new FingerTouch());
		Assert.True(view.go_VSPage.activeSelf);
		Assert.Equal("waiter1", ((StaffData)challenge.getParticipant()).staffID);
		int theirs = ((StaffData)challenge.getOpponent()).staffLvData[0].health;
		Assert.Equal(Mathf.Floor(300f / (3 + theirs)) + "%", view.tm_VSPagePlayerWinPercentage.text);

		Tap(ChallengeGameBtnType.BuyConsumableItem);
		Assert.Equal(400, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(ChallengeSystemController.ChallengeWinLoseStatus.BigWin, challenge.getWinLoseStatus());

		Tap(ChallengeGameBtnType.StartVs);
		Assert.True(PlayerLoop.RunUntil(() => view.go_ResultPage.activeSelf, 1000), "the match ends on the result page");
		Assert.True(view.go_Win.activeSelf);
		Assert.Equal(5100, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(401, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(0.5f, challenge.getProgress(ChallengeCategory.Staff));
		Assert.Equal("+100", view.challengeRewardIconList[0].tm_NumOfReward.text);

		Tap(ChallengeGameBtnType.ResultFinish);
		Assert.True(shortPage.root_UI.activeSelf);
		Assert.Equal(Status.NoEnergy, challenge.canStartChallenge(Session.Short));
		UnityEngine.Random.seed = 1;
		shortBtns[ShortTermChallengeBtnType.PayForNextChallenge].SendMessage("FingerEnd", new FingerTouch());
		Assert.Equal(391, GameData.CurrentPlayerData.premiumCoins);	// the energy refill
		Assert.Equal(5000, GameData.CurrentPlayerData.basicCoins);	// the fee
		PlayerLoop.RunFrame();
		Assert.Equal("ChallengeGame", Application.loadedLevelName);
		Assert.Equal(new List<string> { Reward }, challenge.redeemPendingGifts());
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ProductMatchWonNormallyPlaysTheNormalWinOnThePlayer()
	{
		SaveDrills(15);
		SaveShortChallenge("product_level");
		Boot();
		EnterChallengeGame();

		Assert.True(view.go_VSPage.activeSelf);
		Assert.Equal("60%", view.tm_VSPagePlayerWinPercentage.text);	// 15 dishes against the benchmark of 10
		for (int i = 0; i < 50 && challenge.getWinLoseStatus() != ChallengeSystemController.ChallengeWinLoseStatus.Win; i++)
		{
			challenge.computeChallengeResult(Session.Short, false);
		}
		Tap(ChallengeGameBtnType.StartVs);
		Assert.True(PlayerLoop.RunUntil(() => game.challengeSceneSettings[2].pt_player.childCount > 0, 100));
		PlayerLoop.RunFrame();

		Animation player = game.challengeSceneSettings[2].pt_player.GetChild(0).GetComponent<ChallengeStaff>().ani;
		Animation opponent = game.challengeSceneSettings[2].pt_opponent.GetChild(0).GetComponent<ChallengeStaff>().ani;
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
		Assert.Equal(Mathf.Floor(200f / (2 + theirs)) + "%", view.tm_VSPagePlayerWinPercentage.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void ResultPageLaysOutTheRewardsThatFitItsSlots()
	{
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
			Assert.Equal(-1.5f * i, view.challengeRewardIconList[i].transform.localPosition.x);
		}
		Assert.Equal("+10", view.challengeRewardIconList[2].tm_NumOfReward.text);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void EveryOpponentShopNameCanBeDrawn()
	{
		Boot();
		HashSet<string> names = new HashSet<string>();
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
		GameData.CurrentPlayerData.playerLevel = 3;
		SaveDrills(15);
		SaveShortChallenge("product_level");
		Boot();
		EnterChallengeGame();

		ChallengeTutorialDialogInfo page = tutorial.GetComponentInChildren<ChallengeTutorialDialogInfo>();
		Assert.True(ChallengeTutorialViewController.IsInChallengeTutorial);
		Assert.Equal("TUTOR_1", page.tutorialMsg.text);
		GameObject next = tutorial.tutorial_root.transform.Find("next").gameObject;
		next.SendMessage("FingerBegin", new FingerTouch());
		Assert.Equal("TUTOR_2", page.tutorialMsg.text);
		next.SendMessage("FingerBegin", new FingerTouch());
		PlayerLoop.RunFrame();

		Assert.False(ChallengeTutorialViewController.IsInChallengeTutorial);
		Assert.True(page == null);
		Assert.Equal(1, PlayerPrefs.GetInt("ShortChallengeBuyPowerUp", 0));
		Assert.True(challenge.isUsingConsumableItem());
		Assert.Equal(405, GameData.CurrentPlayerData.premiumCoins);	// 5 given, 100 for the boost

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
	public void NewspaperAfterAWonMatchTellsOfTheStaffLevelReached()
	{
		SaveStaffs("waiter1");
		SaveShortChallenge("staff_HP", null, new[] { 0f, 0f, 0.6f });
		Boot();
		EnterChallengeGame();
		view.challengeStaffSelectionBtn[0].SendMessage("FingerBegin", new FingerTouch());
		Tap(ChallengeGameBtnType.BuyConsumableItem);
		Tap(ChallengeGameBtnType.StartVs);
		Assert.True(PlayerLoop.RunUntil(() => view.go_ResultPage.activeSelf, 1000));
		Tap(ChallengeGameBtnType.ResultFinish);
		shortBtns[ShortTermChallengeBtnType.CloseShortTermPage].SendMessage("FingerEnd", new FingerTouch());
		PlayerLoop.RunFrames(2);

		Assert.Equal("ChallengeGame", LoadScene.PreviousScene);
		Assert.Equal(1, challenge.getLevel(ChallengeCategory.Staff));
		Assert.True(news.go_CategorySet.activeSelf);
		Assert.False(news.go_MichelinSet.activeSelf);
		Assert.Equal("NewStaff_1", news.tm_CategorySetTitle.text);
		Assert.True(GameData.ChallengeNewsRewardDatas.staffNews[1]);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void RandomVIPNewsShowsAVIPBackground()
	{
		Texture shopBg = new Texture2D(1, 1, TextureFormat.RGB24, false), vipBg = new Texture2D(1, 1, TextureFormat.RGB24, false);
		Resources.Register("UI/news_shop", shopBg);
		Resources.Register("UI/news_vip", vipBg);
		VIPSystem.VIPDatas = new List<VIPData> { new VIPData { vipName = "VIP_A", thumbnailPath = "VIP/vip_a" } };
		Boot();
		PlayerLoop.RunFrame();
		UnityEngine.Random.seed = 2;	// random news come 2 times in 3
		Application.LoadLevel("Store");
		PlayerLoop.RunFrames(2);

		Assert.Equal("VIP_A", news.tm_NormalNewsSubTitle.text);
		Assert.Same(vipBg, news.ren_NewsPhotoBg.material.mainTexture);
		Assert.True(news.ren_VIPPhoto.enabled);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Job 31: the rating pages
	//============================================================================

	[Fact]
	public void RatingPageShowsAsManyStarsAsTheLowestCategoryLevel()
	{
		SaveShortChallenge("staff_HP", new[] { 3, 2, 4 }, new[] { 0f, 0.25f, 0f });
		Boot();
		Application.LoadLevel("Store");
		PlayerLoop.RunFrame();

		shopInfo.openShopInfoPage();

		Assert.Equal(2, michelin.getLevel());
		List<GameObject> stars = shopInfo.shopInfoStarBarController.go_Star;
		Assert.Equal(new[] { true, true, false, false, false }, stars.ConvertAll(star => star.activeSelf).ToArray());
		Assert.StartsWith("2", shopInfo.product_TypeLvBarController.tm_NextLv.text);	// 0.75 to go at 0.5 a win
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Rules the jobs rest on
	//============================================================================

	[Fact]
	public void CategoryLevelRisesOneAtATimeStopsAtTheTopAndProgressDecaysWithTime()
	{
		SaveShortChallenge("staff_HP", new[] { 0, 0, 4 }, new[] { 0f, 0f, 0.5f });
		Boot();
		List<int> raised = new List<int>();
		ChallengeSystemController.OnChallengeCategoryLevelChanged += raised.Add;
		try
		{
			challenge.advanceProgress(ChallengeCategory.Staff, 2.7f);
			Assert.Equal(5, challenge.getLevel(ChallengeCategory.Staff));
			Assert.Equal(2.2f, challenge.getProgress(ChallengeCategory.Staff), 3);	// one level a call
			challenge.advanceProgress(ChallengeCategory.Staff, 0.1f);
			Assert.Equal(5, challenge.getLevel(ChallengeCategory.Staff));
			Assert.Equal(1f, challenge.getProgress(ChallengeCategory.Staff));	// the top level holds at 1
			Assert.Equal(new List<int> { 5 }, raised);

			challenge.updateProgress(ChallengeCategory.Staff, TimeSpan.FromMinutes(60));
			Assert.Equal(1f - 60 * challenge.challengeTargetProgressDecayPerMin, challenge.getProgress(ChallengeCategory.Staff), 4);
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
	public void UnreadableChallengeSaveIsReplacedByTheDefaults()
	{
		System.IO.File.WriteAllText(CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", "not a save");
		Boot();

		Assert.True(GameData.IsCriticalDataCorrupted);
		Assert.Equal(0, challenge.getLevel(ChallengeCategory.Env));
		Assert.NotNull(ServerSyncController.GetInstanceFromVersionedSave<ChallengeStatus>("ChallengeData_versioned.xml"));
		Assert.NotNull(challenge.getChallengeTarget(Session.Short));
	}

	//============================================================================
	//	Helpers: the first scene's controller, the saves
	//============================================================================

	static void SetCoins(int coins, int premium)
	{
		GameData.CurrentPlayerData.basicCoins = coins;
		GameData.CurrentPlayerData.premiumCoins = premium;
		CurrencyController.InitAmount(coins, premium);	// as GameController.Start does
	}

	/// <summary>The persistent ChallengeSystemController (and MichelinController beside it) as the first scene holds them.</summary>
	void Boot()
	{
		GameObject go = new GameObject("ChallengeSystemController");
		go.SetActive(false);
		challenge = go.AddComponent<ChallengeSystemController>();
		int levels = ChallengeSystemController.MaxChallengeTargetLevel + 1;
		challenge.challengeFee = new int[levels];
		challenge.longChallengeFee = new int[levels];
		challenge.refillEnergyFee = 10;
		foreach (string type in Types)
		{
			challenge.challengeTargets.Add(new ChallengeTarget { challengeTypeID = type });
			challenge.challengeAnimations.Add(new ChallengeAnimationGroup
			{
				challengeTypeID = type, ani_game_char_idle = "idle", ani_game_char_activeWin = "activeWin", ani_game_char_activeWinBig = "activeWinBig",
				ani_game_char_activeLose = "activeLose", ani_game_char_activeLoseBig = "activeLoseBig", ani_game_char_win = "win",
				ani_game_char_winBig = "winBig", ani_game_char_lose = "lose", ani_game_char_loseBig = "loseBig"
			});
		}
		for (int level = 0; level < levels; level++)
		{
			challenge.challengeFee[level] = 100 * (level + 1);
			challenge.longChallengeFee[level] = 200 * (level + 1);
			challenge.progressIncreasePerWin.Add(0.5f);
			challenge.progressDecreasePerLose.Add(0.1f);
			challenge.possibleRewardsInLevel.Add(Rewards(100, 1, 10, Reward));
			challenge.possibleRewardsInLevel_longChallenge.Add(Rewards(300, 2, 30, LongReward));
			ChallengeProductGroup products = new ChallengeProductGroup { benchmarkProductCompletionAmount = new int[levels], possibleItems = new List<SimpleItemData> { Item(Dish) } };
			for (int i = 0; i < levels; i++) products.benchmarkProductCompletionAmount[i] = 10;
			challenge.possibleProductToCompete.Add(products);
			challenge.possibleProductToCompete_long.Add(products);
			challenge.possibleStoreItemOpponents.Add(new ChallengeStoreItemGroup { possibleItems = new List<SimpleItemData> { Item("0_1_0"), Item("1_1_0") } });
		}
		challenge.challengeStaffs.Add(StaffPrefab("waiter0"));
		challenge.challengeStaffs.Add(StaffPrefab("waiter1"));

		michelin = go.AddComponent<MichelinController>();
		michelin.trophyFullIDs = new List<string> { "", "3_20_0", "", "", "", "" };
		michelin.challengeTrophyData = new List<ChallengeTrophyData>();
		string[] trophies = { "3_21_0", "3_22_0", "3_23_0" };
		foreach (ChallengeCategory category in Enum.GetValues(typeof(ChallengeCategory)))
		{
			michelin.challengeTrophyData.Add(new ChallengeTrophyData
			{
				challengeCategory = category,
				trophyFullIDs = new List<string> { "", trophies[(int)category], "", "", "", "" }
			});
		}
		go.SetActive(true);
	}

	static ChallengeRewardGroup Rewards(int coins, int premium, int exp, string item)
	{
		return new ChallengeRewardGroup
		{
			coinReward = coins, premiumCoinReward = premium, expReward = exp,
			itemRewards = new List<RewardData> { new RewardData { rewardType = "item", amount = 1, additionalInfo = item } }
		};
	}

	static SimpleItemData Item(string fullID)
	{
		int i = fullID.IndexOf('_');
		return new SimpleItemData { categoryIndex = fullID.Substring(0, i), itemIndex = fullID.Substring(i + 1) };
	}

	/// <summary>The prefab of a character in a match.</summary>
	static ChallengeStaff StaffPrefab(string id)
	{
		GameObject prefab = new GameObject("challengeStaff_" + id);
		Resources.Register("test/challengeStaff_" + id, prefab);
		ChallengeStaff staff = prefab.AddComponent<ChallengeStaff>();
		staff.ID = id;
		staff.render = prefab.AddComponent<Renderer>();
		staff.ani = prefab.AddComponent<Animation>();
		staff.ani_additional = staff.ani;
		staff.pt_grab = Child(prefab, "pt_grab").transform;
		staff.pt_grab_env = Child(prefab, "pt_grab_env").transform;
		return staff;
	}

	/// <summary>The short-challenge save as the controller keeps it, on the given challenge type.</summary>
	/// <summary>The short-challenge save as the controller keeps it, on the given challenge type
	/// (levels and progress given in the order Env, Product, Staff).</summary>
	static void SaveShortChallenge(string type, int[] levels = null, float[] progress = null)
	{
		ChallengeStatus status = GameSerializer.DeserializeObject2<ChallengeStatus>(((TextAsset)Resources.Load("XML/DefaultChallengeTargets")).text);
		status.currentChallengeTypeID = type;
		status.currentRewards = Rewards(100, 1, 10, Reward);
		foreach (ChallengeCategory category in Enum.GetValues(typeof(ChallengeCategory)))
		{
			if (levels != null) status.challengeLevels[category] = levels[(int)category];
			if (progress != null) status.challengeProgress[category] = progress[(int)category];
		}
		GameSerializer.SerializeObject(status, CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", true);
	}

	/// <summary>The dishes cooked so far, and the product tables as the last store scene left them.</summary>
	static void SaveDrills(int dishes)
	{
		SerializableDictionary<string, int> drills = new SerializableDictionary<string, int>();
		drills[Dish] = dishes;
		GameSerializer.SerializeObject(drills, CrossPlatformManager.DocumentRoot() + "ProductDrill_versioned.xml", true);
		new GameObject("ProductSystem").AddComponent<ProductSystem>();
	}

	/// <summary>Hired staff, and the staff tables as the last store scene left them.</summary>
	static void SaveStaffs(params string[] staffIDs)
	{
		SerializableDictionary<string, StaffSaveData> saves = new SerializableDictionary<string, StaffSaveData>();
		foreach (string id in staffIDs)
		{
			saves[id] = new StaffSaveData { staffID = id, restFinishTime = DateTime.Now, workFinishTime = DateTime.Now };
		}
		GameSerializer.SerializeObject(saves, CrossPlatformManager.DocumentRoot() + "StaffSaveDatas_versioned.xml", true);
		StaffManager.InitXML();
	}

	//============================================================================
	//	Helpers: the "ChallengeGame" scene
	//============================================================================

	/// <summary>The store's way there (GameController.GotoChallengeScene) ends in this load.</summary>
	void EnterChallengeGame()
	{
		LoadScene.LoadLevel("ChallengeGame");
		PlayerLoop.RunFrames(2);
	}

	void BuildChallengeGame()
	{
		GameObject root = new GameObject("ChallengeGame");
		root.SetActive(false);

		shortPage = Part<ShortTermChallengeViewController>(root, "ShortTermChallenge");
		Wire(shortPage, 0);
		shortBtns = new Dictionary<ShortTermChallengeBtnType, ShortTermChallengeBtn>();
		foreach (ShortTermChallengeBtnType type in Enum.GetValues(typeof(ShortTermChallengeBtnType)))
		{
			ShortTermChallengeBtn btn = Part<ShortTermChallengeBtn>(shortPage.root_UI, type.ToString());
			btn.shortTermChallengeViewController = shortPage;
			btn.shortTermChallengeBtnType = type;
			shortBtns[type] = btn;
		}

		view = Part<ChallengeSystemViewController>(root, "ChallengeSystemView");
		view.shortTermChallengeViewController = shortPage;
		view.challengeRewardIconList = new List<ChallengeRewardInfo>();
		view.challengeStaffSelectionBtn = new List<ChallengeStaffSelectionBtn>();
		Wire(view, 1);
		for (int i = 0; i < rewardSlots; i++)
		{
			ChallengeRewardInfo slot = Part<ChallengeRewardInfo>(view.go_ResultPage, "reward" + i);
			Wire(slot, 0);
			view.challengeRewardIconList.Add(slot);
		}
		for (int i = 0; i < 3; i++)
		{
			ChallengeStaffSelectionBtn btn = Part<ChallengeStaffSelectionBtn>(view.go_StaffSelectionPage, "staff" + i);
			btn.challengeSystemViewController = view;
			Wire(btn, 1);
			view.challengeStaffSelectionBtn.Add(btn);
		}
		gameBtns = new Dictionary<ChallengeGameBtnType, ChallengeGameBtn>();
		foreach (ChallengeGameBtnType type in Enum.GetValues(typeof(ChallengeGameBtnType)))
		{
			ChallengeGameBtn btn = Part<ChallengeGameBtn>(root, type.ToString());
			btn.challengeSystemViewController = view;
			btn.challengeGameBtnType = type;
			gameBtns[type] = btn;
		}

		game = Part<ChallengeGameController>(root, "ChallengeGameController");
		game.challengeSystemViewController = view;
		GameObject boost = Prefab("test/effect_boost");
		boost.AddComponent<ParticleSystem>();
		List<ChallengeGameController.ChallengeSceneSetting> settings = new List<ChallengeGameController.ChallengeSceneSetting>();
		foreach (string type in Types)
		{
			settings.Add(new ChallengeGameController.ChallengeSceneSetting
			{
				challengeTypeID = type, effect_boost = boost,
				pt_player = Child(root, type + "_player").transform, pt_opponent = Child(root, type + "_opponent").transform
			});
		}
		game.challengeSceneSettings = settings.ToArray();
		Wire(game, 0);

		tutorial = Part<ChallengeTutorialViewController>(root, "ChallengeTutorial");
		tutorial.shortTermChallengeViewController = shortPage;
		tutorial.challengeSystemViewController = view;
		tutorial.challengeTutorialSet = TutorialSets(tutorial.transform);
		Wire(tutorial, 0);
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

	/// <summary>One set per tutorial: two sentences on the page prefab, the flag under the type's name.</summary>
	static List<ChallengeTutorialSet> TutorialSets(Transform at)
	{
		if (Resources.Load("test/challengeTutorPage") == null)
		{
			GameObject page = Prefab("test/challengeTutorPage");
			page.AddComponent<ChallengeTutorialDialogInfo>().tutorialMsg = Child(page, "msg").AddComponent<TextMesh>();
		}
		List<ChallengeTutorialSet> sets = new List<ChallengeTutorialSet>();
		foreach (ChallengeTutorialType type in Enum.GetValues(typeof(ChallengeTutorialType)))
		{
			sets.Add(new ChallengeTutorialSet
			{
				challengeTutorialType = type, saveName = type.ToString(), tran_genPosition = at,
				tutorialPagePath = "test/challengeTutorPage", tutorialSentence = new[] { "TUTOR_1", "TUTOR_2" }
			});
		}
		return sets;
	}

	void Tap(ChallengeGameBtnType type)
	{
		gameBtns[type].SendMessage("FingerEnd", new FingerTouch());
	}

	//============================================================================
	//	Helpers: the store's pages
	//============================================================================

	ChallengeNewsViewController news;
	ShopInfoViewController shopInfo;

	/// <summary>The store scene's rating page and challenge newspaper.</summary>
	void BuildStorePages()
	{
		GameObject root = new GameObject("StorePages");
		root.SetActive(false);
		shopInfo = Part<ShopInfoViewController>(root, "ShopInfo");
		Wire(shopInfo, 1);
		for (int i = 0; i < 5; i++)
		{
			shopInfo.shopInfoStarBarController.go_Star.Add(Child(shopInfo.shopInfoStarBarController.gameObject, "star" + i));
		}

		news = Part<ChallengeNewsViewController>(root, "ChallengeNews");
		news.shopInfoViewController = shopInfo;
		news.challengeNewsList = new List<ChallengeNewsDisplayInfo>();
		foreach (ChallengeNewsType type in Enum.GetValues(typeof(ChallengeNewsType)))
		{
			ChallengeNewsDisplayInfo info = new ChallengeNewsDisplayInfo { challengeNewsType = type, tips = "TIPS", desc = new string[6], levelIconPath = new string[6] };
			for (int level = 0; level < 6; level++)
			{
				info.desc[level] = type + "_" + level;
				info.levelIconPath[level] = "UI/news/" + type + "_" + level;
			}
			news.challengeNewsList.Add(info);
		}
		news.randomNewsInfo = new List<RandomNewsInfo> { new RandomNewsInfo { randomNewsType = RandomNewsType.VIP, title = "VIP_NEWS" } };
		news.shopNewsInfo = new List<NewsValueInfo> { new NewsValueInfo { name = "SHOP_NEWS", background = "news_shop" } };
		news.vipNewsInfo = new List<NewsValueInfo> { new NewsValueInfo { name = "VIP_NEWS", background = "news_vip" } };
		Wire(news, 0);
		Part<ChallengeNewsController>(root, "ChallengeNewsController").challengeNewsViewController = news;
		root.SetActive(true);
	}

	static LongTermChallengeViewController LongPage()
	{
		GameObject go = new GameObject("LongTermChallenge");
		go.SetActive(false);
		LongTermChallengeViewController page = go.AddComponent<LongTermChallengeViewController>();
		page.challengeRewardIconList = new List<ChallengeRewardInfo>();
		Wire(page, 0);
		for (int i = 0; i < 3; i++)
		{
			ChallengeRewardInfo slot = Part<ChallengeRewardInfo>(page.root_UI, "reward" + i);
			Wire(slot, 0);
			page.challengeRewardIconList.Add(slot);
		}
		go.SetActive(true);
		return page;
	}

	//============================================================================
	//	Helpers: objects as a scene holds them
	//============================================================================

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	static GameObject Prefab(string path)
	{
		GameObject prefab = new GameObject(path);
		Resources.Register(path, prefab);
		return prefab;
	}

	/// <summary>
	/// The Inspector wiring of a scene component: every unset GameObject, Transform or engine
	/// component field gets an object of its own under the component (the game's components too,
	/// wired in turn, while depth lasts); strings, arrays and lists start empty and the game's
	/// serializable classes are made, as a loaded scene has them. Art (textures, materials, clips)
	/// stays unset.
	/// </summary>
	static void Wire(Component c, int depth)
	{
		Assembly game = typeof(ChallengeSystemController).Assembly;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(c) != null)
			{
				continue;
			}
			Type t = f.FieldType;
			object v = null;
			if (t == typeof(string)) v = "";
			else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
			else if (t == typeof(GameObject)) v = Child(c.gameObject, f.Name);
			else if (t == typeof(Transform)) v = Child(c.gameObject, f.Name).transform;
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Assembly != game || depth > 0))
			{
				Component part = Child(c.gameObject, f.Name).AddComponent(t);
				if (t.Assembly == game) Wire(part, depth - 1);
				v = part;
			}
			else if (t.Assembly == game && t.IsClass && t.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(t)) v = Activator.CreateInstance(t);
			if (v != null) f.SetValue(c, v);
		}
	}
}
