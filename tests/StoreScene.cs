/*
 * Builds, for tests, the store level as the game expects it: the first scene's persistent objects,
 * prefabs registered in Resources under the paths the game loads, and the store's components with
 * their fields set by hand. Open installs Build as the builder for the "store" level, loads it and
 * runs one frame; Leave calls the private GameController.ResetGameData through reflection and
 * loads "initialization" with no builder. Build makes each root inactive, sets its fields, records
 * it in a list and activates the list at the end, so every Awake sees its wiring and the roots
 * wake in a fixed order. Wire fills the remaining public fields by reflection, and most helpers
 * return the objects they make so callers can hang more on them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The "store" scene as the code expects it, for the tests: the
/// persistent objects of the first scene, the prefabs the store's jobs instantiate, and the scene's
/// objects with their inspector wiring, made inactive and then activated in the order the code needs
/// (GameView before GameController, the Store's data before the Starts). The data is the shipped
/// Resources/XML. Art is blank: renderers, text meshes and colliders where the code reads or switches
/// them.
/// </summary>
public class StoreScene
{
	// The 9 x 7 floor: cells at x 0..6, z 0..8, the door in the front wall at x 3.
	public Store store;
	/// <summary>
	/// These references are set only by Build, so they stay null until Open has loaded the store;
	/// tests use them to reach the scene's systems.
	/// </summary>
	public GameController gameController;
	public GameView gameView;
	public InventorySystem inventory;
	public MarketSystem market;
	public ProductSystem productSystem;
	public StaffManager staffManager;
	public VIPSystem vipSystem;
	public InteractiveEventSystem interactiveEvents;
	/// <summary>
	/// The interactive events' appear points, kept for tests that place or check an event.
	/// </summary>
	public GameObject[] eventSpots;
	public GenOfflineRewardSystem offlineRewards;
	public FunctionalItemManager functionalItems;
	public TouchOrbit touchOrbit;
	public FingerManager fingerManager_facility;
	public Camera cam;
	/// <summary>
	/// Both challenge pages are built before GameView and handed to GameView and GameController
	/// alike.
	/// </summary>
	public ShortTermChallengeViewController shortChallengePage;
	public LongTermChallengeViewController longChallengePage;
	public ShopInfoViewController shopInfo;
	public VIPDialogController vipBook;
	public EnvironmentBonusSystem streetGift;
	public ChallengeTutorialViewController challengeTutorial;
	/// <summary>
	/// Stays null unless withChallengeNewspaper was true when Build ran.
	/// </summary>
	public ChallengeNewsViewController challengeNews;
	/// <summary>
	/// Set before Open to have the challenge newspaper in the scene: at the store's start it tells of
	/// the levels a challenge raised and, once the tutorial is done, brings random news 2 times in 3.
	/// </summary>
	public bool withChallengeNewspaper;

	/// <summary>
	/// As the first scene does: its persistent objects wake, then GameData.Init reads the data.
	/// </summary>
	public StoreScene()
	{
		// FirstScene returns at once when the challenge controller already exists, so a second
		// StoreScene reuses the persistent objects.
		FirstScene();
		GameData.Init(ShopOwnerType.Player);
		// A new player's shop has no name until the naming dialog, which this scene does not hold.
		GameData.CurrentPlayerData.playerName = "Cafe";
		// Saving at once writes the name into the player save, so later reads of the save keep it.
		GameData.SavePlayerData();
	}

	/// <summary>
	/// The first scene's persistent objects, then the level load that builds the store; Awake has run
	/// when this returns, Start runs on the next frame.
	/// </summary>
	public StoreScene Open()
	{
		// Resources.Load gives null until RegisterPrefabs has registered table_1, so that path
		// marks whether the prefabs exist and they are registered only when it is missing.
		if (!Resources.Load("prefabs/furniture/table_1"))
		{
			RegisterPrefabs();
		}
		// Rebuilds the persistent objects only if the challenge controller is gone.
		FirstScene();
		// The builder must be in place before LoadLevel, which calls it with the level name; any
		// other name than "store" loads an empty level.
		Application.sceneBuilder = name =>
		{
			if (name == "store")
			{
				Build();
			}
		};
		Application.LoadLevel("store");
		// Awake has run inside Build's activation loop; this frame runs the Starts.
		PlayerLoop.RunFrame();
		return this;
	}

	/// <summary>
	/// As leaving the store does: GameController.ResetGameData, then the next level.
	/// </summary>
	public void Leave()
	{
		// ResetGameData is private and static, so it is found through reflection and invoked with
		// no target and no arguments.
		typeof(GameController).GetMethod("ResetGameData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		// With no builder the "initialization" load makes nothing, and the store's objects are
		// left behind.
		Application.sceneBuilder = null;
		Application.LoadLevel("initialization");
		PlayerLoop.RunFrame();
		// Drops the reference to the Store that belonged to the left level.
		store = null;
	}

	//============================================================================
	//	Objects
	//============================================================================

	public static GameObject Prefab(string path)
	{
		GameObject go = new GameObject(path);
		// The object is registered under its path and returned, so callers add components to the
		// very object that loads under that path.
		Resources.Register(path, go);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		// Set after parenting, so the position is relative to the parent: a child at (0, 0, -1.5)
		// under the door at (3, 0, -0.5) stands at (3, 0, -2).
		go.transform.localPosition = localPosition;
		return go;
	}

	public static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		// Deactivated before any component is added, so no component's Awake runs here.
		go.SetActive(false);
		return go;
	}

	/// <summary>An inactive root with the component, so fields are set before Awake.</summary>
	static T Add<T>(List<GameObject> order, string name) where T : Component
	{
		GameObject go = Inactive(name);
		// The list records activation order; Build activates it in the order the Add calls were
		// made.
		order.Add(go);
		return go.AddComponent<T>();
	}

	static Material Mat()
	{
		// Every blank material is the same loaded asset.
		return (Material)Resources.Load("test/material", typeof(Material));
	}

	static TextMesh Text(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<TextMesh>();
	}

	/// <summary>A HUD button: shown by its renderer's alpha, tapped through its collider.</summary>
	static GameObject Button(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Renderer>();
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>A dot of a book's page bar.</summary>
	static GameObject PageIcon(string path)
	{
		GameObject icon = Prefab(path);
		icon.AddComponent<DisplayPageIcon>();
		return icon;
	}

	static TweenElement[] Tweens(GameObject parent, int n)
	{
		TweenElement[] te = new TweenElement[n];
		// Each element gets its own child panel, named by its index, so an index picks a fixed
		// panel: Tweens(hud, 13) gives panel0 to panel12.
		for (int i = 0; i < n; i++)
		{
			te[i] = new TweenElement();
			te[i].mainObject = Child(parent, "panel" + i);
			te[i].scaleOrgSize = Vector3.one;
		}
		return te;
	}

	/// <summary>
	/// A dialog: the panel registers its type in Awake; the content (with its two texts) shows and
	/// hides.
	/// </summary>
	static GameDialogPanel Dialog(List<GameObject> order, GameDialogPanelType type)
	{
		GameDialogPanel panel = Add<GameDialogPanel>(order, type.ToString());
		panel.panelType = type;
		GameObject content = Child(panel.gameObject, "content");
		// The content starts hidden and is the tween's main object, so showing and hiding the
		// dialog moves and toggles the content while the panel root stays active.
		content.SetActive(false);
		panel.contentContainer = content;
		panel.tweenElement = new TweenElement();
		panel.tweenElement.mainObject = content;
		panel.tweenElement.scaleOrgSize = Vector3.one;
		panel.dialogInfo = new DialogInfo();
		// The panel's own renderer is its background.
		panel.dialogBg = panel.gameObject.AddComponent<Renderer>();
		GameDialogInfo info = content.AddComponent<GameDialogInfo>();
		info.description1 = Text(content, "description1");
		info.description2 = Text(content, "description2");
		return panel;
	}

	//============================================================================
	//	The first scene ("initialization") keeps these: the Player's builder makes them (MichelinController
	//	on the challenge controller's object), with the challenge settings below
	//============================================================================

	static void FirstScene()
	{
		if (ChallengeSystemController.sharedInstance)
		{
			return;
		}
		// the save server is out of reach
		List<GameObject> scene = new List<GameObject>();
		// BuildPersistent fills the list with the first scene's roots and applies
		// ChallengeSettings to the challenge controller it makes.
		Boot.InitializationScene.BuildPersistent("http://127.0.0.1:9/api.php", ChallengeSettings, scene);
		// The roots are activated in the order BuildPersistent listed them.
		foreach (GameObject go in scene)
		{
			go.SetActive(true);
		}
	}

	//============================================================================
	//	The store scene
	//============================================================================

	void Build()
	{
		// Every Add below appends to this list, and the loop at the end activates it in that
		// order, so a root added earlier wakes first.
		List<GameObject> order = new List<GameObject>();

		// the camera looks straight down on the floor
		GameObject camGO = new GameObject("Main Camera");
		camGO.tag = "MainCamera";
		cam = camGO.AddComponent<Camera>();
		cam.orthographic = true;
		// An orthographic size of 5 is half the view's height, so from (3, 20, 4) looking down the
		// camera sees z from -1 to 9, the floor's rows 0 to 8 with a margin.
		cam.orthographicSize = 5f;
		camGO.transform.position = new Vector3(3f, 20f, 4f);
		camGO.transform.eulerAngles = new Vector3(90f, 0f, 0f);

		// the walking grid reaches two cells out into the street
		PathGridComponent pathGrid = Add<PathGridComponent>(order, "PathGrid");
		// The grid's corner sits half a cell before x 0 and two and a half before z 0, so two rows
		// of cells lie in the street before the floor: the door's enter point at z -2 is on one of
		// them.
		pathGrid.transform.position = new Vector3(-0.5f, 0f, -2.5f);
		pathGrid.m_numberOfRows = 14;
		pathGrid.m_numberOfColumns = 8;
		// The path manager keeps the name the game looks it up by and is tied to this grid; it
		// takes up to 20 path requests a frame.
		PathManagerComponent pm = Add<PathManagerComponent>(order, "PathManager_quick");
		pm.m_pathGridComponent = pathGrid;
		pm.m_maxNumberOfRequestsPerFrame = 20;
		// The checker prefab is registered by RegisterPrefabs, which Open runs before Build; the
		// staff path checker and the door's path checker share it.
		CheckPathHelper p_checkPathHelper = (CheckPathHelper)Resources.Load("test/checkPathHelper", typeof(CheckPathHelper));
		StaffPathChecker spc = Add<StaffPathChecker>(order, "StaffPathChecker");
		spc.terrainComponent = pathGrid;
		spc.p_checkPathHelper = p_checkPathHelper;

		// camera rig and touches
		TouchLocalMovement panAgent = Add<TouchLocalMovement>(order, "CamPanAgent");
		touchOrbit = Add<TouchOrbit>(order, "CameraRig");
		touchOrbit.cameraPanAgent = panAgent;
		// The rig carries a camera of its own besides the main camera.
		touchOrbit.gameObject.AddComponent<Camera>();
		FingerManager fingerManager_UIs = Add<FingerManager>(order, "FingerManager_UIs");
		// Both finger managers cast from the main camera; the facility manager gets a pass layer
		// of 1.
		fingerManager_UIs.cam = cam;
		fingerManager_facility = Add<FingerManager>(order, "FingerManager_facility");
		fingerManager_facility.cam = cam;
		fingerManager_facility.passLayer = 1;
		CameraManager cameraManager = Add<CameraManager>(order, "CameraManager");
		CameraManager.CameraUnit uiCam = new CameraManager.CameraUnit();
		uiCam.camType = CameraType.FaceCamUIs_NonScaled;
		uiCam.cam = cameraManager.gameObject.AddComponent<Camera>();
		// The camera manager has a single unit, the non-scaled UI camera.
		cameraManager.cameraUnits = new CameraManager.CameraUnit[] { uiCam };
		NavigationPanelController navigation = Add<NavigationPanelController>(order, "NavigationPanel");
		navigation.tweenElement = Tweens(navigation.gameObject, 3);
		navigation.freeCamBtnsGroup = Child(navigation.gameObject, "freeCamBtns");
		GameObject openPanelBtn = Child(navigation.gameObject, "openPanelBtn");
		openPanelBtn.AddComponent<Renderer>();
		// The open-panel button is a renderer with the orbit-control button on it, without a
		// collider.
		navigation.openPanelBtn = openPanelBtn.AddComponent<Btn_TouchOrbitControl>();
		navigation.openFreeCamPanelBtn = Button(navigation.gameObject, "openFreeCamPanelBtn");
		navigation.freeCamBtn = Button(navigation.freeCamBtnsGroup, "freeCamBtn").AddComponent<Btn_TouchOrbitControl>();
		navigation.panCamBtn = Button(navigation.freeCamBtnsGroup, "panCamBtn").AddComponent<Btn_TouchOrbitControl>();
		FreeCamController freeCam = Add<FreeCamController>(order, "FreeCamController");
		freeCam.touchOrbit = touchOrbit;
		freeCam.touchLocalMovement = panAgent;
		freeCam.navigationPanelController = navigation;
		freeCam.touchOrbitControl = touchOrbit.gameObject.AddComponent<TouchOrbitControl>();
		freeCam.touchOrbitControl.touchOrbit = touchOrbit;
		// One tile object serves as the selection icon and as both floor grid prefabs below.
		GameObject selectionIcon = Prefab("test/tile");
		selectionIcon.AddComponent<Renderer>();
		Add<SelectionSystem>(order, "SelectionSystem").displayIcon = selectionIcon;
		Add<ExpendAreaIcon_Controller>(order, "ExpendAreaIcon");

		// systems; OfflineEarningController hears StaffManager read its data
		Add<OfflineEarningController>(order, "OfflineEarningController");
		staffManager = Add<StaffManager>(order, "StaffManager");
		staffManager.staffPathChecker = spc;
		staffManager.container_staffs = Child(staffManager.gameObject, "staffs").transform;
		Add<StaffServiceManager>(order, "StaffServiceManager");
		StaffBookController staffBook = Add<StaffBookController>(order, "StaffBook");
		StaffSelection card = Child(staffBook.gameObject, "slot").AddComponent<StaffSelection>();
		// Wire at depth 0 gives the card its GameObject, Transform, string, array and list fields,
		// among them the preparing block page, which is then hidden.
		Wire(card, 0);
		card.preparingBlockPage.SetActive(false);
		// A single slot, so each page of the staff book shows one staff member.
		staffBook.selectionBtn = new GameObject[] { card.gameObject };
		staffBook.tweenElement = Tweens(staffBook.gameObject, 1)[0];
		staffBook.loadingScreen = Child(staffBook.gameObject, "loading");
		staffBook.bgRd = staffBook.gameObject.AddComponent<Renderer>();
		// Empty renderer arrays, so code looping over them finds nothing to tint.
		staffBook.selectionRd = new Renderer[0];
		staffBook.selectionPrepareRd = new Renderer[0];
		staffBook.displayBar = Child(staffBook.gameObject, "pageBar");
		staffBook.displayPageIcon = PageIcon("test/staffPageIcon");
		staffBook.displaySelectPageIcon = PageIcon("test/staffSelectedPageIcon");
		staffBook.nextPageBtn = Child(staffBook.gameObject, "next");
		staffBook.prevPageBtn = Child(staffBook.gameObject, "prev");
		productSystem = Add<ProductSystem>(order, "ProductSystem");
		productSystem.productBookController = BuildProductBook(Child(productSystem.gameObject, "ProductBook"));
		inventory = Add<InventorySystem>(order, "InventorySystem");
		BuildInventory(inventory);
		market = Add<MarketSystem>(order, "MarketSystem");
		TutorSystem tutorSystem = Add<TutorSystem>(order, "TutorSystem");
		QuestSystem quests = Add<QuestSystem>(order, "QuestSystem");
		// The quest infos come from this Resources path, and the three slots from QuestGroups.
		quests.defaultResDataPath = "XML/DefaultQuestInfoData";
		quests.activeQuestGroups = QuestGroups();
		Add<QuestCheckingManager>(order, "QuestCheckingManager");
		QuestDialogViewController questDialog = Add<QuestDialogViewController>(order, "QuestDialogViewController");
		GameDialogPanel questPanel = Dialog(order, GameDialogPanelType.QuestDialog);
		for (int i = 0; i < 3; i++)
		{
			// Three quest bars under the quest dialog's content, one for each quest group.
			questDialog.displayQuestBar.Add(QuestBar(questPanel.contentContainer, "quest" + i));
		}
		questDialog.refreshPriceText = Text(questPanel.contentContainer, "refreshPrice");
		questDialog.displayCompleteQuest = QuestBar(Dialog(order, GameDialogPanelType.QuestCompleteDialog).contentContainer, "completed");
		GameDialogPanel newsPanel = Dialog(order, GameDialogPanelType.NewsDialog);
		NewsSystem news = Add<NewsSystem>(order, "NewsSystem");
		// The news buttons sit under the news dialog's content, so they hide with it.
		news.nextPageBtn = Button(newsPanel.contentContainer, "next");
		news.prevPageBtn = Button(newsPanel.contentContainer, "prev");
		news.goToTargetPageBtn = Button(newsPanel.contentContainer, "goTarget");
		news.btnWording = Text(news.goToTargetPageBtn, "wording");
		// News pages are placed at this child of the content.
		news.genNewsPos = Child(newsPanel.contentContainer, "page").transform;
		GameDialogPanel salesPanel = Dialog(order, GameDialogPanelType.SalesTutor);
		SalesTutorDialogInfo sales = salesPanel.contentContainer.AddComponent<SalesTutorDialogInfo>();
		sales.titleText = Text(salesPanel.contentContainer, "title");
		sales.descText = Text(salesPanel.contentContainer, "desc");
		sales.displayIconRen = Child(salesPanel.contentContainer, "icon").AddComponent<Renderer>();
		sales.button = Button(salesPanel.contentContainer, "toTarget");
		sales.btnText = Text(sales.button, "text");
		// The sales tutorial's button sends the tutorial to its target.
		TutorBtn toTarget = sales.button.AddComponent<TutorBtn>();
		toTarget.tutorBtnType = TutorBtnType.ToTarget;
		toTarget.tutorSystem = tutorSystem;
		GameFeatureTrialController trials = Add<GameFeatureTrialController>(order, "GameFeatureTrialController");
		trials.defaultResDataPath = "XML/DefaultFeatureTrialData";
		trials.saveFileName = "FeatureTrialData_versioned.xml";
		RemindSystem remind = Add<RemindSystem>(order, "RemindSystem");
		// Three places for remind icons, and one icon prefab each for events, VIP arrivals and
		// short challenges.
		remind.remindIconPlace = new GameObject[] { Child(remind.gameObject, "place0"), Child(remind.gameObject, "place1"), Child(remind.gameObject, "place2") };
		remind.interactiveEventRemindIcon = RemindIcon("test/remindEvent", RemindIconType.InteractiveEvent);
		remind.vipArriveRemindIcon = RemindIcon("test/remindVIP", RemindIconType.VIP);
		remind.shortChallengeRemindIcon = RemindIcon("test/remindChallenge", RemindIconType.ShortChallenge);
		vipSystem = Add<VIPSystem>(order, "VIPSystem");
		vipSystem.tm_vipNames = new TextMesh[] { Text(vipSystem.gameObject, "vipName") };
		vipSystem.focusCam = new GameObject("focusCam").transform;
		interactiveEvents = Add<InteractiveEventSystem>(order, "InteractiveEventSystem");
		// the event spots stand in the street, out of the walking grid
		eventSpots = new GameObject[] { Child(interactiveEvents.gameObject, "1", new Vector3(-3f, 0f, 4f)) };
		interactiveEvents.appearPoint = eventSpots;
		interactiveEvents.arrowPrefab = Prefab("test/eventArrow");
		offlineRewards = Add<GenOfflineRewardSystem>(order, "GenOfflineRewardSystem");
		functionalItems = Add<FunctionalItemManager>(order, "FunctionalItemManager");
		EnviromentSystem env = Add<EnviromentSystem>(order, "EnviromentSystem");
		// the street's plot (XML/EnviromentData)
		env.growPlace = new GameObject[] { Child(env.gameObject, "GrowPlace0", new Vector3(-4f, 0f, 10f)) };
		streetGift = Add<EnvironmentBonusSystem>(order, "EnvironmentBonusSystem");
		// The street gift can be tapped through its collider, which reaches the bonus system
		// through the active button.
		streetGift.giftObj = Child(streetGift.gameObject, "gift", new Vector3(-2f, 0f, 6f));
		streetGift.giftObj.AddComponent<BoxCollider>();
		streetGift.giftObj.AddComponent<EnvironmentBonusActiveBtn>().environmentBonusSystem = streetGift;

		// Plain dialogs, each made only so that its panel registers its type when it wakes.
		foreach (GameDialogPanelType type in new[] { GameDialogPanelType.MsgDialog, GameDialogPanelType.YesNoPanel,
			GameDialogPanelType.NoticeBoard, GameDialogPanelType.OfflineEarning, GameDialogPanelType.PurchaseLoadingDialog,
			GameDialogPanelType.NotEnoughPremiumCoinsDialog, GameDialogPanelType.MsgDialog2, GameDialogPanelType.PurchaseDialog,
			GameDialogPanelType.ConventCoinsDialog, GameDialogPanelType.PetCafeBonusDialog, GameDialogPanelType.AskForLoginFacebook,
			GameDialogPanelType.FacebookOptionsPanel, GameDialogPanelType.TookPhotoPanel, GameDialogPanelType.InputCafeName,
			GameDialogPanelType.MainMenuDialog, GameDialogPanelType.OptionsDialog, GameDialogPanelType.NotificationPanel })
		{
			Dialog(order, type);
		}
		GameDialogPanel notEnoughCoins = Dialog(order, GameDialogPanelType.NotEnoughCoinsDialog);
		// The not-enough-coins dialog carries a convert button in its content.
		Child(notEnoughCoins.contentContainer, "convert").AddComponent<ConvertGameCoinsBtn>();
		market.sellingBelongedPanel = Dialog(order, GameDialogPanelType.SellingDialog);
		// the expansion dialog: both prices and a buy button for each
		market.expandBelongedPanel = Dialog(order, GameDialogPanelType.ExpendAreaDialog);
		// The expansion controller sits on the expansion panel, with its texts and buttons in the
		// panel's content.
		ExpandAreaDialogController expand = market.expandBelongedPanel.gameObject.AddComponent<ExpandAreaDialogController>();
		GameObject ec = market.expandBelongedPanel.contentContainer;
		expand.title = Text(ec, "title");
		expand.coinsDialog_Text = Text(ec, "coins");
		expand.premiumCoinsDialo_Text = Text(ec, "premiumCoins");
		expand.coinsBuyBtn = Button(ec, "buyByCoins");
		expand.premiumCoinsBtn = Button(ec, "buyByPremiumCoins");
		GameDialogPanel productLevelUp = Dialog(order, GameDialogPanelType.ProductLevelUpDialog);
		// The level-up dialog of a dish: its name, icon, three rating stars and the three gifts
		// with their texts.
		ProductLevelUpDialog plud = productLevelUp.gameObject.AddComponent<ProductLevelUpDialog>();
		GameObject plc = productLevelUp.contentContainer;
		plud.productNameText = Text(plc, "name");
		plud.productIcon = Child(plc, "icon").AddComponent<Renderer>();
		plud.productLvRating = new Renderer[] { Child(plc, "star0").AddComponent<Renderer>(), Child(plc, "star1").AddComponent<Renderer>(), Child(plc, "star2").AddComponent<Renderer>() };
		plud.ratingOnMat = Mat();
		plud.ratingOffMat = Mat();
		plud.coinsIcon = Child(plc, "coinsIcon");
		plud.expIcon = Child(plc, "expIcon");
		plud.pcoinsIcon = Child(plc, "pcoinsIcon");
		plud.giftCoinsText = Text(plud.coinsIcon, "coins");
		plud.giftExpText = Text(plud.expIcon, "exp");
		plud.giftPCoinsText = Text(plud.pcoinsIcon, "pcoins");
		// One appliance panel for each of the two product states, each with a button for every
		// value of the ManageType enum, so a new enum value gets a button too.
		foreach (ProductLifeCycleState state in new[] { ProductLifeCycleState.Waiting, ProductLifeCycleState.Voided })
		{
			ProductCreatorManagePanel pcmp = Add<ProductCreatorManagePanel>(order, "ManageAppliance" + state);
			pcmp.managedProductLifeCycleState = state;
			pcmp.tweenElement = Tweens(pcmp.gameObject, 1)[0];
			pcmp.contentContainer = pcmp.tweenElement.mainObject;
			// The content is the tween's panel and starts hidden.
			pcmp.contentContainer.SetActive(false);
			pcmp.bgDialog = pcmp.gameObject.AddComponent<Renderer>();
			foreach (ProductCreator_ManageAppliance_Button.ManageType type in Enum.GetValues(typeof(ProductCreator_ManageAppliance_Button.ManageType)))
			{
				ProductCreator_ManageAppliance_Button b = Button(pcmp.contentContainer, type.ToString()).AddComponent<ProductCreator_ManageAppliance_Button>();
				b.manageType = type;
				b.belongedPanel = pcmp;
			}
		}
		ProductCounterManagePanel counterPanel = Add<ProductCounterManagePanel>(order, "ManageCounter");
		counterPanel.panelType = ProductCounterManageType.ProductPoolManagement;
		counterPanel.tweenElement = Tweens(counterPanel.gameObject, 1)[0];
		counterPanel.contentContainer = counterPanel.tweenElement.mainObject;
		counterPanel.contentContainer.SetActive(false);
		counterPanel.bgDialog = counterPanel.gameObject.AddComponent<Renderer>();
		// The counter panel gets a button for every value of its own ManageType enum.
		foreach (ProductCounterManagePanel_Button.ManageType type in Enum.GetValues(typeof(ProductCounterManagePanel_Button.ManageType)))
		{
			ProductCounterManagePanel_Button b = Button(counterPanel.contentContainer, type.ToString()).AddComponent<ProductCounterManagePanel_Button>();
			b.manageType = type;
			b.belongedPanel = counterPanel;
		}
		GameDialogPanel levelUp = Dialog(order, GameDialogPanelType.LevelUpDialog);
		LevelUpDialogController luc = levelUp.gameObject.AddComponent<LevelUpDialogController>();
		luc.belongedPanel = levelUp;
		luc.coinsIcon = Child(levelUp.contentContainer, "coinsIcon");
		luc.pCoinsIcon = Child(levelUp.contentContainer, "pCoinsIcon");
		luc.coinsText = Text(luc.coinsIcon, "coins");
		luc.pCoinsText = Text(luc.pCoinsIcon, "pCoins");

		// the shop
		GameObject floorGO = Inactive("FloorGrid");
		order.Add(floorGO);
		GridSystem floor = floorGO.AddComponent<GridSystem>();
		// "Floor" is the gridSystemID the shipped category data gives, so items of those
		// categories go on this grid.
		floor.ID = "Floor";
		floor.pt_left = Child(floorGO, "left").transform;
		floor.pt_right = Child(floorGO, "right").transform;
		floor.pt_up = Child(floorGO, "up").transform;
		floor.pt_down = Child(floorGO, "down").transform;
		// Both grid prefabs are the tile, so the grid displays through the same selection icon.
		floor.p_grid1 = selectionIcon.transform;
		floor.p_grid2 = selectionIcon.transform;

		store = Add<Store>(order, "Store");
		GameObject storeGO = store.gameObject;
		FurnishingSystem furnishing = storeGO.AddComponent<FurnishingSystem>();
		furnishing.gridSystems = new GridSystem[] { floor };
		CustomerGenerator generator = storeGO.AddComponent<CustomerGenerator>();
		generator.store = store;
		// The door sits in the front wall at x 3, half a cell before the first floor row.
		GameObject doorGO = Child(storeGO, "Door", new Vector3(3f, 0f, -0.5f));
		// At local z 0.5 the path checker stands at (3, 0, 0), the first floor cell inside the
		// door.
		PathChecker pathChecker = Child(doorGO, "pathChecker", new Vector3(0f, 0f, 0.5f)).AddComponent<PathChecker>();
		pathChecker.p_checkPathHelp = p_checkPathHelper;
		Door door = doorGO.AddComponent<Door>();
		door.store = store;
		// The enter point at (3, 0, -2) lies on a street row of the walking grid, and the leave
		// point at (3, 0, 0) on the first floor row.
		door.enterPoint = Child(doorGO, "enter", new Vector3(0f, 0f, -1.5f)).AddComponent<StayPoint>();
		door.leavePoint = Child(doorGO, "leave", new Vector3(0f, 0f, 0.5f)).AddComponent<StayPoint>();
		door.pathChecker = pathChecker;
		door.doorPivot = Child(doorGO, "pivot");
		store.door = door;
		store.furnishingSystem = furnishing;
		store.customerGenerator = generator;
		store.vipSystem = vipSystem;
		store.gridComponent = pathGrid;
		// The customer prefab is loaded from the path RegisterPrefabs registered.
		store.p_customers = new GameObject[] { (GameObject)Resources.Load("test/customer") };
		store.groundProps = new GameObject[0];

		Store_Test storeTest = Add<Store_Test>(order, "Store_Test");
		storeTest.store = store;
		storeTest.storeCam = cam;
		storeTest.touchOrbit = touchOrbit;

		// The challenge pages must exist before GameView is given them below.
		BuildChallengePages(order);
		gameView = Add<GameView>(order, "GameView");
		BuildHud(gameView);
		// The functional item panel exists only once BuildHud has run, so it is handed over after
		// it.
		functionalItems.functionalItemPanel = gameView.functionalItemPanel;
		gameView.shortTermChallengeViewController = shortChallengePage;
		gameView.longTermChallengeViewController = longChallengePage;
		gameView.shopInfoViewController = shopInfo;

		gameController = Add<GameController>(order, "GameController");
		gameController.gameView = gameView;
		gameController.inventorySystem = inventory;
		gameController.store = store;
		gameController.fingerManager_UIs = fingerManager_UIs;
		gameController.fingerManager_facility = fingerManager_facility;
		gameController.touchOrbit = touchOrbit;
		gameController.container_coins = new GameObject("coins").transform;
		gameController.shortTermChallengeViewController = shortChallengePage;
		gameController.longTermChallengeViewController = longChallengePage;

		// Each root wakes here, in list order, with its fields already set; children made
		// inactive, such as dialog contents and closed books, stay inactive.
		foreach (GameObject go in order)
		{
			go.SetActive(true);
		}
	}

	/// <summary>The quest dialog's three slots.</summary>
	public static QuestGroup[] QuestGroups()
	{
		// The array index is the group's slot: the Shop group, of the Cooking and Buying types, is
		// order 0.
		return new QuestGroup[]
		{
			new QuestGroup { ID = "Shop", questTypes = new List<string> { "Cooking", "Buying" } },
			new QuestGroup { ID = "Staff", questTypes = new List<string> { "Staff", "Staff2", "Staff3" } },
			new QuestGroup { ID = "Goal", questTypes = new List<string> { "Goal", "Misc" } },
		};
	}

	static QuestViewController QuestBar(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		QuestViewController qvc = go.AddComponent<QuestViewController>();
		// Depth 0 fills the bar's own fields without wiring game components below it.
		Wire(qvc, 0);
		return qvc;
	}

	static GameObject RemindIcon(string path, RemindIconType type)
	{
		GameObject icon = Prefab(path);
		icon.AddComponent<Renderer>();
		// The icon's type tells the remind system which kind of reminder it is.
		icon.AddComponent<RemindIconInfo>().remindIconType = type;
		return icon;
	}

	/// <summary>
	/// The HUD: tweenElement 0 top, 1 bottom, 2 VIP OK, 3 VIP name, 4 VIP alert, 5/11 photo panel,
	/// 6 photo frame, 8 home, 9 sandclock, 10 neighbour, 12 challenge notice.
	/// </summary>
	static void BuildHud(GameView view)
	{
		GameObject hud = view.gameObject;
		// Thirteen elements, indices 0 to 12, each with its own panel.
		view.tweenElement = Tweens(hud, 13);
		view.tm_basicCoins = Text(hud, "coins");
		view.tm_premiumCoins = Text(hud, "premiumCoins");
		view.tm_exp = Text(hud, "exp");
		view.tm_lv = Text(hud, "lv");
		view.tm_popularity = Text(hud, "popularity");
		view.tm_shopName = Text(hud, "shopName");
		view.tm_longTermChallengeExpireTime = Text(hud, "longChallengeTime");
		view.expBar_percentage = Child(hud, "expBar");
		view.statsDisplay = Child(hud, "stats");
		view.photoTopFrame = Child(hud, "photoTopFrame");
		view.photoBotFrame = Child(hud, "photoBotFrame");
		view.notificationIcon = Child(hud, "notification");
		view.functionalItemPanel = Child(hud, "functionalItemPanel").AddComponent<FunctionalItemPanel>();
		foreach (FunctionalItemType type in new[] { FunctionalItemType.PickAllCoins, FunctionalItemType.CleanGarbage })
		{
			FunctionalItemBtn fib = Button(view.functionalItemPanel.gameObject, type.ToString()).AddComponent<FunctionalItemBtn>();
			fib.itemType = type;
			fib.iconRen = Child(fib.gameObject, "icon").AddComponent<Renderer>();
		}
		// The functional item panel starts hidden, with one button for picking up all coins and
		// one for cleaning garbage.
		view.functionalItemPanel.gameObject.SetActive(false);

		view.bottomBtnDisplay = Child(hud, "bottomBtns");
		view.staffBtn = Button(hud, "staffBtn");
		view.createBtn = Button(hud, "createBtn");
		view.functionalPanelBtn = Button(hud, "functionalPanelBtn");
		view.neighbourBtn = Button(hud, "neighbourBtn");
		view.newsBtn = Button(hud, "newsBtn");
		view.photoBtn = Button(hud, "photoBtn");
		view.questBtn = Button(hud, "questBtn");
		view.homeBtn = Button(hud, "homeBtn");
		view.PetCafeBonusBtn = Button(hud, "petCafeBonusBtn");
		view.shortTermChallengeBtn = Button(hud, "shortChallengeBtn");
		view.longTermChallengeBtn = Button(hud, "longChallengeBtn");
		// The design button is kept only as a renderer for the HUD to tint.
		view.btn_design = Button(hud, "designBtn").GetComponent<Renderer>();
		view.btn_news = view.newsBtn.GetComponent<Renderer>();
		view.btn_LongTermChallenge = view.longTermChallengeBtn.GetComponent<Renderer>();
		view.btn_ShortTermChallenge = view.shortTermChallengeBtn.GetComponent<Renderer>();
		view.btn_Missions = view.questBtn.GetComponent<Renderer>();
		view.starBarController = Child(hud, "starBar").AddComponent<StarBarController>();
		view.starBarController.go_Star = new List<GameObject> { Child(view.starBarController.gameObject, "star") };
		view.gui3d_neighbourSandclock = Child(hud, "sandclock").AddComponent<RotateAuto>();
		// the tutorial's pointer on the staff button
		GameObject pointer = Prefab("test/tutorPointer");
		pointer.AddComponent<TutorIcon>();
		// All four tutorial pointers are the same prefab.
		view.tutorBtnA = view.tutorBtnB = view.tutorBtnC = view.tutorBtnD = pointer;
		HudButton(view, view.functionalPanelBtn, GameViewBtnType.ToggleFunctionalItemPanel);
		HudButton(view, view.neighbourBtn, GameViewBtnType.VisitNeighbour);
		HudButton(view, view.homeBtn, GameViewBtnType.BackHome);
		HudButton(view, view.photoBtn, GameViewBtnType.ToTakePhotoMode);
		HudButton(view, view.PetCafeBonusBtn, GameViewBtnType.GetPetCafeCoin);
		HudButton(view, Button(hud, "mainMenuBtn"), GameViewBtnType.MainMenu);
		// The VIP OK button lies under tween element 2's panel, so it moves and hides with that
		// panel.
		HudButton(view, Button(view.tweenElement[2].mainObject, "VIP_OK"), GameViewBtnType.VIP_OK);
	}

	static void HudButton(GameView view, GameObject go, GameViewBtnType type)
	{
		GameViewBtn btn = go.AddComponent<GameViewBtn>();
		btn.gameView = view;
		btn.gameViewBtnType = type;
	}

	/// <summary>
	/// InventorySystem: tweenElement 0 book, 1 half book, 2 selected-item panel, 3 stats, 5
	/// external-item panel; the catalogue with nine category tabs and one item slot.
	/// </summary>
	static void BuildInventory(InventorySystem inventory)
	{
		GameObject go = inventory.gameObject;
		// Six elements, indices 0 to 5.
		inventory.tweenElement = Tweens(go, 6);
		// Panels 2 and 5 get the furnishing item controller with three buttons each.
		foreach (int i in new[] { 2, 5 })
		{
			FurnishingItemPanel_Controller panel = inventory.tweenElement[i].mainObject.AddComponent<FurnishingItemPanel_Controller>();
			panel.btn = new GameObject[3];
			for (int j = 0; j < 3; j++)
			{
				panel.btn[j] = Button(inventory.tweenElement[i].mainObject, "btn" + j);
			}
		}
		inventory.ib_basicCoins = Text(go, "coins");
		inventory.ib_premiumCoins = Text(go, "premium");

		GameObject bookGO = Child(go, "InventoryBook");
		InventoryBookController book = bookGO.AddComponent<InventoryBookController>();
		// Nine category tabs, indexed by the InventoryPage value, each with a renderer for the
		// selected or unselected material.
		book.inventoryCategoryPage = new GameObject[9];
		for (int i = 0; i < 9; i++)
		{
			book.inventoryCategoryPage[i] = Child(bookGO, "category" + i);
			book.inventoryCategoryPage[i].AddComponent<Renderer>();
		}
		book.categoryPageSelectedMat = (Material)Resources.Load("UI/Materials/selected", typeof(Material));
		book.cateogoryPageUnselectedMat = (Material)Resources.Load("UI/Materials/unselected", typeof(Material));
		book.prevPageBtn = Child(bookGO, "prev");
		book.nextPageBtn = Child(bookGO, "next");
		book.inventoryLimitedItemLock = Child(bookGO, "lock").AddComponent<InventoryLimitedItemLock>();
		InventoryLimitedItemLock slotLock = book.inventoryLimitedItemLock;
		slotLock.LvReqSentense = Child(slotLock.gameObject, "lvReq");
		slotLock.unlockLv = Text(slotLock.LvReqSentense, "lv");
		slotLock.buyBtn = Button(slotLock.gameObject, "buy");
		slotLock.buyBtn.AddComponent<InventoryBuyLimitSlotBtn>().inventoryLimitedItemLock = slotLock;
		GameObject slot = Child(bookGO, "slot");
		InventoryItemSelectionInfo info = slot.AddComponent<InventoryItemSelectionInfo>();
		// Wire at depth 0 fills the slot info's remaining fields before the slot gets its button.
		Wire(info, 0);
		slot.AddComponent<Renderer>();
		slot.AddComponent<BoxCollider>();
		InventoryItemSelectionBtn slotBtn = slot.AddComponent<InventoryItemSelectionBtn>();
		slotBtn.inventoryItemSelectionInfo = info;
		slotBtn.inventoryBookController = book;
		book.inventorySelectionItem = new GameObject[] { slot };
		inventory.inventoryBookController = book;
		// the book is closed
		inventory.tweenElement[0].mainObject = bookGO;
		bookGO.SetActive(false);
	}

	/// <summary>
	/// The recipe book: five category titles (all and four categories), a page of two dish slots.
	/// </summary>
	static ProductBookController BuildProductBook(GameObject go)
	{
		ProductBookController book = go.AddComponent<ProductBookController>();
		book.tweenElement = new TweenElement();
		book.tweenElement.mainObject = Child(go, "book");
		// The page is the tween's object and starts hidden, so the book opens by its tween.
		book.tweenElement.mainObject.SetActive(false);
		GameObject page = book.tweenElement.mainObject;
		book.productBook = page;
		book.tutor = Child(page, "tutor");
		book.bgMat = page.AddComponent<Renderer>();
		book.coinsText = Text(page, "coins");
		book.pcoinsText = Text(page, "pcoins");
		book.previousPage = Child(page, "previous");
		book.nextPage = Child(page, "next");
		book.displayBar = Child(page, "pageBar");
		book.displayPageIcon = PageIcon("test/pageIcon");
		book.displaySelectPageIcon = PageIcon("test/selectedPageIcon");
		book.categorySelection = new GameObject[5];
		book.selectedCategoryMat = new Material[5];
		book.unselectedCategoryMat = new Material[5];
		// Five category titles, each with its own selected and unselected material, all the same
		// blank asset.
		for (int i = 0; i < 5; i++)
		{
			GameObject title = Button(page, "category" + i);
			ProductBookCategoryTitle pbct = title.AddComponent<ProductBookCategoryTitle>();
			pbct.categoryTitle = Text(title, "title");
			pbct.categoryTitleBg = Text(title, "titleBg");
			book.categorySelection[i] = title;
			book.selectedCategoryMat[i] = Mat();
			book.unselectedCategoryMat[i] = Mat();
		}
		book.productSelection = new GameObject[2];
		book.selectionMat = new Renderer[2];
		book.selectionLockMat = new Renderer[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject slot = Button(page, "slot" + i);
			ProductBookSelectionInfo info = slot.AddComponent<ProductBookSelectionInfo>();
			// The star array is set before Wire, which skips fields that are not null, so Wire
			// leaves it alone and creates the lvLock object that gets a renderer next.
			info.productLvRating = new GameObject[3];
			Wire(info, 0);
			info.lvLock.AddComponent<Renderer>();
			for (int j = 0; j < 3; j++)
			{
				info.productLvRating[j] = Child(slot, "star" + j);
				info.productLvRating[j].AddComponent<Renderer>();
			}
			ProductBookSelectionBtn btn = slot.AddComponent<ProductBookSelectionBtn>();
			btn.productBookSelectionInfo = info;
			btn.productBookController = book;
			book.productSelection[i] = slot;
			// Each slot's own renderer and its lock's renderer are listed for the book to switch
			// materials on.
			book.selectionMat[i] = slot.GetComponent<Renderer>();
			book.selectionLockMat[i] = info.lvLock.GetComponent<Renderer>();
		}
		book.ratingOnMat = Mat();
		book.ratingOffMat = Mat();
		return book;
	}

	//============================================================================
	//	Prefabs: registered before their components are added, so no Awake runs on them
	//============================================================================

	/// <summary>
	/// A piece of furniture fills its cell and blocks it for walking.
	/// </summary>
	static void Body(GameObject go)
	{
		BoxCollider bc = go.AddComponent<BoxCollider>();
		// A 0.9 box in a unit cell leaves 0.05 on each side, so neighbouring pieces do not touch;
		// the centre at 0.5 puts the box's bottom on the ground.
		bc.size = new Vector3(0.9f, 1f, 0.9f);
		bc.center = new Vector3(0f, 0.5f, 0f);
		go.AddComponent<FootprintComponent>();
	}

	static void RegisterPrefabs()
	{
		// the street's buildings (XML/EnviromentData), named as the data names them
		foreach (string building in new[] { "Building0_0", "Building0_1" })
		{
			GameObject b = Prefab("prefabs/enviroment/" + building);
			// Prefab names the object after its whole path; the data refers to the building by its
			// bare name.
			b.name = building;
			b.AddComponent<BuildingInfo>();
		}
		GameObject note = Prefab("prefabs/notes/normalNote");
		NormalNote normalNote = note.AddComponent<NormalNote>();
		normalNote.tm_texts = new TextMesh[] { Text(note, "text0"), Text(note, "text1") };
		GameObject actionNoteGO = Prefab("prefabs/notes/actionNote");
		NormalNote actionNote = actionNoteGO.AddComponent<NormalNote>();
		actionNote.tm_texts = new TextMesh[] { Text(actionNoteGO, "text0") };

		GameObject host = Prefab("prefabs/furniture/hostTable_1");
		// Guests enter the host table from one cell before it and stay one cell behind it.
		GameObject hostEntrance = Child(host, "entrance", new Vector3(0f, 0f, -1f));
		GameObject hostStay = Child(host, "stay", new Vector3(0f, 0f, 1f));
		GameObject hostSelectable = Child(host, "selectable");
		Body(host);
		HostTable h = host.AddComponent<HostTable>();
		h.entrancePoints = new List<EntrancePoint> { hostEntrance.AddComponent<EntrancePoint>() };
		h.stayPoint = hostStay.AddComponent<StayPoint>();
		h.focusPoint = host.transform;
		h.staffDutyStatus = new StaffDutyStatus();
		h.simpleSelectableItem = Selectable(hostSelectable);

		GameObject table = Prefab("prefabs/furniture/table_1");
		GameObject tableAttach = Child(table, "attachPoint", new Vector3(0f, 1f, 0f));
		GameObject tableSelectable = Child(table, "selectable");
		Body(table);
		Table t = table.AddComponent<Table>();
		t.attachPoint = tableAttach.AddComponent<AttachPoint>();
		t.staffDutyStatus = new StaffDutyStatus();
		t.simpleSelectableItem = Selectable(tableSelectable);
		// The table's selectable child gets a collider of its own to be touched through.
		tableSelectable.AddComponent<BoxCollider>();

		// the table is in front (+z); guests come from the sides or behind
		GameObject chair = Prefab("prefabs/furniture/chair_1");
		GameObject chairStay = Child(chair, "stay", new Vector3(0f, 0.3f, 0f));
		GameObject chairTablePoint = Child(chair, "tablePoint", new Vector3(0f, 0f, 1f));
		GameObject ep0 = Child(chair, "entranceLeft", new Vector3(-1f, 0f, 0f));
		GameObject ep1 = Child(chair, "entranceRight", new Vector3(1f, 0f, 0f));
		GameObject ep2 = Child(chair, "entranceBack", new Vector3(0f, 0f, -1f));
		GameObject chairSelectable = Child(chair, "selectable");
		Body(chair);
		Chair c = chair.AddComponent<Chair>();
		c.stayPoint = chairStay.AddComponent<StayPoint>();
		c.tablePoint = chairTablePoint.transform;
		// ~0 is a mask of every layer, so the chair finds a table on any layer.
		c.checkTableMask = ~0;
		// Three entrance points: left, right and behind the chair.
		c.entrancePoints = new List<EntrancePoint> { ep0.AddComponent<EntrancePoint>(), ep1.AddComponent<EntrancePoint>(), ep2.AddComponent<EntrancePoint>() };
		c.simpleSelectableItem = Selectable(chairSelectable);

		GameObject counter = Prefab("prefabs/furniture/counter_1");
		GameObject counterAttach = Child(counter, "attachPoint", new Vector3(0f, 1f, 0f));
		GameObject counterSelectable = Child(counter, "selectable");
		Body(counter);
		ProductCounter pc = counter.AddComponent<ProductCounter>();
		pc.attachPoint = counterAttach.AddComponent<AttachPoint>();
		ActionSelectableItem asi = counterSelectable.AddComponent<ActionSelectableItem>();
		asi.pt_normalNote = counterSelectable.transform;
		asi.pt_actionNote = counterSelectable.transform;
		pc.actionSelectableItem = asi;

		// One prefab for each staff member the tests put on duty, each with a walk agent, a patrol
		// and a carry point above it.
		foreach (string staffID in new[] { "waiter0", "waiter2" })
		{
			GameObject staff = Prefab("prefabs/staffs/" + staffID);
			GameObject carry = Child(staff, "carry", new Vector3(0f, 1f, 0.3f));
			staff.AddComponent<SimpleWalkAgentComponent>();
			Interaction_Patrol staffPatrol = staff.AddComponent<Interaction_Patrol>();
			Staff s = staff.AddComponent<Staff>();
			s.patrolAgent = staffPatrol;
			s.pathAgent = staff.GetComponent<NavigationAgentComponent>();
			s.pt_productCarried = carry.transform;
			s.animation = staff.AddComponent<Animation>();
			s.renderer = staff.AddComponent<Renderer>();
		}
		Prefab("prefabs/visual/particle_sleeping");
		// One page prefab for each news type the news dialog shows.
		foreach (string page in new[] { "staffNews", "productNews", "storeNews", "questNews", "urlNews" })
		{
			Prefab("prefabs/news/" + page);
		}

		Prefab("prefabs/visual/particle_refill_counter");
		Prefab("particle/event/particle_gift");
		GameObject heart = Prefab("prefabs/visual/particle_heart");
		heart.AddComponent<ParticleEmitter>();

		// the café: a stove, the omelette and its pool, the coin robot
		GameObject bar = Prefab("test/progressBar");
		ProductProgressBar progressBar = bar.AddComponent<ProductProgressBar>();
		progressBar.midBar = Child(bar, "mid").transform;
		// The progress bar's middle grows to an x scale of 1 when full.
		progressBar.finalXScale = 1f;
		GameObject stove = Prefab("prefabs/furniture/stove_1");
		Body(stove);
		GameObject stoveAttach = Child(stove, "attachPoint", new Vector3(0f, 1f, 0f));
		stoveAttach.AddComponent<AttachPoint>();
		ProductCreator creator = stove.AddComponent<ProductCreator>();
		creator.actionSelectableItem = ActionSelectable(stove);
		creator.pt_attachProductLifeCycle = stoveAttach.transform;
		creator.p_productProgressBar = progressBar;
		creator.p_icon_productBook = Prefab("test/productBookIcon").transform;
		creator.audioSource = stove.AddComponent<AudioSource>();

		// a dish in the making: a preparation stage, the cooking wait, then cooked
		GameObject omelette = Prefab("prefabs/products/omelette");
		omelette.AddComponent<Renderer>();
		ProductLifeCycle dish = omelette.AddComponent<ProductLifeCycle>();
		ProductProgress stage = ProgressPrefab("test/stage");
		// The three stages of the dish are the same prefab.
		dish.productProgresses = new ProductProgress[] { stage, stage, stage };
		dish.voidedProductProgress = ProgressPrefab("test/voidedStage");
		dish.p_voidedIcon = Prefab("test/voidedIcon").transform;
		dish.p_serveIcon = Prefab("test/serveIcon").transform;
		// The pool is made twice, as the dish's child and as a prefab of its own, both naming the
		// dish "OMELETTE".
		dish.productPool = Pool(Child(omelette, "pool"), "OMELETTE");
		Pool(Prefab("prefabs/products/omelettePool"), "OMELETTE");

		// the coin robot: its magnet pulls the pickups on layer 9
		GameObject robot = Prefab("prefabs/furniture/coinRobot");
		Body(robot);
		robot.AddComponent<Animation>();
		MagneticHelper helper = robot.AddComponent<MagneticHelper>();
		helper.itemType = FunctionalItemType.PickAllCoins;
		helper.functionalDuration = 5f;
		GameObject magnet = Child(robot, "magnet");
		magnet.AddComponent<BoxCollider>();
		RewardMagnet rm = magnet.AddComponent<RewardMagnet>();
		// 1 << 9 is 512, the mask of layer 9 alone, where CoinPrefab puts the coins.
		rm.layers = 1 << 9;
		rm.magnetic = magnet.AddComponent<Magnetic>();
		rm.magnetic.layers = 1 << 9;
		// The magnet pulls items on that layer within 20 units at a speed of 10.
		rm.magnetic.range = 20f;
		rm.magnetic.pullSpeed = 10f;
		helper.rewardMagnet = rm;
		FunctionalGameObject fgo = robot.AddComponent<FunctionalGameObject>();
		fgo.actionSelectableItem = ActionSelectable(robot);
		fgo.functionalItem = helper;

		CustomerPrefab("prefabs/customers/vip_1");

		CoinsDisplayPrefab("prefabs/visual/coinsDisplay");
		CoinsDisplayPrefab("prefabs/visual/premiumCoinsDisplay");
		GameObject star = Prefab("prefabs/visual/expStar");
		star.AddComponent<Rigidbody>();
		star.AddComponent<ProductProgressCompleteRewardStar>();
		Prefab("prefabs/visual/expStarParticle");
		// coins lie on layer 9, where the coin robot pulls; trash on layer 10
		CoinPrefab(CoinsRewardCreator.coinsPath, 10);
		CoinPrefab(CoinsRewardCreator.pcoinsPath, 1);
		foreach (string garbage in CoinsRewardCreator.garbages)
		{
			CoinPrefab(garbage, 2).layer = 10;
		}

		GameObject model = Prefab("prefabs/interactiveEvents/event_1");
		GameObject body = Child(model, "body");
		InteractiveEventAnimationController iac = body.AddComponent<InteractiveEventAnimationController>();
		iac.animationObj = body.AddComponent<Animation>();
		iac.audioSource = body.AddComponent<AudioSource>();
		body.AddComponent<BoxCollider>();
		// The event's body is both its animation controller and the button that starts it.
		body.AddComponent<InteractiveEventActiveBtn>().interactiveEventAnimationController = iac;

		CustomerPrefab("test/customer");
		// Registers the path checker prefab last, under the path Build loads it from.
		CheckPathHelperPrefab();
	}

	static void CoinsDisplayPrefab(string path)
	{
		GameObject coinsDisplay = Prefab(path);
		coinsDisplay.AddComponent<Rigidbody>();
		CoinsDisplayInfo cdi = coinsDisplay.AddComponent<CoinsDisplayInfo>();
		cdi.gainOrSpendIconText = Child(coinsDisplay, "sign").AddComponent<TextMesh>();
		cdi.coinsText = Child(coinsDisplay, "amount").AddComponent<TextMesh>();
	}

	static GameObject CoinPrefab(string path, int amount)
	{
		GameObject coin = Prefab(path);
		// Layer 9, the layer the coin robot's magnet pulls.
		coin.layer = 9;
		coin.AddComponent<Rigidbody>();
		coin.AddComponent<BoxCollider>();
		CoinsReward reward = coin.AddComponent<CoinsReward>();
		reward.coinAmount = amount;
		reward.randomCoinLimit = 1;
		// The detector is tied to the reward on the same object.
		coin.AddComponent<CoinsRewardDetector>().coinsReward = reward;
		return coin;
	}

	/// <summary>A touchable child with the item's selection and its notes.</summary>
	static ActionSelectableItem ActionSelectable(GameObject item)
	{
		GameObject go = Child(item, "selectable");
		go.AddComponent<BoxCollider>();
		ActionSelectableItem asi = go.AddComponent<ActionSelectableItem>();
		// The normal note floats 2 units above the item and the action note 1.5 units.
		asi.pt_normalNote = Child(go, "normalNote", new Vector3(0f, 2f, 0f)).transform;
		asi.pt_actionNote = Child(go, "actionNote", new Vector3(0f, 1.5f, 0f)).transform;
		asi.canShowNormalNote = true;
		asi.canShowActionNote = true;
		return asi;
	}

	static SimpleSelectableItem Selectable(GameObject go)
	{
		SimpleSelectableItem ssi = go.AddComponent<SimpleSelectableItem>();
		ssi.pt_normalNote = Child(go, "normalNote", new Vector3(0f, 2f, 0f)).transform;
		return ssi;
	}

	static ProductProgress ProgressPrefab(string path)
	{
		GameObject go = Prefab(path);
		go.AddComponent<Renderer>();
		ProductProgress pp = go.AddComponent<ProductProgress>();
		// Each stage has an icon prefab at its path plus "Icon", such as "test/stageIcon" for
		// "test/stage".
		pp.p_productProgressIcon = Prefab(path + "Icon").transform;
		return pp;
	}

	static ProductPool Pool(GameObject go, string name)
	{
		ProductPool pp = go.AddComponent<ProductPool>();
		GameObject dish = Child(go, "dish");
		pp.product = dish.AddComponent<Product>();
		pp.product.productData = dish.AddComponent<ProductData>();
		pp.product.productData.name = name;
		return pp;
	}

	static void CustomerPrefab(string path)
	{
		GameObject customer = Prefab(path);
		GameObject icon = Child(customer, "emoticon", new Vector3(0f, 2f, 0f));
		customer.AddComponent<SimpleWalkAgentComponent>();
		Interaction_Patrol patrol = customer.AddComponent<Interaction_Patrol>();
		EmoticonSwitcher emoticon = customer.AddComponent<EmoticonSwitcher>();
		emoticon.r_icon = icon.AddComponent<Renderer>();
		// Four emoticon textures, the first left null and the others blank 1 x 1 textures.
		emoticon.t_emoticons = new Texture[] { null, new Texture2D(1, 1, TextureFormat.RGB24, false), new Texture2D(1, 1, TextureFormat.RGB24, false), new Texture2D(1, 1, TextureFormat.RGB24, false) };
		Customer c = customer.AddComponent<Customer>();
		c.patrolAgent = patrol;
		c.pathAgent = customer.GetComponent<NavigationAgentComponent>();
		c.animation = customer.AddComponent<Animation>();
		c.emoticonSwitcher = emoticon;
	}

	/// <summary>The prefab PathChecker and StaffPathChecker instantiate for each path check.</summary>
	public static CheckPathHelper CheckPathHelperPrefab()
	{
		GameObject helper = Prefab("test/checkPathHelper");
		Interaction_RequestOnce requestOnce = helper.AddComponent<Interaction_RequestOnce>();
		// a saved prefab holds empty arrays
		requestOnce.m_patrolNodes = new GameObject[0];
		requestOnce.m_plannerIDs = new string[0];
		CheckPathHelper cph = helper.AddComponent<CheckPathHelper>();
		cph.patrolAgent = requestOnce;
		// One NavigationAgentComponent serves as both the navigation agent and the path agent.
		cph.navigationAgent = helper.GetComponent<NavigationAgentComponent>();
		cph.pathAgent = cph.navigationAgent;
		return cph;
	}

	//============================================================================
	//	Challenges: the first scene's ChallengeSystemController, the store's challenge pages
	//============================================================================

	public static readonly string[] ChallengeTypes = { "staff_speed", "staff_HP", "product_level", "env_value" };
	/// <summary>
	/// Item splits these at the first underscore: "9_2_0" gives category "9" and item "2_0".
	/// </summary>
	public const string ChallengeReward = "3_10_0", LongChallengeReward = "3_11_0", ChallengeDish = "9_2_0";

	/// <summary>
	/// The first scene's Inspector values: a target per challenge type; per category level (0 to
	/// MaxChallengeTargetLevel) the fees, progress steps, rewards and opponents; the characters of a
	/// match and their clips.
	/// </summary>
	public static void ChallengeSettings(ChallengeSystemController csc)
	{
		// One more than the maximum level, so the arrays cover levels 0 to
		// MaxChallengeTargetLevel.
		int levels = ChallengeSystemController.MaxChallengeTargetLevel + 1;
		csc.challengeFee = new int[levels];
		csc.longChallengeFee = new int[levels];
		csc.refillEnergyFee = 10;
		foreach (string type in ChallengeTypes)
		{
			csc.challengeTargets.Add(new ChallengeTarget { challengeTypeID = type });
			csc.challengeAnimations.Add(new ChallengeAnimationGroup
			{
				challengeTypeID = type, ani_game_char_idle = "idle", ani_game_char_activeWin = "activeWin", ani_game_char_activeWinBig = "activeWinBig",
				ani_game_char_activeLose = "activeLose", ani_game_char_activeLoseBig = "activeLoseBig", ani_game_char_win = "win",
				ani_game_char_winBig = "winBig", ani_game_char_lose = "lose", ani_game_char_loseBig = "loseBig"
			});
		}
		for (int level = 0; level < levels; level++)
		{
			// The fee grows with the level: 100 at level 0, 300 at level 2; the long challenge
			// costs twice that.
			csc.challengeFee[level] = 100 * (level + 1);
			csc.longChallengeFee[level] = 200 * (level + 1);
			// Each level adds 0.5 progress per win and takes 0.1 per loss.
			csc.progressIncreasePerWin.Add(0.5f);
			csc.progressDecreasePerLose.Add(0.1f);
			// Every level offers the same rewards: short challenges 100 coins, 1 premium coin and
			// 10 exp, long ones 300, 2 and 30, each with one item.
			csc.possibleRewardsInLevel.Add(ChallengeRewards(100, 1, 10, ChallengeReward));
			csc.possibleRewardsInLevel_longChallenge.Add(ChallengeRewards(300, 2, 30, LongChallengeReward));
			// The same product group, with a benchmark of 10 for every level, serves both the
			// short and the long challenges.
			ChallengeProductGroup products = new ChallengeProductGroup { benchmarkProductCompletionAmount = new int[levels], possibleItems = new List<SimpleItemData> { Item(ChallengeDish) } };
			for (int i = 0; i < levels; i++) products.benchmarkProductCompletionAmount[i] = 10;
			csc.possibleProductToCompete.Add(products);
			csc.possibleProductToCompete_long.Add(products);
			// Each level's opponents are the two store items "0_1_0" and "1_1_0".
			csc.possibleStoreItemOpponents.Add(new ChallengeStoreItemGroup { possibleItems = new List<SimpleItemData> { Item("0_1_0"), Item("1_1_0") } });
		}
		foreach (string id in new[] { "waiter0", "waiter1" })
		{
			// One challenge character prefab for each of the two staff IDs, with its renderer,
			// grab points and one Animation used for both clips.
			GameObject prefab = Prefab("test/challengeStaff_" + id);
			ChallengeStaff staff = prefab.AddComponent<ChallengeStaff>();
			staff.ID = id;
			staff.render = prefab.AddComponent<Renderer>();
			staff.ani = prefab.AddComponent<Animation>();
			staff.ani_additional = staff.ani;
			staff.pt_grab = Child(prefab, "pt_grab").transform;
			staff.pt_grab_env = Child(prefab, "pt_grab_env").transform;
			csc.challengeStaffs.Add(staff);
		}
	}

	public static ChallengeRewardGroup ChallengeRewards(int coins, int premium, int exp, string item)
	{
		// A single item reward, so a challenge's reward list holds one item.
		return new ChallengeRewardGroup
		{
			coinReward = coins, premiumCoinReward = premium, expReward = exp,
			itemRewards = new List<RewardData> { new RewardData { rewardType = "item", amount = 1, additionalInfo = item } }
		};
	}

	public static SimpleItemData Item(string fullID)
	{
		// The ID must hold an underscore: IndexOf returns -1 without one, and Substring(0, -1)
		// throws.
		int i = fullID.IndexOf('_');
		return new SimpleItemData { categoryIndex = fullID.Substring(0, i), itemIndex = fullID.Substring(i + 1) };
	}

	/// <summary>
	/// The short and long challenge pages (hidden), the rating page with five stars, the challenge
	/// tutorial, their dialogs; if asked for, the challenge newspaper (a display per news type, random
	/// VIP news).
	/// </summary>
	void BuildChallengePages(List<GameObject> order)
	{
		foreach (GameDialogPanelType type in new[] { GameDialogPanelType.ShopStarInfo, GameDialogPanelType.RewardList,
			GameDialogPanelType.LongChallengeAvaiableTimeDialog })
		{
			Dialog(order, type);
		}
		shortChallengePage = Add<ShortTermChallengeViewController>(order, "ShortTermChallenge");
		// Wire creates the page's root_UI as a child, which is then hidden.
		Wire(shortChallengePage, 0);
		shortChallengePage.root_UI.SetActive(false);
		longChallengePage = Add<LongTermChallengeViewController>(order, "LongTermChallenge");
		// The reward slots are set before Wire, which skips fields already set.
		longChallengePage.challengeRewardIconList = RewardSlots(longChallengePage.gameObject, 3);
		Wire(longChallengePage, 0);
		longChallengePage.root_UI.SetActive(false);

		shopInfo = Add<ShopInfoViewController>(order, "ShopInfo");
		// Depth 1 also makes and wires the game components under the page, so the star bar
		// controller and its empty star list exist for the loop below to fill with five stars.
		Wire(shopInfo, 1);
		for (int i = 0; i < 5; i++)
		{
			shopInfo.shopInfoStarBarController.go_Star.Add(Child(shopInfo.shopInfoStarBarController.gameObject, "star" + i));
		}

		BuildVIPBook(order);

		challengeTutorial = Add<ChallengeTutorialViewController>(order, "ChallengeTutorial");
		challengeTutorial.shortTermChallengeViewController = shortChallengePage;
		challengeTutorial.longTermChallengeViewController = longChallengePage;
		challengeTutorial.shopInfoViewController = shopInfo;
		challengeTutorial.challengeTutorialSet = ChallengeTutorialSets(challengeTutorial.transform);
		Wire(challengeTutorial, 0);
		// The next button goes under tutorial_root, which Wire created.
		ChallengeTutorialBtn next = Child(challengeTutorial.tutorial_root, "next").AddComponent<ChallengeTutorialBtn>();
		next.challengeTutorialViewController = challengeTutorial;
		next.challengeTutorBtnType = ChallengeTutorBtnType.NextPage;
		challengeTutorial.tutorial_root.SetActive(false);

		// The newspaper is built only when asked for; challengeNews then stays null.
		if (!withChallengeNewspaper)
		{
			return;
		}
		challengeNews = Add<ChallengeNewsViewController>(order, "ChallengeNews");
		Dialog(order, GameDialogPanelType.ChallengeNewsPaper);
		challengeNews.shopInfoViewController = shopInfo;
		challengeNews.challengeNewsList = new List<ChallengeNewsDisplayInfo>();
		foreach (ChallengeNewsType type in Enum.GetValues(typeof(ChallengeNewsType)))
		{
			// Six levels of text and icon path for each news type, as "type_0" to "type_5".
			ChallengeNewsDisplayInfo info = new ChallengeNewsDisplayInfo { challengeNewsType = type, tips = "TIPS", desc = new string[6], levelIconPath = new string[6] };
			for (int level = 0; level < 6; level++)
			{
				info.desc[level] = type + "_" + level;
				info.levelIconPath[level] = "UI/news/" + type + "_" + level;
			}
			challengeNews.challengeNewsList.Add(info);
		}
		challengeNews.randomNewsInfo = new List<RandomNewsInfo> { new RandomNewsInfo { randomNewsType = RandomNewsType.VIP, title = "VIP_NEWS" } };
		challengeNews.shopNewsInfo = new List<NewsValueInfo> { new NewsValueInfo { name = "SHOP_NEWS", background = "news_shop" } };
		challengeNews.vipNewsInfo = new List<NewsValueInfo> { new NewsValueInfo { name = "VIP_NEWS", background = "news_vip" } };
		Wire(challengeNews, 0);
		// The news controller sits on a child and points back to the view controller.
		Child(challengeNews.gameObject, "controller").AddComponent<ChallengeNewsController>().challengeNewsViewController = challengeNews;
	}

	/// <summary>
	/// The VIP book: a guest a page (a slot with its icon, three stars and a lock), and the info page
	/// with a bar per bonus.
	/// </summary>
	void BuildVIPBook(List<GameObject> order)
	{
		GameDialogPanel selection = Dialog(order, GameDialogPanelType.VIPSelectionDialog);
		Dialog(order, GameDialogPanelType.VIPInfoDialog);
		vipBook = Add<VIPDialogController>(order, "VIPDialog");
		vipBook.enableColor = Color.white;
		vipBook.disableColor = Color.gray;
		vipBook.displayPageIcon = PageIcon("test/vipPageIcon");
		vipBook.displaySelectPageIcon = PageIcon("test/vipSelectedPageIcon");
		// The selection dialog's content holds one slot, so each page shows one guest.
		VIPDialogSelectionBtn slot = Child(selection.contentContainer, "slot").AddComponent<VIPDialogSelectionBtn>();
		slot.vipDialogController = vipBook;
		slot.star = new List<GameObject> { Child(slot.gameObject, "star0"), Child(slot.gameObject, "star1"), Child(slot.gameObject, "star2") };
		Wire(slot, 0);
		vipBook.vipSelectionBtn = new GameObject[] { slot.gameObject };
		VIPInfoController info = Child(vipBook.gameObject, "info").AddComponent<VIPInfoController>();
		foreach (string bar in new[] { "expBar", "tipsBar", "customerFreqBar", "refillFoodBar", "eatingSpeedBar" })
		{
			GameObject go = Child(info.gameObject, bar);
			go.AddComponent<VIPInfoDisplay>().theDisplayValueText = Text(go, "value");
			// Each bar name must be a public field of VIPInfoController: GetField gives null for
			// any other, and SetValue then throws.
			typeof(VIPInfoController).GetField(bar).SetValue(info, go);
		}
		info.genInfoPos = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			// Five places stacked one unit apart downward, at y 0 to -4.
			info.genInfoPos[i] = Child(info.gameObject, "place" + i, new Vector3(0f, -i, 0f));
		}
		// Wire runs after the manual fields are set, so it keeps them and fills only the rest.
		Wire(info, 0);
		vipBook.vipInfoController = info;
		Wire(vipBook, 0);
	}

	public static List<ChallengeRewardInfo> RewardSlots(GameObject parent, int n)
	{
		List<ChallengeRewardInfo> slots = new List<ChallengeRewardInfo>();
		for (int i = 0; i < n; i++)
		{
			ChallengeRewardInfo slot = Child(parent, "reward" + i).AddComponent<ChallengeRewardInfo>();
			// Each slot is wired at depth 0 before it is listed.
			Wire(slot, 0);
			slots.Add(slot);
		}
		return slots;
	}

	/// <summary>One set per challenge tutorial: two sentences on the page prefab, the flag under the type's name.</summary>
	public static List<ChallengeTutorialSet> ChallengeTutorialSets(Transform at)
	{
		// The page prefab is registered only once; later calls reuse it.
		if (!Resources.Load("test/challengeTutorPage"))
		{
			GameObject page = Prefab("test/challengeTutorPage");
			page.AddComponent<ChallengeTutorialDialogInfo>().tutorialMsg = Child(page, "msg").AddComponent<TextMesh>();
		}
		List<ChallengeTutorialSet> sets = new List<ChallengeTutorialSet>();
		foreach (ChallengeTutorialType type in Enum.GetValues(typeof(ChallengeTutorialType)))
		{
			// One set for each value of the enum, saved under the value's name and placed at the
			// given transform.
			sets.Add(new ChallengeTutorialSet
			{
				challengeTutorialType = type, saveName = type.ToString(), tran_genPosition = at,
				tutorialPagePath = "test/challengeTutorPage", tutorialSentence = new[] { "TUTOR_1", "TUTOR_2" }
			});
		}
		return sets;
	}

	/// <summary>
	/// The Inspector wiring of a scene component: every unset GameObject, Transform or engine
	/// component field gets an object of its own under the component (the game's components too,
	/// wired in turn, while depth lasts); strings, arrays and lists start empty and the game's
	/// serializable classes are made, as a loaded scene has them. Art (textures, materials, clips)
	/// stays unset.
	/// </summary>
	public static void Wire(Component c, int depth)
	{
		// A game component is any component from the assembly that holds GameController; the
		// others are the engine's.
		Assembly game = typeof(GameController).Assembly;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields already set are kept; a value-type field boxes to a non-null value, so it is
			// always skipped.
			if (f.GetValue(c) != null)
			{
				continue;
			}
			Type t = f.FieldType;
			object v = null;
			// A field gets an empty string, an empty array, a new list, a child named after the
			// field, or that child's transform, by its type.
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
			// Only fields for which a value was made are written.
			if (v != null) f.SetValue(c, v);
		}
	}
}
