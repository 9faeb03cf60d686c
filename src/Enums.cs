/// <summary>
/// Declares the enumerations shared across the game: dialog panels, button identifiers,
/// state-machine states, and tutorial, tip and currency kinds. GameDialogPanelType values are the
/// keys of GameController.ManagePanelMaps and are passed to ShowManagePanel and CloseManagePanel,
/// so a dialog is reached only through its value. Button enums are dispatched in switch statements
/// such as TutorSystem.clicked and ChallengeTutorialViewController.clickedBtn, where a value with
/// no case is ignored. Some enums are also cast to int or saved by name, so reordering or renaming
/// values can change indexed or saved data.
/// </summary>
public enum GameDialogPanelType{
	PurchaseDialog,
	ConventCoinsDialog,
	NotEnoughPremiumCoinsDialog,
	NotEnoughCoinsDialog,
	MenuSetting,
	MsgDialog,
	SellingDialog,
	ExpendAreaDialog,
	OptionsDialog,
	LevelUpDialog,
	MainMenuDialog,
	ProductLevelUpDialog,
	VIPSelectionDialog,
	VIPInfoDialog,
	PurchaseLoadingDialog,
	StaffPreparingDialog,
	OfflineEarning,
	TookPhotoPanel,
	NotificationPanel,
	FacebookOptionsPanel,
	YesNoPanel,
	NoticeBoard,
	BonusNotice,
	NewsDialog, 
	AndroidOfferWall,
	NotEnoughPremiumCoinsDialog_Kindle,
	NotEnoughCoinsDialog_Kindle,
	ConvertCoinsDialog_Kindle,
	MsgDialog2,
	SalesTutor,
	QuestDialog,
	QuestCompleteDialog,
	PetCafeBonusDialog,
	AskForLoginFacebook,
	ShopStarInfo,
	RewardList,
	ChallengeNewsPaper,
	InputCafeName,
	LongChallengeAvaiableTimeDialog
}



/// <summary>
/// The order matters: values cast to and from int index inventoryCategoryPage, and ToString names
/// key the category data. Table, at 0, is the home page.
/// </summary>
public enum InventoryPage{
	Table,
	Chair,
	WallAssets,
	Assets,
	Wall,
	Floor,
	ProductCreator,
	ProductCounter,
	Special
}

public enum FurnishState{
	Idle,
	SelectedObject,
	DraggingObject,
	ReleasedObject
}


public enum GiftType{
	Exp,
	Coins,
	PremiumCoins,
	DirectScore
	
}

public enum InventoryDisplayMode{
	Open,
	HalfDisplay,
	Close
}

public enum FurishingItemPanel_ButtonType{
	Rotate,
	Store,
	Sell,
	Buy,
	Place
}

public enum ExpandAreaBuyBtnType{
	BuyByCoins,
	BuyByPremiumCoins
}

public enum GameViewBtnType{
	MainMenu,
	DesignMenu,
	VIP_OK,
	StaffMenu,
	ToTakePhotoMode,
	News,
	VisitNeighbour,
	BackHome,
	ToggleFunctionalItemPanel,
	Quest,
	GetPetCafeCoin,
	CafeStarInfo,
	ShortTermChallenge,
	LongTermChallenge
	
}

public enum FacebookOptionsBtnType{
	Login,
	Logout,
	Close
}

public enum GameState{
	InProgress,
	InInventory
	
}

public enum DelegateBtnType{
	Close,
	DelegateBtn
	
}

public enum InventoryBuyMaxLimitBtnType{
	BuyProductCreator,
	BuyProductCounter
	
}

public enum InputCafeNameBtnType{
	InputName,
	Confirm,
	Cancel
}



public enum FunctionalItemType{
	CleanGarbage,
	PickAllCoins
}





/// <summary>
/// ShowGameTips first gives every value a cooldown of 300 seconds, which its case may lower, and
/// then shows the messages its case adds. A value with no case would start the cooldown yet show
/// nothing. For example, NoProduct shown at Time.time 100 is suppressed until Time.time passes 160,
/// unless forcedShow is set.
/// </summary>
public enum TipsType{
	NoProduct,
	ProductLowInStock,
	NotEnoughSeats,
	StoreIsClosed,
	NotEnoughStaffs,
	InteractiveEvent,
	VIPAppearance,
	/// <summary>
	/// This and the next three values are once-only tips. Their flag in TutorTipsSaveData is
	/// written to the versioned save before the toast, so they return early on every later call,
	/// even when forced. HireStaffTips shows two toasts.
	/// </summary>
	DesignModeExpTips,
	ProductCreatorTips,
	StaffUpgradeTips,
	HireStaffTips,
	PreparingStore,
	NoNetworkReachability,

