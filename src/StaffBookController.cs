/*
 * Pages through StaffManager.StaffDatas by filling a fixed row of selection buttons for each page,
 * drawing one page-indicator icon per page, and loading its materials from Resources only while
 * the panel is open. Static entry points such as initStaffBook, HireStaff and TrainStaff call into
 * StaffManager and then redraw through the single _Instance, so Awake must already have run. Staff
 * whose path check has started are kept in preparingStaff and their buttons show a block page
 * until StaffPathChecker reports that paths are checked. It also moves the tutorial forward and
 * shows the tutor overlay that matches the current step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StaffBookController : MonoBehaviour
{
	public delegate void StringDelegate(string staffID);
	/// <summary>
	/// Raised with the staff ID after TrainStaff has redrawn the buttons.
	/// </summary>
	public static event StringDelegate OnStaffTrained;

	public delegate void EmptyDelegarte();
	/// <summary>
	/// Raised by closePanel, only when the panel was open, after its materials have been released.
	/// </summary>
	public static event EmptyDelegarte OnCloseStaffBook;

	public GameObject[] selectionBtn;
	/// <summary>
	/// Parallel to selectionBtn: the staffID last shown on each button index. Hidden buttons keep
	/// whatever ID they held before.
	/// </summary>
	public string[] selectionBtnID;

	/// <summary>
	/// Local-space gap between neighbouring page icons in createPageDisplay.
	/// </summary>
	private float btnDistance = .03f;
	private string bgPath = "UI/Materials/waiterbook_ui_h";
	private string selectionPath = "UI/Materials/waiterbook_ui_a";
	private string selectionPreparePath = "UI/Materials/waiterbook_ui_blockPage";

    private static StaffBookController _Instance;

    /// <summary>
    /// Page count, set only in init. For example, 10 staff with 4 buttons gives ceil(2.5) = 3
    /// pages, and 0 staff gives 0 pages.
    /// </summary>
    private int staffBookOwnPage;

    public GameObject nextPageBtn;
    public GameObject prevPageBtn;

	public GameObject displayPageIcon;
	public GameObject displaySelectPageIcon;

    public GameObject displayBar;

	public GameObject staffBookObj;
	public GameObject staffPanel;

	public TweenElement tweenElement;

	public Renderer bgRd;
	public Renderer[] selectionRd;
	public Renderer[] selectionPrepareRd;

	public GameObject loadingScreen;

    /// <summary>
    /// Zero-based index of the page being shown.
    /// </summary>
    private int currentPage;

	private bool _isPanelOpened;

	public GameObject tutorStepA;
	public GameObject tutorStepB;
	public GameObject tutorStepC;
	public GameObject tutorStepD;

	public GameObject tutorBG;

	/// <summary>
	/// IDs are added when a path check starts and the whole list is replaced when any path check
	/// completes. The same ID can be added more than once.
	/// </summary>
	public List<string> preparingStaff = new List<string>();

    public void Awake()
    {
		// The count includes this instance. When more than one exists, the instance running Awake
		// destroys its own GameObject and skips init and listener registration, so _Instance keeps
		// its earlier value.
		if (FindObjectsOfType(typeof(StaffBookController)).Length > 1) {
			Debug.LogWarning("More than 1 StaffBook Controller");
			DestroyImmediate(gameObject);
			return;
		}else{
			_Instance = this;
		}

		// init allocates selectionBtnID before addListener, so onStaffPreparing always has an
		// array to scan.
		init();
		addListener();
		startCheckTutor();
    }

	public void OnDestroy()
	{
		removeListener();
	}

	public static StaffBookController GetIntance()
	{
		return _Instance;
	}

	/// <summary>
	/// Repairs tutorial progress on load: step 9 is marked done if 8 is, everything is finished if
	/// 16 is done but 17 is not, and progress goes back to 14 if 15 is needed and 16 is unfinished.
	/// </summary>
	private void startCheckTutor()
	{
		if (!TutorSystem.CheckTutorFinish(9) && TutorSystem.CheckTutorFinish(8))
		{
			TutorSystem.FinishedTutorStep(9);
		}

		if(!TutorSystem.CheckTutorFinish(17) && TutorSystem.CheckTutorFinish(16))
		{
			finishAllTutor();
		}

		if(TutorSystem.checkNeedTutor(15) && !TutorSystem.CheckTutorFinish(16))
		{
			TutorSystem.BackToTutorStep(14);
		}
	}

	/// <summary>
	/// Steps above 17 destroy every overlay, and steps 9 to 17 destroy only tutorStepA. Then
	/// exactly step 8, 9, 16 or 17 shows overlay A, D, B or C and hides the others. Steps 9 and 17
	/// also hide tutorBG, and any other step leaves visibility unchanged.
	/// </summary>
	public void createTutor()
	{
		if(TutorSystem.checkCurrentTutorStep()>17)
		{
			if(tutorStepB!=null)
			{
				Destroy(tutorStepB);
			}
			
			if(tutorStepA!=null)
			{
				Destroy(tutorStepA);
			}
			
			if(tutorStepC!=null)
			{
				Destroy(tutorStepC);
			}
			
			if(tutorStepD!=null)
			{
				Destroy(tutorStepD);
			}

			if(tutorBG!=null)
			{
				Destroy(tutorBG);
			}
		}
		else if (TutorSystem.checkCurrentTutorStep() > 8)
		{
			if (tutorStepA != null)
			{
				Destroy(tutorStepA);
			}
		}

		if(TutorSystem.checkCurrentTutorStep()==8)
		{
			if(tutorStepD!=null)
			{
				tutorStepD.SetActiveRecursively(false);
			}
			
			if(tutorStepB!=null)
			{
				tutorStepB.SetActiveRecursively(false);
			}
			
			if(tutorStepC!=null)
			{
				tutorStepC.SetActiveRecursively(false);
			}
			
			if(tutorStepA!=null)
			{
				tutorStepA.SetActiveRecursively(true);
			}
		}
		else if(TutorSystem.checkCurrentTutorStep()==9)
		{
			if(tutorStepD!=null)
			{
				tutorStepD.SetActiveRecursively(true);
			}
			
			if(tutorStepB!=null)
			{
				tutorStepB.SetActiveRecursively(false);
			}
			
			if(tutorStepC!=null)
			{
				tutorStepC.SetActiveRecursively(false);
			}
			
			if(tutorStepA!=null)
			{
				tutorStepA.SetActiveRecursively(false);
			}

			if(tutorBG!=null)
			{
				tutorBG.SetActiveRecursively(false);
			}
		}
		else if(TutorSystem.checkCurrentTutorStep()==16)
		{
			if(tutorStepD!=null)
			{
				tutorStepD.SetActiveRecursively(false);
			}
			
			if(tutorStepB!=null)
			{
				tutorStepB.SetActiveRecursively(true);
			}
			
			if(tutorStepC!=null)
			{
				tutorStepC.SetActiveRecursively(false);
			}
			
			if(tutorStepA!=null)
			{
				tutorStepA.SetActiveRecursively(false);
			}
		}
		else if(TutorSystem.checkCurrentTutorStep()==17)
		{
			if(tutorStepD!=null)
			{
				tutorStepD.SetActiveRecursively(false);
			}
			
			if(tutorStepB!=null)
			{
				tutorStepB.SetActiveRecursively(false);
			}
			
			if(tutorStepC!=null)
			{
				tutorStepC.SetActiveRecursively(true);
			}
			
			if(tutorStepA!=null)
			{
				tutorStepA.SetActiveRecursively(false);
			}

			if(tutorBG!=null)
			{
				tutorBG.SetActiveRecursively(false);
			}
		}
	}

	public void finishTutor(int step)
	{
		TutorSystem.FinishedTutorStep(step);
		// The overlays are redrawn only if the step still reads as unfinished after being marked.
		if(!TutorSystem.CheckTutorFinish(step))
		{
			createTutor();
		}
	}

	public void finishAllTutor()
	{
		finishTutor(17);
		GameController.FinishTutorSetting();
	}

    public void init()
    {
        // The count is cast to float so the division keeps its fraction, and Ceil then adds a page
        // for any partial page.
        staffBookOwnPage = (int)Mathf.Ceil((float)StaffManager.StaffDatas.Count / selectionBtn.Length);
		selectionBtnID = new string[selectionBtn.Length];
    }

	public void addListener()
	{
		StaffManager.OnIndividualStaffPathCheckStarted += onStaffPreparing;
		StaffPathChecker.OnPathsChecked += onPathChecked;
	}

	public void removeListener()
	{
		StaffManager.OnIndividualStaffPathCheckStarted -= onStaffPreparing;
		StaffPathChecker.OnPathsChecked -= onPathChecked;
	}

	/// <summary>
	/// Every visible button is rescanned against the whole list, so a button whose ID appears in
	/// the list gets the preparing flag and the block page.
	/// </summary>
	public void onStaffPreparing(string StaffID)
	{
		preparingStaff.Add(StaffID);

		for(int i=0;i<selectionBtnID.Length;i++)
		{
			for(int j=0;j<preparingStaff.Count;j++)
			{
				if(selectionBtnID[i] == preparingStaff[j])
				{
					StaffSelection staffSelection = selectionBtn[i].GetComponent<StaffSelection>();

					staffSelection.isPreparing = true;
					staffSelection.switchBlockPage(true);
				}
			}
		}
	}

	public void onPathChecked(StaffPathChecker spc)
	{
		// A single completed path check clears every pending entry, not just the one belonging to
		// spc.
		preparingStaff = new List<string>();

		for(int i=0;i<selectionBtnID.Length;i++)
		{
			StaffSelection staffSelection = selectionBtn[i].GetComponent<StaffSelection>();

			// Only buttons whose block page is currently active are reset.
			if(staffSelection.preparingBlockPage.active)
			{
				staffSelection.isPreparing = false;

				staffSelection.switchBlockPage(false);
			}
		}
	}

	public static void initStaffBook()
	{
		initStaffBook(string.Empty);
	}

	/// <summary>
	/// Order matters: the panel opens first, then the page is chosen, then the buttons and page
	/// icons are built from that page, and only then are materials loaded. An empty ID opens at
	/// page 0.
	/// </summary>
	public static void initStaffBook(string toStaffID)
	{
        _Instance.openPanel();

		if(toStaffID == string.Empty)
		{
	        _Instance.currentPage = 0;
		}
		else
		{
			_Instance.checkStaffPage(toStaffID);
		}

        _Instance.createStaffBtn();

		_Instance.loadUI(true);

		if (TutorSystem.checkCurrentTutorStep() == 7)
		{
			_Instance.finishTutor(7);
		}else if(TutorSystem.checkCurrentTutorStep()==15)
		{
			_Instance.finishTutor(15);

			// Step 15 also clears the camera pan reference destination.
			GameController.GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
		}

		_Instance.createTutor();

		TutorSystem.ShowGameTips(TipsType.StaffUpgradeTips);
	}

	/// <summary>
	/// i/selectionBtn.Length is integer division before Floor. For example, index 9 with 4 buttons
	/// gives page 2. If the ID is missing, currentPage keeps its old value, and if it appears twice
	/// the last match wins.
	/// </summary>
	private void checkStaffPage(string staffID)
	{
		for(int i=0;i<StaffManager.StaffDatas.Count;i++)
		{
			if(StaffManager.StaffDatas[i].staffID == staffID)
			{
				currentPage = (int)Mathf.Floor(i/selectionBtn.Length);
			}
		}
	}

	/// <summary>
	/// Loads the three materials on open. On close it sets them to null, which drops these
	/// references before closePanel calls UnloadResourceAssets.
	/// </summary>
	private void loadUI(bool isOn)
	{
		if(isOn)
		{
			bgRd.material = (Material)Resources.Load(bgPath);

			for(int i=0;i<selectionRd.Length;i++)
			{
				selectionRd[i].material = (Material)Resources.Load(selectionPath);
			}

			for(int i=0;i<selectionPrepareRd.Length;i++)
			{
				selectionPrepareRd[i].material = (Material)Resources.Load(selectionPreparePath);
			}
		}else{

			bgRd.material = null;
			
			for(int i=0;i<selectionRd.Length;i++)
			{
				selectionRd[i].material = null;
			}

			for(int i=0;i<selectionPrepareRd.Length;i++)
			{
				selectionPrepareRd[i].material = null;
			}
		}
	}

	public void openPanel()
	{
		// The flag makes repeated opens do nothing, so the unload, the StaffManager switch and the
		// display tween run once per opening.
		if(!_isPanelOpened)
		{
			_isPanelOpened = true;

			OptimizationUtils.UnloadResourceAssets(260);

			loadingScreen.SetActiveRecursively(true);

			StaffManager.SwitchStaffBook(true);

			TweenController.NoTweenMovementDispaly(tweenElement,TweenType.ActiveDisplay);

			StartCoroutine(displayPanel());
		}
	}

	/// <summary>
	/// Waits one frame before hiding the loading screen that openPanel showed.
	/// </summary>
	public IEnumerator displayPanel()
	{
		yield return null;

		loadingScreen.SetActiveRecursively(false);

	}

    public void closePanel()
    {
		// Mirrors openPanel: this runs only when the panel is open and resets the flag first.
		if(_isPanelOpened)
		{
			_isPanelOpened = false;

			StaffManager.SwitchStaffBook(false);

			TweenController.NoTweenMovementDispaly(tweenElement,TweenType.DeactiveDisplay);

			loadUI(false);

			if(OnCloseStaffBook!=null)
			{
				OnCloseStaffBook();
			}

			// Closing finishes tutorial step 9 if it is pending. Otherwise it finishes the rest of
			// the tutorial through finishAllTutor if 17 is pending.
			if(!TutorSystem.CheckTutorFinish(9))
			{
				finishTutor(9);
			}else if(!TutorSystem.CheckTutorFinish(17))
			{
				finishAllTutor();
			}

			OptimizationUtils.UnloadResourceAssets(260);
		}
	}

    /// <summary>
    /// Button i shows the staff at index i + currentPage × button count. For example, on page 1
    /// with 4 buttons, button 2 shows index 6. Each shown button is reset to not preparing and then
    /// blocked again if its ID is in preparingStaff, and buttons past the end of the list are
    /// hidden.
    /// </summary>
    public void createStaffBtn()
    {
		createPageDisplay();

		for(int i=0;i<selectionBtn.Length;i++)
        {
			int staffDataIndex = i+currentPage*selectionBtn.Length;

			if(staffDataIndex<StaffManager.StaffDatas.Count)
			{
				selectionBtn[i].SetActiveRecursively(true);

				StaffSelection staffSelection = selectionBtn[i].GetComponent<StaffSelection>();

				staffSelection.initSelection(StaffManager.StaffDatas[staffDataIndex]);
				selectionBtnID[i] = StaffManager.StaffDatas[staffDataIndex].staffID;

				staffSelection.isPreparing = false;
				staffSelection.switchBlockPage(false);

				for(int j=0;j<preparingStaff.Count;j++)
				{
					if(selectionBtnID[i] == preparingStaff[j])
					{
						staffSelection.isPreparing = true;
						staffSelection.switchBlockPage(true);
					}
				}
			}else{
				selectionBtn[i].SetActiveRecursively(false);
			}
        }

        checkPage();
    }

	private void createPageDisplay()
	{
		// Half the total icon span. Icon i sits at soriginX − i×btnDistance, so 3 pages give x =
		// 0.045, 0.015 and −0.015.
		float soriginX = ((float)staffBookOwnPage*btnDistance)/2;

		if(displayBar.transform.childCount>0)
		{
			// The old icons are removed immediately so they do not remain among the children when
			// the new set is added.
			DisplayPageIcon[] DPIs = displayBar.GetComponentsInChildren<DisplayPageIcon>();

			for(int i=0;i<DPIs.Length;i++)
			{
				DestroyImmediate(DPIs[i].gameObject);
			}
		}

		for(int i=0;i<staffBookOwnPage;i++)
		{
			GameObject selectedPrefab;

			if(i==currentPage)
			{
				selectedPrefab = displaySelectPageIcon;
			}else{
				selectedPrefab = displayPageIcon;
			}

			GameObject DPI = (GameObject)Instantiate(selectedPrefab);
			DPI.transform.parent = displayBar.transform;
			DPI.transform.localPosition = new Vector3(soriginX-(i*btnDistance),displayBar.transform.localPosition.y,.5f);
		}
	}

    private void checkPage()
    {
        // The next button is hidden only on the last page. With 0 pages the comparison is against
        // −1, so the next button stays visible.
        if (currentPage == (staffBookOwnPage-1))
            nextPageBtn.SetActiveRecursively(false);
        else
            nextPageBtn.SetActiveRecursively(true);

        if (currentPage > 0)
            prevPageBtn.SetActiveRecursively(true);
        else
            prevPageBtn.SetActiveRecursively(false);
    }

    public void turnNextPage()
    {
		int originPage = currentPage;
        // The buttons are redrawn even when the page does not change, but assets are unloaded only
        // when the page actually changed to a multiple of 3.
        if (currentPage != (staffBookOwnPage-1))
            currentPage++;

        createStaffBtn();

		if(originPage != currentPage)
		{
			if(currentPage%3 == 0)
			{
				OptimizationUtils.UnloadResourceAssets(260);
			}
		}
    }

    public void turnPrevPage()
    {
		// Same as turnNextPage, but steps back and stops at page 0.
		int originPage = currentPage;

        if (currentPage > 0)
            currentPage--;

        createStaffBtn();

		if(originPage != currentPage)
		{
			if(currentPage%3 == 0)
			{
				OptimizationUtils.UnloadResourceAssets(260);
			}
		}
    }

    /// <summary>
    /// These static helpers need _Instance set. Hiring finishes tutorial step 8, then refreshes the
    /// overlays and the buttons.
    /// </summary>
    public static void HireStaff(StaffData sd)
    {
        StaffManager.HireStaff(sd);

		_Instance.finishTutor(8);

		_Instance.createTutor();
        _Instance.createStaffBtn();
    }

    public static void RecoverStaff(StaffData sd)
    {
		StaffManager.RecoverStaff(sd);

		// Recovering finishes tutorial step 16.
		_Instance.finishTutor(16);

		_Instance.createTutor();
		_Instance.createStaffBtn();
    }

    public static void TrainStaff(StaffData sd)
    {
		StaffManager.TrainStaff(sd);

        _Instance.createStaffBtn();

		if(OnStaffTrained!=null)
		{
			OnStaffTrained(sd.staffID);
		}
    }

	public static void ChangeStaffDutyStats(StaffData sd,StaffDutyState sds, bool save)
	{
		// The two-argument overload passes save = true.
		StaffManager.ChangeStaffDutyStats(sd, sds, save);
	}

	public static void ChangeStaffDutyStats(StaffData sd, StaffDutyState sds)
	{
		ChangeStaffDutyStats(sd, sds, true);
	}

	public static int RecoverPrice(StaffData sd)
	{
		return StaffManager.RecoverPrice(sd);
	}

    public static void ClickedDuty(StaffData sd)
    {
        // Turning a staff member off duty is always allowed. Turning one on needs
        // StaffManager.CheckCanOnDuty, and otherwise a limit dialog is shown and the buttons are
        // not redrawn.
        StaffSaveData ssd = _Instance.getStaffSaveData(sd);

        if (ssd.isOnDuty)
        {
            StaffManager.SwitchDuty(sd);
            _Instance.createStaffBtn();
        }
        else
        {
			if(StaffManager.CheckCanOnDuty())
			{
	            StaffManager.SwitchDuty(sd);
	            _Instance.createStaffBtn();
			}else{
				GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_STAFF_LIMIT_ALERT"));
			}
        }
    }

    public static void WakeUpStaff(StaffData sd)
    {
		StaffManager.WakeUpStaff(sd);

		// Finishes tutorial step 16 but, unlike RecoverStaff, does not call createTutor directly.
		_Instance.finishTutor(16);

		_Instance.createStaffBtn();
    }

    public static void FinishResting(StaffData sd , bool save)
    {
        StaffManager.FinishResting(sd , save);
    }

	/// <summary>
	/// Each button plays its sound before the action. Close plays two sounds, and the page buttons
	/// play a page-switch sound.
	/// </summary>
	public void clickedStaffBookBtn(StaffBookBtnType sbbt)
	{
		switch (sbbt)
		{
			case StaffBookBtnType.Close:

				AudioController.PlayOneShot((int)Common.PLAYONESHOT_SOUND.BUTTON);

				AudioController.PlayOneShot((int)Common.PLAYONESHOT_SOUND.CLOSE_MENU);

				closePanel();

				break;

			case StaffBookBtnType.NextPage:

				AudioController.PlayOneShot((int)Common.PLAYONESHOT_SOUND.SWITCH_PAGE);

				turnNextPage();

				break;

			case StaffBookBtnType.PrevPage:

				AudioController.PlayOneShot((int)Common.PLAYONESHOT_SOUND.SWITCH_PAGE);

				turnPrevPage();

				break;
		}
	}

    public StaffSaveData getStaffSaveData(StaffData sd)
    {
        // Looks up the saved state in StaffManager.StaffSaveDatas by the staff's ID.
        return StaffManager.StaffSaveDatas[sd.staffID];
    }

}
