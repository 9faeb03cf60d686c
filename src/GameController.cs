/*
 * Runs the shop scene. It refuses to start until game data is initialised, then subscribes to
 * static events from many other systems and turns them into currency, experience, statistics and
 * dialog changes. Coin amounts live in CurrencyController and are copied into
 * GameData.CurrentPlayerData after each change. Dialogs are driven through a static map of
 * registered panels keyed by panel type. Static fields such as the current GameState, the
 * open-dialog list and the queued neighbour likes and pickups survive scene loads, so
 * ResetGameData runs before any scene change to remove listeners and reset subsystems. Pause and
 * quit save data and schedule local notifications, and resume redeems offline earnings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameController : MonoBehaviour {


    public static PathManagerComponent PathManager;
    public static PathManagerComponent PathManager_Facility;

    /// <summary>
    /// Filled by RegisterManagePanel. Every ShowManagePanel overload looks panels up here and only
    /// logs a warning when a type is missing. Reset replaces the map with an empty one.
    /// </summary>
    public static Dictionary<GameDialogPanelType, GameDialogPanel> ManagePanelMaps = new Dictionary<GameDialogPanelType, GameDialogPanel>();
    public static bool IsInPhotoMode = false;
    /// <summary>
    /// ChangeState only handles InProgress and InInventory. Reset puts this back to InProgress, and
    /// ResetGameData reads it before that to choose the right staff cleanup.
    /// </summary>
    public static GameState State;
    /// <summary>
    /// Assigned in Awake only when GameData is initialised. Static helpers such as UpdateGameView,
    /// EnableCamInteraction and RedeemOfflineEarning dereference it, so they depend on Awake having
    /// completed in the current scene.
    /// </summary>
    private static GameController _Instance;
    /// <summary>
    /// Together with _MaxNumInterstitials this limits loadFeaturedAD to one load per process,
    /// because Reset does not clear the counter.
    /// </summary>
    private static int _NumInterstitialsLoaded = 0;
    private static int _MaxNumInterstitials = 1;
    /// <summary>
    /// Dialogs registered by AddDialog. Store interaction stays disabled while the list is
    /// non-empty, and Update waits for it to be empty before showing a challenge tutorial.
    /// </summary>
    private static List<GameObject> _ActiveDialogs = new List<GameObject>();
    public static event Action<bool> OnCamEnabled;
    /// <summary>
    /// Set inside ResetGameData, so LateUpdate starts only one server sync for corrupted data.
    /// Awake clears it again for the next scene.
    /// </summary>
    private static bool _IsFetchingDataFromServer = false;
    public static event Action<int> OnFinishOfflineEarning;
    public static event Action<int> OnFinishLevelUp;
    public static event Action<string> OnFinishBuyInAppPurchase;
    public static event Action OnPurchaseProductSuccess;
    public static event Action<string> OnPurchaseProductSuccessMsg;
    public static event Action<string> OnPurchaseProductFailMsg;
    public static event Action OnFinishAllTutor;
    /// <summary>
    /// Becomes true after the first redemption that yields earnings; from then on
    /// RedeemOfflineEarning(true) skips the dialog. Reset does not clear it, so it lasts for the
    /// whole process.
    /// </summary>
    private static bool _IsFirstTimeStoreOfflineEarningRedeem = false;
    /// <summary>
    /// Set by PickUpNeighbourCoin while visiting another shop. resolveNeighbourPickupRecord in
    /// Start adds the collected coins once the player is back in their own shop.
    /// </summary>
    private static bool _ResolveNeighbourPickupRecordAfterHome = false;
    /// <summary>
    /// Running total per currency from PickUpNeighbourCoin; each total is set to zero after it is
    /// paid out.
    /// </summary>
    private static Dictionary<CurrencyType, int> _ToBeResolvedNeighbourCoinCollected = new Dictionary<CurrencyType, int>();
    private static bool _ResolveLikedNeighbourUDIDsAfterHome = false;
    /// <summary>
    /// Latest like count per neighbour UDID. A second like for the same UDID replaces the earlier
    /// value.
    /// </summary>
    private static Dictionary<string, int> _ToBeResolvedLikedNeighbourUDIDs = new Dictionary<string, int>();
    /// <summary>
    /// Material resource paths for dialog backgrounds. LoadBG loads one of them with
    /// Resources.Load, chosen by panel type in ShowManagePanel.
    /// </summary>
    private static string _PurchaseDialogPath = "UI/Materials/btn_generics_10";
    private static string _OptionsDialogPath = "UI/Materials/ui_mm_1";
    private static string _LevelUpDialogPath = "UI/Materials/lvup_broad_e";
    private static string _NormalDialogPath = "UI/Materials/btn_generics_5";
    private static string _BigDialogPath = "UI/Materials/btn_generics_16";
    private static string _ProductLevelUpPath = "UI/Materials/lvup_broad_a";
    private static string _VipInfoPath = "UI/Materials/vipbook_ui_b";
    private static string _VipDialogPath = "UI/Materials/vipbook_ui_a";
    private static string _NewsDialogPath = "UI/Materials/np_bg";
    public static int DoubleBonusTimes = 200;
    public static int OneFiveBonusTimes = 400;

    /// <summary>
    /// genBonusCoin drops an online bonus coin on every fifth served customer while
    /// currentBonusCoin is at most limitOfBonusCoin. Because the test is &lt;=, a coin can still be
    /// created when the count already equals 40.
    /// </summary>
    public int numOfCustomerForBonusCoin = 5;
    public int limitOfBonusCoin = 40;
    public GameView gameView;
    public InventorySystem inventorySystem;
    public Store store;
    public FingerManager fingerManager_UIs;
    public FingerManager fingerManager_facility;
    public TouchOrbit touchOrbit;

    public ShortTermChallengeViewController shortTermChallengeViewController;
    public LongTermChallengeViewController longTermChallengeViewController;

    public InputCafeNameViewController inputCafeNameViewController;

    public Transform container_coins;
    /// <summary>
    /// Incremented by onCreateOnlineCoins and decremented by onCollectCoins, which clamps it at
    /// zero.
    /// </summary>
    public int currentBonusCoin = 0;

    /// <summary>
    /// Delay in seconds passed to the toNextTutor coroutine after tutorial step 11 finishes.
    /// </summary>
    private float _tutorWaitingTime = 3f;
    /// <summary>
    /// Set by FinishTutorSetting. DeductDialog raises OnFinishAllTutor and clears the flag when the
    /// next MsgDialog closes.
    /// </summary>
    private bool _inFinishTutorDialog = false;
    /// <summary>
    /// Added to half the larger store dimension to give the music source's minimum distance in
    /// updateAudioControllerPos; _ASMaxDisAddValue does the same for the maximum.
    /// </summary>
    [NonSerialized]
    private int _ASMinDisAddValue = 6;
    [NonSerialized]
    private int _ASMaxDisAddValue = 12;
    /// <summary>
    /// LateUpdate takes Time.frameCount modulo this value, so a garbage collection is forced on
    /// every 30th frame.
    /// </summary>
    [NonSerialized]
    private float _forceGCInterval = 30f;
    /// <summary>
    /// [NonSerialized] stops Unity from storing an Inspector value for this public field, so the
    /// code default of 8 always applies. askForRanking only runs its checks from this player level
    /// upward.
    /// </summary>
    [NonSerialized]
    public int askForRankingLv = 8;
    /// <summary>
    /// Set by checkChallengeTutor and consumed by Update, which shows the tutorial stored in
    /// _currentChallengeTutorialType once no dialog is open.
    /// </summary>
    bool _needShowChallengeTutor = false;
    ChallengeTutorialType _currentChallengeTutorialType;
    /// <summary>
    /// True from the moment callChallengeTutor schedules checkChallengeTutor until that check runs,
    /// so overlapping calls schedule only one check.
    /// </summary>
    bool _callingChallengeTutorial = false;

    //============================================================================
    //	Object Initialization
    //============================================================================

    private static void Reset()
    {
        // Returns static state to in-game defaults and is called last in ResetGameData. The three
        // master switches below match what ChangeState sets when entering InProgress.
        State = GameState.InProgress;

        ManagePanelMaps = new Dictionary<GameDialogPanelType, GameDialogPanel>();
        IsInPhotoMode = false;

        ItemNote.MasterEnabled = true;
        ActionSelectableItem.MasterLockAction = false;
        SelectionSystem.DragToCancelSelection = true;

        // HACK temp solution to fix camera doesnt work 
        EnableStoreInteraction(true);

        // A fresh list drops dialogs left from the old scene, so the next AddDialog counts as the
        // first one and disables interaction again.
        _ActiveDialogs = new List<GameObject>();
    }

    void Awake()
    {
        // Without initialised data the scene cannot run. The component disables itself and loads
        // the initialization scene, and returns before _Instance is set or any listener is added.
        if (!GameData.IsInited)
        {
            this.enabled = false;

            RemindSystem.restoreScene();
            Application.LoadLevel("initialization");

            return;
        }

        _Instance = this;
        // Cleared here because ResetGameData set it before the previous scene was left; LateUpdate
        // needs it false to detect corrupted data again.
        _IsFetchingDataFromServer = false;

        // Listeners are attached once per scene. ResetGameData removes them before every scene
        // change, so subscriptions do not build up across loads.
        addListeners();
        GameView.ShowHostPlayerGamePanel(GameData.IsCurrentPlayerShop());

        AudioController.PlayMusic(0);
    }

    void Start()
    {
        // Start relies on Awake having succeeded. checkFinishPPA reads numOfLoggedIn before
        // increasePlayerLogin raises it, so a first play is detected while the count is still 0.
        gameView.updateStats();

        // Must called before initEnvSystem
        ApplyOptionChoicesToGame();

        // Seeds CurrencyController from the saved balances, so later AddCoins and SpendCoins work
        // from the stored amounts.
        initCurrencyController();
        initEnvSystem();

        checkFinishPPA();

        increasePlayerLogin();

        updateAudioControllerPos();

        askForRanking();

        showParentalNotice();

        checkAndGiveSecondDayReward();

        // Coins and likes gathered while visiting other shops are settled here, when the player
        // returns to their own shop.
        resolveNeighbourPickupRecord();
        resolveLikedNeighbourUDIDs();

        this.getPendingChallengeGifts();
       
        // Both calls name their method as a string with Invoke, so renaming getMunerisMsg or
        // callChallengeTutor silently breaks them.
        Invoke("getMunerisMsg",3f);

        Invoke("callChallengeTutor", 1f);

        FlurryController.LogEvent("Game Start");
    }

    /// <summary>
    /// Stores every gift redeemed from the challenge system and saves the inventory once if any
    /// arrived. When the previous scene was the challenge game, it also grants trophies for raised
    /// levels.
    /// </summary>
    private void getPendingChallengeGifts()
    {
        List<string> gifts = ChallengeSystemController.sharedInstance.redeemPendingGifts();
        foreach (string giftID in gifts)
        {
            InventorySystem.StoreItem(giftID);
        }
        if(gifts.Count > 0)
        {
            InventorySystem.SaveInventoryItemStoreDatas();
        }

        if (LoadScene.PreviousScene == "ChallengeGame")
        {
            // update challenge trophy
            Dictionary<ChallengeCategory, int> levelDiffPerCategory = ChallengeSystemController.sharedInstance.getUpgradeDiffFromLastChallenge();
            if (levelDiffPerCategory.Count > 0)
            {
                foreach (KeyValuePair<ChallengeCategory, int> upgrade in levelDiffPerCategory)
                {
                    if (upgrade.Value > 0)
                    {
                        ChallengeCategory category = upgrade.Key;
                        // The trophy is looked up by the category's current level, so a jump of
                        // several levels awards only the trophy of the level reached. For example,
                        // level 1 to 3 gives a diff of 2, and trophyFullIDs[3] is gifted.
                        string trophyFullID = MichelinController.sharedInstance.getMichelinData().challengeTrophies[category].trophyFullIDs[ChallengeSystemController.sharedInstance.getLevel(category)];
                        giftTrophy(trophyFullID);
                    }
                }
            }
            // update kitchelin trophy
            string fullID = MichelinController.sharedInstance.getMichelinData().trophyFullIDs[MichelinController.sharedInstance.getLevel()];
            giftTrophy(fullID);
        }
    }

    /// <summary>
    /// Grants a trophy at most once. Null or empty ids, and ids already in trophiesGot, are only
    /// logged. Otherwise the item is stored, the inventory saved, the id recorded and player data
    /// saved.
    /// </summary>
    private void giftTrophy(string trophyFullID)
    {
        if (String.IsNullOrEmpty(trophyFullID))
        {
            Debug.Log("Trophy ID is empty or null");
            return;
        }
        if (GameData.CurrentPlayerData.trophiesGot.Contains(trophyFullID))
        {
            Debug.Log("Trophy: " + trophyFullID + " is gifted before");
            return;
        }
        Debug.Log("Trophy: " + trophyFullID + " is gifted now");
        InventorySystem.StoreItem(trophyFullID);
        InventorySystem.SaveInventoryItemStoreDatas();

        GameData.CurrentPlayerData.trophiesGot.Add(trophyFullID);
        SavePlayerData();
    }

    private void showParentalNotice()
    {
        // Shown only on the very first tutorial step and only for the Android_Amazon platform
        // setting. The text is built from localized pieces around the app title and the premium
        // currency name.
        if (TutorSystem.checkCurrentTutorStep() == 0 && CurrentPlatformSetting.currentPlatform == Platform.Android_Amazon)
        {
            ShowManagePanel(GameDialogPanelType.NoticeBoard,
                Language.Get(CurrentPlatformSetting.appTitleID) + " " + Language.Get("STORE_DECLAIMER_1A") +
                " " + Language.Get(CurrentPlatformSetting.premiumPointNameID) + " " + Language.Get("STORE_DECLAIMER_1B") +
                " " + Language.Get(CurrentPlatformSetting.premiumPointNameID) + " " + Language.Get("STORE_DECLAIMER_1C")
                );
        }
    }

    /// <summary>
    /// Runs only in the player's own shop. It asks for pending messages and names getVenderPoints
    /// as the callback by string, so that method must keep its name and public signature.
    /// </summary>
    private void getMunerisMsg(){
        if(GameData.IsCurrentPlayerShop()){
            Debug.Log("Game Controller - Get Messages -");
            Muneris.CheckMessages(new Muneris.MessageType[1], new MunerisMessageDelegate(gameObject, "getVenderPoints"));	
        }
    }

    /// <summary>
    /// Waits for the given delay and then requests the featured takeover. The count is checked
    /// before the wait and is static, so after _MaxNumInterstitials loads later calls do nothing.
    /// </summary>
    private System.Collections.IEnumerator loadFeaturedAD(float delay)
    {
        if (_NumInterstitialsLoaded < _MaxNumInterstitials)
        {
            yield return new WaitForSeconds(delay);

            Muneris.LoadTakeover("featured", new MunerisTakeoverDelegate());
            _NumInterstitialsLoaded++;
        }
    }

    private void checkAndGiveSecondDayReward()
    {
        OneTimeRewardController.GiveTimedRewards();
    }

#region PM-Event related

    /// <summary>
    /// Subscribes instance handlers to static events of other systems. Because the events are
    /// static, they hold on to this controller and keep calling it until removeListeners runs,
    /// which ResetGameData does before every scene change.
    /// </summary>
    private void addListeners()
    {
        ServerSyncController.OnNeighbourUDIDFetchCompleted += onNeighbourUDIDFetchCompleted;
        QuestSystem.OnQuestCompleted += onQuestCompleted;
        ProductProgressCompleteRewardStar.OnExperienceRewardStarInited += onProductProgressCompleteRewardInited;
        InventorySystem.OnInventoryBookOpen += onInventoryOpened;
        InventorySystem.OnInventoryBookClose += onInventoryClosed;
        Store.OnAllPropsGenerated += onAllStorePropsGenerated;
        InteractiveEventSystem.OnFinishInteractiveEvent += onFinishInteractiveEvent;
        OptionsController.OnChangeOptionsState += onChangeOptionsState;
        PurchaseManager.OnPurchaseLoading += onPurchaseLoading;

        EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
        EtceteraAndroidManager.askForReviewDontAskAgainEvent += androidAskForReviewDontAskAgain;
        EtceteraAndroidManager.askForReviewRemindMeLaterEvent += androidAskForReviewRemindLater;
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent += androidAskForReviewOpenMarket;

        CoinsReward.OnCollectCoins += onCollectCoins;
        CoinsRewardCreator.OnCreateOnlineCoins += onCreateOnlineCoins;

        Customer.OnCustomerPaid += onCustomerPaid;
        Customer.OnCustomerLeftDueToNotEnoughSeats += onCustomerLeftDueToNotEnoughSeats;
        Customer.OnCustomerLeftDueToNotEnoughStaffs += onCustomerLeftDueToNotEnoughStaffs;
        Customer.OnCustomerFoundASeat += onCustomerFoundASeat;
        Customer.OnCustomerHostedByStaffs += onCustomerHostedByStaffs;

        CurrencyController.OnFinishConvertCurrency += onFinishConvertCurrency;

        ShortTermChallengeViewController.OnNotEnoughCurrency += onNotEnoughCurrency;
        LongTermChallengeViewController.OnNotEnoughCurrencyForLongChallenge += onNotEnoughCurrencyForLongChallenge;
        ShortTermChallengeViewController.OnPurchasePP += onPurchasePP;
        ShortTermChallengeViewController.OnPurchaseCoins += onPurchaseCoins;
        LongTermChallengeViewController.OnPurchasePP += onPurchasePP;
        LongTermChallengeViewController.OnPurchaseCoins += onPurchaseCoins;

        ConvertAndPurchaseController.OnUpdateCurrencyData += onUpdateCurrencyData;
        ConvertAndPurchaseController.OnNotEnoughPCoin += onNotEnoughPCoin;
        ConvertAndPurchaseController.OnOpenIAPDialog += onOpenIAPDialog;
        ConvertAndPurchaseController.OnOpenMsgDialog += onOpenMsgDialog;

        ChallengeTutorialViewController.OnCloseChallengeTutorial += onCloseChallengeTutorial;

        LikedButton.OnFirstTimeLiked += onFirstTimeLiked;
    }

    /// <summary>
    /// Must match addListeners exactly. A handler that is added there but not removed here would
    /// still be called on this destroyed controller after the next scene loads.
    /// </summary>
    private void removeListeners()
    {
        ServerSyncController.OnNeighbourUDIDFetchCompleted -= onNeighbourUDIDFetchCompleted;
        QuestSystem.OnQuestCompleted -= onQuestCompleted;
        ProductProgressCompleteRewardStar.OnExperienceRewardStarInited -= onProductProgressCompleteRewardInited;
        InventorySystem.OnInventoryBookOpen -= onInventoryOpened;
        InventorySystem.OnInventoryBookClose -= onInventoryClosed;
        Store.OnAllPropsGenerated -= onAllStorePropsGenerated;
        InteractiveEventSystem.OnFinishInteractiveEvent -= onFinishInteractiveEvent;
        OptionsController.OnChangeOptionsState -= onChangeOptionsState;
        PurchaseManager.OnPurchaseLoading -= onPurchaseLoading;

        EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
        EtceteraAndroidManager.askForReviewDontAskAgainEvent -= androidAskForReviewDontAskAgain;
        EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= androidAskForReviewRemindLater;
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= androidAskForReviewOpenMarket;

        CoinsReward.OnCollectCoins -= onCollectCoins;
        CoinsRewardCreator.OnCreateOnlineCoins -= onCreateOnlineCoins;

        Customer.OnCustomerPaid -= onCustomerPaid;
        Customer.OnCustomerLeftDueToNotEnoughSeats -= onCustomerLeftDueToNotEnoughSeats;
        Customer.OnCustomerLeftDueToNotEnoughStaffs -= onCustomerLeftDueToNotEnoughStaffs;
        Customer.OnCustomerFoundASeat -= onCustomerFoundASeat;
        Customer.OnCustomerHostedByStaffs -= onCustomerHostedByStaffs;

        CurrencyController.OnFinishConvertCurrency -= onFinishConvertCurrency;

        ShortTermChallengeViewController.OnNotEnoughCurrency -= onNotEnoughCurrency;
        ShortTermChallengeViewController.OnPurchasePP -= onPurchasePP;
        ShortTermChallengeViewController.OnPurchaseCoins -= onPurchaseCoins;
        LongTermChallengeViewController.OnPurchasePP -= onPurchasePP;
        LongTermChallengeViewController.OnPurchaseCoins -= onPurchaseCoins;
        LongTermChallengeViewController.OnNotEnoughCurrencyForLongChallenge -= onNotEnoughCurrencyForLongChallenge;

        ConvertAndPurchaseController.OnUpdateCurrencyData -= onUpdateCurrencyData;
        ConvertAndPurchaseController.OnNotEnoughPCoin -= onNotEnoughPCoin;
        ConvertAndPurchaseController.OnOpenIAPDialog -= onOpenIAPDialog;
        ConvertAndPurchaseController.OnOpenMsgDialog -= onOpenMsgDialog;

        ChallengeTutorialViewController.OnCloseChallengeTutorial -= onCloseChallengeTutorial;

        LikedButton.OnFirstTimeLiked -= onFirstTimeLiked;
    }

    /// <summary>
    /// Applies each reward by its string type. Coins and exp are added without saving, and player
    /// data is saved once after the loop, while item rewards save the inventory immediately.
    /// Unlisted reward types are ignored, and amounts are truncated to int.
    /// </summary>
    private void onQuestCompleted(Quest quest)
    {
        foreach (RewardData reward in quest.questInfo.rewards)
        {
            switch (reward.rewardType)
            {
                case "coins":
                    AddCoins(CurrencyType.BasicCoin, (int)reward.amount, false);
                    break;

                case "pCoins":
                    AddCoins(CurrencyType.PremiumCoin, (int)reward.amount, false);
                    break;

                case "exp":
                    GainExp((int)reward.amount, false);
                    break;

                case "item":
                    InventorySystem.GiftItem(reward.additionalInfo, (int)reward.amount);
                    InventorySystem.SaveInventoryItemStoreDatas();
                    break;
            }
        }

        SavePlayerData();
    }

    private void onMunerisMsgReceived()
    {
        Debug.Log("onMunerisMsgReceived");
    }

    private void onAllStorePropsGenerated()
    {
        if (TutorSystem.FinishedAllTutor())
        {
            gameView.substantiateDesignButton(true);
        }
    }

    /// <summary>
    /// Spreads a product's experience over its interactive steps. Each step grants a fifth of
    /// expGained divided by the steps after the first, at least 1, and the Prepared state grants
    /// the remainder. Example: expGained 50 with 6 progress steps gives numProgress 5 and refinery
    /// round(0.2*50/5) = 2; at Prepared the grant is max(0, 50 - 2*5) = 40.
    /// </summary>
    private void onProductProgressCompleteRewardInited(ProductLifeCycle plc)
    {
        ItemData itemData = plc.getItemData();
        int numProgress = plc.getNumInteractiveProgress() - 1;
        int refinery = (int)Mathf.Max(1, Mathf.Round(0.2f * ProductSystem.GetProductGenericData(itemData.categoryIndex, itemData.itemIndex).expGained / numProgress));
        if (plc.state == ProductLifeCycleState.Prepared)
        {
            refinery = Mathf.Max(0, ProductSystem.GetProductGenericData(itemData.categoryIndex, itemData.itemIndex).expGained - refinery * numProgress);
        }
        GainExp(refinery);

        UpdateGameView();
    }

    private void onInventoryOpened()
    {
        ChangeState(GameState.InInventory);
    }

    private void onInventoryClosed()
    {
        ChangeState(GameState.InProgress);
    }

    /// <summary>
    /// AudioController only offers toggles, so sound and music are flipped only when the requested
    /// state differs from the current one. HighResolution switches between quality levels 2 and 0.
    /// </summary>
    private void onChangeOptionsState(OptionsBtnType obt, bool isOn)
    {
        switch (obt)
        {
            case OptionsBtnType.SFX:
                if (isOn != AudioController.GetAudioController().isSoundOn)
                {
                    AudioController.ToggleSound();
                }
                break;

            case OptionsBtnType.BGM:
                if (isOn != AudioController.GetAudioController().isMusicOn)
                {
                    AudioController.ToggleMusic();
                }
                break;

            case OptionsBtnType.HighResolution:
                if (isOn)
                {
                    QualitySettings.SetQualityLevel(2);
                }
                else
                {
                    QualitySettings.SetQualityLevel(0);
                }
                break;
        }
    }

    /// <summary>
    /// Maps result codes "1" to "5" to a price key in GameData.PriceDatas and grants that entry's
    /// premium coins, which AddCoins saves. In the store scene it closes the loading dialog and
    /// shows the message itself; in other scenes it raises the success events so that scene can
    /// respond. OnFinishBuyInAppPurchase is raised in both cases with the price key.
    /// </summary>
    public static void OnPurchaseProductDone(string result)
    {
        var priceString = string.Empty;

        switch (result)
        {
            case "1":
                priceString = "1.99";
                break;

            case "2":
                priceString = "3.99";
                break;

            case "3":
                priceString = "9.99";
                break;

            case "4":
                priceString = "49.99";
                break;

            case "5":
                priceString = "99.99";
                break;

            default:
                break;
        }

        AddCoins(CurrencyType.PremiumCoin, GameData.PriceDatas[priceString].numOfPremiumCoins);

        if (Application.loadedLevelName == "store") 
        {
            CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog, TweeningType.Hide);
            ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("STORE_EARNED_SOME_MONEY") + ":\n " + GameData.PriceDatas[priceString].numOfPremiumCoins + " " + Language.Get(CurrentPlatformSetting.premiumPointNameID));
        } 
        else 
        {
            if (OnPurchaseProductSuccess != null) 
            {
                OnPurchaseProductSuccess();
            }

            if (OnPurchaseProductSuccessMsg != null) 
            {	
                OnPurchaseProductSuccessMsg(Language.Get("STORE_EARNED_SOME_MONEY") + ":\n " + GameData.PriceDatas[priceString].numOfPremiumCoins + " " + Language.Get(CurrentPlatformSetting.premiumPointNameID));
            }
        }

        if (OnFinishBuyInAppPurchase != null) 
        {
            OnFinishBuyInAppPurchase(priceString);
        }
    }

    /// <summary>
    /// The loading dialog is always closed. The failure text is shown directly in the store scene
    /// and passed to OnPurchaseProductFailMsg in other scenes.
    /// </summary>
    public static void OnPurchaseProductFail()
    {
        CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog, TweeningType.Hide);

        if (Application.loadedLevelName == "store") 
        {
            ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_CONNECTION_FAIL") + "!");
        } 
        else 
        {
            if (OnPurchaseProductFailMsg != null) 
            {
                OnPurchaseProductFailMsg(Language.Get("STORE_CONNECTION_FAIL") + "!");
            }
        }
    }

    /// <summary>
    /// Callback for the message check in getMunerisMsg. In the player's own shop the amount is
    /// added as premium coins and announced. While visiting, it is queued through
    /// PickUpNeighbourCoin and paid out after returning home.
    /// </summary>
    public void getVenderPoints(int amount){
        Debug.Log("get vender points");
        Debug.Log("Is host player " + GameData.IsCurrentPlayerShop());
        if(GameData.IsCurrentPlayerShop()){
            Debug.Log("Is host player & add coins");
            AddCoins(CurrencyType.PremiumCoin, amount);
            CloseManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
            ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("STORE_EARNED_SOME_MONEY") + ":\n " + amount + " " + Language.Get(CurrentPlatformSetting.premiumPointNameID));
        }else{
            Debug.Log("pick up neighbour coins");
            PickUpNeighbourCoin(CurrencyType.PremiumCoin, amount);
        }
    }

    private void onPurchaseLoading()
    {
        ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
    }

    /// <summary>
    /// Online coins lower currentBonusCoin, clamped at 0, and count as a picked bonus; every other
    /// reward type counts as an offline bonus. Statistics are saved only when the caller passes
    /// saveStats.
    /// </summary>
    private void onCollectCoins(RewardType rt, bool saveStats, CurrencyType ct, int amount)
    {
        if (rt == RewardType.Online)
        {
            currentBonusCoin--;
            if (currentBonusCoin < 0)
            {
                currentBonusCoin = 0;
            }
            GameData.GameStatisticsDatas.numOfPickBonus++;
            FlurryController.LogEvent("Pick Online Bonus Coins");
        }
        else
        {
            GameData.GameStatisticsDatas.numOfPickOfflineBonus++;
            FlurryController.LogEvent("Pick Offline Bonus Coins");
        }
        if (saveStats)
        {
            GameData.SaveGameStatisticsData();
        }
    }

    private void onCreateOnlineCoins()
    {
        currentBonusCoin++;
    }

    private void onCustomerPaid(Customer c)
    {
        GameData.GameStatisticsDatas.numCustomersServed++;
        GameData.SaveGameStatisticsData();

        genBonusCoin(c);
    }

    /// <summary>
    /// Uses the total served count, so with numOfCustomerForBonusCoin at 5 the 5th, 10th and 15th
    /// customers each drop a coin at their own position. This only happens in the player's own shop
    /// and while the online coin count is within the limit.
    /// </summary>
    private void genBonusCoin(Customer c)
    {
        if (GameData.IsCurrentPlayerShop() &&
            GameData.GameStatisticsDatas.numCustomersServed % numOfCustomerForBonusCoin == 0 &&
            currentBonusCoin <= limitOfBonusCoin)
        {
            CoinsRewardCreator.CreateRewardCoin(c.transform.position, RewardType.Online, container_coins);
            FlurryController.LogEvent("Bonus Coins Data", "Gen From", "Open App Playing from Customers");
        }
    }

    /// <summary>
    /// Counts consecutive customers lost for lack of seats. The second loss in a row shows the tip,
    /// and each further loss shows it again, until onCustomerFoundASeat sets the count back to 0.
    /// </summary>
    private void onCustomerLeftDueToNotEnoughSeats(Customer c)
    {
        GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession++;
        if (GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession >= 2)
        {
            TutorSystem.ShowGameTips(TipsType.NotEnoughSeats);
        }
    }

    /// <summary>
    /// Same streak logic for lack of staff; onCustomerHostedByStaffs sets the count back to 0.
    /// </summary>
    private void onCustomerLeftDueToNotEnoughStaffs(Customer c)
    {
        GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession++;
        if (GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession >= 2)
        {
            TutorSystem.ShowGameTips(TipsType.NotEnoughStaffs);
        }
    }

    private void onCustomerHostedByStaffs(Customer c)
    {
        GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughStaffsInThisSession = 0;
    }

    private void onCustomerFoundASeat(Customer c)
    {
        GameData.GameStatisticsDatas.maxSpreeCustomersLeaveDueToNotEnoughSeatsInThisSession = 0;

    }

    /// <summary>
    /// Copies both balances from CurrencyController after a conversion so GameData matches. Nothing
    /// is saved here.
    /// </summary>
    private void onFinishConvertCurrency()
    {
        GameData.CurrentPlayerData.basicCoins = CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin];
        GameData.CurrentPlayerData.premiumCoins = CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin];
    }

    /// <summary>
    /// Closing one of these three tutorial types schedules another check, so the next pending
    /// challenge tutorial can be queued. Closing any other type ends the chain.
    /// </summary>
    private void onCloseChallengeTutorial(ChallengeTutorialType ctt)
    {
        switch (ctt)
        {
            case ChallengeTutorialType.LevelIdx:
            case ChallengeTutorialType.FinishFirstBattle:
            case ChallengeTutorialType.FirstKitchelin:
                callChallengeTutor();
                break;
        }
    }

    private void onPurchasePP()
    {
        ConvertAndPurchaseController.ToPurchasePage();
    }

    private void onPurchaseCoins()
    {
        ConvertAndPurchaseController.ToConvertPage();
    }

    /// <summary>
    /// Handles the three answers to the rating prompt. Declining marks this version as asked,
    /// remind-later pushes the next prompt back, and opening the market runs reviewed.
    /// </summary>
    private void androidAskForReviewDontAskAgain()
    {
        neverRemind();
        FlurryController.LogEvent("Ask For Review", CrossPlatformManager.GetFlurryPlatformIdentifier(), "NO");
    }

    private void androidAskForReviewRemindLater()
    {
        remindLater();
        FlurryController.LogEvent("Ask For Review", CrossPlatformManager.GetFlurryPlatformIdentifier(), "Remind Later");
    }

    private void androidAskForReviewOpenMarket()
    {
        reviewed();
        FlurryController.LogEvent("Ask For Review", CrossPlatformManager.GetFlurryPlatformIdentifier(), "Rated");
    }

    /// <summary>
    /// isAskedForRate is keyed by the app version, so a new version starts with no answer recorded
    /// and can prompt again.
    /// </summary>
    private void neverRemind()
    {
        GameData.GameStatisticsDatas.isAskedForRate[CurrentPlatformSetting.version] = true;
        GameData.SaveGameStatisticsData();
    }

    /// <summary>
    /// On iPhone the store page opens. On Android the player receives 30 premium coins and a
    /// thank-you message. On other platforms only the flag is recorded.
    /// </summary>
    private void reviewed()
    {
        GameData.GameStatisticsDatas.isAskedForRate[CurrentPlatformSetting.version] = true;
        GameData.SaveGameStatisticsData();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(CurrentPlatformSetting.itunesURL);

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            AddCoins(CurrencyType.PremiumCoin, 30);
            SavePlayerData();
            ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("THANKYOU") + " !" + Language.Get("STORE_REWARDED") + " 30 " + Language.Get(CurrentPlatformSetting.premiumPointNameID) + "! ");
        }
    }

    private void remindLater()
    {
        // 60 * 60 * 8 = 28800 seconds, which is eight hours from now; askForRanking waits until
        // TimeManager reports that this time has passed.
        GameData.GameStatisticsDatas.nextDisplayAskForReviewTime = TimeManager.GetTargetDateTime(60 * 60 * 8);
        GameData.SaveGameStatisticsData();
    }

    /// <summary>
    /// For basic coins the dialog receives the shortfall, the fee minus current coins. For example,
    /// a fee of 500 with 320 owned passes 180, which ShowManagePanel rounds up to whole conversion
    /// units.
    /// </summary>
    private void onNotEnoughCurrency(CurrencyType ct, int fee)
    {
        if (ct == CurrencyType.BasicCoin)
        {
            ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, fee - GameData.CurrentPlayerData.basicCoins);
        }
        else if (ct == CurrencyType.PremiumCoin)
        {
            ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
        }
    }

    /// <summary>
    /// Same handling as onNotEnoughCurrency, for the long-term challenge's event.
    /// </summary>
    private void onNotEnoughCurrencyForLongChallenge(CurrencyType ct, int fee)
    {
        if (ct == CurrencyType.BasicCoin)
        {
            ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, fee - GameData.CurrentPlayerData.basicCoins);
        }
        else if (ct == CurrencyType.PremiumCoin)
        {
            ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
        }
    }

    private void onUpdateCurrencyData()
    {
        UpdateGameView();
    }

    private void onNotEnoughPCoin()
    {
        ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
    }

    private void onOpenIAPDialog()
    {
        ShowManagePanel(GameDialogPanelType.PurchaseDialog);
    }

    private void onOpenMsgDialog(string s)
    {
        ShowManagePanel(GameDialogPanelType.MsgDialog, s);
    }

    private void onFirstTimeLiked()
    {
        // Show tutorial for like button
        showLikeDesc();
    }

#endregion


    /// <summary>
    /// The alert reports the label of the pressed button, so quitting is matched against the
    /// localized QUIT text that LateUpdate used to build the alert. Cancel does nothing.
    /// </summary>
    private void alertButtonClickedEvent(string n)
    {
        if (n == Language.Get("QUIT"))
        {
            StartCoroutine(quitGame());
        }
    }

    /// <summary>
    /// Runs the quit routine by hand so data is saved, yields one frame, then kills the process;
    /// the final log line is not expected to run.
    /// </summary>
    private IEnumerator quitGame()
    {
        Debug.Log("- Quit Game -");
        this.OnApplicationQuit();
        yield return null;

        System.Diagnostics.Process.GetCurrentProcess().Kill();
        Debug.Log("Should not show this log");
    }

    /// <summary>
    /// Handles three per-frame duties: restarting from the server when critical data is corrupted,
    /// answering the back key with a save and a quit prompt, and forcing garbage collection.
    /// </summary>
    public void LateUpdate()
    {
        // The fetch flag is set inside the reset that ForceSyncWithServer performs, so corrupted
        // data triggers one sync rather than one per frame.
        if (GameData.IsCriticalDataCorrupted && !_IsFetchingDataFromServer)
        {
            Debug.Log("## Found corrupted data ##");
            FlurryController.LogEvent("Sync: Found local corrupted data, sync from server");
            ForceSyncWithServer();
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Store settings are saved before the prompt appears, so nothing is lost if the player
            // chooses to quit.
            SaveAllStoreSettings(true);

            if (Initialization.IsFirstTimePlayer)
                EtceteraAndroid.showAlert(Language.Get("QUIT"), Language.Get("STORE_QUIT_MSG1"), Language.Get("QUIT"), Language.Get("CANCEL"));
            else
                EtceteraAndroid.showAlert(Language.Get("QUIT"), Language.Get("STORE_QUIT_MSG2"), Language.Get("QUIT"), Language.Get("CANCEL"));
        }

        if (Time.frameCount % _forceGCInterval == 0)
        {
            GC.Collect();
        }
    }

#region GameController Interface for Other Classes

    public static GameController GetInstance()
    {

        return _Instance;
    }

    /// <summary>
    /// CheckLevelUp returns early in photo mode, so leaving photo mode runs it again to apply any
    /// experience gained in the meantime.
    /// </summary>
    public static void ToPhotoMode(bool isOn)
    {
        RemindSystem.ShowRemindIcon(!isOn);
        IsInPhotoMode = isOn;
        if (!IsInPhotoMode)
        {
            CheckLevelUp();
        }
    }

    /// <summary>
    /// Switches between normal play and inventory editing, and does nothing if gs equals the
    /// current state. Entering InProgress always restores selection and camera, but undoes
    /// furnishing mode only when coming from InInventory. Entering InInventory acts only when
    /// coming from InProgress. State is assigned after the switch, so the branches can still
    /// compare against the old state.
    /// </summary>
    public static void ChangeState(GameState gs)
    {
        if (gs == State)
        {
            return;
        }

        switch (gs)
        {
            case GameState.InProgress:
                {
                    ItemNote.MasterEnabled = true;
                    ActionSelectableItem.MasterLockAction = false;
                    SelectionSystem.DragToCancelSelection = true;

                    Store.CurrentStore.furnishingSystem.enable(false);
                    Store.CurrentStore.customerGenerator.setLockState(false);
                    CameraManager.EnableCam(CameraType.FaceCamUIs_NonScaled, true);

                    // HACK temp solution to fix camera doesnt work 
                    EnableStoreInteraction(true);

                    // Leaving the inventory: staff leave the furnishing system, props are shown
                    // and processed again, panels return, and everything is saved without the
                    // inventory-closed check.
                    if (State == GameState.InInventory)
                    {
                        StaffServiceManager.IsEnabled = true;
                        StaffManager.RemoveStaffsFromFurnishSys();
                        Store.CurrentStore.showGroundProps(true);
                        Store.CurrentStore.processPropsData();
                        NavigationPanelController.ShowFreeRotationBtn(true, true);
                        NavigationPanelController.ShowFreeCamBtnsGroup(false);
                        InventorySystem.ShowInventoryStatsPanel(false);
                        InventorySystem.ShowSelectedItemPanel(false);
                        GetInstance().gameView.showNormalGamePanels(true);
                        // menu sound
                        AudioController.PlayMusic(0);

                        SaveAll(false);
                    }
                    break;
                }

            case GameState.InInventory:
                {
                    if (State == GameState.InProgress)
                    {

                        if (ServerSyncController.GetNeighbourUDIDStatus() == ServerSyncController.ServerCheckStatus.InProgress)
                        {
                            SaveAllStoreSettings(true);
                        }

                        // Entering the inventory stops all customer and staff activity. Selection
                        // is locked, staff tasks are cleared, the door is closed, tables and
                        // customers are removed and customer generation stops, and then staff are
                        // handed to the furnishing system.
                        ItemNote.MasterEnabled = false;
                        ActionSelectableItem.MasterLockAction = true;
                        SelectionSystem.DragToCancelSelection = false;
                        SelectionSystem.SetSelectedItem(null);

                        StaffManager.CancelAllPathChecking();
                        StaffServiceManager.IsEnabled = false;
                        StaffServiceManager.RemoveTasksAssignedFromAllStaffs();
                        StaffServiceManager.RemoveAllPendingTasks();

                        Store.CurrentStore.furnishingSystem.enable(true);
                        Store.CurrentStore.closeDoorNow();
                        Store.CurrentStore.clearAllTables();
                        Store.CurrentStore.removeAllCustomers();

                        StaffManager.IntegrateStaffsIntoFurnishSys();
                        Store.CurrentStore.customerGenerator.stopGenerateRoutine();
                        Store.CurrentStore.customerGenerator.setLockState(true);
                        CameraManager.EnableCam(CameraType.FaceCamUIs_NonScaled, false);
                        InventorySystem.ShowInventoryStatsPanel(true);
                        GetInstance().gameView.showNormalGamePanels(false);
                        FreeCamController.EnableFreeCamMode(false);
                        GameView.ShowBottomGamePanel(false, true);
                        NavigationPanelController.ShowFreeRotationBtn(false, true);
                        // inventory sound
                        AudioController.PlayMusic(1);
                   }

                    break;
                }
        }

        State = gs;
    }

    /// <summary>
    /// Registers an open dialog once. Only the first registered dialog disables touch and camera
    /// interaction; adding a dialog that is already registered is only logged.
    /// </summary>
    public static void AddDialog(GameObject dialog)
    {
        if (!_ActiveDialogs.Contains(dialog))
        {
            _ActiveDialogs.Add(dialog);

            if (_ActiveDialogs.Count == 1)
            {
                Debug.Log("have dialog to disable cam move");
                EnableStoreInteraction(false);
            }
        }
        else
        {
            Debug.Log("Dialog already registered");
        }
    }

    /// <summary>
    /// Interaction returns when the last registered dialog closes. While the finish-tutorial flag
    /// is set, the first MsgDialog to close raises OnFinishAllTutor and clears the flag. Removing a
    /// dialog that was never registered is only logged.
    /// </summary>
    public static void DeductDialog(GameObject dialog)
    {
        if (_ActiveDialogs.Contains(dialog))
        {
            _ActiveDialogs.Remove(dialog);

            if (_ActiveDialogs.Count == 0)
            {
                EnableStoreInteraction(true);
            }

            if (GameController.GetInstance()._inFinishTutorDialog)
            {
                GameDialogPanel panel = dialog.GetComponent<GameDialogPanel>();
                if (panel.panelType == GameDialogPanelType.MsgDialog)
                {
                    if (OnFinishAllTutor != null)
                    {
                        OnFinishAllTutor();
                    }
                    GameController.GetInstance()._inFinishTutorDialog = false;
                }
            }
        }
        else
        {
            Debug.Log("Dialog not registered?");
        }
    }

    public void initCurrencyController()
    {
        CurrencyController.InitAmount(GameData.CurrentPlayerData.basicCoins, GameData.CurrentPlayerData.premiumCoins);
    }

    public void initEnvSystem()
    {

        EnviromentSystem.InitEnvSystem(GameData.CurrentPlayerData.playerLevel);
    }

    /// <summary>
    /// Refreshes stats only in the scene named "store" and does nothing elsewhere, so callers can
    /// use it from any scene.
    /// </summary>
    public static void UpdateGameView()
    {
        if (Application.loadedLevelName == "store")
        {
            _Instance.gameView.updateStats();
            _Instance.inventorySystem.updateStats();
            ProductSystem.UpdateStats();
   
        }
    }

    /// <summary>
    /// With safeSave true, store settings are skipped while the inventory is open; player data is
    /// saved either way.
    /// </summary>
    public static void SaveAll(bool safeSave)
    {
        SaveAllStoreSettings(safeSave);
        SavePlayerData();
    }

    /// <summary>
    /// A safe save writes only when the inventory is closed, and passes whether all props are
    /// generated as the first flag. An unsafe save always writes with all three flags on.
    /// </summary>
    public static void SaveAllStoreSettings(bool safeSave)
    {
        if (safeSave)
        {
            if (InventorySystem.CurrentInventoryDisplayMode == InventoryDisplayMode.Close)
            {
                Store.SaveCurrentStoreData(Store.CurrentStore.areAllPropsGenerated, true, true);
            }
        }
        else
        {
            Store.SaveCurrentStoreData(true, true, true);
        }
    }

    /// <summary>
    /// Differs from SaveProductPools only in which of the last two flags is set; the first flag is
    /// off in both.
    /// </summary>
    public static void SaveProductLifeCycles()
    {
        Store.SaveCurrentStoreData(false, true, false);
    }

    public static void SaveProductPools()
    {
        Store.SaveCurrentStoreData(false, false, true);
    }

    public static void SavePlayerData()
    {
        GameData.SavePlayerData();
    }

    /// <summary>
    /// Deletes local store and player data, then syncs from the server, which resets the scene
    /// state and loads the sync scene.
    /// </summary>
    public static void ResetGame()
    {
        Store.DeleteStoreData();
        GameData.DeletePlayerData();

        ForceSyncWithServer();
    }

    /// <summary>
    /// Brings audio in line with the saved options, toggling only on a mismatch, then restores the
    /// saved camera orbit angles. It goes through GetInstance, so Awake must have run.
    /// </summary>
    public static void ApplyOptionChoicesToGame()
    {
        if (GameData.OptionsDatas.canSFX != AudioController.IsSoundOn())
        {
            AudioController.ToggleSound();
        }

        if (GameData.OptionsDatas.canBGM != AudioController.IsMusicOn())
        {
            AudioController.ToggleMusic();
        }

        GetInstance().touchOrbit.x = GameData.OptionsDatas.camAngleX;
        GetInstance().touchOrbit.y = GameData.OptionsDatas.camAngleY;
    }
    /// <summary>
    /// From level askForRankingLv up, and once the login-dialog flag is set, the rating prompt
    /// appears on every third counted login. It also needs this version to be unanswered and any
    /// remind-later time to have passed, and it is never shown on iPhone. The counter advances on
    /// each such call, including resume and level-up. Example: loginTimes 6 shows the prompt and
    /// then becomes 7.
    /// </summary>
    private void askForRanking()
    {
        if (GameData.CurrentPlayerData.playerLevel >= askForRankingLv)
        {
            if (!GameData.GameStatisticsDatas.isOpendLoginFBDialog)
            {
                return;
            }
            // A new version gets a false entry, so the lookup below always finds a key.
            if (!GameData.GameStatisticsDatas.isAskedForRate.ContainsKey(CurrentPlatformSetting.version))
            {
                GameData.GameStatisticsDatas.isAskedForRate.Add(CurrentPlatformSetting.version, false);
            }

            if (!GameData.GameStatisticsDatas.isAskedForRate[CurrentPlatformSetting.version] &&
                GameData.GameStatisticsDatas.loginTimes % 3 == 0 &&
                TimeManager.GetRemainingTime(GameData.GameStatisticsDatas.nextDisplayAskForReviewTime) <= 0)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // Not working well for iOS
                }
                else
                {
                    EtceteraAndroid.askForReviewNow(Language.Get("STORE_RATE"),
                        Language.Get("STORE_RATE") + " " + Language.Get(CurrentPlatformSetting.appTitleID) + "! " + Language.Get("THANKYOU") + "!",
                        CurrentPlatformSetting.bundleID,
                        (CurrentPlatformSetting.currentPlatform == Platform.Android_Amazon));
                }
            }

            GameData.GameStatisticsDatas.loginTimes++;
            GameData.SaveGameStatisticsData();
        }
    }

    /// <summary>
    /// Records the first login time on the very first run, then completes one of three actions
    /// according to the whole days since then. With baseTime at 86400 s, 1.5 days (129600 s)
    /// completes "5". Exactly 2 days matches the first branch because both bounds are inclusive.
    /// More than 4 days completes nothing.
    /// </summary>
    private void checkFinishPPA()
    {
        if (GameData.GameStatisticsDatas.numOfLoggedIn < 1)
        {
            // First play
            GameData.CurrentPlayerData.FirstLoginTime = DateTime.Now;
        } 

        DateTime firstLoginTime = GameData.CurrentPlayerData.FirstLoginTime;
        long playDuration = (long)(DateTime.Now - firstLoginTime).TotalSeconds;
        long baseTime = 24 * 60 * 60;


        if (playDuration >= baseTime && playDuration <= baseTime * 2)
        {
            Muneris.CompleteAction("5");
        }
        else if (playDuration >= baseTime * 2 && playDuration <= baseTime * 3)
        {
            Muneris.CompleteAction("6");
        }
        else if (playDuration >= baseTime * 3 && playDuration <= baseTime * 4)
        {
            Muneris.CompleteAction("7");
        }
    }

    private void increasePlayerLogin()
    {
        GameData.GameStatisticsDatas.numOfLoggedIn++;
        GameData.SaveGameStatisticsData();
    }

    /// <summary>
    /// quitGame also calls this before killing the process. The end-game routine runs only while
    /// the application is playing.
    /// </summary>
    void OnApplicationQuit()
    {
        if (Application.isPlaying)
        {
            Debug.Log("! Quit App !");
            enterEndGameRoutine();
        }
    }

    /// <summary>
    /// b is true when the app goes to the background: the pause routine saves and notifications are
    /// scheduled. On return, offline earnings are redeemed if the store is running, messages are
    /// checked, pending notifications are cancelled and the rating prompt is considered.
    /// </summary>
    void OnApplicationPause(bool b)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The Android graphics state is invalidated on both pause and resume.
            GL.InvalidateState();
        }

        if (Store.CurrentStore)
        {

            if (b == true)
            {
                enterPauseGameRoutine();
            }
            else
            {
                if (Store.CurrentStore.state == StoreState.Running)
                {
                    RedeemOfflineEarning();
                }
            }
        }

        if (b)
        {
            checkNotification();
        }
        else
        {
            getMunerisMsg();
            stopNotification();
            askForRanking();
            
        }
    }

    /// <summary>
    /// Runs only for the player's own shop. It records the logout time that RedeemOfflineEarning
    /// later measures from, lets staff timers account for the absence, schedules notifications and
    /// saves everything. A first-time player with no timed rewards gets one reward of 200 premium
    /// coins, available from 86400 to 172800 seconds ahead.
    /// </summary>
    private void enterEndGameRoutine()
    {
        if (GameData.IsCurrentPlayerShop())
        {
            Debug.LogWarning("!!!!! !!!!!" );
          
            GameData.CurrentPlayerData.lastLogoutTime = TimeManager.GetCurrentDateTime();

            StaffManager.LeaveAppStaffRemainingTimeChecking();
            checkFinishPPA();
            checkNotification();

            GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now;
            GameData.SavePickableData();

            GameData.SaveGameStatisticsData();

            // in app reward 
            if (Initialization.IsFirstTimePlayer &&
                GameData.TimedRewardDatas.Count < 1)
            {
                Debug.Log("*************************game controller add time reward***********************");
                OneTimeRewardController.AddTimedReward
                (
                    new TimedReward(
                    "1",
                    CurrencyType.PremiumCoin,
                    200,
                    Language.Get("STORE_DAILY_REWARD_MSG1A"),
                    Language.Get("STORE_DAILY_REWARD_MSG1A"),
                    TimeManager.GetTargetDateTime(1 * 60 * 60 * 24),
                    TimeManager.GetTargetDateTime(2 * 60 * 60 * 24),
                    0.5f)
                );
            }

            SaveAll(true);
        }
    }

    /// <summary>
    /// Does the same saving as enterEndGameRoutine but schedules no notifications here, since
    /// OnApplicationPause does that, and unloads unused assets for every shop type. The
    /// scene-leaving methods call it before ResetGameData destroys the store.
    /// </summary>
    private void enterPauseGameRoutine()
    {
        if (GameData.IsCurrentPlayerShop())
        {
            GameData.CurrentPlayerData.lastLogoutTime = TimeManager.GetCurrentDateTime();

            StaffManager.LeaveAppStaffRemainingTimeChecking();
            checkFinishPPA();

            GameData.PickableDatas.lastTimeGenPickableItem = DateTime.Now;
            GameData.SavePickableData();

            GameData.SaveGameStatisticsData();

            // in app reward 
            if (Initialization.IsFirstTimePlayer &&
                GameData.TimedRewardDatas.Count < 1)
            {
                Debug.Log("*************************game controller add time reward***********************");
                OneTimeRewardController.AddTimedReward
                (
                    new TimedReward(
                    "1",
                    CurrencyType.PremiumCoin,
                    200,
                    Language.Get("STORE_DAILY_REWARD_MSG1A"),
                    Language.Get("STORE_DAILY_REWARD_MSG1A"),
                    TimeManager.GetTargetDateTime(1 * 60 * 60 * 24),
                    TimeManager.GetTargetDateTime(2 * 60 * 60 * 24),
                    0.5f)
                );
            }

            SaveAll(true);
        }

        Resources.UnloadUnusedAssets();
    }

    public static void GainExp(int amount)
    {
        GainExp(amount, true);
    }

    /// <summary>
    /// Experience is added only while the level is below the number of level entries, so a player
    /// at maximum level gains nothing, though the sound still plays. CheckLevelUp runs at once,
    /// then views refresh, and player data is saved unless the caller passes save false to batch
    /// it.
    /// </summary>
    public static void GainExp(int amount, bool save)
    {
        AudioController.PlayOneShot(17);
        if (GameData.CurrentPlayerData.playerLevel < GameData.LevelExpRequestDatas.Count)
        {
            GameData.CurrentPlayerData.playerExp += amount;

            CheckLevelUp();
            UpdateGameView();

            if (save)
            {
                SavePlayerData();
            }
        }
    }

    /// <summary>
    /// Walks the level entries upward from the current level, advancing through every level whose
    /// expNeed the total experience meets and summing each level's gift as basic or premium coins.
    /// Example: at level 4 with exp 1000, where entry 5 needs 800 and entry 6 needs 1200, the
    /// player reaches 5, gets only entry 5's gift, and the loop stops at 6.
    /// </summary>
    private static void CheckLevelUp()
    {
        if (!IsInPhotoMode)
        {
            int exp = GameData.CurrentPlayerData.playerExp;
            int prevLv = GameData.CurrentPlayerData.playerLevel;
            int numOfLevel = GameData.LevelExpRequestDatas.Count;
            int rewardBC = 0;
            int rewardPC = 0;
            bool isLevelUp = false;

            if (prevLv == GameData.LevelExpRequestDatas.Count)
            {
                return;
            }

            for (int i = prevLv + 1; i <= numOfLevel; i++)
            {
                if (exp >= GameData.LevelExpRequestDatas[i].expNeed)
                {
                    isLevelUp = true;

                    ++prevLv;

                    if (GameData.LevelExpRequestDatas[i].giftInfo.giftType == GiftType.Coins)
                    {
                        rewardBC += GameData.LevelExpRequestDatas[i].giftInfo.valueOfGift;
                    }
                    else
                    {
                        rewardPC += GameData.LevelExpRequestDatas[i].giftInfo.valueOfGift;
                    }

                    // every time level3 generate free 20 items
                    if(prevLv == 3) {
                        GenOfflineRewardSystem.GenPremiumCoin(20);
                    }

                }
                else
                {
                    break;
                }
            }

            if (isLevelUp)
            {
                // Rewards and the new level are applied once after the loop, so a jump of several
                // levels shows a single dialog with the summed rewards.
                AddCoins(CurrencyType.BasicCoin, rewardBC);
                AddCoins(CurrencyType.PremiumCoin, rewardPC);

                GameData.CurrentPlayerData.playerLevel = prevLv;
                // Product creator slots only grow: the unlock count for the new level replaces the
                // owned count only when it is larger.
                if (GameData.CurrentPlayerData.ownProductCreatorSlot < MarketSystem.UnlockSlotReqDatas[prevLv].UnlockProductCreator)
                {
                    GameData.CurrentPlayerData.ownProductCreatorSlot = MarketSystem.UnlockSlotReqDatas[prevLv].UnlockProductCreator;
                }

                // Every other panel closes first, except a product level-up dialog. The coin
                // rewards reach the dialog as strings and are parsed back to int in
                // ShowManagePanel.
                CloseAllPanelExcept(GameDialogPanelType.ProductLevelUpDialog);
                ShowManagePanel(GameDialogPanelType.LevelUpDialog, prevLv, rewardBC.ToString(), rewardPC.ToString(), TweeningType.Scale);
                EnviromentSystem.updateEnvByLv(prevLv);

                AudioController.PlayOneShot(13);

                FlurryController.LogEvent("Cafe Level", "Level", GameData.CurrentPlayerData.playerLevel.ToString());

                _Instance.askForRanking();

                if (OnFinishLevelUp != null)
                {
                    OnFinishLevelUp(GameData.CurrentPlayerData.playerLevel);
                }

                _Instance.callChallengeTutor();
            }

            // This sits outside the level-up branch, so the action is completed on every check
            // while the level is 3 or more.
            if (GameData.CurrentPlayerData.playerLevel >= 3)
            {
                Muneris.CompleteAction("3");
            }
        }
    }

    /// <summary>
    /// Returns -1 for levels past the last entry, so callers can test for it.
    /// </summary>
    public static int GetLevelRequiredExp(int lv)
    {
        if (lv > GameData.LevelExpRequestDatas.Count)
        {
            return -1;
        }

        return GameData.LevelExpRequestDatas[lv].expNeed;
    }

    /// <summary>
    /// The panel is shown first and then set up for the product through its ProductLevelUpDialog
    /// component.
    /// </summary>
    public static void ProductLevelUp(string categoryIndex, string itemIndex)
    {
        ShowManagePanel(GameDialogPanelType.ProductLevelUpDialog, TweeningType.Scale);
        ProductLevelUpDialog tmp = ManagePanelMaps[GameDialogPanelType.ProductLevelUpDialog].GetComponent<ProductLevelUpDialog>();
        tmp.initProductLevel(categoryIndex, itemIndex);
    }

    /// <summary>
    /// Checks the GameData balances, spends in CurrencyController and copies both balances back
    /// with a save. When funds are short it returns false and changes nothing.
    /// </summary>
    public static bool SpendCoins(CurrencyType ct, int amount)
    {
        bool succeed = CanSpendCoins(ct, amount);

        if (succeed)
        {
            CurrencyController.SpendCoins(ct, amount);
            SetCoinsFromCurrencyController(true);
        }

        return succeed;
    }

    /// <summary>
    /// Unknown currency types can never be spent, and spending an amount equal to the balance is
    /// allowed.
    /// </summary>
    public static bool CanSpendCoins(CurrencyType gc, int amount)
    {


        bool succeed = false;

        switch (gc)
        {
            case CurrencyType.BasicCoin:
                if (GameData.CurrentPlayerData.basicCoins >= amount)
                {
                    succeed = true;
                }
                break;

            case CurrencyType.PremiumCoin:
                if (GameData.CurrentPlayerData.premiumCoins >= amount)
                {
                    succeed = true;
                }
                break;
        }

        return succeed;
    }

    public static void AddCoins(CurrencyType ct, int amount)
    {
        AddCoins(ct, amount, true);
    }

    /// <summary>
    /// CurrencyController holds the real amount. After adding, both balances are copied into player
    /// data, a sound plays and views refresh; save decides whether player data is written.
    /// </summary>
    public static void AddCoins(CurrencyType ct, int amount, bool save)
    {
        CurrencyController.AddCoins(ct, amount);
        SetCoinsFromCurrencyController(save);
    }

    /// <summary>
    /// Basic coins are written without saving and premium coins with the flag, so at most one save
    /// covers both.
    /// </summary>
    private static void SetCoinsFromCurrencyController(bool save)
    {
        SetCoin(CurrencyType.BasicCoin, CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin], false);
        SetCoin(CurrencyType.PremiumCoin, CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin], save);
        AudioController.PlayOneShot(5);
        UpdateGameView();
    }

    private static void SetCoin(CurrencyType ct, int amount)
    {
        SetCoin(ct, amount, true);
    }

    /// <summary>
    /// A negative amount is ignored and leaves the stored balance unchanged.
    /// </summary>
    private static void SetCoin(CurrencyType ct, int amount, bool save)
    {
        if (amount < 0)
        {
            return;
        }

        switch (ct)
        {
            case CurrencyType.BasicCoin:
                GameData.CurrentPlayerData.basicCoins = amount;
                break;

            case CurrencyType.PremiumCoin:
                GameData.CurrentPlayerData.premiumCoins = amount;
                break;
        }

        if (save)
        {
            SavePlayerData();
        }
    }

    /// <summary>
    /// Needs at least amount premium coins. The converted balances reach GameData through
    /// onFinishConvertCurrency when CurrencyController raises its event. When funds are short, the
    /// not-enough-premium dialog opens.
    /// </summary>
    public static void ConvertCoins(int amount)
    {
        if (CanSpendCoins(CurrencyType.PremiumCoin, amount))
        {
            CurrencyController.ConvertCoins(amount);

        }
        else
        {
            ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
        }
        UpdateGameView();
    }

    /// <summary>
    /// If this event completes tutorial step 11, the next tutorial starts by name after
    /// _tutorWaitingTime seconds. Rewards are exclusive: a successful premium check grants only the
    /// premium-coin gifts, otherwise only coin and experience gifts are granted, each with an
    /// effect at v.
    /// </summary>
    private void onFinishInteractiveEvent(InteractiveEventData ied, Vector3 v)
    {
        // tutor for cafe event
        if (checkNeedTutor(11))
        {
            finishTutor(11);
            this.StartCoroutine("toNextTutor", _tutorWaitingTime);
        }




        if (InteractiveEventSystem.CanGetPremiumCoins(ied.chanceToGetPremiumCoins))
        {

            for (int i = 0; i < ied.interactiveEventGift.Length; i++)
            {
                if (ied.interactiveEventGift[i].giftType == GiftType.PremiumCoins)
                {
                    AddCoins(CurrencyType.PremiumCoin, ied.interactiveEventGift[i].valueOfGift);
                    RecieveAndSpendCoinEffController.CreateGainPremiumCoinsEff(v, ied.interactiveEventGift[i].valueOfGift);
                }
            }
        }
        else
        {
            for (int i = 0; i < ied.interactiveEventGift.Length; i++)
            {
                if (ied.interactiveEventGift[i].giftType == GiftType.Coins)
                {
                    AddCoins(CurrencyType.BasicCoin, ied.interactiveEventGift[i].valueOfGift);
                    RecieveAndSpendCoinEffController.CreateGainCoinsEff(v, ied.interactiveEventGift[i].valueOfGift);
                }
                else if (ied.interactiveEventGift[i].giftType == GiftType.Exp)
                {
                    GainExp(ied.interactiveEventGift[i].valueOfGift);
                    RewardStarCreator.CreateRewardStar(v);
                }
            }
        }

        FlurryController.LogEvent("Special Event");
    }

    /// <summary>
    /// A later registration for the same type replaces the earlier panel.
    /// </summary>
    public static void RegisterManagePanel(GameDialogPanelType gdpt, GameDialogPanel gdp)
    {
        ManagePanelMaps[gdpt] = gdp;
    }

    /// <summary>
    /// These overloads fill in defaults (amount 0, empty messages, Hide tween) and all end in the
    /// five-argument ShowManagePanel.
    /// </summary>
    public static void ShowManagePanel(GameDialogPanelType gdpt)
    {
        ShowManagePanel(gdpt, 0, string.Empty, string.Empty, TweeningType.Hide);
    }

    public static void ShowManagePanel(GameDialogPanelType gdpt, TweeningType tt)
    {
        ShowManagePanel(gdpt, 0, string.Empty, string.Empty, tt);
    }

    public static void ShowManagePanel(GameDialogPanelType gdpt, int amount)
    {
        ShowManagePanel(gdpt, amount, string.Empty, string.Empty, TweeningType.Hide);
    }

    public static void ShowManagePanel(GameDialogPanelType gdpt, string msg, TweeningType tt)
    {
        ShowManagePanel(gdpt, 0, msg, string.Empty, tt);
    }

    public static void ShowManagePanel(GameDialogPanelType gdpt, string msg)
    {
        ShowManagePanel(gdpt, 0, msg, string.Empty, TweeningType.Hide);
    }

    public static void ShowManagePanel(GameDialogPanelType gdpt, string msg, string msg2)
    {
        ShowManagePanel(gdpt, 0, msg, msg2, TweeningType.Hide);
    }

    /// <summary>
    /// The yes and no actions are added with +=, so showing the same panel again attaches another
    /// set alongside the earlier ones.
    /// </summary>
    public static void ShowManagePanel(GameDialogPanelType gdpt, string msg, string msg2, DialogInfo.EmptyDelegate yesAction, DialogInfo.EmptyDelegate noAction)
    {
        if (!ManagePanelMaps.ContainsKey(gdpt))
        {
            Debug.LogWarning("Do not have the specified panel");
            return;
        }

        ManagePanelMaps[gdpt].dialogInfo.yesAction += yesAction;
        ManagePanelMaps[gdpt].dialogInfo.noAction += noAction;

        ShowManagePanel(gdpt, 0, msg, msg2, TweeningType.Hide);
    }

    /// <summary>
    /// Enables the registered panel, then loads a background material and fills texts according to
    /// the type; types not listed are only enabled. amount, msg and msg2 mean different things for
    /// different types.
    /// </summary>
    public static void ShowManagePanel(GameDialogPanelType gdpt, int amount, string msg, string msg2, TweeningType tt)
    {
        if (!ManagePanelMaps.ContainsKey(gdpt))
        {
            Debug.LogWarning("Do not have the specified panel");
            return;
        }

        ManagePanelMaps[gdpt].enable(true, tt);
        GameDialogInfo dialogInfo = ManagePanelMaps[gdpt].GetComponentInChildren<GameDialogInfo>();

        switch (gdpt)
        {
            case GameDialogPanelType.NotEnoughPremiumCoinsDialog:
                LoadBG(true, gdpt, _NormalDialogPath);
                break;

            case GameDialogPanelType.QuestDialog:
                LoadBG(true, gdpt, _PurchaseDialogPath);
                break;

            case GameDialogPanelType.QuestCompleteDialog:
                LoadBG(true, gdpt, _BigDialogPath);
                break;

            case GameDialogPanelType.NotEnoughCoinsDialog:
                LoadBG(true, gdpt, _NormalDialogPath);

                ConvertGameCoinsBtn convertBtn = ManagePanelMaps[gdpt].GetComponentInChildren<ConvertGameCoinsBtn>();
                // Rounds the shortfall up to whole conversion units. Example with atLeastConvert
                // 100 and changeRatio 10: amount 250 gives needPcoinAmount 300 and buyNum 30,
                // buyAmount is 30 / ceil(100/10) = 3, and description2 shows 300 / 10 = 30.
                int needPcoinAmount = (int)Mathf.Ceil((float)amount / (float)CurrencyController.atLeastConvert) * CurrencyController.atLeastConvert;
                int buyNum = (int)Mathf.Ceil((float)needPcoinAmount / (float)CurrencyController.changeRatio);
                convertBtn.buyAmount = buyNum / (int)Mathf.Ceil((float)CurrencyController.atLeastConvert / (float)CurrencyController.changeRatio);
                if (dialogInfo.description1 != null)
                {
                    dialogInfo.description1.text = needPcoinAmount.ToString();
                }

                if (dialogInfo.description2 != null)
                {
                    dialogInfo.description2.text = (needPcoinAmount / CurrencyController.changeRatio) + " ?";
                }

                break;

            case GameDialogPanelType.SalesTutor:
                break;

            case GameDialogPanelType.MsgDialog:
            case GameDialogPanelType.OfflineEarning:
            case GameDialogPanelType.AskForLoginFacebook:
            case GameDialogPanelType.YesNoPanel:
            case GameDialogPanelType.BonusNotice:
            case GameDialogPanelType.MsgDialog2:
            case GameDialogPanelType.PetCafeBonusDialog:
            case GameDialogPanelType.LongChallengeAvaiableTimeDialog:
                LoadBG(true, gdpt, _NormalDialogPath);

                if (dialogInfo.description1 != null)
                {
                    // Text is wrapped with width 28 here, 45 for the notice board and 25 for the
                    // selling dialog.
                    dialogInfo.description1.text = LocalizedTextUtils.WordWrap(msg, 28);
                }

                if (dialogInfo.description2 != null)
                {
                    dialogInfo.description2.text = LocalizedTextUtils.WordWrap(msg2, 28);
                }

                break;

            case GameDialogPanelType.NoticeBoard:
                LoadBG(true, gdpt, _BigDialogPath);

		        if (dialogInfo.description1 != null)
		        {
		            dialogInfo.description1.text = LocalizedTextUtils.WordWrap(msg, 45);
		        }
		
		        if (dialogInfo.description2 != null)
		        {
		            dialogInfo.description2.text = LocalizedTextUtils.WordWrap(msg2, 45);
		        }

                break;

            case GameDialogPanelType.SellingDialog:
                LoadBG(true, gdpt, _NormalDialogPath);

                if (dialogInfo.description1 != null)
                {
                    dialogInfo.description1.text = LocalizedTextUtils.WordWrap(msg, 25);
                }
                
                if (dialogInfo.description2 != null)
                {
                    dialogInfo.description2.text = LocalizedTextUtils.WordWrap(msg2, 25);
                }
                
                break;

            case GameDialogPanelType.ConventCoinsDialog:
            case GameDialogPanelType.ConvertCoinsDialog_Kindle:
                LoadBG(true, gdpt, _PurchaseDialogPath);
                break;

            case GameDialogPanelType.PurchaseDialog:
                LoadBG(true, gdpt, _PurchaseDialogPath);

                PurchaseBtn[] purchaseBtns = ManagePanelMaps[gdpt].GetComponentsInChildren<PurchaseBtn>();
                for (int i = 0; i < purchaseBtns.Length; i++)
                {
                    purchaseBtns[i].init();
                }
                break;

            case GameDialogPanelType.AndroidOfferWall:
                LoadBG(true, gdpt, _PurchaseDialogPath);
                break;

            case GameDialogPanelType.ExpendAreaDialog:
                ExpandAreaDialogController controller = ManagePanelMaps[gdpt].GetComponentInChildren<ExpandAreaDialogController>();
                controller.init();
                break;

            case GameDialogPanelType.LevelUpDialog:
                LoadBG(true, gdpt, _LevelUpDialogPath);
                LevelUpDialogController levelUpController = ManagePanelMaps[gdpt].GetComponent<LevelUpDialogController>();
                // msg and msg2 must hold integer text here, because int.Parse throws on anything
                // else; CheckLevelUp passes its coin rewards through ToString.
                levelUpController.initLevelUpDialog(amount, int.Parse(msg), int.Parse(msg2));
                break;

            case GameDialogPanelType.OptionsDialog:
            case GameDialogPanelType.MainMenuDialog:
            case GameDialogPanelType.NotificationPanel:
            case GameDialogPanelType.FacebookOptionsPanel:
                LoadBG(true, gdpt, _OptionsDialogPath);
                break;

            case GameDialogPanelType.ProductLevelUpDialog:
                LoadBG(true, gdpt, _ProductLevelUpPath);
                break;

            case GameDialogPanelType.VIPInfoDialog:
                LoadBG(true, gdpt, _VipInfoPath);
                break;

            case GameDialogPanelType.VIPSelectionDialog:
                LoadBG(true, gdpt, _VipDialogPath);
                break;

            case GameDialogPanelType.NewsDialog:
            case GameDialogPanelType.ChallengeNewsPaper:
                LoadBG(true, gdpt, _NewsDialogPath);
                break;
        }
    }

    public static void CloseManagePanel(GameDialogPanelType gdpt)
    {
        CloseManagePanel(gdpt, TweeningType.Hide);
    }

    /// <summary>
    /// Clears the background material before hiding the panel.
    /// </summary>
    public static void CloseManagePanel(GameDialogPanelType gdpt, TweeningType tt)
    {
        LoadBG(false, gdpt);
        ManagePanelMaps[gdpt].enable(false, tt);
    }

    public static void CloseALlPanel()
    {
        foreach (KeyValuePair<GameDialogPanelType, GameDialogPanel> tmp in ManagePanelMaps)
        {
            CloseManagePanel(tmp.Key);
        }
    }

    /// <summary>
    /// Used by CheckLevelUp to keep a product level-up dialog open while clearing everything else.
    /// </summary>
    public static void CloseAllPanelExcept(GameDialogPanelType gdpt)
    {
        foreach (KeyValuePair<GameDialogPanelType, GameDialogPanel> tmp in ManagePanelMaps)
        {
            if (gdpt != tmp.Key)
            {
                CloseManagePanel(tmp.Key);
            }
        }
    }

    public static void LoadBG(bool isOn, GameDialogPanelType gdpt)
    {
        LoadBG(isOn, gdpt, string.Empty);
    }

    /// <summary>
    /// Panels without a dialogBg are skipped. Opening loads the material from Resources at path,
    /// and closing sets it to null.
    /// </summary>
    public static void LoadBG(bool isOn, GameDialogPanelType gdpt, string path)
    {
        if (ManagePanelMaps[gdpt].dialogBg != null)
        {
            if (isOn)
            {
                ManagePanelMaps[gdpt].dialogBg.material = (Material)Resources.Load(path);
            }
            else
            {
                ManagePanelMaps[gdpt].dialogBg.material = null;
            }
        }
    }

    /// <summary>
    /// Uploads each queued like once the player is back in their own shop, then clears the flag.
    /// </summary>
    void resolveLikedNeighbourUDIDs()
    {
        // post to server async
        if (_ResolveLikedNeighbourUDIDsAfterHome &&
            GameData.IsCurrentPlayerShop())
        {
            foreach (KeyValuePair<string, int> kv in _ToBeResolvedLikedNeighbourUDIDs)
            {
                ServerSyncController.UploadNeighbourLike(kv.Key, kv.Value);
            }
            _ResolveLikedNeighbourUDIDsAfterHome = false;
        }
    }

    /// <summary>
    /// Pays out coins picked up while visiting: each currency total is added, which also saves, and
    /// then set to zero.
    /// </summary>
    void resolveNeighbourPickupRecord()
    {
        if (_ResolveNeighbourPickupRecordAfterHome &&
            GameData.IsCurrentPlayerShop())
        {
            if (_ToBeResolvedNeighbourCoinCollected.ContainsKey(CurrencyType.BasicCoin))
            {
                AddCoins(CurrencyType.BasicCoin, _ToBeResolvedNeighbourCoinCollected[CurrencyType.BasicCoin]);
                _ToBeResolvedNeighbourCoinCollected[CurrencyType.BasicCoin] = 0;

            }
            if (_ToBeResolvedNeighbourCoinCollected.ContainsKey(CurrencyType.PremiumCoin))
            {
                AddCoins(CurrencyType.PremiumCoin, _ToBeResolvedNeighbourCoinCollected[CurrencyType.PremiumCoin]);
                _ToBeResolvedNeighbourCoinCollected[CurrencyType.PremiumCoin] = 0;
            }
            _ResolveNeighbourPickupRecordAfterHome = false;
        }

    }

    /// <summary>
    /// Runs only for the player's own shop, and does nothing when the computed earnings are 0.
    /// Otherwise it adds the earnings and consumes the number of products the calculation reports,
    /// then queues a featured ad load 5 seconds later.
    /// </summary>
    public static void RedeemOfflineEarning(bool isFromStore = false)
    {
        if (GameData.IsCurrentPlayerShop())
        {
            int numConsumed = 0;
            // The offline span is the seconds between now and lastLogoutTime, which the pause and
            // end routines record; the calculation fills numConsumed through ref.
            int offlineEarning = OfflineEarningController.ComputeOfflineEarning(
                (float)(TimeManager.GetCurrentDateTime() - GameData.CurrentPlayerData.lastLogoutTime).TotalSeconds,
                ref numConsumed
                );

            if (offlineEarning > 0)
            {
                AddCoins(CurrencyType.BasicCoin, offlineEarning);
                Store.CurrentStore.consumeRandomProductsEvenly(numConsumed);

                // With isFromStore false the dialog always shows; with true it shows only before
                // the first redemption in this process.
                if (!isFromStore || !_IsFirstTimeStoreOfflineEarningRedeem)
                {
                    ShowManagePanel(GameDialogPanelType.OfflineEarning, offlineEarning.ToString());
                }

                _IsFirstTimeStoreOfflineEarningRedeem = true;

                if (OnFinishOfflineEarning != null)
                {
                    OnFinishOfflineEarning(offlineEarning);
                }
                _Instance.StartCoroutine(_Instance.loadFeaturedAD(5));
            }

        }
    }

    /// <summary>
    /// Resets the scene state and reloads through the sync scene as the player's own shop.
    /// </summary>
    public static void ForceSyncWithServer()
    {
        ResetGameData();

        SyncWithServerAndLoadStore.LoadShopType = ShopOwnerType.Player;
        LoadScene.LoadLevel("syncWithServerSaving");
    }

    /// <summary>
    /// Tears down this scene before another loads. It marks a fetch in progress, removes listeners,
    /// destroys the store and resets each subsystem. The staff cleanup depends on the current
    /// State, so it must come before the final Reset, which sets State back to InProgress.
    /// </summary>
    static void ResetGameData()
    {
        _IsFetchingDataFromServer = true;

        _Instance.removeListeners();
        _Instance.store.destroy();
        RemindSystem.restoreScene();
        if (State == GameState.InProgress)
        {
            StaffServiceManager.RemoveTasksAssignedFromAllStaffs();
        }
        else if (State == GameState.InInventory)
        {
            StaffManager.RemoveStaffsFromFurnishSys();
        }

        StaffServiceManager.Reset();
        Store_Test.Enable(false);
        InventorySystem.Reset();
        ProductSystem.Reset();
        StaffBookController.GetIntance().closePanel();
        StaffManager.Reset();
        WorldPresetData.Reset();
        VIPSystem.Reset();
        FunctionalItemManager.Reset();
        QuestSystem.Reset();
        FeatureTrialController.Reset();
        Reset();
    }

    /// <summary>
    /// Touch and camera are always switched together; dialogs and Reset use this pairing.
    /// </summary>
    public static void EnableStoreInteraction(bool b)
    {
        EnableTouchInteraction(b);
        EnableCamInteraction(b);
    }

    /// <summary>
    /// Unlike the visit methods, this does not run the pause routine first, so nothing is saved
    /// before the reset.
    /// </summary>
    public static void ReloadStore()
    {
        ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
        ResetGameData();

        GameData.Init(ShopOwnerType.Player);
        LoadScene.LoadLevel("Store");
    }

    /// <summary>
    /// Saves through the pause routine, shows the loading dialog and stores the NPC id. It then
    /// resets, re-initialises GameData for an NPC shop and loads the store scene.
    /// </summary>
    public static void VisitNPCShop(string npcID)
    {
        FlurryController.LogEvent("Visit NPC Shop", "name", npcID);

        _Instance.enterPauseGameRoutine();
        ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
        NPCShopController.SharedInstance.currentID = npcID;
        ResetGameData();

        GameData.Init(ShopOwnerType.NPC);
        LoadScene.LoadLevel("Store", false, false);
    }

    /// <summary>
    /// Queues a like to upload after the player returns home; a null UDID is ignored.
    /// </summary>
    public static void LikeNeighbourShop(string neighbourUDID, int increaseNumLikesTo)
    {
        if (neighbourUDID != null)
        {
            _ResolveLikedNeighbourUDIDsAfterHome = true;
            _ToBeResolvedLikedNeighbourUDIDs[neighbourUDID] = increaseNumLikesTo;
        }
    }

    /// <summary>
    /// Adds to the running total for the currency. The coins reach the balance only when
    /// resolveNeighbourPickupRecord runs in the player's own shop.
    /// </summary>
    public static void PickUpNeighbourCoin(CurrencyType currencyType, int amount)
    {
		_ResolveNeighbourPickupRecordAfterHome = true;
		if (!_ToBeResolvedNeighbourCoinCollected.ContainsKey(currencyType))
		{
		    _ToBeResolvedNeighbourCoinCollected[currencyType] = 0;
		}
		_ToBeResolvedNeighbourCoinCollected[currencyType] += amount;
		AudioController.PlayOneShot(5);
    }

    /// <summary>
    /// Starts a random-neighbour lookup unless one is already in progress, disabling the home
    /// button while visiting and showing the wait indicator. onNeighbourUDIDFetchCompleted undoes
    /// both and reports a failure.
    /// </summary>
    public static void VisitNeighbourStore()
    {
        if (ServerSyncController.GetNeighbourUDIDStatus() != ServerSyncController.ServerCheckStatus.InProgress)
        {
            FlurryController.LogEvent("Neighbour System - Clicked Random Neigbour Button");
            if (!GameData.IsCurrentPlayerShop())
            {
                GameView.EnableHomeBtn(false);
            }
            _Instance.gameView.showNeighbourBtnSandclock(true);
            ToastController.ShowToast(Language.Get("STORE_VISITING_NEIGHBOUR"));
            ServerSyncController.LoadRandomNeighbour();
        }
    }

    /// <summary>
    /// Loads the given neighbour's shop through the sync scene, after saving and resetting in the
    /// same order as the other scene-leaving methods.
    /// </summary>
    public static void VisitNeighbourStore(string neighbourAppID, string udid)
    {
        _Instance.enterPauseGameRoutine();

        ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);

        ResetGameData();

        SyncWithServerAndLoadStore.LoadShopType = ShopOwnerType.Neighbour;
        SyncWithServerAndLoadStore.NeighbourUDID = udid;
        SyncWithServerAndLoadStore.NeighbourAPPID = neighbourAppID;
        LoadScene.LoadLevel("syncWithServerSaving", false, false);
    }

    void onNeighbourUDIDFetchCompleted(bool succeed)
    {
        gameView.showNeighbourBtnSandclock(false);
        if (!succeed)
        {
            ToastController.ShowToast(Language.Get("STORE_CANT_LOAD_NEIGHBOUR"));
        }
        if (!GameData.IsCurrentPlayerShop())
        {
            GameView.EnableHomeBtn(true);
        }
    }

    /// <summary>
    /// Music stops first; after that it follows the same save, reset and load order as the visit
    /// methods.
    /// </summary>
    public static void GotoChallengeScene()
    {
        AudioController.StopMusic();
        ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
        _Instance.enterPauseGameRoutine();
        ResetGameData();
        LoadScene.LoadLevel("ChallengeGame");
    }

    /// <summary>
    /// Besides switching camera rotation, it informs OnCamEnabled subscribers.
    /// </summary>
    public static void EnableCamInteraction(bool b)
    {
        if (b == true)
        {
            _Instance.touchOrbit.enableCamRotate();
        }
        else
        {
            _Instance.touchOrbit.disableCamRotate();
        }

        if (OnCamEnabled != null)
        {
            OnCamEnabled(b);
        }
    }

    /// <summary>
    /// Only the facility finger manager is switched; fingerManager_UIs is left as it is.
    /// </summary>
    public static void EnableTouchInteraction(bool b)
    {
        GetInstance().fingerManager_facility.enabled = b;
    }

    /// <summary>
    /// Only items listed in InventorySystem.MarketingItemDatas can be bought. A positive basic-coin
    /// price is used first, and the premium price is tried only when the basic price is 0 or less.
    /// Returns true only when a positive price was paid, so an item with no positive price returns
    /// false.
    /// </summary>
    public static bool BuyItem(GameObject go)
    {

        ItemData itemData = go.GetComponent<ItemData>();
        if (itemData)
        {
            string key = GameData.GetFullItemID(itemData.categoryIndex, itemData.itemIndex);

            if (InventorySystem.MarketingItemDatas.ContainsKey(key))
            {
                int buyPriceBC = MarketSystem.GetBuyPrice(itemData.categoryIndex, itemData.itemIndex, CurrencyType.BasicCoin);

                if (buyPriceBC > 0)
                {
                    if (SpendCoins(CurrencyType.BasicCoin, buyPriceBC))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    int buyPricePC = MarketSystem.GetBuyPrice(itemData.categoryIndex, itemData.itemIndex, CurrencyType.PremiumCoin);
                    if (buyPricePC > 0)
                    {
                        if (SpendCoins(CurrencyType.PremiumCoin, buyPricePC))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Sells a listed item for its basic-coin sell price and saves. Returns false for objects
    /// without ItemData and for unlisted items.
    /// </summary>
    public static bool SellItem(GameObject go)
    {

        ItemData itemData = go.GetComponent<ItemData>();
        if (itemData)
        {
            string key = GameData.GetFullItemID(itemData.categoryIndex, itemData.itemIndex);

            if (InventorySystem.MarketingItemDatas.ContainsKey(key))
            {
                AddCoins(CurrencyType.BasicCoin, MarketSystem.GetSellPrice(itemData.categoryIndex, itemData.itemIndex));
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Loads the prefab at "prefabs/" plus the item's asset path, then attaches ItemData and, if
    /// the category uses a grid, a GridObject. Returns null when no generic data exists.
    /// UnityEngine.Object is named explicitly because this static method hides the inherited
    /// Instantiate.
    /// </summary>
    public static GameObject Instantiate(string categoryIndex, string itemIndex)
    {

        ItemGenericData genericItemData = GameData.GetItemGenericData(categoryIndex, itemIndex);
        if (genericItemData != null)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load("prefabs/" + genericItemData.assetPath) as GameObject) as GameObject;
            AddItemData(go, categoryIndex, itemIndex);
            AddGridObject(go, categoryIndex);
            return go;
        }

        return null;
    }

    /// <summary>
    /// The object is unregistered from the store before it is destroyed.
    /// </summary>
    public static void DestroyItem(GameObject go)
    {
        UnregisterItem(go);
        Destroy(go);
    }

    public static void RegisterItem(GameObject go)
    {

        ItemData itemData = go.GetComponent<ItemData>();
        Store.CurrentStore.registerItem(go, itemData.categoryIndex);
    }

    public static void UnregisterItem(GameObject go)
    {

        ItemData itemData = go.GetComponent<ItemData>();
        Store.CurrentStore.unregisterItem(go, itemData.categoryIndex);
    }

    /// <summary>
    /// Only categories with a non-empty gridSystemID get a GridObject, which the current store's
    /// furnishing system sets up.
    /// </summary>
    public static void AddGridObject(GameObject go, string categoryIndex)
    {
        CategoryData categoryData = GameData.GetCategoryData(categoryIndex);
        if (categoryData.gridSystemID != string.Empty)
        {
            GridObject gridObject = go.AddComponent<GridObject>();
            _Instance.store.furnishingSystem.initGrid(gridObject, categoryData);
        }
    }

    /// <summary>
    /// Reuses an existing ItemData component and adds one only when missing, then initialises it.
    /// </summary>
    public static void AddItemData(GameObject go, string categoryIndex, string itemIndex)
    {
        ItemData itemData = go.GetComponent<ItemData>();
        if (!itemData)
        {
            itemData = go.AddComponent<ItemData>();
        }

        itemData.init(categoryIndex, itemIndex);
    }


    #endregion

    #region Set Notification
    /// <summary>
    /// Schedules up to three local notifications, each for the earliest positive remaining time in
    /// its group: products finishing preparation, staff finishing work, and staff finishing work
    /// plus recovery. 0 means nothing found yet, so only positive times count; remaining times 0,
    /// 300 and 120 schedule a notification at 120 seconds.
    /// </summary>
    public void checkNotification()
    {

        if (GameData.OptionsDatas.foodNotification)
        {
            List<int> remainTime = new List<int>();
            List<string> itemName = new List<string>();
            int closestTime = 0;
            string productName = string.Empty;
            //set time by check product life cycle
            for (int i = 0; i < Store.CurrentStore.productCreators.Count; i++)
            {
                if (Store.CurrentStore.productCreators[i].productLifeCycle != null)
                {
                    // Remaining seconds are rounded to whole seconds. Products that are already
                    // finished give 0 or less and are skipped by the search below.
                    int productTime = (int)Mathf.Round(TimeManager.GetRemainingTime(Store.CurrentStore.productCreators[i].productLifeCycle.completePreparationDateTime));
                    remainTime.Add(productTime);
                    itemName.Add(Store.CurrentStore.productCreators[i].productLifeCycle.getItemData().name);
                }

            }

            //find smallest time
            for (int i = 0; i < remainTime.Count; i++)
            {
                if (remainTime[i] > 0)
                {
                    if (closestTime == 0)
                    {
                        closestTime = remainTime[i];
                        productName = itemName[i];

                    }
                    else if (closestTime > remainTime[i])
                    {
                        closestTime = remainTime[i];
                        productName = itemName[i];

                    }
                }
            }

            if (closestTime > 0)
            {

                NotificationController.ScheduleLocalNotification(closestTime, Language.Get(CurrentPlatformSetting.appTitleID), Language.Get("NOTIFY_DISH_READY", "Notification") + ": " + Language.Get(productName, "Product"), "OK", "ProductNotification");
            }



        }

        if (GameData.OptionsDatas.staffNotification)
        {
            List<int> remainTimeA = new List<int>();
            List<string> itemNameA = new List<string>();
            int closestTimeA = 0;
            string productNameA = string.Empty;
            //set time by check staff working time
            foreach (KeyValuePair<string, StaffSaveData> pair in StaffManager.StaffSaveDatas)
            {
                if (pair.Value.isOnDuty)
                {
                    int workingTime = (int)Mathf.Round(TimeManager.GetRemainingTime(pair.Value.workFinishTime));
                    if (workingTime > 0)
                    {
                        remainTimeA.Add(workingTime);
                        itemNameA.Add(StaffManager.StaffDatasMap[pair.Value.staffID].staffName);
                    }
                }

            }

            //find smallest time
            for (int i = 0; i < remainTimeA.Count; i++)
            {

                // Staff times were filtered to positive values when collected, so this search
                // needs no extra check.
                if (closestTimeA == 0)
                {
                    closestTimeA = remainTimeA[i];
                    productNameA = itemNameA[i];

                }
                else if (closestTimeA > remainTimeA[i])
                {
                    closestTimeA = remainTimeA[i];
                    productNameA = itemNameA[i];

                }

            }

            if (closestTimeA > 0)
            {

                NotificationController.ScheduleLocalNotification(closestTimeA, Language.Get(CurrentPlatformSetting.appTitleID), Language.Get("NOTIFY_STAFF_SLEEP", "Notification") + ": " + Language.Get(productNameA, "Staff"), "OK", "StaffNotification");
            }


            List<int> remainTimeB = new List<int>();
            List<string> itemNameB = new List<string>();
            int closestTimeB = 0;
            string productNameB = string.Empty;
            //set time by check staff recover time
            foreach (KeyValuePair<string, StaffSaveData> pair in StaffManager.StaffSaveDatas)
            {
                if (pair.Value.isOnDuty && StaffManager.StaffDatasMap.ContainsKey(pair.Key))
                {
                    float staffRecoverNeedSec = StaffManager.StaffDatasMap[pair.Key].recoverNeedSec;
                    // Recovery ends recoverNeedSec after work ends: 60 seconds of work left plus a
                    // 600-second recovery gives 660.
                    int workingTime = (int)Mathf.Round(TimeManager.GetRemainingTime(pair.Value.workFinishTime) + staffRecoverNeedSec);
                    if (workingTime > 0)
                    {
                        remainTimeB.Add(workingTime);
                        itemNameB.Add(StaffManager.StaffDatasMap[pair.Value.staffID].staffName);
                    }
                }
            }

            //find smallest time
            for (int i = 0; i < remainTimeB.Count; i++)
            {

                if (closestTimeB == 0)
                {
                    closestTimeB = remainTimeB[i];
                    productNameB = itemNameB[i];
                }
                else if (closestTimeB > remainTimeB[i])
                {
                    closestTimeB = remainTimeB[i];
                    productNameB = itemNameB[i];
                }
            }

            if (closestTimeB > 0)
            {

                NotificationController.ScheduleLocalNotification(closestTimeB, Language.Get(CurrentPlatformSetting.appTitleID), Language.Get("NOTIFY_STAFF_READY", "Notification") + ": " + Language.Get(productNameB, "Staff"), "OK", "StaffRechargedNotification");
            }

        }


    }

    /// <summary>
    /// Cancels every pending local notification on resume; checkNotification schedules them again
    /// on the next pause.
    /// </summary>
    public void stopNotification()
    {
        NotificationController.CancelAllLocalNotifications();
    }
    #endregion

    #region tutor function
    public bool checkNeedTutor(int step)
    {
        return TutorSystem.checkNeedTutor(step);
    }

    public void finishTutor(int step)
    {
        TutorSystem.FinishedTutorStep(step);
    }

    /// <summary>
    /// Started by name from onFinishInteractiveEvent. After the wait it finishes step 12, clears
    /// the camera's reference destination and points the camera at the tutorial staff.
    /// </summary>
    public IEnumerator toNextTutor(float time)
    {
        yield return new WaitForSeconds(time);
        finishTutor(12);
        GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
        moveCamToTutorStaff();
    }

    /// <summary>
    /// Looks for the on-duty staff saved under "waiter0". If none is found, the camera target stays
    /// cleared.
    /// </summary>
    public static void moveCamToTutorStaff()
    {
        Staff tutorStaff = null;
        foreach (KeyValuePair<string, StaffSaveData> pair in StaffManager.StaffSaveDatas)
        {
            if (pair.Value.isOnDuty && pair.Key == "waiter0")
            {
                tutorStaff = StaffManager.GetActiveOrInactiveStaff(pair.Key);
            }
        }
        if (tutorStaff != null)
        {
            TouchLocalMovement tlm = GetInstance().touchOrbit.cameraPanAgent;

            tlm.setReferenceDestination(tutorStaff.transform);
        }
    }
    #endregion

    public static void StartGenCustomer()
    {
        _Instance.store.StartGenCustomer();
    }

    /// <summary>
    /// Starts customers, shows the closing tutorial message and sets _inFinishTutorDialog, so
    /// DeductDialog raises OnFinishAllTutor when that message closes.
    /// </summary>
    public static void FinishTutorSetting()
    {
        UpdateGameView();

        StartGenCustomer();
        _Instance._inFinishTutorDialog = true;
        GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("STORE_TUTORIAL_FINISH"), Language.Get("STORE_HAVE_FUN"));
        GameView.substantiateNewsButton(true);
        Muneris.CompleteAction("2");
    }

    /// <summary>
    /// Centres the music source on the store grid and scales its range with the store size.
    /// Example: 10 rows and 14 columns put it at (6.5, 0, 4.5), give halfValue ceil(14/2) = 7, and
    /// set min distance 13 and max 19.
    /// </summary>
    public static void updateAudioControllerPos()
    {
        int numRow = Store.CurrentStore.storeData.numRow;
        int numCol = Store.CurrentStore.storeData.numCols;
        int halfValue = (int)Mathf.Ceil(Mathf.Max(numRow, numCol) / 2f);
        AudioController.GetAudioController().gameObject.transform.position = new Vector3((float)(numCol - 1) / 2f, 0f, (float)(numRow - 1) / 2f);
        AudioSource bgmAudioSource = AudioController.GetBGMAudioSource();
        bgmAudioSource.minDistance = (float)(halfValue + _Instance._ASMinDisAddValue);
        bgmAudioSource.maxDistance = (float)(halfValue + _Instance._ASMaxDisAddValue);
    }

    /// <summary>
    /// A queued challenge tutorial appears only in the player's own shop, during normal play and
    /// with no registered dialog open, so it waits until dialogs such as level-up have closed.
    /// </summary>
    private void Update()
    {
        if (!GameData.IsCurrentPlayerShop())
        {
            return;
        }
        if (_needShowChallengeTutor && _ActiveDialogs.Count <= 0 && State == GameState.InProgress)
        {
            ChallengeTutorialViewController.GenChallengeTutorial(_currentChallengeTutorialType);
            _needShowChallengeTutor = false;
        }
    }

    /// <summary>
    /// Schedules checkChallengeTutor by name one second later, unless a check is already scheduled.
    /// </summary>
    private void callChallengeTutor()
    {
        if (_callingChallengeTutorial)
        {
            return;
        }
        Invoke("checkChallengeTutor", 1f);
        _callingChallengeTutorial = true;
    }

	/// <summary>
	/// Queues at most one tutorial, in priority order: FinishFirstBattle when coming from the
	/// challenge scene, FirstLongChallenge once unlocked and showable, then FirstKitchelin when its
	/// level is above 0. Does nothing while a tutorial is already waiting.
	/// </summary>
	private void checkChallengeTutor()
	{
        _callingChallengeTutorial = false;

		if (_needShowChallengeTutor)
		{
			return;
		}

		int playerLevel = GameData.CurrentPlayerData.playerLevel;

        if (LoadScene.PreviousScene == "ChallengeGame" 
            && ! ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.FinishFirstBattle))
        {
            Debug.Log("finish first battle");
            _currentChallengeTutorialType = ChallengeTutorialType.FinishFirstBattle;
            _needShowChallengeTutor = true;
        }
        else if (playerLevel >= ChallengeSystemController.sharedInstance.unlockLongChallengeLevel
            && !ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.FirstLongChallenge)
            && ChallengeSystemController.sharedInstance.isLongChallengeShowable())
        {
            Debug.Log("first long battle");
            _currentChallengeTutorialType = ChallengeTutorialType.FirstLongChallenge;
            _needShowChallengeTutor = true;
        }
        else if (MichelinController.sharedInstance.getLevel() > 0
             && !ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.FirstKitchelin))
        {
            Debug.Log("first kitchelin");
            _currentChallengeTutorialType = ChallengeTutorialType.FirstKitchelin;
            _needShowChallengeTutor = true;
        }
	}

    /// <summary>
    /// Shown on the first like, through the LikedButton event subscribed in addListeners.
    /// </summary>
    private void showLikeDesc()
    {
        ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("TIPS_LIKE_DESC", "Tutorial"));
    }

}
