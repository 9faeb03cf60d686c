/*
 * Runs the boot scene: it decides whether the player is new, may check the online save service,
 * then sets up game data and loads the first gameplay scene. Start picks a path by platform and
 * new-player state, initialCheck does the server work and hooks enterGame to the sync-complete
 * event, and enterGame unhooks itself before loading. On iOS, new players also get a watcher
 * coroutine that shows a connection alert after 10 seconds until sync or entry stops it.
 */
using UnityEngine;
using System.Collections;

public class Initialization : MonoBehaviour
{	
	public PathManagerComponent pathManager;
	public PathManagerComponent pathManager_facilityCheck;
	public ServerSyncController gameSerializer;
	
	public GameObject internetConnectionAlert;
	
	public TextMesh tm_version;	
	public TextMesh tm_tips;
	
	public static bool IsFirstTimePlayer = false;
	
	private bool _isShowingConnectionAlert;
	
	private bool _isInitialCheckDone;
	private float _showInternetAlertTime;
	private float _initialCheckTime = 5;
	
	void Awake()
	{	
		// A missing local save file marks a first-time player.
		IsFirstTimePlayer = !System.IO.File.Exists(CrossPlatformManager.DocumentRoot() + "RDataOP.xml");
		
		tm_version.text = "v" + CurrentPlatformSetting.version;
	}
		
	void Start()
	{	
		if(CurrentPlatformSetting.currentPlatform == Platform.iOS)
		{
			if(IsFirstTimePlayer){
				ServerSyncController.OnCheckToStartSyncCompleted += onCheckToStartSyncCompleted;
				StartCoroutine("initialCheck");
				StartCoroutine("checkToShowInternetConnectionAlert");
				return;
			}
		}else{
			StartCoroutine("initialCheck");
			return;
		}
		
		// For a returning iOS player neither branch returns and initialCheck never started, so the
		// flag is still false here: the sync check starts and the game is entered at once, without
		// waiting.
		if(!_isInitialCheckDone)
		{
			Debug.Log("- Initial check timeout ");
			StopCoroutine("initialCheck");
			ServerSyncController.CheckToStartSync();
			
			enterGame();
		}
	}
	
	IEnumerator initialCheck()
	{
		Debug.Log("Start Initial Checking");
		
		if(IsFirstTimePlayer && CurrentPlatformSetting.currentPlatform == Platform.iOS)
		{
			Debug.Log("-- First-time player, force sync with server --");
			ServerSyncController.OnOnlineSavesCheckCompleted += enterGame;
			
			ServerSyncController.CheckToStartSync();
		}else{
			if(IsFirstTimePlayer){
				Debug.Log("-- First-time player, bypass force sync with server --");
			}
			else{
				Debug.Log("-- Registered Player --");
			}
			// Any non-null error from this probe, such as having no network, skips the online sync
			// and enters the game straight away.
			WWW serverConnectionCheckService = new WWW(gameSerializer.serverAPI);
			yield return serverConnectionCheckService;
			if(serverConnectionCheckService.error == null)
			{
				Debug.Log("Have connection to online saving API, sync data.");
				// enterGame then runs later, when the server reports that the online save check is
				// complete.
				ServerSyncController.OnOnlineSavesCheckCompleted += enterGame;
				
				ServerSyncController.CompareVersionWithServer();
				tm_tips.text = LocalizedTextUtils.WordWrap(Language.Get("INIT_SYNC_IN_PROGRESS"), 45);	
			}else{
				Debug.Log("Do not have connection to online saving API, enter game.");
				ServerSyncController.CheckToStartSync();
				enterGame();
			}
		}
		_isInitialCheckDone = true;
	}
		
	void onCheckToStartSyncCompleted()
	{
		ServerSyncController.OnCheckToStartSyncCompleted -= onCheckToStartSyncCompleted;
		
		disableInternetAlert();
	}
	
	void enterGame()
	{
		// Unsubscribing first stops a second completion event from loading a scene again.
		ServerSyncController.OnOnlineSavesCheckCompleted -= enterGame;
		
		tm_tips.text = LocalizedTextUtils.WordWrap(Language.Get("INIT_DINER_READY_SOON"), 45);
		
		disableInternetAlert();
			
		GameData.Init(ShopOwnerType.Player);	
		
		GameController.PathManager = pathManager;
		GameController.PathManager_Facility = pathManager_facilityCheck;
		
		// Kept across scene loads because GameController now holds references to them.
		DontDestroyOnLoad(pathManager.gameObject);
		DontDestroyOnLoad(pathManager_facilityCheck.gameObject);
		
		NotificationController.CancelAllLocalNotifications();
		
		SocialNetworkingController.Init(CurrentPlatformSetting.facebookID);
		// Example: with FinishStory still 0 at level 7 the story scene opens; at level 11, or once
		// the story is finished, the store opens.
		if(PlayerPrefs.GetInt("FinishStory",0) == 0 && 
			GameData.CurrentPlayerData.playerLevel <= 10)
		{
				LoadScene.LoadLevel("story");
		}
		else
		{
				LoadScene.LoadLevel("store");
		}
	}
	
	
	public void resetInternetConnectionAlertTime()
	{
		// Example: a call at Time.time 3 lets the alert appear after 13; closing the alert calls
		// this again to push it back.
		_showInternetAlertTime = Time.time + 10;
	}
		
	IEnumerator checkToShowInternetConnectionAlert()
	{
		// Tells disableInternetAlert that there is a running coroutine to stop.
		_isShowingConnectionAlert = true;
		
		resetInternetConnectionAlertTime();
		
		while(true)
		{
			if(!internetConnectionAlert.active && Time.time > _showInternetAlertTime)
			{
				internetConnectionAlert.SetActiveRecursively(true);
			}
			yield return null;	
		}
	}
	
	void disableInternetAlert()
	{
		if(_isShowingConnectionAlert)
		{
			StopCoroutine("checkToShowInternetConnectionAlert");
		}
		
		if(internetConnectionAlert!=null)
		{
			internetConnectionAlert.SetActiveRecursively(false);
		}
	}
}
