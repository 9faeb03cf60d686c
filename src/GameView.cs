/*
 * Drives the in-game heads-up display. It keeps one live instance, listens to static game events,
 * and refreshes the coin, level, experience, popularity, star and shop-name readouts from
 * GameData. During the tutorial, createTutor polls once per second: it dims and disables buttons
 * by tutor step and parents a hint prefab onto the staff button, while a coroutine finishes timed
 * steps. Panels are shown or hidden by passing indexed tweenElement entries to TweenController,
 * and static wrappers reach the live instance through _Instance so other classes can toggle
 * panels. Button taps arrive in onGameViewBtnClicked and are routed by type to other controllers.
 */
using UnityEngine;

public class GameView : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake by the instance that survives the duplicate check. Every static member
    /// here reads through it, so calling one before that Awake runs dereferences null.
    /// </summary>
    private static GameView _Instance;

    /// <summary>
    /// Panel pieces addressed by fixed index: 0 is the top panel, 1 the bottom panel, 5 and 11 the
    /// photo-mode pieces, and 12 the challenge notification. Index 12 is read, so the array needs
    /// at least 13 entries.
    /// </summary>
    public TweenElement[] tweenElement;

    public LongTermChallengeViewController longTermChallengeViewController;
    public ShortTermChallengeViewController shortTermChallengeViewController;

    public InputCafeNameViewController inputCafeNameViewController;
    public ShopInfoViewController shopInfoViewController;
    public StarBarController starBarController;
    public TextMesh tm_basicCoins;
    public TextMesh tm_premiumCoins;
    public TextMesh tm_exp;
    public TextMesh tm_lv;
    public TextMesh tm_popularity;
    public TextMesh tm_shopName;

    public RotateAuto gui3d_neighbourSandclock;

    public GameObject expBar_percentage;
    public GameObject statsDisplay;

    public GameObject photoTopFrame;
    public GameObject photoBotFrame;

    public GameObject notificationIcon;

    public FunctionalItemPanel functionalItemPanel;

    public GameObject bottomBtnDisplay;
    public GameObject staffBtn;
    public GameObject createBtn;
    public GameObject functionalPanelBtn;
    public GameObject neighbourBtn;
    public GameObject newsBtn;
    public GameObject photoBtn;
    public GameObject questBtn;
    public GameObject homeBtn;
    public GameObject PetCafeBonusBtn;
    public GameObject shortTermChallengeBtn;
    public GameObject longTermChallengeBtn;

    public TextMesh tm_longTermChallengeExpireTime;

    /// <summary>
    /// Each of these renderers is tinted with alpha 1 to look enabled or alpha 0.4 to look dimmed;
    /// their colliders are left alone.
    /// </summary>
    public Renderer btn_design;
    public Renderer btn_news;
    public Renderer btn_LongTermChallenge;
    public Renderer btn_ShortTermChallenge;
    public Renderer btn_Missions;

    public GameViewBtn photoGameViewBtn;

    /// <summary>
    /// Holds the last sleeping-staff result, so an animated return of the bottom panel can restore
    /// the notification icon.
    /// </summary>
    private bool _isNotificationing;
    /// <summary>
    /// Gates showPetCafeBonusBtn. While this is false, the bonus button is forced inactive whatever
    /// is requested.
    /// </summary>
    private bool _shouldShowSisterGameCoinConvertButton;
    public bool isTopNormalPanelOn = true;
    /// <summary>
    /// Checked before the design and news menus open and before Update shows the challenge
    /// notification.
    /// </summary>
    public bool isBottomNormalPanelOn = true;
    private bool _isShowingNavCamPanel;
    /// <summary>
    /// A one-shot flag: the energy-refill event sets it and Update clears it once it has shown the
    /// notification.
    /// </summary>
    private bool _canShowNotification;

    /// <summary>
    /// When another GameView already exists, this one removes its own GameObject before taking
    /// _Instance or subscribing. The OnDestroy that follows then unsubscribes handlers that were
    /// never added, which C# treats as a no-op.
    /// </summary>
    void Awake()
    {
        // FindObjectsOfType counts this object too, so a count above 1 means a second copy is
        // present.
        if (FindObjectsOfType(typeof(GameView)).Length > 1)
        {
            Debug.LogWarning("More than 1 GameView");
            DestroyImmediate(this.gameObject);
            return;
        }

        _Instance = this;

        addListener();
    }

    // Use this for initialization
    void Start()
    {
        checkNeedCreateTutor();
        checkDisableCam();
        updateLongTermChallengeBtn();
        updateShortTermChallengeBtn();
        updateMissionBtn();
        updateStarBar();
        updateShopName();
    }

    void OnDestroy()
    {
        removeListeners();
    }

    /// <summary>
    /// These are static events, and each subscription holds this instance. removeListeners must
    /// mirror every line here, or static events would keep calling a destroyed component.
    /// </summary>
    private void addListener()
    {
        StaffManager.OnHaveStaffSleeping += onHaveStaffSleeping;
        PetCafeSaveMarketValueConverter.OnHandledMarketValueConverted += onHandleMarketValueConverted;
        ConvertPetCafeSaveToDinerCity.OnPetCafeSaveConvertionAvailable += onPetCafeSaveConvertionAvailable;
        GameController.OnFinishAllTutor += onFinishAllTutorial;
        InputCafeNameViewController.OnFinishNaming += onFinishNaming;
        ChallengeSystemController.OnEnergyRefilled += onEnergyRefilled;

    }

    private void removeListeners()
    {
        StaffManager.OnHaveStaffSleeping -= onHaveStaffSleeping;
        PetCafeSaveMarketValueConverter.OnHandledMarketValueConverted -= onHandleMarketValueConverted;
        ConvertPetCafeSaveToDinerCity.OnPetCafeSaveConvertionAvailable -= onPetCafeSaveConvertionAvailable;
        GameController.OnFinishAllTutor -= onFinishAllTutorial;
        InputCafeNameViewController.OnFinishNaming -= onFinishNaming;
        ChallengeSystemController.OnEnergyRefilled -= onEnergyRefilled;
    }

    /// <summary>
    /// Only raises the flag. Update shows the notification on the first frame after the tutorial is
    /// done with the bottom panel on, so a refill that arrives earlier waits.
    /// </summary>
    private void onEnergyRefilled()
    {
        _canShowNotification = true;
    }

    /// <summary>
    /// Ignored while another shop is shown. For example, 2 sleeping staff turn the icon on and
    /// store true; 0 turns it off and stores false.
    /// </summary>
    private void onHaveStaffSleeping(int sleepingStaff)
    {
        if (!GameData.IsCurrentPlayerShop())
            return;

        enableNotification(sleepingStaff > 0);
        _isNotificationing = (sleepingStaff > 0);
    }

    private void onHandleMarketValueConverted(bool b)
    {
        if (b)
            showPetCafeBonusBtn(false);
    }

    /// <summary>
    /// Does nothing once the save has been converted. The notice board pops up only the first time
    /// b is true, and the saved statistics flag keeps it from showing again in later sessions.
    /// </summary>
    private void onPetCafeSaveConvertionAvailable(bool b)
    {
        if (GameData.GameStatisticsDatas.isSisterGameSaveConverted)
            return;

        _shouldShowSisterGameCoinConvertButton = b;

        if (b)
        {
            showPetCafeBonusBtn(b);

            if (!GameData.GameStatisticsDatas.didSisterGameSaveConvertAlertAppear)
            {
                GameController.ShowManagePanel(GameDialogPanelType.NoticeBoard, Language.Get("STORE_PETCAFE_BONUS"));
                GameData.GameStatisticsDatas.didSisterGameSaveConvertAlertAppear = true;
                GameData.SaveGameStatisticsData();
            }
        }
    }

    private void onFinishAllTutorial()
    {
        Debug.Log("on finish tutorial");
        updateShopName();
    }

    /// <summary>
    /// The shop name is refreshed because updateShopName shows the name only once playerName is
    /// set. The FirstBattle tutorial is generated unless it is already finished and the player is
    /// at level 10 or below; for example, finished at level 12 still generates it.
    /// </summary>
    private void onFinishNaming()
    {
        Debug.Log("on finish naming");
        updateShopName();

        if (ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.FirstBattle)
            && GameData.CurrentPlayerData.playerLevel <= 10)
            return;

        //else
        ChallengeTutorialViewController.GenChallengeTutorial(ChallengeTutorialType.FirstBattle);
        updateShortTermChallengeBtn();
    }

    /// <summary>
    /// Keeps the camera navigation buttons hidden until every tutorial step is done.
    /// </summary>
    public void checkDisableCam()
    {
        if (!TutorSystem.FinishedAllTutor())
        {
            ShowNavigationPanel(false);
        }
    }

    /// <summary>
    /// Steps 8 and 16 are rolled back one step and t is re-read. A saved 16 therefore becomes 15,
    /// and the poll still starts because 15 is not above 15. Steps 12 to 14 are resumed only when
    /// step 11 is recorded as finished.
    /// </summary>
    public void checkNeedCreateTutor()
    {
        int t = TutorSystem.checkCurrentTutorStep();
        if (t == 8 || t == 16)
        {
            TutorSystem.BackToTutorStep(t - 1);
            t = TutorSystem.checkCurrentTutorStep();
        }
        else if (TutorSystem.CheckTutorFinish(11))
        {
            if (t == 12)
            {
                // Started by name on GameController, so a coroutine named toNextTutor must exist
                // there; renaming it only fails at runtime.
                GameController.GetInstance().StartCoroutine("toNextTutor", 1);
            }
            else if (t == 13)
            {
                StartCoroutine("moveCamToStaff", 1);
            }
            else if (t == 14)
            {
                StartCoroutine("moveCamToStaff", 1);
            }
        }

        // At step 15 or below, createTutor is polled every second after a one-second delay. Past
        // that, any leftover hint is removed.
        if (t <= 15)
        {
            InvokeRepeating("createTutor", 1f, 1f);
        }
        else if (tutorBtnSlot != null)
        {
            Destroy(tutorBtnSlot);
        }
    }
    /// <summary>
    /// Polled by InvokeRepeating until the step passes 15. At steps 7 and 15 only the staff and
    /// create buttons are changed; the others keep whatever state an earlier poll left.
    /// </summary>
    public void createTutor()
    {
        int t = TutorSystem.checkCurrentTutorStep();
        if (t > 15)
        {
            enableBtn(staffBtn, true);
            enableBtn(createBtn, true);
            enableBtn(newsBtn, true);
            enableBtn(functionalPanelBtn, true);
            enableBtn(questBtn, true);
            enableBtn(neighbourBtn, true);
            enableBtn(photoBtn, true);
            CancelInvoke("createTutor");
        }
        else if (t == 7 || t == 15)
        {
            enableBtn(staffBtn, true);
            enableBtn(createBtn, false);
        }
        else if (t < 15)
        {
            enableBtn(staffBtn, false);
            enableBtn(createBtn, false);

            enableBtn(newsBtn, false);
            enableBtn(functionalPanelBtn, false);
            enableBtn(neighbourBtn, false);
            enableBtn(questBtn, false);

            enableBtn(photoBtn, false);
        }

        // On the final poll, for steps 16 and 17, the else branch below destroys the hint and
        // restores touch. Steps 7 and 13 to 15 lock touch so that only the hinted staff button is
        // used.
        if (t > 17)
        {
            if (tutorBtnSlot != null)
            {
                Destroy(tutorBtnSlot);
            }
            GameController.EnableTouchInteraction(true);
            
        }
        else if (t == 7 || t == 13 || t == 14 || t == 15)
        {
            createTutorBtn(staffBtn);
            if (t == 13)
            {
                // This guard stops each one-second poll from starting another tutorStep coroutine
                // during its three-second wait.
                if (!_isInTutorStep)
                {
                    this.StartCoroutine("tutorStep", 13);
                    _isInTutorStep = true;
                }
            }
            else if (t == 14)
            {
                // At step 14 this runs on every poll, so the waiter0 work end is re-stamped to now
                // and the rest end is recomputed from recoverNeedSec each second until the step
                // finishes.
                StaffManager.StaffSaveDatas["waiter0"].workFinishTime = System.DateTime.Now;
                StaffManager.StaffSaveDatas["waiter0"].restFinishTime = TimeManager.GetTargetDateTime(StaffManager.StaffDatasMap["waiter0"].recoverNeedSec);
                if (!_isInTutorStep)
                {
                    this.StartCoroutine("tutorStep", 14);
                    _isInTutorStep = true;
                }
            }
            GameController.EnableTouchInteraction(false);
        }
        else
        {
            if (tutorBtnSlot != null)
            {
                Destroy(tutorBtnSlot);
            }
            GameController.EnableTouchInteraction(true);
        }

        // This runs on every poll, so the neighbour button's enabled state follows whether the
        // shop being shown is a neighbour's. After step 15 the button is left enabled.
        if (GameData.IsNeighbourShop())
        {
            enableBtn(neighbourBtn, true);
        }
        else if (t <= 15)
        {
            enableBtn(neighbourBtn, false);
        }
    }

    /// <summary>
    /// tutorBtnA to tutorBtnD are hint prefabs for steps 7, 13, 14 and 15. tutorBtnSlot holds the
    /// live copy, and null means no hint is shown.
    /// </summary>
    public GameObject tutorBtnA;
    public GameObject tutorBtnSlot;
    public GameObject tutorBtnB;
    public GameObject tutorBtnC;
    public GameObject tutorBtnD;
    /// <summary>
    /// Returns at once while a hint exists, so the per-second poll never stacks copies. The new
    /// hint's TutorIcon gets the current step and is placed on the target button.
    /// </summary>
    public void createTutorBtn(GameObject go)
    {
        if (tutorBtnSlot == null)
        {
            GameObject tb = null;
            int t = TutorSystem.checkCurrentTutorStep();
            
            if (t == 7)
                tb = tutorBtnA;
            else if (t == 13)
                tb = tutorBtnB;
            else if (t == 14)
                tb = tutorBtnC;
            else if (t == 15)
                tb = tutorBtnD;

            tutorBtnSlot = (GameObject)Instantiate(tb);
            TutorIcon ti = tutorBtnSlot.GetComponentInChildren<TutorIcon>();
            ti.step = TutorSystem.checkCurrentTutorStep();
            // Parent first, then copy the button's world position, so the hint sits on the button
            // and moves with it.
            tutorBtnSlot.transform.parent = go.transform;
            tutorBtnSlot.transform.position = go.transform.position;
        }
    }
    public System.Collections.IEnumerator moveCamToStaff(int waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameController.moveCamToTutorStaff();
    }
    /// <summary>
    /// The object needs both a Renderer and a BoxCollider. Disabling the collider is what stops
    /// taps; the 0.4 alpha only shows the state.
    /// </summary>
    public void enableBtn(GameObject go, bool b)
    {
        Renderer r = go.GetComponent<Renderer>() as Renderer;
        BoxCollider c = go.GetComponent<BoxCollider>() as BoxCollider;
        if (b == true)
        {
            r.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            c.enabled = true;
        }
        else
        {
            r.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
            c.enabled = false;
        }
    }

    /// <summary>
    /// Seconds tutorStep waits before it marks a timed step finished.
    /// </summary>
    public float tutorStepWait = 3f;
    private bool _isInTutorStep = false;
    /// <summary>
    /// Clears _isInTutorStep only after the step is recorded, so the next poll can start a
    /// coroutine for the following step.
    /// </summary>
    public System.Collections.IEnumerator tutorStep(int step)
    {
        yield return new WaitForSeconds(tutorStepWait);
        finishTutor(step);
        _isInTutorStep = false;
    }
    /// <summary>
    /// DestroyImmediate makes tutorBtnSlot compare equal to null right away, so the next
    /// createTutorBtn call builds the hint for the new step instead of keeping the old one.
    /// </summary>
    public void finishTutor(int step)
    {
        if (tutorBtnSlot != null)
        {
            DestroyImmediate(tutorBtnSlot);
        }
        TutorSystem.FinishedTutorStep(step);
    }

    /// <summary>
    /// The expand-area button exists only while the store has fewer rows than
    /// InventorySystem.MaxmiumRows.
    /// </summary>
    public static void UpdateExpandAreaBtn()
    {
        if (Store.CurrentStore.storeData.numRow < InventorySystem.MaxmiumRows)
            ExpendAreaIcon_Controller.createBtn();
        else
            ExpendAreaIcon_Controller.deleteBtn();
    }

    /// <summary>
    /// Popularity is floored before display, so 12.7 shows as 12. When storeData is null, the
    /// previous popularity text stays.
    /// </summary>
    public void updateStats()
    {
        //Change Player Stats Display
        tm_basicCoins.text = GameData.CurrentPlayerData.basicCoins.ToString();
        tm_premiumCoins.text = GameData.CurrentPlayerData.premiumCoins.ToString();
        tm_lv.text = updateLvText();
        tm_exp.text = updateExpText();
        if (Store.CurrentStore.storeData != null)
            tm_popularity.text = ((int)Mathf.Floor(Store.CurrentStore.storeData.popularity)).ToString();
        updateLvExpBar();

        updateLongTermChallengeBtn();
        updateShortTermChallengeBtn();
        updateMissionBtn();

        updateStarBar();
    }

    /// <summary>
    /// Acts only in the player's own shop. Outside the Unity editors, the name stays blank during
    /// the tutorial, and the naming dialog opens once the tutorial is done while no name is set. In
    /// an editor the label is always cleared.
    /// </summary>
    public void updateShopName()
    {
        string newName = string.Empty;

        if (!GameData.IsCurrentPlayerShop())
            return;

        if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
        {
            if (!TutorSystem.FinishedAllTutor())
            {
                newName = string.Empty;
                Debug.Log("not finish tutor");
            }
            else if (GameData.CurrentPlayerData.playerName == string.Empty)
            {
                inputCafeNameViewController.showInputCafeNameDialog(true);

                Debug.Log("finished tutor but no name");
                newName = string.Empty;
            }
            else
            {
                Debug.Log("finished tutor and have name  " + GameData.CurrentPlayerData.playerName);
                newName = GameData.CurrentPlayerData.playerName;
            }
        }

        tm_shopName.text = newName;
    }

    /// <summary>
    /// Shows "Max" once the level reaches the table size. With 30 entries, level 29 shows "29" and
    /// level 30 shows "Max".
    /// </summary>
    public string updateLvText()
    {
        string l = string.Empty;

        if (GameData.CurrentPlayerData.playerLevel < GameData.LevelExpRequestDatas.Count)
        {
            l = GameData.CurrentPlayerData.playerLevel.ToString();
        }
        else
        {
            l = "Max";
        }

        return l;
    }

    /// <summary>
    /// The result is the player's raw playerExp as text.
    /// </summary>
    public string updateExpText()
    {
        string ttl = string.Empty;
        int currentLv_indx = GameData.CurrentPlayerData.playerLevel + 1; //serial lv is indx + 1
        if (currentLv_indx > GameData.LevelExpRequestDatas.Count)
            currentLv_indx = GameData.LevelExpRequestDatas.Count;

        ttl = GameData.CurrentPlayerData.playerExp.ToString(); ;

        return ttl;
    }

    /// <summary>
    /// The expNeed values at the current and next level bound this level's range, and the bar's
    /// x-scale is the share of that range already earned. At the top level the bar is full.
    /// </summary>
    public void updateLvExpBar()
    {
        int currentLevel = GameData.CurrentPlayerData.playerLevel;
        int currentExp = GameData.CurrentPlayerData.playerExp;
        int currentLevelExpNeeded = GameData.LevelExpRequestDatas[currentLevel].expNeed; 
        int nextLevel = currentLevel + 1; 
        bool isMaxedLevel = false;

        if (nextLevel > GameData.LevelExpRequestDatas.Count)
        {
            nextLevel = GameData.LevelExpRequestDatas.Count;
            isMaxedLevel = true;
        }

        int nextLevelExpNeeded = GameData.LevelExpRequestDatas[nextLevel].expNeed;
        int levelExpGap = nextLevelExpNeeded - currentLevelExpNeeded;

        float percentage;

        // The formula reduces to (exp - current) / gap. With current 100, next 250 and exp 160,
        // the gap is 150 and the result is 1 - 90/150 = 0.4, clamped to 0..1.
        percentage = !isMaxedLevel ? Mathf.Clamp(1 - ((float)(levelExpGap - (currentExp - currentLevelExpNeeded)) / (float)levelExpGap), 0, 1) : 1;
        expBar_percentage.transform.localScale = new Vector3(percentage, 1, 1);
    }

    /// <summary>
    /// Tints the design and news buttons together, full alpha when b is true and 0.4 otherwise.
    /// Missing references are logged before the tinting.
    /// </summary>
    public void substantiateDesignButton(bool b)
    {
        if (btn_design == null)
            Debug.Log("Null Design Button");
        if (btn_news == null)
            Debug.Log("Null News Button");


        if (b == true)
        {
            btn_design.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            btn_news.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        else
        {
            btn_design.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
            btn_news.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
        }
    }

    /// <summary>
    /// A static form that reaches the live instance to tint only the news button.
    /// </summary>
    public static void substantiateNewsButton(bool b)
    {
        if (b == true)
        {
            _Instance.btn_news.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        else
        {
            _Instance.btn_news.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
        }
    }

    /// <summary>
    /// Each tap is first logged as an analytics event carrying the button type's name, then
    /// dispatched by type.
    /// </summary>
    public void onGameViewBtnClicked(GameViewBtnType gvbt)
    {
        FlurryController.LogEvent("Clicked Button", "Button Type", gvbt.ToString());

        switch (gvbt)
        {
            case GameViewBtnType.DesignMenu:
                AudioController.PlayOneShot(0);

                // Opens only after all props exist and while the bottom panel is on. When VIPs are
                // active, a yes/no alert appears first, and the inventory opens from its yes
                // callback.
                if (GameController.GetInstance().store.areAllPropsGenerated && isBottomNormalPanelOn)
                {
                    if (VIPSystem.CurrentVIPDatasInEffect.Count > 0)
                        GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, Language.Get("STORE_KICK_VIP_ALERT"), string.Empty, delegate { InventorySystem.OpenMarketInventory(); }, null);
                    else
                        InventorySystem.OpenMarketInventory();
                }
            break;
            case GameViewBtnType.MainMenu:
                AudioController.PlayOneShot(0);
                AudioController.PlayOneShot(2);
                MainMenuController.InitMainMenuPage();
            break;
            case GameViewBtnType.VIP_OK:
                AudioController.PlayOneShot(0);
                Store.CurrentStore.vipSystem.disableVIPSetting();
                break;
            case GameViewBtnType.StaffMenu:
                AudioController.PlayOneShot(0);
                AudioController.PlayOneShot(2);
                StaffBookController.initStaffBook();
                break;
            case GameViewBtnType.ToTakePhotoMode:
                AudioController.PlayOneShot(0);

                // Photo mode toggles only after the tutorial and only in the player's own shop.
                if (!TutorSystem.FinishedAllTutor())
                    break;

                if (!GameData.IsCurrentPlayerShop())
                    break;

                toPhotoMode(!GameController.IsInPhotoMode);
            break;
            case GameViewBtnType.News:
                AudioController.PlayOneShot(0);
            
                if (GameController.GetInstance().store.areAllPropsGenerated && isBottomNormalPanelOn)
                {
                    if (TutorSystem.FinishedAllTutor())
                    {
                        GameController.ShowManagePanel(GameDialogPanelType.NewsDialog);
                        NewsSystem.initNewsPage();
                    }
                    else
                    {
                        // During the tutorial the tap opens nothing and the news button is dimmed
                        // again.
                        btn_news.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
                    }
                }
            break;

            case GameViewBtnType.VisitNeighbour:
            {
                if (TutorSystem.FinishedAllTutor())
                    GameController.VisitNeighbourStore();
            }
            break;

            case GameViewBtnType.BackHome:
            {
                if (TutorSystem.FinishedAllTutor())
                    GameController.ReloadStore();
            }
            break;

            case GameViewBtnType.ToggleFunctionalItemPanel:

                if (TutorSystem.FinishedAllTutor())
                {
                    functionalItemPanel.togglePanel();
                }
            break;

            case GameViewBtnType.Quest:

                QuestDialogViewController.OpenQuest();

            break;

            case GameViewBtnType.GetPetCafeCoin:

                // Runs only when the build's bundle identifier equals this literal and no
                // conversion has been made. It starts the conversion check and shows a loading
                // dialog.
                if (CurrentPlatformSetting.bundleID == "com.pelmevel.google.dinerCity" && !GameData.GameStatisticsDatas.isSisterGameSaveConverted)
                {
                    ConvertPetCafeSaveToDinerCity.CheckToConvert();
                    GameController.ShowManagePanel(GameDialogPanelType.PurchaseLoadingDialog);
                    FlurryController.LogEvent("PetCafe Bonus: clicked bonus button");
                }

            break;

            case GameViewBtnType.ShortTermChallenge:
                if (!TutorSystem.FinishedAllTutor())
                    break;

                // Blocked during the tutorial and while the inventory state is active.
                if (GameController.State == GameState.InInventory)
                    break;

                OpenShortChallengePage();

            break;

            case GameViewBtnType.LongTermChallenge:
                // Uses the same unlock level as updateLongTermChallengeBtn, so a dimmed button
                // never opens the page.
                if (GameData.CurrentPlayerData.playerLevel < ChallengeSystemController.sharedInstance.unlockLongChallengeLevel)
                    break;

                longTermChallengeViewController.enableChallengePage(true);
            break;

            case GameViewBtnType.CafeStarInfo:

                shopInfoViewController.openShopInfoPage();
            
            break;
        }
    }

    /// <summary>
    /// The normal panels are left alone while the VIP view is on. The home button and sandclock are
    /// hidden either way, and the neighbour button hides only while in photo mode. Leaving photo
    /// mode also exits free-camera mode.
    /// </summary>
    private void toPhotoMode(bool isToPhotoMode)
    {
        GameController.ToPhotoMode(isToPhotoMode);

        if(!VIPSystem.IsVIPViewOn)
            showNormalGamePanels(!isToPhotoMode);

        showPhotoModePanel(isToPhotoMode);
        showPhotoFrame(isToPhotoMode);
        showHomeBtn(false);
        showNeighbourSandclock(false);
        showNeigbourBtn(!isToPhotoMode);

        if (!isToPhotoMode && FreeCamController.IsInFreeMode)
            FreeCamController.EnableFreeCamMode(false);
    }

    public static void ClosePhotoMode()
    {
        _Instance.toPhotoMode(false);
    }

    /// <summary>
    /// Shows or hides both panels at once. showHomeBtn must follow the panel call, because that
    /// overload hides the home button and would otherwise override the result.
    /// </summary>
    public static void ShowHostPlayerGamePanel(bool isOn)
    {
        _Instance.showNormalGamePanels(isOn, true);
        _Instance.showHomeBtn(!isOn);
        _Instance.showNeighbourSandclock(false);
        _Instance.showNeigbourBtn(true);
    }

    /// <summary>
    /// Switches only the home button's collider, so the button's look is unchanged.
    /// </summary>
    public static void EnableHomeBtn(bool b)
    {
        _Instance.homeBtn.collider.enabled = b;
    }

    /// <summary>
    /// The animated form. Its extra calls repeat the home, sandclock and neighbour resets that the
    /// two-argument form already makes.
    /// </summary>
    public void showNormalGamePanels(bool isOn)
    {
        showNormalGamePanels(isOn, false);
        showHomeBtn(false);
        showNeighbourSandclock(false);
        showNeigbourBtn(true);
    }

    /// <summary>
    /// Whatever isOn is, the home button and sandclock end up hidden and the neighbour button
    /// shown.
    /// </summary>
    public void showNormalGamePanels(bool isOn, bool isImmediately)
    {
        showTopNormalPanel(isOn, isImmediately);
        ShowBottomGamePanel(isOn, isImmediately);
        showHomeBtn(false);
        showNeighbourSandclock(false);
        showNeigbourBtn(true);
    }

    /// <summary>
    /// Showing the navigation buttons also hides the free-camera group; hiding them leaves that
    /// group as it was.
    /// </summary>
    public static void ShowNavigationPanel(bool isOn)
    {
        _Instance._isShowingNavCamPanel = isOn;

        NavigationPanelController.ShowNavigationBtns(isOn, true);

        if (isOn)
            ShowNavigationFreeCam(false);
    }

    public static void ShowNavigationFreeCam(bool isOn)
    {
        NavigationPanelController.ShowFreeCamBtnsGroup(isOn);
    }

    /// <summary>
    /// Restores or removes the photo-mode pieces 5 and 11 instantly. On restore, the navigation
    /// buttons return only after the tutorial, and the free-camera group stays hidden unless it was
    /// active before the shot.
    /// </summary>
    public static void TakePhotoHidePanel(bool isOn)
    {
        if (isOn)
        {
            if (TutorSystem.FinishedAllTutor())
                ShowNavigationPanel(true);

            if (!PhotoTakingAndUploadSystem.GetInstance().isFreeCamPanelActiveBeforePhotoShot)
                ShowNavigationFreeCam(false);

            TweenController.NoTweenMovementDispaly(_Instance.tweenElement[5], TweenType.ActiveDisplay);
            TweenController.NoTweenMovementDispaly(_Instance.tweenElement[11], TweenType.ActiveDisplay);
        }
        else
        {
            ShowNavigationPanel(false);

            TweenController.NoTweenMovementDispaly(_Instance.tweenElement[5], TweenType.DeactiveDisplay);
            TweenController.NoTweenMovementDispaly(_Instance.tweenElement[11], TweenType.DeactiveDisplay);
        }
    }

    /// <summary>
    /// Activates or deactivates the bottom frame, then slides element 6 in or out.
    /// </summary>
    private void showPhotoFrame(bool isOn)
    {
        photoBotFrame.SetActiveRecursively(isOn);

        if (isOn == true)
            TweenController.TweenMovement(tweenElement[6], TweenType.MoveDisplay);
        else
            TweenController.TweenMovement(tweenElement[6], TweenType.MoveHide);
    }

    private void showPhotoModePanel(bool isOn)
    {
        if (isOn == true)
        {
            TweenController.TweenMovement(tweenElement[5], TweenType.MoveDisplay);
            TweenController.TweenMovement(tweenElement[11], TweenType.MoveDisplay);
        }
        else
        {
            TweenController.TweenMovement(tweenElement[5], TweenType.MoveHide);
            TweenController.TweenMovement(tweenElement[11], TweenType.MoveHide);
        }
    }

    private void showTopNormalPanel(bool isOn, bool isImmediately)
    {
        isTopNormalPanelOn = isOn;

        if (isOn)
        {
            if (isImmediately)
                TweenController.NoTweenMovementDispaly(tweenElement[0], TweenType.ActiveDisplay);
            else
                TweenController.TweenMovement(tweenElement[0], TweenType.MoveDisplay);
        }
        else
        {
            if (isImmediately)
                TweenController.NoTweenMovementDispaly(tweenElement[0], TweenType.DeactiveDisplay);
            else
                TweenController.TweenMovement(tweenElement[0], TweenType.MoveHide);
        }

        updateStarBar();
    }

    /// <summary>
    /// A no-op in photo mode, which leaves isBottomNormalPanelOn unchanged. Only the animated show
    /// restores the notification icon, and a hide also hides the challenge notification. The bonus
    /// button, the expiry-timer refresh and the functional panel are updated after either case.
    /// </summary>
    public static void ShowBottomGamePanel(bool isOn, bool isImmediately)
    {
        if (GameController.IsInPhotoMode)
            return;

        _Instance.isBottomNormalPanelOn = isOn;

        if (isOn)
        {
            if (isImmediately)
                TweenController.NoTweenMovementDispaly(_Instance.tweenElement[1], TweenType.ActiveDisplay);
            else
            {
                TweenController.TweenMovement(_Instance.tweenElement[1], TweenType.MoveDisplay);
                _Instance.enableNotification(_Instance._isNotificationing);
            }
        }
        else
        {
            if (isImmediately)
            {
                TweenController.NoTweenMovementDispaly(_Instance.tweenElement[1], TweenType.DeactiveDisplay);
                _Instance.showChallengeNotification(isOn, false);
            }
            else
            {
                TweenController.TweenMovement(_Instance.tweenElement[1], TweenType.MoveHide);
                _Instance.showChallengeNotification(isOn);
            }
        }

        // The value passed here still goes through showPetCafeBonusBtn's
        // _shouldShowSisterGameCoinConvertButton gate.
        _Instance.showPetCafeBonusBtn(!GameData.GameStatisticsDatas.isSisterGameSaveConverted && GameData.IsCurrentPlayerShop());
        _Instance.enableLongTermChallengeExpireTimeUpdate(isOn);

        _Instance.functionalItemPanel.enable(false);

        if (isOn)
        {
            _Instance.updateLongTermChallengeBtn();
            _Instance.updateShortTermChallengeBtn();
            _Instance.updateMissionBtn();
        }
    }

    /// <summary>
    /// For example, isOn true with the flag false still deactivates the button.
    /// </summary>
    public void showPetCafeBonusBtn(bool isOn)
    {
        if (!_shouldShowSisterGameCoinConvertButton)
            PetCafeBonusBtn.SetActiveRecursively(false);
        else
            PetCafeBonusBtn.SetActiveRecursively(isOn);
    }

    /// <summary>
    /// Scales element 3 in or out; showVIPOKBtn and showVIPTAlert do the same for elements 2 and 4.
    /// </summary>
    public void showVIPName(bool isOn)
    {
        if (isOn)
            TweenController.TweenMovement(tweenElement[3], TweenType.ScaleDisplay);
        else
            TweenController.TweenMovement(tweenElement[3], TweenType.ScaleHide);
    }

    public void showVIPOKBtn(bool isOn)
    {
        if (isOn)
            TweenController.TweenMovement(tweenElement[2], TweenType.ScaleDisplay);
        else
            TweenController.TweenMovement(tweenElement[2], TweenType.ScaleHide);
    }

    public void showVIPTAlert(bool isOn)
    {
        if (isOn)
            TweenController.TweenMovement(tweenElement[4], TweenType.ScaleDisplay);
        else
            TweenController.TweenMovement(tweenElement[4], TweenType.ScaleHide);
    }

    /// <summary>
    /// Elements 10, 8 and 9 are switched instantly, with no tween.
    /// </summary>
    public void showNeigbourBtn(bool isOn)
    {
        if (isOn)
            TweenController.NoTweenMovementDispaly(tweenElement[10], TweenType.ActiveDisplay);
        else
            TweenController.NoTweenMovementDispaly(tweenElement[10], TweenType.DeactiveDisplay);
    }

    public void showHomeBtn(bool isOn)
    {
        if (isOn)
            TweenController.NoTweenMovementDispaly(tweenElement[8], TweenType.ActiveDisplay);
        else
            TweenController.NoTweenMovementDispaly(tweenElement[8], TweenType.DeactiveDisplay);
    }

    public void showNeighbourSandclock(bool isOn)
    {
        if (isOn)
            TweenController.NoTweenMovementDispaly(tweenElement[9], TweenType.ActiveDisplay);
        else
            TweenController.NoTweenMovementDispaly(tweenElement[9], TweenType.DeactiveDisplay);
    }

    /// <summary>
    /// Toggles the sandclock element and also switches the RotateAuto on the 3D sandclock.
    /// </summary>
    public void showNeighbourBtnSandclock(bool isOn)
    {
        showNeighbourSandclock(isOn);
        gui3d_neighbourSandclock.enable(isOn);
    }

    public void enableNotification(bool isOn)
    {
        if (isOn)
            notificationIcon.SetActiveRecursively(true);
        else
            notificationIcon.SetActiveRecursively(false);
    }

    /// <summary>
    /// Until the tutorial is done, nothing here runs and the flag stays raised. Once shown, the
    /// notification is scheduled by name to slide away three seconds later.
    /// </summary>
    void Update()
    { 
        if (!TutorSystem.FinishedAllTutor())
            return;

        if (isBottomNormalPanelOn)
        {
            if (_canShowNotification)
            {
                _canShowNotification = false;
                showChallengeNotification(true);
                Invoke("disableNotification", 3);
            }
        }
    }
 
    /// <summary>
    /// Dims the long-term challenge button below the unlock level that also blocks its click
    /// handler.
    /// </summary>
    private void updateLongTermChallengeBtn()
    {
        if (GameData.CurrentPlayerData.playerLevel >= ChallengeSystemController.sharedInstance.unlockLongChallengeLevel)
            btn_LongTermChallenge.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        else
            btn_LongTermChallenge.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
    }

    private void updateShortTermChallengeBtn()
    {
        if (TutorSystem.FinishedAllTutor())
            btn_ShortTermChallenge.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        else
            btn_ShortTermChallenge.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
    }

    private void updateMissionBtn()
    {
        if (TutorSystem.FinishedAllTutor())
            btn_Missions.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        else
            btn_Missions.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
    }

    /// <summary>
    /// While on, the expiry label is refreshed every second, starting at once; turning it off
    /// cancels that refresh by name.
    /// </summary>
    private void enableLongTermChallengeExpireTimeUpdate(bool b)
    {
        if (b)
            InvokeRepeating("updateLongTermChallengeExpireTime", 0f, 1f);
        else
            CancelInvoke("updateLongTermChallengeExpireTime");
    }

    /// <summary>
    /// Starts from the expiry string and blanks it when it reads "00:00:00". It is also blanked
    /// below the unlock level, when the long challenge is not showable, or when canStartChallenge
    /// reports NoChallengeAvailable or StartTimeNotReached.
    /// </summary>
    private void updateLongTermChallengeExpireTime()
    {
        string expireTime = ChallengeSystemController.sharedInstance.getLongChallengeExpiryTime();
        string displayTime = string.Empty;

        if (expireTime != "00:00:00")
            displayTime = expireTime;

        if (GameData.CurrentPlayerData.playerLevel < ChallengeSystemController.sharedInstance.unlockLongChallengeLevel)
            displayTime = string.Empty;

        if (!ChallengeSystemController.sharedInstance.isLongChallengeShowable())
            displayTime = string.Empty;

        if (ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long) == ChallengeSystemController.ChallengeStartStatus.NoChallengeAvailable
            || ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long) == ChallengeSystemController.ChallengeStartStatus.StartTimeNotReached)
            displayTime = string.Empty;

        tm_longTermChallengeExpireTime.text = displayTime;
    }

    /// <summary>
    /// Skipped while another shop is shown, so the stars keep their last value there.
    /// </summary>
    private void updateStarBar()
    {
        if (!GameData.IsCurrentPlayerShop())
            return;

        int currentLevel = MichelinController.sharedInstance.getLevel();
        starBarController.updateStar(currentLevel);
    }

    public static void OpenShortChallengePage()
    {
        _Instance.shortTermChallengeViewController.enableChallengePage(true);
    }

    /// <summary>
    /// Returns the short-challenge unlock level, which is a different field from the long
    /// challenge's unlockLongChallengeLevel.
    /// </summary>
    public static int GetShortChallengeUnlockLv()
    {
        return ChallengeSystemController.sharedInstance.unlockChallengeLevel;
    }

    private void showChallengeNotification(bool b)
    {
        showChallengeNotification(b, false);
    }

    /// <summary>
    /// Drives element 12. isImmediately selects NoTweenMovementDispaly over a tween.
    /// </summary>
    private void showChallengeNotification(bool b, bool isImmediately)
    {
        if (b)
        {
            if (isImmediately)
                TweenController.NoTweenMovementDispaly(tweenElement[12], TweenType.ActiveDisplay);
            else
                TweenController.TweenMovement(tweenElement[12], TweenType.MoveDisplay);
        }
        else
        {
            if (isImmediately)
                TweenController.NoTweenMovementDispaly(tweenElement[12], TweenType.ActiveDisplay);
            else
                TweenController.TweenMovement(tweenElement[12], TweenType.MoveHide);
        }
    }

    /// <summary>
    /// Called by name from Update's Invoke to slide the challenge notification away.
    /// </summary>
    private void disableNotification()
    {
        showChallengeNotification(false);
    }
}
