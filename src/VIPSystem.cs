/*
 * Loads VIP definitions and the persisted VIPSave when the component wakes, then gates, records
 * and stages VIP visits. canGenerateVIP combines game state, free chairs, the saved next-VIP time,
 * a random start delay and the simultaneous-VIP cap. genVIP counts the appearance, schedules and
 * saves the next time, and starts a camera showcase that runs only for a VIP's first appearance in
 * the player's own shop. removeVIP undoes that showcase through disableVIPSetting, restoring the
 * camera values saved when it began. Reset clears the in-effect list and the view flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class VIPSystem : MonoBehaviour {
	/// <summary>
	/// Loaded by init at Awake; every save writes it to the versioned file.
	/// </summary>
	public static VIPSaveData VIPSave;

	public TextMesh[] tm_vipNames;

	/// <summary>
	/// Bounds of the random interval, rounded to a whole number, that TimeManager turns into the
	/// next VIP time.
	/// </summary>
	public float minIntervalToGenNextVIP = 5;
	public float maxIntervalToGenNextVIP = 6;
	/// <summary>
	/// Bounds, in seconds of Time.time, of a delay picked once at Awake; no VIP may appear before
	/// it elapses.
	/// </summary>
	public float minAdditionalTimeToGenVIPFromStart = 15;
	public float maxAdditionalTimeToGenVIPFromStart = 60;

	private float _additionalTimeToGenVIPFromStart;

	/// <summary>
	/// Camera orbit values saved when a showcase starts and restored when it ends.
	/// </summary>
	private float _camDistBeforeVIP;
	private float _camXBeforeVIP;
	private float _camYBeforeVIP;

	public Transform focusCam;
	public float focusHeight = 0.2f;

	public static string VIPDefaultSaveDataPath = "XML/DefaultVIPSaveData";		//! Default VIP save data path
	public static string VIPDataPath = "XML/VIPData";							//! VIP's data path

	public static List<VIPData> VIPDatas = new List<VIPData>();						//! Stores VIP data
	public static bool IsVIPViewOn = false;
	/// <summary>
	/// Cap checked by canGenerateVIP; disableVIPSetting reads the first in-effect VIP, which under
	/// a cap of 1 is the only one.
	/// </summary>
	public static int MaxSimultaneousVIP = 1;

	public static List<VIPData> CurrentVIPDatasInEffect = new List<VIPData>();
	public static event Action OnVIPAppeared;
	public static event Action OnVIPDisappeared;

	//======================================================
	// Public Static
	//======================================================
	public static void Reset() {
		CurrentVIPDatasInEffect = new List<VIPData>();
		IsVIPViewOn = false;
	}

	void Awake() {
		_additionalTimeToGenVIPFromStart = UnityEngine.Random.Range(minAdditionalTimeToGenVIPFromStart, maxAdditionalTimeToGenVIPFromStart);
		// VIP definitions are replaced from the bundled XML resource on each Awake, before the
		// save is loaded.
		VIPDatas = GameSerializer.DeserializeObject2<List<VIPData>>(((TextAsset)Resources.Load(VIPDataPath)).text); 
		init();
	}

	#region File Managements

	/*!
	* 	\brief
	* 	Returns if the inputted vip has ever appeared.
	* 
	* 	\param filePath
	* 	Vip's file path.
	*/
	public static bool DidVIPEverAppear(string filePath)
	{
		// A missing dictionary counts as the VIP never having appeared.
		return VIPSave.numAppearances!=null && VIPSave.numAppearances.ContainsKey(filePath);
	}

	/*!
	* 	\brief
	* 	Load VIPSave from local savefile. If savefile doesn't exist, load default save file.
	*/
	private void init()
	{
		// Tries three sources in order: the versioned save; otherwise, when no older save exists,
		// the bundled default, written straight out as the versioned file; otherwise the older
		// save format. A null result from any of them falls back to the default below.
		if (File.Exists(CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml"))
		{
			// using versioned file
			VIPSave = ServerSyncController.GetInstanceFromVersionedSave<VIPSaveData>("VIPSave_versioned.xml");

			if (VIPSave != null && VIPSave.numAppearances!=null)
			{
				// fix a bug
				List<string> newrecords = new List<string>();
				// Records are gathered first and added afterwards, because adding to a dictionary
				// while enumerating it throws. A key containing "customers_" gets a copy using
				// "customer_" with the value 1, unless that key already exists; the old key stays.
				foreach(KeyValuePair<string, int> pair in VIPSave.numAppearances) {
					if (pair.Key.Contains("customers_")) {
						string newRecord = pair.Key.Replace("customers_", "customer_");
						if (!VIPSave.numAppearances.ContainsKey(newRecord)) {
							newrecords.Add(newRecord);
						}
					}
				}
				foreach (string newrecord in newrecords) {
					VIPSave.numAppearances[newrecord] = 1;
				}
			}
		}
		else if (!File.Exists(CrossPlatformManager.DocumentRoot() + "VIPSave.xml"))
		{
			// using default
			VIPSave = GameSerializer.DeserializeObject2<VIPSaveData>(((TextAsset)Resources.Load(VIPDefaultSaveDataPath)).text);

			// also have to bake it to a xml
			GameSerializer.SerializeObject<VIPSaveData>(VIPSave, CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml", true);
		}
		else
		{ 
			// old versions
			VIPSave = GameSerializer.DeserializeObject<VIPSaveData>(CrossPlatformManager.DocumentRoot() + "VIPSave.xml", true, true);
		}

		// for data recovery
		if (VIPSave==null) {
			//dataCorrupted
			GameData.IsCriticalDataCorrupted = true;
			// A failed load flags corrupted data, marks the versioned save dirty for syncing,
			// reloads the bundled default and logs a recovery event.
			ServerSyncController.MarkVersionedSaveAsDirty("VIPSave_versioned.xml");
			VIPSave = GameSerializer.DeserializeObject2<VIPSaveData>(((TextAsset)Resources.Load(VIPDefaultSaveDataPath)).text);
			FlurryController.LogEvent("Data Recovery", "Data Type", "VIPSave");
			Debug.LogWarning("Data Recovery: VIPSave");
		}
	}
	#endregion

	#region VIP Data Manipulation
	/*!
	* 	\brief
	* 	Returns a random VIPData unlocked at the given Store Level
	* 
	* 	\param minLevel
	* 	The current Store's level
	*/
	public static VIPData GetRandomVIPData(int minLevel)
	{
		// Collects every VIP whose unlockedLevel is at most the given level and picks one
		// uniformly; integer Random.Range excludes its upper bound, so with three candidates the
		// index is 0, 1 or 2. Returns null when none is unlocked, and the same VIP may be picked
		// again.
		List<VIPData> setOfVIPs = new List<VIPData>();
		
		foreach(VIPData vip in VIPDatas) {
			// add vip according to level
			if(vip.unlockedLevel <= minLevel) {
				setOfVIPs.Add(vip);
			}
		}
		
		// NOTE: Don't prevent customers from being unique. Done to fix a bug.
		if(setOfVIPs.Count > 0) {
			return setOfVIPs[UnityEngine.Random.Range(0, setOfVIPs.Count)];
		}		
		return null;
	}
	#endregion

	#region Generate/Remove VIP

	public bool canGenerateVIP() {

		// All five must hold: the game is in progress, at least one chair is free, the saved
		// next-VIP time has been reached, the start delay has elapsed, and fewer VIPs are in
		// effect than the cap.
		return (
			GameController.State == GameState.InProgress 
			&& Store.CurrentStore.availableChairs.Count > 0 
			&& TimeManager.GetRemainingTime(VIPSave.nextVIPTime) <= 0
			&& Time.time > _additionalTimeToGenVIPFromStart
			&& CurrentVIPDatasInEffect.Count < MaxSimultaneousVIP);
	}

	/*!
	* 	\brief
	* 	Set up the next vip generation timer.
	* 	Add appearance value for the game.
	* 	Init transform levay.
	*/
	public void genVIP(Transform vip, VIPData vipData) {
		// The count is raised and saved before the coroutine starts, so its first-appearance check
		// sees 1 on a VIP's first visit. The coroutine runs synchronously up to its first wait,
		// before the VIP joins CurrentVIPDatasInEffect.
		TutorSystem.ShowGameTips(TipsType.VIPAppearance);

		increaseVIPAppearanceNum(vipData);
		setNextVIPTime();
		StartCoroutine(enableVIPSetting(vip, vipData));
		
		CurrentVIPDatasInEffect.Add(vipData);
		if(OnVIPAppeared != null) OnVIPAppeared();
	}



	/*!
	* 	\brief
	* 	Removes the VIP Setting
	*/
	public void removeVIP(VIPData vip) {
		// disableVIPSetting runs before the removal because it reads the VIP from
		// CurrentVIPDatasInEffect.
		disableVIPSetting();
		
		CurrentVIPDatasInEffect.Remove(vip);
		if(OnVIPDisappeared != null) OnVIPDisappeared();
	}

	/*!
	* 	\brief
	* 	Generates a random time for the next VIP's appearance
	*/
	private void setNextVIPTime() {
		// Example: a draw of 5.4 rounds to 5 and 5.6 rounds to 6; the new time is saved
		// immediately.
		VIPSave.nextVIPTime = TimeManager.GetTargetDateTime((int)Mathf.Round(UnityEngine.Random.Range(minIntervalToGenNextVIP, maxIntervalToGenNextVIP) ));
		saveVIPSave();
	}

	/*!
	* 	\brief
	*  Increases the number of times a character has appeared
	* 
	* 	\param vip
	* 	VIP data from the appeared	
	*/
	private void increaseVIPAppearanceNum(VIPData vip) {

		// The dictionary is created on first use and a new key starts at 0, so a first appearance
		// is stored as 1.
		if(VIPSave.numAppearances == null) {
			VIPSave.numAppearances = new SerializableDictionary<string,int>();
		}

		if(!VIPSave.numAppearances.ContainsKey(vip.assetPath)) {
			VIPSave.numAppearances.Add(vip.assetPath, 0);
		}
		VIPSave.numAppearances[vip.assetPath]++;
		
		saveVIPSave();
	}

	private void saveVIPSave() {
		GameSerializer.SerializeObject<VIPSaveData>(VIPSave, CrossPlatformManager.DocumentRoot() + "VIPSave_versioned.xml", true);
	}


	#endregion

	#region VIP Special Effect
	/*!
	* 	\brief
	* 	Enable a VIP's special setting.
	* 
	* 	\param vip
	* 	VIP's transform object reference
	*/
	private IEnumerator enableVIPSetting(Transform vip, VIPData vipData) {

		// Other shops get no showcase, though the VIP is still counted and in effect.
		if (!GameData.IsCurrentPlayerShop()) yield break;
		// Only the first recorded appearance triggers the showcase.
		if(VIPSystem.DidVIPEverAppear(vipData.assetPath) && VIPSave.numAppearances[vipData.assetPath] == 1) {
			IsVIPViewOn = true;
			GameController.GetInstance().gameView.showNormalGamePanels(false);
			GameController.GetInstance().gameView.showVIPTAlert(true);
			// Camera edits are not saved while the showcase moves the camera; disableVIPSetting
			// turns saving back on.
			FreeCamController.SaveAfterEdit = false;
			_camDistBeforeVIP = GameController.GetInstance().touchOrbit.distance;
			_camXBeforeVIP = GameController.GetInstance().touchOrbit.x;
			_camYBeforeVIP = GameController.GetInstance().touchOrbit.y;
			
			// Navigation is slowed during the 5-second focus and restored before the name is
			// shown.
			TouchOrbit.NavigationSpeedScaler = 0.3f;
			
			GameController.GetInstance().touchOrbit.reset();
			GameController.GetInstance().touchOrbit.setDistance(4.9f);
			TouchLocalMovement panAgent = GameController.GetInstance().touchOrbit.cameraPanAgent;
			panAgent.setReferenceDestination(this.focusCam);
			
			// Parenting the focus transform to the VIP at focusHeight makes the pan agent follow
			// the VIP as it walks.
			focusCam.parent = vip;
			focusCam.localPosition = new Vector3(0, focusHeight, 0);

			yield return new WaitForSeconds(5);
			TouchOrbit.NavigationSpeedScaler = 1.0f;

			foreach(TextMesh tm in tm_vipNames) {
				tm.text = Language.Get(vipData.vipName, "VIP");
			}

			GameController.GetInstance().gameView.showVIPName(true);

			yield return new WaitForSeconds(3);

			GameController.GetInstance().gameView.showVIPOKBtn(true);
		}
	}

	/*!
	* 	\brief
	* 	Disables a VIP's special setting
	*/
	public void disableVIPSetting() {
		// Undoes the showcase only if one was started, repeating the first-appearance check; in
		// photo mode the camera and normal panels are left as they are.
		if(IsVIPViewOn) {
			IsVIPViewOn = false;
			VIPData vip = VIPSystem.CurrentVIPDatasInEffect[0];
			if(VIPSystem.DidVIPEverAppear(vip.assetPath) && VIPSystem.VIPSave.numAppearances[vip.assetPath] == 1) {
				if(GameController.State == GameState.InProgress) {
					GameController.EnableCamInteraction(true);
				}
				FreeCamController.SaveAfterEdit = true;
				
				focusCam.localPosition = new Vector3(0,0,0);
				focusCam.parent = null;
				GameController.GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);

				GameController.GetInstance().gameView.showVIPName(false);
				GameController.GetInstance().gameView.showVIPOKBtn(false);

				GameController.GetInstance().gameView.showVIPTAlert(false);
				if(!GameController.IsInPhotoMode) {
					GameController.GetInstance().touchOrbit.setDistance(_camDistBeforeVIP);
					GameController.GetInstance().touchOrbit.x = _camXBeforeVIP;
					GameController.GetInstance().touchOrbit.y = _camYBeforeVIP;
					
					GameController.GetInstance().gameView.showNormalGamePanels(true);
				}
			}

		}
	}
	#endregion

	/// <summary>
	/// Sets the global time scale, which also scales Time.time and the WaitForSeconds delays used
	/// here and by customer timers.
	/// </summary>
	private void onTimeScaleUpdate(float v)
	{
		Time.timeScale = v;
	}
}