	/// <summary>
	/// These three report the online save connection. Like PreparingStore and
	/// NoNetworkReachability, they keep the default 300-second cooldown.
	/// </summary>
	CannotConnectToOnlineSaveAPI,
	CanConnectToOnlineSaveAPI,
	
	CheckingOnlineSaveConnection
}


public enum EmotionType{
	None,
	Happy,
	Angry,
	Wait
}

public enum ComicBtnType{
	NextPage,
	PreviousPage,
	Close
}

public enum EnvMovingObjType{
	People,
	Car
}

public enum CustomerState{
	EnterShop,
	GoToReception,
	WaitAtReception,
	AskForChair,
	GoToChair,
	WaitToUseProduct,
	UseProduct,
	LeaveChair,
	LeaveShop,
	None
}

public enum CameraType{
	Main,
	FaceCamUIs_NonScaled,
	FaceCamUI,
	Pickable
}

/// <summary>
/// Values are keys in ChallengeTutorialViewController's map. Each needs a ChallengeTutorialSet
/// entry, or lookups throw.
/// </summary>
public enum ChallengeTutorialType{
	BeingGame,
	/// <summary>
	/// At player level 10 or below in the store scene, closing FirstBattle opens the short-term
	/// challenge page. Above level 10, only the finished flag is saved.
	/// </summary>
	FirstBattle,
	FinishFirstBattle,
	FirstKitchelin,
	FirstLongChallenge,
	/// <summary>
	/// Both buy-power-up tutorials grant 5 premium coins when they close and then open the
	/// consumable purchase dialog in the ChallengeGame scene.
	/// </summary>
	ShortChallengeBuyPowerUp,
	LongChallengeBuyPowerUp,
	/// <summary>
	/// In the ChallengeGame scene, closing SkipChallenge refreshes the short challenge and starts
	/// PlayChallengeWithRefillEnergy. When that one closes, it pays for the next challenge.
	/// </summary>
	SkipChallenge,
	PlayChallengeWithRefillEnergy,
	AfterSecondGameBackCafe,
	/// <summary>
	/// These three run as a chain in the store scene. FinishFirstBattle starts
	/// TryToOpenKitchelinInfo, which opens the shop info page when it closes.
	/// FinishOpenKitchelinInfo then closes the page, and BackToCafeAfterOpenKitchelin follows. Each
	/// step starts 0.5 s after the previous one closes.
	/// </summary>
	TryToOpenKitchelinInfo,
	FinishOpenKitchelinInfo,
	BackToCafeAfterOpenKitchelin,
	LevelIdx
}

public enum ChallengeCategory{
	Env,
	Product,
	Staff
}

/// <summary>
/// Length is not a currency; it equals the number of real entries above it.
/// </summary>
public enum CurrencyType{
	BasicCoin,
	PremiumCoin,

	Length
}

public enum ChallengeViewState{
	StaffPage,
	VSPage,
	ResultPage,
	ShortChallengePage,
	NotEnoughPPPage,
	NotEnoughCoinPage,
	PurchaseIAPPage,
	ConvertCoinPage,
	PurchaseLoadingPage,
	ConvertCoinsPage
}

public enum ConvertGameCoinsBtnType{
	Pack0,
	Pack1,
	Pack2,
	Pack3,
	Pack4,
	Pack5,
	CustomPack
}

public enum ChallengeNewsType{
	NewProduct,
	NewStaff,
	NewEnv,
	NewMichelin,

	DropProduct,
	DropStaff,
	DropEnv,
	DropMichelin,

	RaiseProduct,
	RaiseStaff,
	RaiseEnv,
	RaiseMichelin
}

public enum ChallengeNewsBtnType{
	Close
}

/// <summary>
/// Only NextPage is handled by clickedBtn; any new value does nothing unless a case is added there.
/// </summary>
public enum ChallengeTutorBtnType{
	NextPage
}

public enum LevelUpDialogBtnType{
	Ok
}

public enum LongTermChallengeBtnType{
	EnterChallenge,
	CloseLongTermPage,
	CloseAvaliableDialog,
	PurchaseCoins,
	PurchasePP
}

public enum MainMenuBtnType{
	Options,
	Notification,
	Facebook,
	Support,
	VIP,
	RenameCafe
}

