/*
 * Drives the café game's menu, photo, social, street and camera behaviour through the
 * StoreSceneTest base, which opens the store scene, runs the player loop and reads the versioned
 * XML saves back. Each fact builds the scene objects it needs by hand, such as buttons,
 * controllers and their links to each other. It then acts through Tap, SendMessage, frame runs and
 * application pause or quit events. Results are checked on live objects, on text captured by Log
 * and on the saved files. The constructor and Dispose reset static game, social and screen state
 * around every fact, so one fact's changes do not carry into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Menu, photo, social, street and camera jobs: the intro comic, the store's pause and resume, the
/// HUD, NPC shops, likes, the Facebook reward, photo mode, options, naming the café, the street and
/// the camera.
/// </summary>
public class SocialTests : StoreSceneTest
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so GameData starts over as the player's own shop
	/// every time; the NPC shop fact switches owner and relies on this starting point.
	/// </summary>
	public SocialTests()
	{
		GameData.Init(ShopOwnerType.Player);
	}

	public override void Dispose()
	{
		// The store is left before the logout and the screen reset; the base Dispose runs last and
		// calls Leave again, which only acts while scene.store is still set.
		Leave();
		// The Facebook and photo facts sign in, and that login is held statically, so it is
		// cleared here.
		SocialNetworkingController.Logout();
		// The photo fact sets a 2048 x 1024 screen; 1024 x 768 is put back for the facts that
		// follow.
		Screen.width = 1024;
		Screen.height = 768;
		base.Dispose();
	}

	static int Count(string text, string part)
	{
		// Splitting on the part gives one more piece than there are non-overlapping matches. For
		// example, "x review prompt y review prompt" splits into 3 pieces, so the result is 2.
		// Text without the part gives 1 piece, which counts as 0.
		return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
	}

	/// <summary>A button component on a new object under the scene's panel, fields set before Awake.</summary>
	static T Button<T>(string name) where T : Component
	{
		// The Renderer and BoxCollider are attached before T, so they already exist when the
		// button component is added.
		GameObject go = new GameObject(name);
		go.AddComponent<Renderer>();
		go.AddComponent<BoxCollider>();
		return go.AddComponent<T>();
	}

	/// <summary>An item of the main menu, which the HUD's menu button opens.</summary>
	static GameObject MenuItem(MainMenuBtnType type)
	{
		// The item is named after its enum value and gets its own MainMenuController. Facts open
		// the menu by finding the HUD's "mainMenuBtn" by name, then tap the returned item.
		MainMenuBtn item = Button<MainMenuBtn>(type.ToString());
		item.mainMenuBtnType = type;
		item.mainMenuController = new GameObject("MainMenu").AddComponent<MainMenuController>();
		return item.gameObject;
	}

	static GameObject OnOffButton(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<Renderer>();
		// The child TextMesh is where the options controllers write "ON" or "OFF"; facts read it
		// back with GetComponentInChildren<TextMesh>.
		new GameObject("text").AddComponent<TextMesh>().transform.parent = go.transform;
		return go;
	}

	//============================================================================
	//	Intro comic (scene "story")
	//============================================================================

	static GameObject ComicButton(ComicController comic, ComicBtnType type)
	{
		// Unlike Button<T>, this object gets no Renderer or collider; it is only linked to the
		// comic and given its page direction.
		ComicBtn btn = new GameObject(type.ToString()).AddComponent<ComicBtn>();
		btn.comicController = comic;
		btn.comicBtnType = type;
		return btn.gameObject;
	}

	[Fact]
	public void ComicIsPagedToItsEndThenTheStoreLoadsWithTheSoundOptionRestored()
	{
		// Sound starts off. The first frame of the comic switches it on (checked below), and once
		// the store loads the saved option turns it off again.
		AudioController.GetAudioController().isSoundOn = false;
		ComicController comic = Make<ComicController>("ComicController");
		// Three pages, each backed by a prefab registered under "comic/pageN" and an empty audio
		// list. The shown page's object takes the prefab path plus "(Clone)" as its name.
		comic.comicType = new ComicType[3];
		for (int i = 0; i < 3; i++)
		{
			StoreScene.Prefab("comic/page" + i);
			comic.comicType[i] = new ComicType();
			comic.comicType[i].comicPath = "comic/page" + i;
			comic.comicType[i].comicTypeAudio = new List<ComicTypeAudio>();
		}
		GameObject next = ComicButton(comic, ComicBtnType.NextPage);
		GameObject previous = ComicButton(comic, ComicBtnType.PreviousPage);
		comic.nextPageBtn = next;
		comic.previousPageBtn = previous;
		comic.gameObject.SetActive(true);
		PlayerLoop.RunFrame();

		Assert.True(AudioController.IsSoundOn());
		Assert.Equal("comic/page0(Clone)", comic.comicObj.name);
		// On the first page the previous button is hidden; it appears once the comic moves to page
		// 1.
		Assert.False(previous.activeSelf);
		Tap(next);
		Assert.Equal("comic/page1(Clone)", comic.comicObj.name);
		Assert.True(previous.activeSelf);
		Tap(previous);
		Assert.Equal("comic/page0(Clone)", comic.comicObj.name);
		// From page 0, two taps of next reach page 2, the last page, and FinishStory is still 0.
		Tap(next);
		Tap(next);
		Assert.Equal(0, PlayerPrefs.GetInt("FinishStory", 0));
		// A tap of next past the last page sets FinishStory to 1, and after one frame the "store"
		// level is loaded.
		Tap(next);
		PlayerLoop.RunFrame();

		Assert.Equal(1, PlayerPrefs.GetInt("FinishStory", 0));
		Assert.Equal("store", Application.loadedLevelName);
		Assert.False(AudioController.IsSoundOn());
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Street
	//============================================================================

	[Fact]
	public void StreetShowsTheBuildingOfThePlayersLevelAndGrowsWithIt()
	{
		scene = new StoreScene();
		// Level 4 shows the first building, Building0_0, placed exactly at the GrowPlace0 plot's
		// position.
		GameData.CurrentPlayerData.playerLevel = 4;
		Open();
		GameObject plot = GameObject.Find("GrowPlace0");
		Assert.Equal("Building0_0(Clone)", plot.GetComponentInChildren<BuildingInfo>().name);
		Assert.Equal(plot.transform.position, plot.GetComponentInChildren<BuildingInfo>().transform.position);

		// Exactly the exp still missing for level 5 is granted. For example, with 120 exp and a
		// level-5 need of 300, the player gains 180 and lands on 300.
		GameController.GainExp(GameData.LevelExpRequestDatas[5].expNeed - GameData.CurrentPlayerData.playerExp);
		Assert.Equal(5, GameData.CurrentPlayerData.playerLevel);
		// One child after the level-up means the plot's old building was replaced, not added to.
		Assert.Equal(1, plot.transform.childCount);
		Assert.Equal("Building0_1(Clone)", plot.GetComponentInChildren<BuildingInfo>().name);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StreetGiftPaysThirtyPremiumCoinsOnceAndIsGoneAfterAReload()
	{
		scene = new StoreScene();
		Open();
		int premium = GameData.CurrentPlayerData.premiumCoins;
		GameObject gift = scene.streetGift.giftObj;

		// Two taps pay once: premium rises by 30, not 60, and the saved bonus count is 1.
		Tap(gift);
		Tap(gift);
		PlayerLoop.RunFrame();

		Assert.Equal(premium + 30, GameData.CurrentPlayerData.premiumCoins);
		Assert.Equal(1, ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml").numOfGetBonus);
		// Unity's overloaded == makes a destroyed object equal null even while this reference
		// still holds it, which Assert.Null would not detect.
		Assert.True(gift == null);
		GameObject particle = scene.streetGift.particleObj;
		Assert.NotNull(particle);
		// The particle left by the gift is gone within 2.1 seconds of game time.
		Wait(2.1f);
		Assert.True(particle == null);

		// a new run: the saved count keeps the gift away
		Leave();
		scene = new StoreScene();
		Open();
		Assert.True(scene.streetGift.giftObj == null);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StreetWithNoPathUnlockedYetSendsNobody()
	{
		EnviromentMovingObjSystem street = Make<EnviromentMovingObjSystem>("EnviromentMovingObjSystem");
		MovingPath locked = new MovingPath();
		// The only path unlocks at level 20, above the player's level here, and it serves both
		// pedestrians and cars; the car list is empty.
		locked.unlockLv = 20;
		locked.movingPath = new GameObject[0];
		street.pplMovingPath = new[] { locked };
		street.carMovingPath = new[] { locked };
		street.instanceGenerator = new GameObject("pedestrians").AddComponent<InstanceGenerator>();
		street.instanceGenerator.p_toBeGenerated = new[] { new GameObject("pedestrian") };
		street.enviromentCarGenerator = new GameObject("cars").AddComponent<EnviromentCarGenerator>();
		street.enviromentCarGenerator.car = new GameObject[0];
		street.gameObject.SetActive(true);

		// Six hundred frames give both generators time to act, yet the street gets no child and
		// throws nothing.
		PlayerLoop.RunFrames(600);

		Assert.Empty(PlayerLoop.exceptions);
		Assert.Equal(0, street.transform.childCount);
	}

	//============================================================================
	//	Camera
	//============================================================================

	[Fact]
	public void OrbitButtonTurnsTheCameraAQuarterOnRelease()
	{
		// The camera is named "Main Camera" and orbits around the pan agent.
		TouchOrbit orbit = Make<TouchOrbit>("Main Camera");
		orbit.cameraPanAgent = new GameObject("cameraPanAgent").AddComponent<TouchLocalMovement>();
		orbit.gameObject.SetActive(true);
		Btn_TouchOrbitControl rotate = new GameObject("btn_rotateC").AddComponent<Btn_TouchOrbitControl>();
		rotate.touchOrbit = orbit;
		rotate.controlMode = Btn_TouchOrbitControl.ControlMode.RotateC;

		// FingerBegin and one frame put the yaw at 45 degrees. FingerEnd and one more frame add a
		// quarter turn to 135 degrees, while the camera stays 10 units from the pan agent.
		rotate.SendMessage("FingerBegin");
		PlayerLoop.RunFrame();
		Assert.Equal(45f, orbit.transform.eulerAngles.y, 3);
		rotate.SendMessage("FingerEnd");
		PlayerLoop.RunFrame();

		Assert.Equal(135f, orbit.transform.eulerAngles.y, 3);
		Assert.Equal(10f, Vector3.Distance(orbit.transform.position, orbit.cameraPanAgent.transform.position), 3);
	}

	//============================================================================
	//	Store start, pause, resume and quit
	//============================================================================

	/// <summary>An Android run: UtilsAndroid holds the plug-in it finds on first use in such a run.</summary>
	static void AndroidRun()
	{
		// Reflection fills UtilsAndroid's private static _plugin with a Java object, so its calls
		// in this Android run reach that object instead of looking one up.
		Application.platform = RuntimePlatform.Android;
		typeof(UtilsAndroid).GetField("_plugin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new AndroidJavaClass("com.dratero.UtilsAndroid").CallStatic<AndroidJavaObject>("instance"));
	}

	[Fact]
	public void PausedStoreSavesAndSchedulesTheRemindersTheOptionsAllowEveryResumeCountsALoginAndBackAsksBeforeQuitting()
	{
		AndroidRun();
		scene = new StoreScene();
		// At level 8, opening the store logs the review prompt once.
		GameData.CurrentPlayerData.playerLevel = 8;
		GameData.GameStatisticsDatas.isOpendLoginFBDialog = true;
		// With food reminders off, a pause never logs ProductNotification. The waiter on duty is
		// what produces the staff and staff-recharged reminders.
		GameData.OptionsDatas.foodNotification = false;
		StaffOnDuty("waiter0");
		string log = Log(Open);
		Assert.Equal(1, Count(log, "review prompt"));

		// Back saves the shop and asks; Cancel reaches the game and it goes on
		Input.keysUp.Add(KeyCode.Escape);
		log = Log(PlayerLoop.RunFrame);
		Assert.Contains("storeData_versioned.xml", log);
		Assert.Contains("alert \"Quit\"", log);
		string pressed = null;
		Action<string> heard = b => pressed = b;
		EtceteraAndroidManager.alertButtonClickedEvent += heard;
		// Pressing the negative alert button reports "Cancel". The handler is removed straight
		// after, because the event is static and would otherwise outlive this fact.
		EtceteraAndroid.PressAlertButton(false);
		log = Log(PlayerLoop.RunFrame);
		EtceteraAndroidManager.alertButtonClickedEvent -= heard;
		Assert.Equal("Cancel", pressed);
		Assert.DoesNotContain("Quit", log);

		// A pause schedules status-bar reminders and saves lastLogoutTime, which is checked to be
		// within a minute of now.
		log = Log(() => PlayerLoop.SendApplicationPause(true));
		Assert.True(log.Contains("showStatusBarNotification"), log);
		Assert.Contains("StaffNotification", log);
		Assert.Contains("StaffRechargedNotification", log);
		Assert.DoesNotContain("ProductNotification", log);
		Assert.True((DateTime.Now - ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").lastLogoutTime).TotalMinutes < 1);

		// every third login asks for a rating again
		log = "";
		// Open counted the first login, and these three resume and pause cycles make it four. Each
		// resume stops all reminders, and across the three resumes the review prompt returns
		// exactly once.
		for (int i = 0; i < 3; i++)
		{
			log += Log(() =>
			{
				PlayerLoop.SendApplicationPause(false);
				PlayerLoop.RunFrame();
				PlayerLoop.SendApplicationPause(true);
			});
		}
		Assert.Equal(3, Count(log, "stopAllStatusBarNotifications"));
		Assert.Equal(1, Count(log, "review prompt"));
		Assert.Equal(4, ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml").loginTimes);

		// The logout time is wiped, so the check below proves that quitting saves a fresh time
		// rather than keeping the pause's.
		GameData.CurrentPlayerData.lastLogoutTime = DateTime.MinValue;
		log = Log(PlayerLoop.SendApplicationQuit);
		Assert.Contains("StaffNotification", log);
		Assert.True((DateTime.Now - ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").lastLogoutTime).TotalMinutes < 1);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	HUD
	//============================================================================

	[Fact]
	public void HudShowsThePlayersStatsAndKeepsTheLongChallengeCountdownOnceTheTutorialEnds()
	{
		scene = new StoreScene();
		// the tutorial's last staff step is still to do; its pointer points at the staff button
		GameData.TutorFinishedDatas[15].isFinished = false;
		Open();
		GameObject pointer = StoreScene.Prefab("test/tutorPointer");
		new GameObject("icon").AddComponent<TutorIcon>().transform.parent = pointer.transform;
		scene.gameView.tutorBtnD = pointer;
		PlayerLoop.RunFrame();
		PlayerData player = GameData.CurrentPlayerData;
		Assert.Equal(player.basicCoins.ToString(), scene.gameView.tm_basicCoins.text);
		Assert.Equal(player.premiumCoins.ToString(), scene.gameView.tm_premiumCoins.text);
		// The HUD keeps updateLongTermChallengeExpireTime scheduled, and about a second later
		// createTutor is scheduled as well.
		Assert.True(scene.gameView.IsInvoking("updateLongTermChallengeExpireTime"));
		Wait(1.1f);
		Assert.True(scene.gameView.IsInvoking("createTutor"));

		// Once step 15 is finished, createTutor stops within a second, the countdown keeps running
		// and the neighbour button's collider is on again.
		TutorSystem.FinishedTutorStep(15);
		Wait(1.1f);
		Assert.False(scene.gameView.IsInvoking("createTutor"));
		Assert.True(scene.gameView.IsInvoking("updateLongTermChallengeExpireTime"));
		// the neighbour button, greyed during the tutorial, can be tapped again
		Assert.True(scene.gameView.neighbourBtn.GetComponent<BoxCollider>().enabled);
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void HudInTheEditorLeavesTheShopNameBlank()
	{
		scene = new StoreScene();
		Open();
		Assert.Equal("Cafe", scene.gameView.tm_shopName.text);
		// Under any platform used so far the HUD shows "Cafe"; after switching to WindowsEditor,
		// updateShopName blanks it.
		Application.platform = RuntimePlatform.WindowsEditor;
		scene.gameView.updateShopName();
		Assert.Equal("", scene.gameView.tm_shopName.text);
	}

	//============================================================================
	//	NPC shop
	//============================================================================

	[Fact]
	public void NpcShopIsVisitedByATapAndLeftForHomeWithNothingSaved()
	{
		scene = new StoreScene();
		Open();
		NPCShop shop = new GameObject("NPCShop").AddComponent<NPCShop>();
		shop.ID = "npc0";
		// a drag over the shop does not enter it
		shop.SendMessage("FingerBegin");
		shop.SendMessage("FingerMove");
		shop.SendMessage("FingerEnd");
		PlayerLoop.RunFrames(2);
		Assert.True(GameData.IsCurrentPlayerShop());

		// Begin and end with no move make a tap, which reloads the scene as the NPC's shop:
		// "Corner Cafe", one host table and one parking item 1/1_0.
		shop.SendMessage("FingerBegin");
		shop.SendMessage("FingerEnd");
		Assert.True(Reopened(ShopOwnerType.NPC), "the NPC shop opens");
		Assert.Equal("Corner Cafe", GameData.CurrentPlayerData.playerName);
		Assert.Single(scene.store.hostTables);
		Assert.Equal(1, Store.GetNumParkingItems("1", "1_0"));
		// The save files are captured before the save calls and compared after them, showing that
		// saving while visiting the NPC shop leaves both files untouched.
		string playerSave = File.ReadAllText(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml");
		string storeSave = File.ReadAllText(CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml");
		GameData.SavePlayerData();
		Store.SaveCurrentStoreData(true, true, true);
		Assert.Equal(playerSave, File.ReadAllText(CrossPlatformManager.DocumentRoot() + "playerData_versioned.xml"));
		Assert.Equal(storeSave, File.ReadAllText(CrossPlatformManager.DocumentRoot() + "storeData_versioned.xml"));

		// The home button reloads the player's shop, which has none of the NPC's parking items.
		Tap(scene.gameView.homeBtn);
		Assert.True(Reopened(ShopOwnerType.Player), "home again");
		Assert.Equal("Cafe", GameData.CurrentPlayerData.playerName);
		Assert.Equal(0, Store.GetNumParkingItems("1", "1_0"));
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Facebook login reward
	//============================================================================

	[Fact]
	public void FacebookLoginOfferedAtLevelSixPaysItsRewardOnce()
	{
		SocialNetworkingController.Init(CurrentPlatformSetting.facebookID);
		scene = new StoreScene();
		// The player starts at level 5, and reaching level 6 shows the AskForLoginFacebook panel.
		GameData.CurrentPlayerData.playerLevel = 5;
		Open();
		new GameObject("AskForLoginFB").AddComponent<AskForLoginFB>();
		FacebookOptionsController options = new GameObject("FacebookOptions").AddComponent<FacebookOptionsController>();
		// The options controller shows its content inside the Facebook options panel's container.
		options.container = Panel(GameDialogPanelType.FacebookOptionsPanel).contentContainer;
		options.loginBtn = new GameObject("loginBtn");
		options.logoutBtn = new GameObject("logoutBtn");
		FacebookOptionsBtn login = Button<FacebookOptionsBtn>("login");
		login.facebookOptionsBtnType = FacebookOptionsBtnType.Login;
		login.facebookOptionsController = options;
		FacebookOptionsBtn logout = Button<FacebookOptionsBtn>("logout");
		logout.facebookOptionsBtnType = FacebookOptionsBtnType.Logout;
		logout.facebookOptionsController = options;

		GameController.GainExp(GameData.LevelExpRequestDatas[6].expNeed - GameData.CurrentPlayerData.playerExp);
		Assert.Equal(6, GameData.CurrentPlayerData.playerLevel);
		Assert.True(Panel(GameDialogPanelType.AskForLoginFacebook).contentContainer.activeSelf);
		int premium = GameData.CurrentPlayerData.premiumCoins;

		// After a login tap and one frame, the player is signed in. The 30 premium coins are added
		// both in memory and in the player save, and the reward flag is saved.
		Tap(login.gameObject);
		PlayerLoop.RunFrame();
		Assert.True(SocialNetworkingController.IsLoggedIn());
		Assert.Equal(premium + 30, GameData.CurrentPlayerData.premiumCoins);
		Assert.True(ServerSyncController.GetInstanceFromVersionedSave<GameStatistics>("GameStatisticsData_versioned.xml").getLoginFBGetReward);
		Assert.Equal(premium + 30, ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").premiumCoins);

		// After a logout and a second login, the coins stay at premium + 30, so the reward is paid
		// once.
		Tap(logout.gameObject);
		Tap(login.gameObject);
		PlayerLoop.RunFrames(30);
		Assert.True(SocialNetworkingController.IsLoggedIn());
		Assert.Equal(premium + 30, GameData.CurrentPlayerData.premiumCoins);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Photo mode
	//============================================================================

	[Fact]
	public void PhotoIsTakenSavedAndSharedAdvancingThePhotoQuest()
	{
		SocialNetworkingController.Init(CurrentPlatformSetting.facebookID);
		// The 2048 x 1024 screen has a 2:1 shape, which the photo display must match.
		Screen.width = 2048;
		Screen.height = 1024;
		scene = new StoreScene();
		Open();
		Application.platform = RuntimePlatform.Android;
		PhotoTakingAndUploadSystem photo = Make<PhotoTakingAndUploadSystem>("PhotoTakingAndUploadSystem");
		photo.DialogDisplay = new GameObject("DialogDisplay").AddComponent<Renderer>();
		// The display starts at 4 x 2. After the photo is taken it becomes 2 x 1, which keeps the
		// screen's 2:1 shape.
		photo.DialogDisplay.transform.localScale = new Vector3(4f, 2f, 1f);
		photo.gameObject.SetActive(true);
		Dictionary<TakePhotoModeBtnType, GameObject> buttons = new Dictionary<TakePhotoModeBtnType, GameObject>();
		// One button is made for each photo-mode button type and linked to the photo system.
		foreach (TakePhotoModeBtnType type in Enum.GetValues(typeof(TakePhotoModeBtnType)))
		{
			TakePhotoModeBtn b = Button<TakePhotoModeBtn>(type.ToString());
			b.takePhotoModeBtnType = type;
			b.photoTakingAndUploadSystem = photo;
			buttons[type] = b.gameObject;
		}
		List<string> completed = new List<string>();
		QuestSystem.OnQuestCompleted += q => completed.Add(q.ID);
		bool shared = false;
		PhotoTakingAndUploadSystem.OnFinishSharePhoto += () => shared = true;

		Tap(scene.gameView.photoBtn);
		Assert.True(GameController.IsInPhotoMode);
		Tap(buttons[TakePhotoModeBtnType.TakePhoto]);
		// Up to 100 frames are allowed for the photo panel to appear; exactly one JPG must then be
		// in the data folder.
		Assert.True(PlayerLoop.RunUntil(() => Panel(GameDialogPanelType.TookPhotoPanel).contentContainer.activeSelf, 100), "the photo is shown");
		Assert.Single(Directory.GetFiles(dataPath, "*.JPG"));
		// the photo is scaled to the screen's shape (2:1)
		Assert.Equal(new Vector3(2f, 1f, 1f), photo.DialogDisplay.transform.localScale);

		// Saving the photo logs the gallery save and completes the TAKE_PHOTO_1 quest.
		string log = Log(() => Tap(buttons[TakePhotoModeBtnType.SavePhoto]));
		Assert.Contains("saved to gallery", log);
		Assert.Contains("TAKE_PHOTO_1", completed);

		// not signed in yet: the post follows the sign-in
		log = Log(() =>
		{
			// No one is signed in yet. Within three frames the post signs in, posts the image and
			// the feed, fires OnFinishSharePhoto and shows MsgDialog.
			Tap(buttons[TakePhotoModeBtnType.PostFaceBook]);
			PlayerLoop.RunFrames(3);
		});
		Assert.True(shared);
		Assert.Contains("image posted", log);
		Assert.Contains("feed posted", log);
		Assert.True(Panel(GameDialogPanelType.MsgDialog).contentContainer.activeSelf);

		// an upload that fails is shown as failed
		Prime31.Facebook.instance.postImageError = "network error";
		Tap(buttons[TakePhotoModeBtnType.PostFaceBook]);
		PlayerLoop.RunFrames(3);
		Prime31.Facebook.instance.postImageError = null;
		Assert.True(Panel(GameDialogPanelType.MsgDialog2).contentContainer.activeSelf);
		Assert.False(Panel(GameDialogPanelType.PurchaseLoadingDialog).contentContainer.activeSelf);

		// CloseDialog then Close leave photo mode and hide the photo panel.
		Tap(buttons[TakePhotoModeBtnType.CloseDialog]);
		Tap(buttons[TakePhotoModeBtnType.Close]);
		Assert.False(GameController.IsInPhotoMode);
		Assert.False(Panel(GameDialogPanelType.TookPhotoPanel).contentContainer.activeSelf);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Main menu and options
	//============================================================================

	[Fact]
	public void SoundSwitchedOffInTheOptionsSilencesTheGameAndStaysOffAfterAReload()
	{
		scene = new StoreScene();
		Open();
		GameObject optionsItem = MenuItem(MainMenuBtnType.Options);
		OptionsController options = Make<OptionsController>("Options");
		options.sfxBtn = OnOffButton("sfx");
		options.bgmBtn = OnOffButton("bgm");
		options.highResBtn = OnOffButton("highRes");
		options.gameObject.SetActive(true);
		OptionsBtn sfx = Button<OptionsBtn>("sfxBtn");
		sfx.optionsBtnType = OptionsBtnType.SFX;
		sfx.optionsController = options;
		// Sound is on before the options are touched; the SFX button is linked to the options
		// controller made above.
		Assert.True(AudioController.IsSoundOn());

		Tap(GameObject.Find("mainMenuBtn"));
		Assert.True(Panel(GameDialogPanelType.MainMenuDialog).contentContainer.activeSelf);
		Tap(optionsItem);
		Assert.True(Panel(GameDialogPanelType.OptionsDialog).contentContainer.activeSelf);
		// The switch reads "ON" at first. One tap turns the sound off, shows "OFF" and saves
		// canSFX as false.
		Assert.Equal("ON", options.sfxBtn.GetComponentInChildren<TextMesh>().text);
		Tap(sfx.gameObject);

		Assert.False(AudioController.IsSoundOn());
		Assert.Equal("OFF", options.sfxBtn.GetComponentInChildren<TextMesh>().text);
		Assert.False(ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml").canSFX);

		// a new run: the sound starts on, the saved option switches it off as the store starts
		scene.Leave();
		AudioController.ToggleSound();
		scene = new StoreScene();
		Open();
		Assert.False(AudioController.IsSoundOn());
		Assert.Empty(PlayerLoop.exceptions);
	}

	[Fact]
	public void StaffRemindersSwitchedOffOnTheNotificationPageAreNotScheduledOnPause()
	{
		AndroidRun();
		scene = new StoreScene();
		StaffOnDuty("waiter0");
		Open();
		GameObject notificationItem = MenuItem(MainMenuBtnType.Notification);
		NotificationOptionsController options = Make<NotificationOptionsController>("NotificationOptions");
		options.foodBtn = OnOffButton("food");
		options.staffBtn = OnOffButton("staff");
		options.gameObject.SetActive(true);
		NotificationBtn staff = Button<NotificationBtn>("staffBtn");
		staff.notificationBtnType = NotificationBtnType.Staff;
		staff.notificationOptionsController = options;
		// As a baseline, a pause with the waiter on duty schedules StaffNotification; the resume
		// after it returns to normal play.
		Assert.Contains("StaffNotification", Log(() => PlayerLoop.SendApplicationPause(true)));
		PlayerLoop.SendApplicationPause(false);

		Tap(GameObject.Find("mainMenuBtn"));
		Tap(notificationItem);
		Assert.True(Shown(GameDialogPanelType.NotificationPanel));
		Assert.Equal("ON", options.staffBtn.GetComponentInChildren<TextMesh>().text);
		// Tapping the staff switch shows "OFF" and saves staffNotification as false. The next
		// pause then schedules neither staff reminder.
		Tap(staff);

		Assert.Equal("OFF", options.staffBtn.GetComponentInChildren<TextMesh>().text);
		Assert.False(ServerSyncController.GetInstanceFromVersionedSave<OptionsData>("OptionsData_versioned.xml").staffNotification);
		string log = Log(() => PlayerLoop.SendApplicationPause(true));
		Assert.DoesNotContain("StaffNotification", log);
		Assert.DoesNotContain("StaffRechargedNotification", log);
		Assert.Empty(PlayerLoop.exceptions);
	}

	//============================================================================
	//	Naming the café
	//============================================================================

	[Fact]
	public void CafeRenamedThroughTheKeyboardIsShownOnTheHud()
	{
		// On Android, renaming goes through the touch-screen keyboard that KeyboardController
		// holds.
		Application.platform = RuntimePlatform.Android;
		scene = new StoreScene();
		Open();
		InputCafeNameViewController naming = new GameObject("InputCafeName").AddComponent<InputCafeNameViewController>();
		naming.nameLabel = new GameObject("nameLabel").AddComponent<TextMesh>();
		InputCafeNameBtn confirm = Button<InputCafeNameBtn>("confirm");
		confirm.inputCafeNameBtnType = InputCafeNameBtnType.Confirm;
		confirm.inputCafeNameViewController = naming;
		GameObject rename = MenuItem(MainMenuBtnType.RenameCafe);
		PlayerLoop.RunFrame();

		Tap(GameObject.Find("mainMenuBtn"));
		Tap(rename);
		// Tapping the rename item closes the main menu and opens the café-name panel.
		Assert.False(Panel(GameDialogPanelType.MainMenuDialog).contentContainer.activeSelf);
		Assert.True(Panel(GameDialogPanelType.InputCafeName).contentContainer.activeSelf);
		Wait(0.2f);
		// the player types on the phone's keyboard; the name keeps its first 8 characters
		TouchScreenKeyboard keyboard = (TouchScreenKeyboard)typeof(KeyboardController).GetField("iphoneKeyBoard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(KeyboardController.sharedInstance);
		Assert.Equal("Cafe", keyboard.text);
		// Confirming an empty name shows MsgDialog and leaves the naming panel open.
		keyboard.text = "";
		PlayerLoop.RunFrame();
		Tap(confirm.gameObject);
		Assert.True(Panel(GameDialogPanelType.MsgDialog).contentContainer.activeSelf);
		// "Blue Bistro" has 11 characters, and the label keeps the first 8: "Blue Bis".
		keyboard.text = "Blue Bistro";
		PlayerLoop.RunFrame();
		Assert.Equal("Blue Bis", naming.nameLabel.text);
		// Confirming closes the panel, puts the name on the HUD and in the player save, and ends
		// keyboard input.
		Tap(confirm.gameObject);

		Assert.False(Panel(GameDialogPanelType.InputCafeName).contentContainer.activeSelf);
		Assert.Equal("Blue Bis", scene.gameView.tm_shopName.text);
		Assert.Equal("Blue Bis", ServerSyncController.GetInstanceFromVersionedSave<PlayerData>("playerData_versioned.xml").playerName);
		Assert.False(KeyboardController.sharedInstance.isGettingInput);
		Assert.Empty(PlayerLoop.exceptions);
	}
}
