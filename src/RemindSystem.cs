/*
 * Manages a row of reminder icons for VIP visits, interactive events and short challenges, plus a
 * tutorial button. One scene instance is reached through _Instance. Awake subscribes it to the
 * game's static events, and OnDestroy or restoreScene unsubscribes it. Each new icon goes under
 * the first empty slot in remindIconPlace. Removing an icon destroys the matching ones and shifts
 * the rest toward lower slots. ShowRemindIcon hides or shows icons through material alpha and
 * remembers that choice, so later icons follow it.
 */
using UnityEngine;

public class RemindSystem : MonoBehaviour
{
	
	private int currentDisplayNumOfRemindIcon;
	public static RemindSystem _Instance;

	public GameObject[] remindIconPlace;
	public GameObject interactiveEventRemindIcon, vipArriveRemindIcon, shortChallengeRemindIcon;
	
	public GameObject tutorBtnA, tutorBtnSlot, tutorBtnB;
	public GameObject tutorIconPlace;

	private bool _canShowIcon = true;
	
	public void Awake ()
	{
		// FindObjectsOfType counts this object too, so a count above one means another
		// RemindSystem already exists. The newcomer destroys itself before taking _Instance or
		// subscribing.
		if (FindObjectsOfType(typeof(RemindSystem)).Length > 1) {
			Debug.LogWarning("More than 1 Remind system");
			DestroyImmediate(gameObject);
			return;
		}

		_Instance = this;
		addListener();
	}
	
	void Start()
	{		
	}
	
	public void addListener()
	{
		InteractiveEventSystem.OnFinishInteractiveEvent += onFinishInteractiveEvent;
		InteractiveEventSystem.OnCreatedInteractiveEvent += onCreatedInteractiveEvent;
		VIPSystem.OnVIPAppeared += onVIPAppeared;
		VIPSystem.OnVIPDisappeared += onVIPDisappeared;
		ChallengeSystemController.OnChallengeGameCompleted += onChallengeGameCompleted;
		ChallengeSystemController.OnEnergyRefilled += onEnergyRefilled;
	}
	
	public void removeListener()
	{
		InteractiveEventSystem.OnFinishInteractiveEvent -= onFinishInteractiveEvent;
		InteractiveEventSystem.OnCreatedInteractiveEvent -= onCreatedInteractiveEvent;
		VIPSystem.OnVIPAppeared -= onVIPAppeared;	
		VIPSystem.OnVIPDisappeared -= onVIPDisappeared;
		ChallengeSystemController.OnChallengeGameCompleted -= onChallengeGameCompleted;
		ChallengeSystemController.OnEnergyRefilled -= onEnergyRefilled;
	}
	
	public void onVIPAppeared()
	{
		AudioController.PlayOneShot(15);
		createRemindIcon(RemindIconType.VIP);
	}
	
	public void onVIPDisappeared()
	{
		removeRemindIcon(RemindIconType.VIP);
	}
	
	public void onFinishInteractiveEvent(InteractiveEventData ied, Vector3 v)
	{
		removeRemindIcon(RemindIconType.InteractiveEvent);
	}
	
	public void onCreatedInteractiveEvent()
	{
		// Removing first keeps no more than one interactive-event icon when a new event replaces
		// an old one.
		removeRemindIcon(RemindIconType.InteractiveEvent);
		createRemindIcon(RemindIconType.InteractiveEvent);
	}
	
	private void onEnergyRefilled()
	{
		Debug.Log("refill enegery & remind");
		if(!TutorSystem.FinishedAllTutor())	// 尚未完成教學
			return;
		
		createRemindIcon(RemindIconType.ShortChallenge);
	}
	private void onChallengeGameCompleted()
	{
		removeRemindIcon(RemindIconType.ShortChallenge);
	}
	
	private void checkShortTermChallenge()
	{
		if(ChallengeSystemController.sharedInstance.isEnoughEnergyForShortChallenge())
		{
			createRemindIcon(RemindIconType.ShortChallenge);
		}
	}
	
	public bool checkNeedTutor(int step)
	{
		return TutorSystem.checkNeedTutor(step);
	}
	
	public void finishTutor(int step)
	{
		TutorSystem.FinishedTutorStep(step);
	}
	
	public void createTutorBtn()
	{
		if(tutorBtnSlot == null)
		{
			GameObject targetGO = null;

			// Step 10 shows tutorBtnA and starts polling updateRemindTutor every second, while
			// step 11 shows tutorBtnB. Because the slot must be empty, the button is created only
			// once until updateRemindTutor clears it.
			if(TutorSystem.checkCurrentTutorStep() == 10)
			{		
				targetGO = tutorBtnA;
				InvokeRepeating("updateRemindTutor", 1.0f, 1.0f);
			}
			else if(TutorSystem.checkCurrentTutorStep() == 11)
			{
				targetGO = tutorBtnB;
			}
			
			tutorBtnSlot = (GameObject)Instantiate(targetGO);
			tutorBtnSlot.transform.parent = tutorIconPlace.transform;
			tutorBtnSlot.transform.position = tutorIconPlace.transform.position;
		}
	}
	
	public void updateRemindTutor()
	{
		// Once the tutorial reaches step 11, polling stops and the step-10 button is destroyed.
		// DestroyImmediate makes tutorBtnSlot compare equal to null at once, so createTutorBtn
		// gets past its check and places tutorBtnB.
		if(TutorSystem.checkCurrentTutorStep() == 11)
		{
			CancelInvoke();
			
			if(tutorBtnSlot != null)
				DestroyImmediate(tutorBtnSlot);

			createTutorBtn();
		}
	}
	
