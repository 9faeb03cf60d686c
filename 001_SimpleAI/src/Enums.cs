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





public enum TipsType{
	NoProduct,
	ProductLowInStock,
	NotEnoughSeats,
	StoreIsClosed,
	NotEnoughStaffs,
	InteractiveEvent,
	VIPAppearance,
	DesignModeExpTips,
	ProductCreatorTips,
	StaffUpgradeTips,
	HireStaffTips,
	PreparingStore,
	NoNetworkReachability,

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
	FirstBattle,
	FinishFirstBattle,
	FirstKitchelin,
	FirstLongChallenge,
	ShortChallengeBuyPowerUp,
	LongChallengeBuyPowerUp,
	SkipChallenge,
	PlayChallengeWithRefillEnergy,
	AfterSecondGameBackCafe,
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
