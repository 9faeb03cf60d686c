/*
 * Drives the store scene that StoreScene builds, through taps on the game's own button components
 * and calls into its static systems, and checks the staff book, quests, news and tutorial against
 * the shipped XML data. The constructor only builds the StoreScene, which wakes the first scene's
 * objects and runs GameData.Init; each test then opens the store itself, often after changing
 * player or tutorial data that the store reads while opening. State lives in statics such as
 * GameData, StaffManager and QuestSystem, so Dispose must leave the store and reset that state
 * before the base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Staff book, quests, news and tutorial, with the data from Resources/XML.
/// </summary>
public class StaffTests : StoreSceneTest
{
	public StaffTests()
	{
		// The StoreScene constructor reads the data and saves the player before any test body
		// runs, so a test can change GameData.CurrentPlayerData and have Open pick it up.
		scene = new StoreScene();
	}

	public override void Dispose()
	{
		// Leaving comes first so the store's objects are gone before the quest statics they use
		// are cleared.
		Leave();
		QuestSystem.Reset();
		// The tutorial test sets this flag to true; clearing it keeps the next test from starting
		// as a new player.
		Initialization.IsFirstTimePlayer = false;
		base.Dispose();
	}

	//============================================================================
	//	Staff book
	//============================================================================

	[Fact]
	public void StaffHiredPutOnDutyTrainedFallsAsleepAndIsWokenForPremiumCoins()
	{
		// Set before Open so the store starts with 30 premium coins: the hire quest adds 1 (31
		// below) and the recovery later takes 20.
		GameData.CurrentPlayerData.premiumCoins = 30;
		Open();
		int coins = GameData.CurrentPlayerData.basicCoins;
		StaffBookController book = StaffBookController.GetIntance();
		// StoreScene builds a single StaffSelection slot, so each page of the book holds one staff
		// member and selectionBtnID[0] names the one now shown.
		StaffSelection card = book.selectionBtn[0].GetComponent<StaffSelection>();

		// HUD staff button, then the third page: waiter2
		Tap<GameViewBtn>("FingerEnd", b => { b.gameView = scene.gameView; b.gameViewBtnType = GameViewBtnType.StaffMenu; });
		Tap<StaffBookBtn>("FingerBegin", b => { b.staffBookController = book; b.staffBookBtnType = StaffBookBtnType.NextPage; });
		Tap<StaffBookBtn>("FingerBegin", b => { b.staffBookController = book; b.staffBookBtnType = StaffBookBtnType.NextPage; });
		// With one slot a page, two NextPage taps move from the first staff entry to the third.
		Assert.Equal("waiter2", book.selectionBtnID[0]);

		Tap<StaffSelectionBtn>("FingerBegin", b => { b.staffSelection = card; b.staffSelectionBtnType = StaffSelectionBtnType.Hire; });
		StaffSaveData ssd = StaffManager.StaffSaveDatas["waiter2"];
		// Hiring costs 500 basic coins, taken from the shipped staff data.
		Assert.Equal(coins - 500, GameData.CurrentPlayerData.basicCoins);
		Assert.True(ssd.isOnDuty);
		Assert.Equal(StaffDutyState.Working, ssd.staffDutyState);
		Assert.True(StaffManager.IsStaffOnDutyAndActive("waiter2"));
		Assert.True(card.go_hiredSet.activeSelf);
		// the Staff group's quest: the hire completes it, and it pays a premium coin
		Assert.False(QuestSystem.IsQuestActive("HIRE_STAFF_1"));
		Assert.Equal(31, GameData.CurrentPlayerData.premiumCoins);
		// a shift of 3 hours and 1 health x 360 s
		Assert.InRange(TimeManager.GetRemainingTime(ssd.workFinishTime), 10800 + 360 - 5, 10800 + 360);

		// Training raises waiter2 to level 1 for another 200 coins (700 in all) and lengthens the
		// shift to 10800 + 720 s, that is 2 x 360 s on top of the 3 hours; the 5 s margin covers
		// the time the test takes.
		Tap<StaffSelectionBtn>("FingerBegin", b => { b.staffSelection = card; b.staffSelectionBtnType = StaffSelectionBtnType.Train; });
		Assert.Equal(1, ssd.currentLv);
		Assert.Equal(coins - 700, GameData.CurrentPlayerData.basicCoins);
		Assert.InRange(TimeManager.GetRemainingTime(ssd.workFinishTime), 10800 + 720 - 5, 10800 + 720);
		// Reads the versioned save file rather than the in-memory dictionary, so the level must
		// have been written when the train tap ran.
		Assert.Equal(1, ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, StaffSaveData>>("StaffSaveDatas_versioned.xml")["waiter2"].currentLv);

		// the book closes; the shift runs out
		Tap<StaffBookBtn>("FingerBegin", b => { b.staffBookController = book; b.staffBookBtnType = StaffBookBtnType.Close; });
		// Moving the finish time one second into the past lets the next frame's update end the
		// shift without waiting three hours.
		ssd.workFinishTime = DateTime.Now.AddSeconds(-1);
		PlayerLoop.RunFrame();
		Assert.Equal(StaffDutyState.Sleeping, ssd.staffDutyState);
		Assert.True(StaffManager.IsStaffOnDutyAndInactive("waiter2"));

		Tap<GameViewBtn>("FingerEnd", b => { b.gameView = scene.gameView; b.gameViewBtnType = GameViewBtnType.StaffMenu; });
		Tap<StaffBookBtn>("FingerBegin", b => { b.staffBookController = book; b.staffBookBtnType = StaffBookBtnType.NextPage; });
		Tap<StaffBookBtn>("FingerBegin", b => { b.staffBookController = book; b.staffBookBtnType = StaffBookBtnType.NextPage; });
		// The book is reopened on the same page; the now sleeping waiter2's card shows its recover
		// button.
		Assert.True(card.go_recoverBtn.activeSelf);
		int premium = GameData.CurrentPlayerData.premiumCoins;
		Tap<StaffSelectionBtn>("FingerBegin", b => { b.staffSelection = card; b.staffSelectionBtnType = StaffSelectionBtnType.Recover; });

		// the whole recovery price, as the shift is used up
		Assert.Equal(premium - 20, GameData.CurrentPlayerData.premiumCoins);
		// Recovery puts the staff member straight back to work.
		Assert.Equal(StaffDutyState.Working, ssd.staffDutyState);
		Assert.True(StaffManager.IsStaffOnDutyAndActive("waiter2"));
		// Any exception raised during the frames the test ran lands in this list, so an empty list
		// means no callback failed.
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void AbilityBarOfAReusedCardShowsNoPipsForAnAbilityOfZero()
	{
		// Each call deserializes the XML anew, so the two StaffData objects are separate and
		// changing fresh leaves trained as loaded.
		StaffData trained = StaffManagerData("waiter2");
		StaffData fresh = StaffManagerData("waiter2");
		fresh.staffID = "fresh";
		// A single default StaffLvData gives the fresh staff member abilities of zero.
		fresh.staffLvData = new StaffLvData[] { new StaffLvData() };
		// The card reads the host's save data: waiter2 at level 2, fresh at the default level.
		StaffManager.StaffSaveDatas_host = new SerializableDictionary<string, StaffSaveData>();
		StaffManager.StaffSaveDatas_host["waiter2"] = new StaffSaveData { staffID = "waiter2", currentLv = 2 };
		StaffManager.StaffSaveDatas_host["fresh"] = new StaffSaveData { staffID = "fresh" };
		ChallengeStaffSelectionBtn card = Make<ChallengeStaffSelectionBtn>("card");
		card.sab_Speed = AbilityBar(card.gameObject);
		card.sab_Happiness = AbilityBar(card.gameObject);
		card.sab_Tips = AbilityBar(card.gameObject);
		card.sab_Health = AbilityBar(card.gameObject);
		card.ren_StaffIcon = card.gameObject.AddComponent<Renderer>();
		card.ren_SelectionBg = new GameObject("bg").AddComponent<Renderer>();
		card.tm_StaffLv = new GameObject("lv").AddComponent<TextMesh>();
		card.tm_StaffName = new GameObject("name").AddComponent<TextMesh>();
		// The card's fields are all set before it is activated, so its start-up code finds them in
		// place.
		card.gameObject.SetActive(true);

		card.initStaffBtn(trained);
		// After the trained staff member, the third pip at least holds the fill material.
		Assert.Same(card.sab_Speed.fillMat, card.sab_Speed.abilityDisplay[2].sharedMaterial);
		// The same card is initialised again for the fresh staff member; the loop then requires
		// every pip, including those filled before, to show the blank material.
		card.initStaffBtn(fresh);

		foreach (Renderer pip in card.sab_Speed.abilityDisplay)
		{
			Assert.Same(card.sab_Speed.blankMat, pip.sharedMaterial);
		}
	}

	//============================================================================
	//	Quests
	//============================================================================

	[Fact]
	public void CookedDishesCompleteACookingQuestThatPaysAndIsReplacedInItsGroup()
	{
		Open();
		int coins = GameData.CurrentPlayerData.basicCoins;
		int exp = GameData.CurrentPlayerData.playerExp;
		Assert.True(QuestSystem.IsQuestActive("COOK_DISH_1"));

		// as ProductCreator reports each dish cooked
		ProductSystem.FinishProduct("9", "2_0");
		Assert.Equal(0.5f, QuestSystem.GetQuestProgress("COOK_DISH_1"));
		Assert.False(Shown(GameDialogPanelType.QuestCompleteDialog));
		ProductSystem.FinishProduct("9", "2_0");

		// The second dish completes the quest at once: the dialog shows and 100 coins and 10 exp
		// are paid.
		Assert.True(Shown(GameDialogPanelType.QuestCompleteDialog));
		Assert.Equal(coins + 100, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(exp + 10, GameData.CurrentPlayerData.playerExp);
		Assert.False(QuestSystem.IsQuestActive("COOK_DISH_1"));
		List<string> shop = new List<string>();
		// Group order 0 is the Shop group of StoreScene.QuestGroups (Cooking and Buying), which
		// must again hold exactly one active quest.
		foreach (Quest q in QuestSystem.GetActiveQuests().Values)
		{
			if (QuestSystem.GetQuestGroupOrder(q.questInfo.type) == 0)
			{
				shop.Add(q.ID);
			}
		}
		Assert.Single(shop);
		// The replacement may be the next cooking quest or the buying quest, so either is
		// accepted.
		Assert.Contains(shop[0], new[] { "COOK_DISH_2", "BUY_TABLE_1" });
		// The versioned save file shows the completion count and the new quest as active, so both
		// were written when the quest completed.
		SerializableDictionary<string, Quest> saved = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, Quest>>("QuestSaveData_versioned.xml");
		Assert.Equal(1, saved["COOK_DISH_1"].numCompletedTimes);
		Assert.True(saved[shop[0]].isActive);

		// the completion popup's close button, touched through the UI finger manager
		GameObject closeBtn = new GameObject("closeQuestComplete");
		// The camera looks straight down from (3, 20, 4), so a touch at the screen centre casts
		// down onto x 3, z 4, where this collider sits.
		closeBtn.transform.position = new Vector3(3f, 10f, 4f);
		closeBtn.AddComponent<BoxCollider>();
		QuestBtn questBtn = closeBtn.AddComponent<QuestBtn>();
		questBtn.questBtnType = QuestBtnType.CloseQuestCompleteDialog;
		questBtn.questDialogViewController = (QuestDialogViewController)UnityEngine.Object.FindObjectOfType(typeof(QuestDialogViewController));
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		// The dialog is already hidden after the frame with the Began touch.
		TouchFrame(TouchPhase.Began, centre);
		Assert.False(Shown(GameDialogPanelType.QuestCompleteDialog));
		TouchFrame(TouchPhase.Ended, centre);
		// Clearing the touches stops later frames from seeing the ended touch again.
		Input.touches = new Touch[0];
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void QuestSystemReadsTheQuestInfosAtItsDefaultPath()
	{
		// Unlike Build, no defaultResDataPath is set here, so the quest infos must come from the
		// component's own default path.
		QuestSystem quests = Make<QuestSystem>("QuestSystem");
		quests.activeQuestGroups = StoreScene.QuestGroups();
		quests.gameObject.SetActive(true);

		Assert.Equal("COOK_DISH_1", QuestSystem.QuestInfos["COOK_DISH_1"].ID);
		Assert.True(QuestSystem.GetActiveQuests().ContainsKey("COOK_DISH_1"));
		// Activating the component is enough to write its save file under the document root.
		Assert.True(File.Exists(CrossPlatformManager.DocumentRoot() + quests.saveFileName));
	}

	//============================================================================
	//	News
	//============================================================================

	[Fact]
	public void NewsIsPagedThroughAndEachPageButtonOpensItsTarget()
	{
		// a stove, for the recipe page
		Open(Parking("6", "1_0", 6, 1));
		NewsSystem news = NewsSystem._Instance;

		// The first news page is staff news, with its go-to-target and next buttons shown.
		Tap<GameViewBtn>("FingerEnd", b => { b.gameView = scene.gameView; b.gameViewBtnType = GameViewBtnType.News; });
		Assert.True(Shown(GameDialogPanelType.NewsDialog));
		Assert.Equal(NewsType.StaffNews, NewsSystem.NewsDatas[news.currentPage].newsType);
		Assert.True(news.goToTargetPageBtn.activeSelf);
		Assert.True(news.nextPageBtn.activeSelf);

		// Its target closes the news dialog and opens the staff book on waiter2.
		Tap<NewsBtn>("FingerBegin", b => { b.newsSystem = news; b.newsBtnType = NewsBtnType.GoTarget; });

		Assert.False(Shown(GameDialogPanelType.NewsDialog));
		Assert.True(StaffManager._isOnStaffBook);
		Assert.Equal("waiter2", StaffBookController.GetIntance().selectionBtnID[0]);
		Assert.True(StaffBookController.GetIntance().tweenElement.mainObject.activeSelf);

		// the next pages and their buttons
		Page(news, NewsType.ProductNews);
		// The product news page opens the recipe book on category "13".
		Assert.Equal("13", ProductSystem.CurrentProductBookType);
		Assert.True(scene.productSystem.productBookController.tweenElement.mainObject.activeSelf);
		// The store news page opens the inventory with its Assets tab marked by the selected
		// material.
		Page(news, NewsType.StoreNews);
		Assert.Equal(InventoryDisplayMode.Open, InventorySystem.CurrentInventoryDisplayMode);
		Assert.Same(scene.inventory.inventoryBookController.categoryPageSelectedMat, scene.inventory.inventoryBookController.inventoryCategoryPage[(int)InventoryPage.Assets].GetComponent<Renderer>().sharedMaterial);
		Page(news, NewsType.QuestNews);
		Assert.True(Shown(GameDialogPanelType.QuestDialog));
		// One NextPage past the quest news reaches the last page, where the next button hides.
		Tap<NewsBtn>("FingerBegin", b => { b.newsSystem = news; b.newsBtnType = NewsBtnType.NextPage; });
		Assert.False(news.nextPageBtn.activeSelf);
		// The last page's target goes through Application.OpenURL, seen in the captured log.
		Assert.Contains("Application.OpenURL: http://localhost/news", Log(() => Tap<NewsBtn>("FingerBegin", b => { b.newsSystem = news; b.newsBtnType = NewsBtnType.GoTarget; })));
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Tutorial
	//============================================================================

	[Fact]
	public void TutorialStepsInTheStaffBookAreSavedAndTheTutorialEndsWithTheSleepingWaiterRecovered()
	{
		// a new player who has done the steps before the staff book
		Initialization.IsFirstTimePlayer = true;
		// Deleting the tutorial save makes GameData.Init below build the steps afresh instead of
		// loading those of an earlier test.
		File.Delete(CrossPlatformManager.DocumentRoot() + "TutorSaveData_versioned.xml");
		GameData.TutorFinishedDatas = new List<TutorSaveData>();
		GameData.Init(ShopOwnerType.Player);
		// Steps 0 to 6 are marked finished and saved, so step 7 is the first unfinished one.
		for (int i = 0; i < 7; i++)
		{
			GameData.TutorFinishedDatas[i].isFinished = true;
		}
		GameData.SaveTutorData();
		Open();
		Assert.Equal(7, TutorSystem.checkCurrentTutorStep());

		Tap<GameViewBtn>("FingerEnd", b => { b.gameView = scene.gameView; b.gameViewBtnType = GameViewBtnType.StaffMenu; });
		// Opening the staff menu finishes step 7.
		Assert.Equal(8, TutorSystem.checkCurrentTutorStep());

		// Leaving and reading GameData again from disk still gives step 8, so the step was saved
		// when it finished.
		scene.Leave();
		store = null;
		GameData.TutorFinishedDatas = new List<TutorSaveData>();
		GameData.Init(ShopOwnerType.Player);
		Assert.Equal(8, TutorSystem.checkCurrentTutorStep());
		Assert.False(TutorSystem.FinishedAllTutor());

		// later, at step 14 with waiter0 hired: the step ends waiter0's shift
		for (int i = 8; i < 14; i++)
		{
			GameData.TutorFinishedDatas[i].isFinished = true;
		}
		GameData.SaveTutorData();
		StaffOnDuty("waiter0");
		Open();
		// Step 14 ends waiter0's shift over some frames; up to 500 are allowed before step 15 must
		// be current.
		Assert.True(PlayerLoop.RunUntil(() => TutorSystem.checkCurrentTutorStep() == 15, 500));
		// step 15 opens the staff book on the sleeping waiter0, 16 recovers it, closing the book ends the tutorial
		Tap<GameViewBtn>("FingerEnd", b => { b.gameView = scene.gameView; b.gameViewBtnType = GameViewBtnType.StaffMenu; });
		StaffBookController book = StaffBookController.GetIntance();
		StaffSelection card = book.selectionBtn[0].GetComponent<StaffSelection>();
		Assert.Equal("waiter0", book.selectionBtnID[0]);
		Assert.True(card.go_recoverBtn.activeSelf);
		int coins = GameData.CurrentPlayerData.basicCoins;
		Tap<StaffSelectionBtn>("FingerBegin", b => { b.staffSelection = card; b.staffSelectionBtnType = StaffSelectionBtnType.Recover; });
		// Recovering during the tutorial charges 20 basic coins, where the staff book test paid 20
		// premium coins.
		Assert.Equal(coins - 20, GameData.CurrentPlayerData.basicCoins);
		Assert.Equal(StaffDutyState.Working, StaffManager.StaffSaveDatas["waiter0"].staffDutyState);
		Tap<StaffBookBtn>("FingerBegin", b => { b.staffBookController = book; b.staffBookBtnType = StaffBookBtnType.Close; });
		// Closing the book after the recovery finishes every tutorial step.
		Assert.True(TutorSystem.FinishedAllTutor());
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	The recipe book's preparation time
	//============================================================================

	[Fact]
	public void PreparationTimeInHoursRoundsUp()
	{
		// 5400 s is 1.5 hours and rounds up to 2, in the plural; 3600 s is exactly 1 hour, in the
		// singular.
		Assert.Equal("2\nHours", TimeUtils.GetTimeString(5400));
		Assert.Equal("1\nHour", TimeUtils.GetTimeString(3600));
	}

	//============================================================================
	//	Scene pieces, touches and data
	//============================================================================

	/// <summary>The news dialog's next page, of this type, and its button.</summary>
	static void Page(NewsSystem news, NewsType type)
	{
		// One NextPage, then the page's type and the shown previous button are checked before its
		// target is tapped.
		Tap<NewsBtn>("FingerBegin", b => { b.newsSystem = news; b.newsBtnType = NewsBtnType.NextPage; });
		Assert.Equal(type, NewsSystem.NewsDatas[news.currentPage].newsType);
		Assert.True(news.prevPageBtn.activeSelf);
		Tap<NewsBtn>("FingerBegin", b => { b.newsSystem = news; b.newsBtnType = NewsBtnType.GoTarget; });
	}

	static StaffData StaffManagerData(string staffID)
	{
		// Loads the shipped staff list each call and picks the entry by ID; an unknown ID gives
		// null.
		StaffData[] all = GameSerializer.DeserializeObject2<StaffData[]>(((TextAsset)Resources.Load("XML/StaffData")).text);
		return Array.Find(all, sd => sd.staffID == staffID);
	}

	static StaffAbilityBar AbilityBar(GameObject card)
	{
		GameObject go = new GameObject("abilityBar");
		go.transform.parent = card.transform;
		// The bar gets the three materials the game switches its pips between, loaded from
		// Resources.
		StaffAbilityBar bar = go.AddComponent<StaffAbilityBar>();
		bar.fillMat = (Material)Resources.Load("UI/Materials/fillMat", typeof(Material));
		bar.readyFillMat = (Material)Resources.Load("UI/Materials/readyFillMat", typeof(Material));
		bar.blankMat = (Material)Resources.Load("UI/Materials/blankMat", typeof(Material));
		// Five pips, each a renderer on its own object, as the ability bar draws them.
		bar.abilityDisplay = new Renderer[5];
		for (int i = 0; i < bar.abilityDisplay.Length; i++)
		{
			bar.abilityDisplay[i] = new GameObject("pip" + i).AddComponent<Renderer>();
		}
		return bar;
	}
}
