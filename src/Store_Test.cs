/*
 * Developer overlay drawn with immediate-mode GUI that toggles between one "+Debug" button and a
 * panel of cheats. The panel alters level, experience, coins, gems, login-reward and review flags,
 * timed rewards, tutorial PlayerPrefs and the long challenge, and it shows the frame rate computed
 * in Update. It also exposes store, camera and reset helpers, and the static Enable switches the
 * component through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Store_Test : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake without a duplicate check; the last instance to wake wins, and Enable uses
	/// it.
	/// </summary>
	public static Store_Test Instance;

	public Store store;
	public bool showDebugPanels;
	public Camera storeCam;
	public TouchOrbit touchOrbit;
	public GUISkin guiSkin;
	private int _fps = 0;
	void Awake() 
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;		
	}

	void OnGUI()
	{
		GUI.skin = guiSkin;
		if (showDebugPanels) 
		{
			// Hide
			if(GUI.Button(new Rect(Screen.width-180, 280, 85, 50 ), "-Debug"))
			{
				Debug.Log("Debug Mode Off");
				showDebugPanels = false;
			}

			if(GUI.Button(new Rect(Screen.width-90, 60, 85, 50 ), "+Char"))
			{
				Debug.Log("Add Character");
				addCharacter();
			}
			if(GUI.Button(new Rect(Screen.width-90, 115, 85, 50 ), "-Char"))
			{
				Debug.Log("Remove Character");
				removeCharacter();
			}
			if(GUI.Button(new Rect(Screen.width-90, 170, 85, 50 ), "Reset Cam"))
			{
				Debug.Log("Reset Cam");
				resetCam();
			}
			if(GUI.Button(new Rect(Screen.width-180, 60, 85, 50 ), "+Level"))
			{
				Debug.Log("Level Up");
				// Gains exactly the gap to the next level's requirement: a requirement of 500 with
				// 320 exp gives 180.
				GameController.GainExp(GameController.GetLevelRequiredExp(GameData.CurrentPlayerData.playerLevel+1)-GameData.CurrentPlayerData.playerExp);
			}
			if(GUI.Button(new Rect(Screen.width-180, 115, 85, 50 ), "Gen. S.Item"))
			{
				Debug.Log("Gen. S.Item");
				InteractiveEventSystem.CreateInteractiveEvent();
			}
			if(GUI.Button(new Rect(Screen.width-180, 160, 85, 50 ), "-Exp"))
			{
				GameController.GainExp(-50);
			}
			if(GUI.Button(new Rect(Screen.width-180, 215, 85, 50 ), "-Level"))
			{
				// Lowers the level directly and leaves experience unchanged.
				GameData.CurrentPlayerData.playerLevel = GameData.CurrentPlayerData.playerLevel-1;
			}
			if(GUI.Button(new Rect(Screen.width-270, 60, 85, 50 ), "+Coins"))
			{
				Debug.Log("Add Coins");
				GameController.AddCoins(CurrencyType.BasicCoin,10000);
			}
			if(GUI.Button(new Rect(Screen.width-270, 115, 85, 50 ), "+Gems"))
			{
				Debug.Log("Add Gems");
				GameController.AddCoins(CurrencyType.PremiumCoin,6000);
			}
			if(GUI.Button(new Rect(Screen.width-270, 165, 85, 50 ), "finish login")){
				GameData.GameStatisticsDatas.getLoginFBGetReward = true;
				GameData.GameStatisticsDatas.isOpendLoginFBDialog = true;
				GameData.SaveGameStatisticsData();
			}
			if(GUI.Button(new Rect(Screen.width-270, 210, 85, 50 ), "remove login")){
				GameData.GameStatisticsDatas.getLoginFBGetReward = false;
				GameData.GameStatisticsDatas.isOpendLoginFBDialog = false;
				GameData.SaveGameStatisticsData();
			}
			if(GUI.Button(new Rect(Screen.width-270, 265, 85, 50 ), "remove rate")){
				// Clears the asked-for-rate flag only for the current version key and restarts the
				// review timer and login count.
				GameData.GameStatisticsDatas.isAskedForRate[CurrentPlatformSetting.version] = false;
				GameData.GameStatisticsDatas.nextDisplayAskForReviewTime = DateTime.Now;
				GameData.GameStatisticsDatas.loginTimes = 0;
				GameData.SaveGameStatisticsData();
				if (Application.platform == RuntimePlatform.Android) {
					EtceteraAndroid.resetAskForReview();
				}
			}
			if(GUI.Button(new Rect(Screen.width-270, 315, 85, 50 ), "reset review time")){
				GameData.GameStatisticsDatas.nextDisplayAskForReviewTime = DateTime.Now;
				GameData.GameStatisticsDatas.loginTimes = 0;
				GameData.SaveGameStatisticsData();
			}
			if(GUI.Button(new Rect(Screen.width-360, 60, 85, 50 ), "+Trash"))
			{

				Debug.Log("Add Trash");
				int xx,yy;
				// Integer Random.Range excludes its maximum, so with the default 7 columns and 9
				// rows x falls in 1–6 and y in 1–8.
				xx = UnityEngine.Random.Range(1,Store.CurrentStore.storeData.numCols);
				yy = UnityEngine.Random.Range(1,Store.CurrentStore.storeData.numRow);
				Vector3 dropPos = new Vector3(xx,0,yy);

				CoinsRewardCreator.CreateRewardCoin(dropPos, RewardType.Offline, this.transform);
			}
			if(GUI.Button(new Rect(Screen.width-360, 110, 85, 50 ), "set get gift date"))
			{

				// Replaces every timed reward with one premium reward of 200, ending at an offset
				// of 24*60*60+1800 = 88200 from now.
				GameData.TimedRewardDatas = new List<TimedReward>();
				TimedReward tr = new TimedReward();
				tr.rewardStartTime= DateTime.Now;
				tr.index="1";
				tr.rewardEndTime= TimeManager.GetTargetDateTime(24*60*60+1800);
				tr.currencyType = CurrencyType.PremiumCoin;
				tr.amount =200;
				tr.expiryRewardRatio =  (float)0.5;
				tr.msg_expiry=Language.Get("STORE_DAILY_REWARD_MSG1A");
				tr.msg=Language.Get("STORE_DAILY_REWARD_MSG1A");
				GameData.TimedRewardDatas.Add(tr);
				GameData.GameStatisticsDatas.receivedOneTimeRewardIndex = 0;
				GameData.SaveGameStatisticsData();
				GameData.SaveTimedRewardData();
			}
			if(GUI.Button(new Rect(Screen.width-450, 60, 85, 50 ), "Remove Story"))
			{
				// Zeroing these PlayerPrefs keys marks the story and the tutorial steps as not yet
				// done.
				PlayerPrefs.SetInt("FinishStory", 0);
			}
			if(GUI.Button(new Rect(Screen.width-450, 110, 85, 50 ), "reset Tutor"))
			{
				PlayerPrefs.SetInt("FirstBattle", 0);
				PlayerPrefs.SetInt("FinishBattle", 0);
				PlayerPrefs.SetInt("BeingGame", 0);
				PlayerPrefs.SetInt("FirstKitchelin", 0);
				PlayerPrefs.SetInt("LongBattle",0);
				PlayerPrefs.SetInt("ShortChallengePowerUp",0);
				PlayerPrefs.SetInt("LongChallengePowerUp",0);
				PlayerPrefs.SetInt("OpenKitchenlinInfo",0);
				PlayerPrefs.SetInt("FinishOpenKitchelinInfo",0);
				PlayerPrefs.SetInt("BackToCafeAfterOpenKitchelin",0);
				PlayerPrefs.SetInt("SkipChallenge",0);
				PlayerPrefs.SetInt("AfterSecondGameBackCafe",0);
				PlayerPrefs.SetInt("PlayChallengeWithRefillEnergy",0);
			}
			if(GUI.Button(new Rect(Screen.width-450, 160, 85, 50 ), "reset LC"))
			{
				ChallengeSystemController.sharedInstance.refreshLongChallengeTime();
			}

			GUI.Label(new Rect(5, 60, 95, 30 ) , "FPS: " + _fps);
			// store must be assigned, or this label throws while the panel is open.
			GUI.Label(new Rect(5, 85, 95, 30 ) , "No. Chars: " + store.customers.Count);
		}
		else
		{
			if(GUI.Button(new Rect( Screen.width-180, 280, 85, 50 ), "+Debug"))
			{
				Debug.Log("Debug Mode On");
				showDebugPanels = true;
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Instant rate from one frame, not an average: a deltaTime of 0.0167 rounds to 60.
		_fps = (int)Mathf.Round (1/Time.deltaTime);
	}

	public void addCharacter()
	{
		// Customers are added or removed only while the store is Running; otherwise the call does
		// nothing.
		if(store.state == StoreState.Running)
		{
			store.addCustomer();
		}
	}
	
	public void removeCharacter()
	{
		if(store.state == StoreState.Running)
		{
			store.removeCustomer();
		}
	}

	public void resetCam()
	{
		touchOrbit.reset();
	}

	public void reloadStore()
	{
		// Disables this component first, so OnGUI stops drawing the overlay during the sync or
		// reset.
		enabled = false;
		GameController.ForceSyncWithServer();
	}

	public void resetGame()
	{
		enabled = false;
		GameController.ResetGame();
	}

	public void changeCamMode()
	{
		// Flips the camera between orthographic and perspective.
		storeCam.orthographic = !storeCam.isOrthoGraphic;
	}

	public static void Enable(bool b)
		{
			Instance.enabled = b;
		}
}