	public void createRemindIcon(RemindIconType rit)
	{
		// No reminder icons are shown while another shop is being visited.
		if(!GameData.IsCurrentPlayerShop())
			return;
		
		GameObject go = null;
		
		switch(rit)
		{
			case RemindIconType.InteractiveEvent:
				go = interactiveEventRemindIcon;
				break;
			case RemindIconType.VIP:
				go = vipArriveRemindIcon;
				break;
			case RemindIconType.ShortChallenge:
				go = shortChallengeRemindIcon;
				break;
		}
		
		GameObject tmp = (GameObject)GameObject.Instantiate(go);
		
		// The loop picks the first slot that has no children. If the last slot is occupied too,
		// every slot is full and the new copy is destroyed. For example, with three slots where
		// slots 0 and 1 hold icons, i stops at 2.
		for(int i=0; i<remindIconPlace.Length; i++)
		{
			if(remindIconPlace[i].transform.childCount == 0)
			{
				currentDisplayNumOfRemindIcon = i;
				break;
			}
			else if(i == remindIconPlace.Length-1 && remindIconPlace[i].transform.childCount > 0)
			{
				Destroy(tmp);
				return;
			}
		}

		// The local position is set before parenting, while it still equals world space, so the
		// icon lands on the slot's world position.
		tmp.transform.localPosition = remindIconPlace[currentDisplayNumOfRemindIcon].transform.position;
		tmp.transform.parent = remindIconPlace[currentDisplayNumOfRemindIcon].transform;
		
		int currentShowNum = currentDisplayNumOfRemindIcon;
		
		// While tutorial step 10 is still needed, the tutorial button is attached to the slot just
		// filled.
		if(checkNeedTutor(10))
		{
			tutorIconPlace = remindIconPlace[currentShowNum];
			createTutorBtn();
		}
		
		// New icons obey the last ShowRemindIcon choice, and calling it here re-hides every icon.
		if(!_canShowIcon)
			ShowRemindIcon(false);
		
	}
	
	public void removeRemindIcon(RemindIconType rit)
	{
		// Every slot whose first RemindIconInfo has this type loses that icon. DestroyImmediate
		// lowers childCount at once, so updateRemindIcon sees the freed slots.
		for(int i=0; i<remindIconPlace.Length; i++)
		{
			if(remindIconPlace[i].transform.childCount > 0)
			{
				RemindIconInfo target = remindIconPlace[i].GetComponentInChildren<RemindIconInfo>();
				
				if(target && target.remindIconType == rit)
				{
					DestroyImmediate(target.gameObject);
				}
			}
		}
		
		updateRemindIcon();
	}
	
	public void updateRemindIcon()
	{
		// The pass runs left to right and moves an icon from slot i+1 into an empty slot i. The
		// last slot compares with itself and never moves. For example, [empty, A, B] becomes [A,
		// B, empty].
		for(int i=0; i<remindIconPlace.Length; i++)
		{
			int nextLocationNum = i+1;
			
			if(nextLocationNum >= remindIconPlace.Length)
				nextLocationNum = remindIconPlace.Length-1;
			
			if(remindIconPlace[i].transform.childCount == 0 && remindIconPlace[nextLocationNum].transform.childCount > 0)
			{
				RemindIconInfo target = remindIconPlace[nextLocationNum].GetComponentInChildren<RemindIconInfo>();
				if(target)
				{
					// The position is set before reparenting, so the icon keeps the slot's world
					// position.
					target.gameObject.transform.position = remindIconPlace[i].transform.position;
					target.gameObject.transform.parent = remindIconPlace[i].transform;
				}
			}
			
			if(!_canShowIcon)
				ShowRemindIcon(false);
		}
	}
	
	
	public static void ShowRemindIcon(bool isOn)
	{
		// The flag is stored even when no icons exist, so icons created later are hidden through
		// createRemindIcon.
		_Instance._canShowIcon = isOn;
		
		for(int i=0; i<_Instance.remindIconPlace.Length; i++)
		{
			if(_Instance.remindIconPlace[i].transform.childCount>0)
			{
				Renderer remindRenderer = _Instance.remindIconPlace[i].GetComponentInChildren<Renderer>();
				
				if(remindRenderer)
				{
					Color tmp = remindRenderer.material.color;
					int iconShow = 0;
					
					if(isOn)
					{
						iconShow = 1;
					}
					
					else
					{
						iconShow = 0;
					}
					
					// Only alpha changes, 1 to show and 0 to hide. Only the first renderer under
					// each slot is faded.
					remindRenderer.material.color = new Color(tmp.r, tmp.g, tmp.b, iconShow);
				}
			}			
		}		
	}
	
	public static void restoreScene()
	{
		// Unsubscribes the instance without destroying it. OnDestroy repeats this, and removing a
		// handler that is not subscribed has no effect.
		_Instance.removeListener();
	}
	
	void OnDestroy()
	{
		removeListener();
	}
	
	// event
	public static void ClickedBtn(RemindIconType rit)
	{
		switch(rit)
		{
			case RemindIconType.VIP:
				TutorSystem.ShowGameTips(TipsType.VIPAppearance,true);
				break;
			case RemindIconType.InteractiveEvent:
				InteractiveEventSystem.moveCamToCurrentEvent();
				TutorSystem.ShowGameTips(TipsType.InteractiveEvent,true);
				break;
			
			case RemindIconType.ShortChallenge:
				
				// Taps on a short-challenge icon open the page only while the game is in progress.
				// In other states the tap is ignored.
				if(GameController.State != GameState.InProgress)
					return;
				
				GameView.OpenShortChallengePage();
				break;
		}
	}
  
}