public enum MarketSellingItemBtnType{
	Yes,
	No
}

public enum NewsBtnType{
	NextPage,
	PrevPage,
	GoTarget
}

public enum NewsType{
	ProductNews,
	StaffNews,
	StoreNews,
	QuestNews,
	URLNews
}

public enum NotificationBtnType{
	Food,
	Staff
}

public enum OptionsBtnType{
	BGM,
	SFX,
	HighResolution
}

public enum ProductBookBtnType{
	Close,
	Back,
	NextPage,
	PreviousPage,
	AddCoins,
	AddPoints
}

/// <summary>
/// In cycle order (see ProductLifeCycle.updateStateFromCycleIndex); Voided is a negative index.
/// </summary>
public enum ProductLifeCycleState{
	InProgress,
	Waiting,
	WaitCompleted,
	Prepared,
	Served,
	Voided
}

public enum PurchaseBtnType{
	Product0,
	Product1,
	Product2,
	Product3,
	Product4,
	Product5,
	Offer1,
	Offer2,
	Tapjoy
}

public enum QuestBtnType{
	CloseQuestDialog,
	CloseQuestCompleteDialog,
	RefreshQuest
}

public enum RandomNewsType{
	Food,
	Shop,
	VIP
}

public enum RemindIconType{
	VIP,
	InteractiveEvent,
	ShortChallenge,
	OpenAidan
}

public enum RewardType{
	Reward,
	Online,
	Offline
}

public enum ServiceType{
	Reception,
	ProductServing
}

public enum SharedBuyCoinsBtnType{
	BuyPremiumCoins,
	ConvertCoins
}

public enum ShopInfoBtnType{
	CloseInfoPage,
	RewardPage,
	CloseRewardPage,
	NextRewardPage,
	PreviousRewardPage,
	VIPPage,
	CloseVIPPage
}

public enum ShopOwnerType{
	Player,
	Neighbour,
	NPC
}

public enum StaffAbilityType{
	Speed,
	RotationTime,
	ProductPreparationTime,
	TipsChance,
	TipsQuantityRatio,
	MakeCustomerHappyChance,
	MakeCustomerHappyPower
}

public enum StaffBookBtnType{
	Close,
	NextPage,
	PrevPage,
	upgrade
}

public enum StaffCheckType{
	HostTable,
	ProductCounter,
	Table
}

/// <summary>
/// Saved by name in StaffSaveData.
/// </summary>
public enum StaffDutyState{
	Resting,
	Sleeping,
	Working,
	WaitWakeUp,
	FullPowerAndOffDuty
}

public enum StaffSelectionBtnType{
	Hire,
	Train,
	Recover,
	WakeUp,
	Duty
}

public enum StaffState{
	Init,
	Idle,
	GoToHostTable,
	DoingReception,
	GoToProductCounter,
	ProductPreparation,
	GoToCustomerTable,
	StayAtCustomerTable,
	Sleeping
}

public enum TakePhotoModeBtnType{
	TakePhoto,
	SavePhoto,
	PostFaceBook,
	CloseDialog,
	Close
}

/// <summary>
/// TutorSystem.clicked maps ToTarget to opening the market inventory at the sales dialog's
/// category, which is ignored until the store has finished generating. It maps CloseDialog to
/// closing the sales dialog.
/// </summary>
public enum TutorBtnType{
	ToTarget,
	CloseDialog
}

/// <summary>
/// Tutor step numbers cast to int for TutorSystem: 10 is the interactive event step.
/// </summary>
public enum TutorStepData{
	openFunctionForce = 10
}

public enum TweeningType{
	Hide,
	MoveFrom,
	Scale
}

public enum VIPDialogBtnType{
	NextPage,
	PreviousPage,
	InfoPageClose,
	SelectionPageClose
}

public enum StoreState{
	Closed,
	Running
}

/// <summary>
/// TweenController compares only the first five; the other names callers pass are the same values.
/// </summary>
public enum TweenType{
	ActiveDisplay,
	DeactiveDisplay,
	MoveHide,
	ScaleDisplay,
	ScaleHide,
	MoveDisplay = ActiveDisplay,
	MoveFrom = ActiveDisplay,
	DisplayTrue = ActiveDisplay,
	Show = ActiveDisplay,
	DisplayFalse = DeactiveDisplay,
	Hide = DeactiveDisplay,
	MoveTo = MoveHide,
	ScaleFrom = ScaleDisplay,
	ScaleTo = ScaleHide
}
