/*
 * Runs the challenge mini-game as a persistent singleton. It holds a short and a long
 * ChallengeStatus, loads them from versioned XML saves (seeded from bundled defaults when missing)
 * and writes both back on pause, on quit and after most state changes. A challenge starts with a
 * randomly rolled target and its rolled rewards. It then passes through canStartChallenge and
 * startChallenge, which check and charge the fee, the short cooldown and the long time window.
 * Next, setParticipant and setOpponent fill the shared _participantData and _opponentData,
 * computeChallengeResult and playChallengeGame decide and show the result, and showChallengeResult
 * and resetChallenge finish it. Category levels and progress always live in the short status: they
 * rise on wins and decay with elapsed time, while two one-second coroutines watch the short
 * cooldown and the long expiry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class ChallengeSystemController : MonoBehaviour {
	
	/// <summary>
	/// Short sessions are gated by the energy cooldown; Long sessions skip that cooldown and are
	/// gated by a startTime/expiryTime window instead.
	/// </summary>
	public enum ChallengeSessionType
	{
		Short,
		Long
	}
	
	/// <summary>
	/// Result of canStartChallenge. Checks run in a fixed order and return at the first failure, so
	/// only one reason is ever reported; only Ready lets startChallenge proceed.
	/// </summary>
	public enum ChallengeStartStatus
	{
	   Ready,
	   NotEnoughCoin,
	   NoEnergy,
	   NoChallengeAvailable,
	   RewardNotSet,
		StartTimeNotReached,
		ExpiryTimeReached,
	   Error
	}
	
	/// <summary>
	/// Chosen in computeChallengeResult from the win chance: a win at chance &gt;= 0.8 is BigWin, a
	/// loss at chance &lt;= 0.2 is BigLose.
	/// </summary>
	public enum ChallengeWinLoseStatus
	{
	   Win,
	   BigWin,
	   Lose,
	   BigLose
	}
	
	/// <summary>
	/// Set by the first Awake; later instances destroy themselves, so this stays the surviving
	/// instance across scene loads.
	/// </summary>
	private static ChallengeSystemController _sharedInstance;
	public static ChallengeSystemController sharedInstance
	{
		get {
			if(_sharedInstance == null)
				Debug.LogWarning("! no ChallengeSystemController gameObject is in the scene");
            return _sharedInstance;
	     }
	}
	
	/// <summary>
	/// Seconds for the three phases of advanceChallangeGame: idle until staffs act, active until
	/// the result textures appear, and win/lose display until OnChallengeGameCompleted. With
	/// defaults that is 2 + 5 + 2 = 9 seconds.
	/// </summary>
	public float time_challengeGame_idle = 2f;
	public float time_challengeGame_active = 5f;
	public float time_challengeGame_winLose = 2f;
	/// <summary>
	/// The unlock levels below are not read by any method of this class.
	/// </summary>
	public int unlockChallengeLevel = 4;
	public int unlockLongChallengeLevel = 8;
	/// <summary>
	/// Short-challenge cooldown: a short challenge can start once 8 minutes have passed since
	/// LastChallengeEndTime.
	/// </summary>
	public static TimeSpan ChallengeInterval = new TimeSpan(0, 8, 0);
	public int refreshFee = 1000;
	/// <summary>
	/// Indexed by MichelinController level in canStartChallenge and startChallenge, so it needs an
	/// entry for every level that method can return; longChallengeFee follows the same rule.
	/// </summary>
	public int[] challengeFee;
	public int refillEnergyFee = 1000;
	public int[] longChallengeFee;
	public int statsBoostPremiumFee = 100;
	/// <summary>
	/// Seconds between rolling a new long target and its startTime, used on every roll except the
	/// very first one on the device.
	/// </summary>
	public int longChallengeRestInterval = 20;
	/// <summary>
	/// Seconds a long challenge stays open after its startTime.
	/// </summary>
	public int longChallengeExpiryInterval = 300;

	/// <summary>
	/// Progress removed per minute of elapsed time; at this rate a full bar of 1.0 drains in about
	/// 360 minutes (1 / 0.00278 ≈ 359.7).
	/// </summary>
	public float challengeTargetProgressDecayPerMin = 0.00278f; //0.00139hard 0.00278easy

	/// <summary>
	/// Converts a premium price into basic-coin value in getMarketValue.
	/// </summary>
	public float premiumCoinToCoinRatio = 100f;
	public static float StaffLevelToChallengeLevelRatio = 1f;
	/// <summary>
	/// Level cap enforced by advanceProgress. Every list indexed by a category level (progress
	/// amounts, reward groups, store item and product groups) must therefore have an entry up to
	/// this index.
	/// </summary>
	public static int MaxChallengeTargetLevel = 5;
	public static int NumRandomStaffs = 3;
	public static int NumStoreItemsConsideredInEnvValue = 10;
	
	/// <summary>
	/// Indexed by the category's current level: the progress added per win and subtracted per lose.
	/// </summary>
	public List<float> progressIncreasePerWin = new List<float>();
	public List<float> progressDecreasePerLose = new List<float>();
	
	/// <summary>
	/// Indexed by the category level of the rolled target; setRewards reads one group and keeps a
	/// single random item reward from it.
	/// </summary>
	public List<ChallengeRewardGroup> possibleRewardsInLevel = new List<ChallengeRewardGroup>();
	public List<ChallengeRewardGroup> possibleRewardsInLevel_longChallenge = new List<ChallengeRewardGroup>();
	/// <summary>
	/// Opponent item pools for env_value, indexed by the Env category level.
	/// </summary>
	public List<ChallengeStoreItemGroup> possibleStoreItemOpponents = new List<ChallengeStoreItemGroup>(); //needs to be explicitly set
	/// <summary>
	/// Product pools indexed by the Product category level; each group also supplies the benchmark
	/// completion amount used as the opponent's score.
	/// </summary>
	public List<ChallengeProductGroup> possibleProductToCompete = new List<ChallengeProductGroup>();
	public List<ChallengeProductGroup> possibleProductToCompete_long = new List<ChallengeProductGroup>();
	
	public List<ChallengeStaff> challengeStaffs = new List<ChallengeStaff>();
	public List<ChallengeAnimationGroup> challengeAnimations = new List<ChallengeAnimationGroup>();
	public List<ChallengeTarget> challengeTargets = new List<ChallengeTarget>();
	/// <summary>
	/// Loaded from XML/ChallengeTypeData in load. Maps a type ID such as "env_value" to its
	/// category, per-level names and thumbnails, and banner.
	/// </summary>
	private SerializableDictionary<string, ChallengeType> _challengeTypeMap = new SerializableDictionary<string, ChallengeType>();
	/// <summary>
	/// Built in init from the inspector lists. A later entry with the same key overwrites an
	/// earlier one, as in the two maps below.
	/// </summary>
	private Dictionary<string, ChallengeAnimationGroup> _challengeAnimations = new Dictionary<string, ChallengeAnimationGroup>();
	private Dictionary<string, ChallengeStaff> _challengeStaffData = new Dictionary<string, ChallengeStaff>();
	private Dictionary<string, ChallengeTarget> _challengeTargetsMap = new Dictionary<string, ChallengeTarget>();
	/// <summary>
	/// Edge flag for OnEnergyRefilled. It is true while the cooldown is running, so the event fires
	/// once per transition to ready rather than every second.
	/// </summary>
	private bool _shouldDispatchEnergyRefilled = true;
	
	private ChallengeStatus _shortChallengeStatus;
	private ChallengeStatus _longChallengeStatus;
	private ChallengeSessionType _currentChallengeSessionType;
	/// <summary>
	/// Counts level-ups per category since startChallenge last entered the challenge scene from
	/// another scene. advanceProgress only ever adds to it.
	/// </summary>
	private Dictionary<ChallengeCategory, int> _levelDifferenceFromLastChallenge = new Dictionary<ChallengeCategory, int>(); //positive : upgraded / negative: down graded
	/// <summary>
	/// When set, computeChallengeResult skips the roll and always wins; resetChallenge clears it.
	/// </summary>
	private bool _usedBoostStatsConsumable;
	
	//states for current short(active) challenge
	private object _opponentData;
	private object _participantData;
	private ChallengeStaff[] _staffsInCompetition;
	/// <summary>
	/// Lazy cache filled by initMarketItemData, keyed by full item ID across all furniture
	/// categories.
	/// </summary>
	private Dictionary<string, MarketItemData> _marketingItemDatas;
	/// <summary>
	/// Captured by startChallenge for env_value while the Store is still current, and ranked later
	/// by setEnvValueParticipant.
	/// </summary>
	private List<ParkingItemData> _myStoreItems; //or myself in env challenge category
	private bool _win;
	private ChallengeWinLoseStatus _winLoseStatus;	
	
	public static event Action OnWillStartChallenge;
	public static event Action OnEnergyRefilled;
	public static event Action OnChallengeGameCompleted;
	public static event Action<int> OnChallengeCategoryLevelChanged;
	public static event Action OnChallengeGameStaffsAct;
	
	/// <summary>
	/// Writes both statuses to the same file names that loadShortChallenge and loadLongChallenge
	/// read back.
	/// </summary>
	private void save()
	{
		GameSerializer.SerializeObject(_shortChallengeStatus, CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", true);
		GameSerializer.SerializeObject(_longChallengeStatus, CrossPlatformManager.DocumentRoot() + "LongChallengeData_versioned.xml", true);
	}
	
	/// <summary>
	/// Runs from init during Awake, so the type map and both statuses exist before Start and before
	/// any public method is used.
	/// </summary>
	private void load()
	{
		_challengeTypeMap = GameSerializer.DeserializeObject2<SerializableDictionary<string, ChallengeType>>(((TextAsset)Resources.Load("XML/ChallengeTypeData")).text);
		loadShortChallenge();
		loadLongChallenge();
	}
	
	/// <summary>
	/// Loads the short status in up to three steps. If no save file exists, the bundled defaults
	/// are written first. The status is then read through the versioned-save path. If that read
	/// still yields null, the status is rebuilt from the defaults and recovery is reported.
	/// </summary>
	private void loadShortChallenge()
	{
		if(File.Exists(CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml"))
		{
			_shortChallengeStatus = ServerSyncController.GetInstanceFromVersionedSave<ChallengeStatus>("ChallengeData_versioned.xml");
		}
		else
		{
			// Writing the defaults to disk first means both branches read the status the same way,
			// through ServerSyncController.
			GameSerializer.SerializeObject(GameSerializer.DeserializeObject2<ChallengeStatus>(((TextAsset)Resources.Load("XML/DefaultChallengeTargets")).text), CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", true);
			_shortChallengeStatus = ServerSyncController.GetInstanceFromVersionedSave<ChallengeStatus>("ChallengeData_versioned.xml");
		}
		// A null read means the stored file could not be used. The game is flagged as corrupted,
		// the save is marked dirty, the defaults are rewritten, and an analytics event and warning
		// are logged.
		if(_shortChallengeStatus == null)
		{
			GameData.IsCriticalDataCorrupted = true;
			ServerSyncController.MarkVersionedSaveAsDirty("ChallengeData_versioned.xml");
			_shortChallengeStatus = GameSerializer.DeserializeObject2<ChallengeStatus>(((TextAsset)Resources.Load("XML/DefaultChallengeTargets")).text);
			GameSerializer.SerializeObject(_shortChallengeStatus, CrossPlatformManager.DocumentRoot() + "ChallengeData_versioned.xml", true);
			FlurryController.LogEvent("Data Recovery", "Data Type", "Challenge Data");
			Debug.LogWarning("Data Recovery: Challenge Data");
		}
	}
	
	/// <summary>
	/// Same load and recovery sequence as loadShortChallenge, using the long file name and the long
	/// defaults.
	/// </summary>
	private void loadLongChallenge()
	{
		if(File.Exists(CrossPlatformManager.DocumentRoot() + "LongChallengeData_versioned.xml"))
		{
			_longChallengeStatus = ServerSyncController.GetInstanceFromVersionedSave<ChallengeStatus>("LongChallengeData_versioned.xml");
		}
		else
		{
			GameSerializer.SerializeObject(GameSerializer.DeserializeObject2<ChallengeStatus>(((TextAsset)Resources.Load("XML/DefaultLongChallengeTargets")).text), CrossPlatformManager.DocumentRoot() + "LongChallengeData_versioned.xml", true);
			_longChallengeStatus = ServerSyncController.GetInstanceFromVersionedSave<ChallengeStatus>("LongChallengeData_versioned.xml");
		}
		if(_longChallengeStatus == null)
		{
			GameData.IsCriticalDataCorrupted = true;
			ServerSyncController.MarkVersionedSaveAsDirty("LongChallengeData_versioned.xml");
			_longChallengeStatus = GameSerializer.DeserializeObject2<ChallengeStatus>(((TextAsset)Resources.Load("XML/DefaultLongChallengeTargets")).text);
			GameSerializer.SerializeObject(_longChallengeStatus, CrossPlatformManager.DocumentRoot() + "LongChallengeData_versioned.xml", true);
			FlurryController.LogEvent("Data Recovery", "Data Type", "Long Challenge Data");
			Debug.LogWarning("Data Recovery: Long Challenge Data");
		}
    }
	
	private void Awake()
	{
		// A duplicate destroys its own GameObject and returns before init, so the data is loaded
		// only once and the first instance stays shared.
		if(_sharedInstance != null && _sharedInstance != this)
		{
			Debug.LogWarning("! More than ChallengeSystemController instance");
			DestroyImmediate(this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(this.gameObject);
        _sharedInstance = this;
		init();
	}
	
	/// <summary>
	/// Written as a coroutine so it can wait frame by frame until player data exists; the catch-up
	/// decay needs lastLogoutTime.
	/// </summary>
	private IEnumerator Start()
	{
		while(GameData.CurrentPlayerData == null)
			yield return null;
		
		//catch up update
		updateAllChallengeTargetsProgress(System.DateTime.Now - GameData.CurrentPlayerData.lastLogoutTime);
		
		// Both watchers run for the lifetime of this object because it is never destroyed on scene
		// load.
		StartCoroutine(checkShortChallengeEnergyRefilled());
		StartCoroutine(checkLongChallengeExpiry());
	}
	
	private void OnApplicationQuit()
    {
		save();
    }
	
	/// <summary>
	/// Pausing saves both statuses. Resuming applies decay for the time since lastLogoutTime, but
	/// only once player data is loaded.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause) //when application pausing
		{
			save();
		}
		else //come back
		{
			if(GameData.CurrentPlayerData != null)
				updateAllChallengeTargetsProgress(System.DateTime.Now - GameData.CurrentPlayerData.lastLogoutTime);
		}
	}
	
	/// <summary>
	/// The lookup maps are built from the inspector lists after load, so they are ready before
	/// Start runs.
	/// </summary>
	private void init()
	{
		load();
		foreach(ChallengeTarget target in challengeTargets)
		{
			_challengeTargetsMap[target.challengeTypeID] = target;//Account have all challenge targets
		}
		foreach(ChallengeStaff staff in challengeStaffs)
		{
			_challengeStaffData[staff.ID] = staff;
		}
		foreach(ChallengeAnimationGroup animationGroup in challengeAnimations)
		{
			_challengeAnimations[animationGroup.challengeTypeID] = animationGroup;
		}
	}
	
	/// <summary>
	/// Polls once a second. The flag starts true, so if the cooldown is already over at startup,
	/// OnEnergyRefilled fires once; after that it fires again only when the cooldown has run and
	/// ended again.
	/// </summary>
	private IEnumerator checkShortChallengeEnergyRefilled()
	{
		while(true)
		{
			if(isEnoughEnergyForShortChallenge())
			{
				if(_shouldDispatchEnergyRefilled)
				{
					_shouldDispatchEnergyRefilled = false;
					if(OnEnergyRefilled != null)
						OnEnergyRefilled();
				}
			}
			else
			{
				if(!_shouldDispatchEnergyRefilled)
					_shouldDispatchEnergyRefilled = true;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Each second, an expired long challenge gets a new target. setRandomChallengeTarget moves
	/// startTime and expiryTime forward, so this does not fire again until the new window ends.
	/// </summary>
	private IEnumerator checkLongChallengeExpiry()
	{
		while(true)
		{
			if(DateTime.Now > _longChallengeStatus.expiryTime)
			{
				setRandomChallengeTarget(ChallengeSessionType.Long, string.Empty);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Example: a challenge that ended at T makes this true from T + 8:00 onward.
	/// </summary>
	public bool isEnoughEnergyForShortChallenge()
	{
		return System.DateTime.Now >= (_shortChallengeStatus.LastChallengeEndTime + ChallengeInterval);
	}
	
	/// <summary>
	/// Short sessions check energy, fee, target and reward in that order. Long sessions check fee,
	/// target and reward, then the time window. Fees are indexed by the current MichelinController
	/// level.
	/// </summary>
	public ChallengeStartStatus canStartChallenge(ChallengeSessionType challengeSessionType)
	{
		if(challengeSessionType == ChallengeSessionType.Short)
		{
			//1. check energy
			if(!isEnoughEnergyForShortChallenge())
				return ChallengeStartStatus.NoEnergy;
			//2. check fee
			if(!GameController.CanSpendCoins(CurrencyType.BasicCoin, challengeFee[MichelinController.sharedInstance.getLevel()]))
				return ChallengeStartStatus.NotEnoughCoin;
			//3. check challenge target
			if(String.IsNullOrEmpty(_shortChallengeStatus.currentChallengeTypeID) || !_challengeTargetsMap.ContainsKey(_shortChallengeStatus.currentChallengeTypeID))
				return ChallengeStartStatus.NoChallengeAvailable;
			//4. check reward
			if(_shortChallengeStatus.currentRewards == null)
				return ChallengeStartStatus.RewardNotSet;
		}
		else if(challengeSessionType == ChallengeSessionType.Long)
		{
			//1. no energy is needed
			//2. check fee
			if(!GameController.CanSpendCoins(CurrencyType.BasicCoin, longChallengeFee[MichelinController.sharedInstance.getLevel()]))
				return ChallengeStartStatus.NotEnoughCoin;
			//3. check challenge target
			if(String.IsNullOrEmpty(_longChallengeStatus.currentChallengeTypeID) || !_challengeTargetsMap.ContainsKey(_longChallengeStatus.currentChallengeTypeID))
				return ChallengeStartStatus.NoChallengeAvailable;
			//4. check reward
			if(_longChallengeStatus.currentRewards == null)
				return ChallengeStartStatus.RewardNotSet;

			// The window checks come last, so an expired long challenge with too few coins reports
			// NotEnoughCoin rather than ExpiryTimeReached.
			if(System.DateTime.Now > _longChallengeStatus.expiryTime)
				return ChallengeStartStatus.ExpiryTimeReached;

			if(System.DateTime.Now < _longChallengeStatus.startTime)
				return ChallengeStartStatus.StartTimeNotReached;

		}
		else
		{
			// Only reached for a value outside the two enum members.
			return ChallengeStartStatus.Error;
		}
		
		return ChallengeStartStatus.Ready;
	}
	
	/// <summary>
	/// Nothing is charged or changed unless canStartChallenge returns Ready. On Ready, it records
	/// the session type, charges the fee, raises OnWillStartChallenge, captures store items for
	/// env_value, and then loads a scene. The status is returned in every case.
	/// </summary>
	public ChallengeStartStatus startChallenge(ChallengeSessionType challengeSessionType)
	{
		ChallengeStartStatus status = canStartChallenge(challengeSessionType);
		if(status == ChallengeStartStatus.Ready)
		{
			_currentChallengeSessionType = challengeSessionType;
			//start
			ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
			
			//pay fee
			int[] fees = (challengeSessionType == ChallengeSessionType.Long) ? longChallengeFee : challengeFee;
			// The same level-indexed fee array is used here as in canStartChallenge, so the amount
			// charged matches the amount checked.
			GameController.SpendCoins(CurrencyType.BasicCoin, fees[MichelinController.sharedInstance.getLevel()]);
			
			if(OnWillStartChallenge != null) OnWillStartChallenge();
			
			switch(challengeStatus.currentChallengeTypeID)
			{
				case "env_value":// set my store item
					_myStoreItems = global::Store.CurrentStore.storeData.parkingItemDatas;
					break;
			}
			
			// When replaying from inside the challenge scene, the scene is reloaded and
			// _levelDifferenceFromLastChallenge is kept, so level-ups add up across back-to-back
			// games.
			if(Application.loadedLevelName == "ChallengeGame")
			{
				AudioController.FadeInMusic(3);
				Debug.Log("new challenge game scene loading");
				LoadScene.LoadLevel("ChallengeGame");
			}
			else
			{
				//track down points
				_levelDifferenceFromLastChallenge = new Dictionary<ChallengeCategory, int>();
				// Entering from another scene starts a fresh level-difference record just before
				// the scene change.
				GameController.GotoChallengeScene();
			}
		}
		return status;
	}
	
	//call when battle ends and back to the parking lot
	public void resetChallenge()
	{
		// Clears the per-game state. For Short, it starts the cooldown and clears the target and
		// rewards, so getChallengeTarget rolls a new one. For Long, it immediately rolls the next
		// target with a new time window.
		_win = false;
		_participantData = null;
		_opponentData = null;
		_staffsInCompetition = null;
		_usedBoostStatsConsumable = false;
		// Uses the session type recorded by startChallenge, not a parameter.
		switch(_currentChallengeSessionType)
		{
		    case ChallengeSessionType.Short:
			    _shortChallengeStatus.LastChallengeEndTime = System.DateTime.Now;
				_shortChallengeStatus.currentChallengeTypeID = string.Empty;
				_shortChallengeStatus.currentRewards = null;
				break;

			case ChallengeSessionType.Long:
				setRandomChallengeTarget(ChallengeSessionType.Long, string.Empty);
				break;
		}
		save();
    }
	
	/// <summary>
	/// Rebuilds player game data and loads the Store scene; challenge state is untouched, so
	/// resetChallenge must be called separately.
	/// </summary>
	public void endChallenge()
	{
		GameData.Init(ShopOwnerType.Player);
		
		LoadScene.LoadLevel("Store");
	}
	
	#region ChallengeTarget
	/// <summary>
	/// Decay is applied once per entry in challengeTargets, through that entry's category; two
	/// targets sharing a category decay it twice. Every target's type ID must be in
	/// _challengeTypeMap or the lookup throws.
	/// </summary>
	private void updateAllChallengeTargetsProgress(System.TimeSpan ts)
	{
		foreach(ChallengeTarget target in challengeTargets) //Account have all challenge targets
		{
			updateProgress(_challengeTypeMap[target.challengeTypeID].category, ts);
		}
	}
	
	/// <summary>
	/// Picks the reward group by this session's own status level for the target's category. For
	/// long sessions that means _longChallengeStatus.challengeLevels, unlike the progress methods,
	/// which always use the short status.
	/// </summary>
	public void setRewards(ChallengeSessionType challengeSessionType, ChallengeTarget cTarget)
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);
		ChallengeRewardGroup rewardGroup;
		if(challengeSessionType == ChallengeSessionType.Short)
		{
			rewardGroup = possibleRewardsInLevel[challengeStatus.challengeLevels[getChallengeCategory(cTarget)]];
		}
		else
		{
			rewardGroup = possibleRewardsInLevel_longChallenge[challengeStatus.challengeLevels[getChallengeCategory(cTarget)]];
		}
		// A new one-element list holding one randomly chosen item reward; an empty itemRewards
		// list fails here.
		List<RewardData> cloneItemRewards = new List<RewardData>
		{
			rewardGroup.itemRewards[UnityEngine.Random.Range(0, rewardGroup.itemRewards.Count)]
		};
		
		// Stores a new group object in the status, so later clearing or saving currentRewards does
		// not replace the inspector group.
		challengeStatus.currentRewards = new ChallengeRewardGroup
		{
			coinReward = rewardGroup.coinReward,
			premiumCoinReward = rewardGroup.premiumCoinReward,
			expReward = rewardGroup.expReward,
			itemRewards = cloneItemRewards
		};
	}
	
	/// <summary>
	/// Can return null for Short after resetChallenge, until a new target is rolled.
	/// </summary>
	public ChallengeRewardGroup getRewards(ChallengeSessionType challengeSessionType)
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);
		return challengeStatus.currentRewards;
	}

	/// <summary>
	/// Rolls a type ID from a fixed list where duplicates weight the draw, optionally drops one
	/// type, rolls rewards, sets the long time window, saves, and returns the matching
	/// ChallengeTarget.
	/// </summary>
	public ChallengeTarget setRandomChallengeTarget(ChallengeSessionType challengeSessionType, string toBeExcludedChallengeType)
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);
		List<string> possibleChallengeTypes = new List<string>
		{
			//not save categoryID becuase it could be changed from server side due to unlocking
			"staff_speed",
			"staff_HP", 
			"product_level", 
			"product_level",
			"env_value", 
			"env_value"
		};
		
		//exclude
		if(!String.IsNullOrEmpty(toBeExcludedChallengeType))
			possibleChallengeTypes.RemoveAll (s => s == toBeExcludedChallengeType);
		
		// Random.Range with int bounds excludes its maximum, and the maximum here is Count-1.
		// Example: with no exclusion, Count = 6 and indices 0..4 are drawn: staff_speed, staff_HP,
		// product_level, product_level, env_value, so product_level comes up 2 times in 5.
		challengeStatus.currentChallengeTypeID = possibleChallengeTypes[UnityEngine.Random.Range(0, possibleChallengeTypes.Count-1)];
		// Every ID in the list must have a ChallengeTarget in _challengeTargetsMap, or this lookup
		// throws.
		setRewards(challengeSessionType, _challengeTargetsMap[challengeStatus.currentChallengeTypeID]);
		
		if(challengeSessionType == ChallengeSessionType.Long)
		{
			// The PlayerPrefs flag persists per device, so only the very first long roll starts
			// immediately; every later roll waits longChallengeRestInterval seconds.
			if(!PlayerPrefs.HasKey("longChallengeInited"))
			{
				challengeStatus.startTime = System.DateTime.Now;
				PlayerPrefs.SetInt("longChallengeInited", 1);
			}
			else
			{
				challengeStatus.startTime = System.DateTime.Now + new TimeSpan(0, 0, longChallengeRestInterval); 
			}
			
			// Example: a later roll at time T starts at T + 20 s and expires at T + 320 s with the
			// default intervals.
			challengeStatus.expiryTime = _longChallengeStatus.startTime + new TimeSpan(0, 0, longChallengeExpiryInterval); 
		}
		save();
		return _challengeTargetsMap[challengeStatus.currentChallengeTypeID];
    }
	
	/// <summary>
	/// Keeps returning the stored target while its ID is valid, and rolls a new one only when the
	/// ID is empty or unknown.
	/// </summary>
	public ChallengeTarget getChallengeTarget(ChallengeSessionType challengeSessionType)
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);
		if(!String.IsNullOrEmpty(challengeStatus.currentChallengeTypeID) && _challengeTargetsMap.ContainsKey(challengeStatus.currentChallengeTypeID))
			return _challengeTargetsMap[challengeStatus.currentChallengeTypeID];//returns the same challenge (until refresh)

        return setRandomChallengeTarget(challengeSessionType, string.Empty);
	}
	
	/// <summary>
	/// If the player can pay, this charges refreshFee and rerolls, excluding the previous type so
	/// the result differs. If they cannot pay, it returns the current target unchanged. The
	/// analytics event records the newly rolled type ID.
	/// </summary>
	public ChallengeTarget refreshChallengeTarget(ChallengeSessionType challengeSessionType)
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);
		if(GameController.CanSpendCoins(CurrencyType.BasicCoin, refreshFee))
		{
			string previousResult = challengeStatus.currentChallengeTypeID;
			challengeStatus.currentChallengeTypeID = string.Empty; //force random search!
			GameController.SpendCoins(CurrencyType.BasicCoin, refreshFee);
			setRandomChallengeTarget(challengeSessionType, previousResult);
			FlurryController.LogEvent("Challenge - Refresh Challenge - " + challengeSessionType, "blocked by", challengeStatus.currentChallengeTypeID);
		}
        return getChallengeTarget(challengeSessionType);
	}
	
	/// <summary>
	/// Adds the per-win amount for the category's current level (read from the short status), then
	/// saves. The level may rise inside advanceProgress.
	/// </summary>
	private void advanceChallengeTargetProgress(ChallengeTarget cTarget)
	{
		advanceProgress(getChallengeCategory(cTarget), progressIncreasePerWin[_shortChallengeStatus.challengeLevels[getChallengeCategory(cTarget)]]);
		
		save();
	}
	
	private void reduceChallengeTargetProgress(ChallengeTarget cTarget)
	{
		// Uses the per-lose amount for the category's current level; the result is floored at 0 by
		// reduceProgress.
		reduceProgress(getChallengeCategory(cTarget), progressDecreasePerLose[_shortChallengeStatus.challengeLevels[getChallengeCategory(cTarget)]]);
		save();
	}
	
	private IEnumerator updateAllProgress()
	{
		for(;;)
		{
			// One second of decay is 0.00278 / 60 ≈ 0.0000463 progress per call.
			updateAllChallengeTargetsProgress(new TimeSpan(0,0,1)); //subtract every second
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Formats the remaining short cooldown. Example: ended 2 minutes 30 seconds ago gives 8:00 −
	/// 2:30 = "00:05:30".
	/// </summary>
	public string getTimeLeftToStartShortChallenge()
	{
		TimeSpan timePassed = System.DateTime.Now - _shortChallengeStatus.LastChallengeEndTime;
		
		TimeSpan timeLeft = ChallengeInterval - timePassed;
		
		if(timeLeft.TotalSeconds <= 0)
			return "00:00:00";
		
		// Building a DateTime from the span's ticks lets it format as a clock time; HH would wrap
		// past 24 hours, but the 8-minute interval stays far below that.
		DateTime dt = new DateTime(timeLeft.Ticks);
		return dt.ToString("HH:mm:ss");
	}
	
	public string getThumbnailPath(ChallengeTarget cTarget)
	{
		// Indexes the per-level arrays by the category's current level, so each type's arrays need
		// an entry for every reachable level.
		return _challengeTypeMap[cTarget.challengeTypeID].thumbnailPaths[getLevel(cTarget)];
	}
	
	public string getChallengeName(ChallengeTarget cTarget)
	{
		return _challengeTypeMap[cTarget.challengeTypeID].names[getLevel(cTarget)];
	}
	
	public string getBanner(ChallengeTarget cTarget)
	{
		return _challengeTypeMap[cTarget.challengeTypeID].bannerPath;
	}
	
	public int getLevel(ChallengeCategory cCategory)
	{
		// Levels are always read from the short status, whichever session is active.
		return _shortChallengeStatus.challengeLevels[cCategory];
	}
	
	public int getLevel(ChallengeTarget cTaret)
	{
		return _shortChallengeStatus.challengeLevels[getChallengeCategory(cTaret)];
	}
	
	public float getProgress(ChallengeCategory cCategory)
	{
		return _shortChallengeStatus.challengeProgress[cCategory];
	}
	
	/// <summary>
	/// Example: 30 minutes passed gives 30 × 0.00278 = 0.0834 removed.
	/// </summary>
	public void updateProgress(ChallengeCategory cCategory, TimeSpan timePassed)
	{
		reduceProgress(cCategory, (float)timePassed.TotalMinutes * challengeTargetProgressDecayPerMin);
	}
	
	/// <summary>
	/// Adds progress and handles at most one level-up per call. Example: 0.9 + 0.3 = 1.2 moves the
	/// level up by one, leaves progress at 0.2, records the change and raises
	/// OnChallengeCategoryLevelChanged with the new level.
	/// </summary>
	public void advanceProgress(ChallengeCategory cCategory, float byAmount)
	{
		Dictionary<ChallengeCategory, float> challengeProgress = _shortChallengeStatus.challengeProgress;
		Dictionary<ChallengeCategory, int> challengeLevels = _shortChallengeStatus.challengeLevels;
		Debug.Log("Previous Progress: " + challengeProgress[cCategory] + "(" + challengeLevels[cCategory] + ")");
		challengeProgress[cCategory] += byAmount;
		// Only one level is gained per call; from 0.8, adding 1.5 gives 2.3, then one level-up
		// leaves 1.3.
		if(challengeProgress[cCategory] >= 1.0f)
		{
			if(challengeLevels[cCategory] < MaxChallengeTargetLevel)
			{
				challengeProgress[cCategory] -= 1.0f;
				++challengeLevels[cCategory];
				//save this to display upgraded challenge notification
				if(!_levelDifferenceFromLastChallenge.ContainsKey(cCategory))
					_levelDifferenceFromLastChallenge[cCategory] = 0;
			    ++_levelDifferenceFromLastChallenge[cCategory];
				if(OnChallengeCategoryLevelChanged != null)
					OnChallengeCategoryLevelChanged(challengeLevels[cCategory]);
			}
			else
			{
				// At MaxChallengeTargetLevel, progress is clamped to a full bar of 1.0 and the
				// level stays.
				challengeProgress[cCategory] = 1.0f;
			}
		}
		Debug.Log("Current Progress: " + challengeProgress[cCategory] + "(" + challengeLevels[cCategory] + ")");
	}
	
	/// <summary>
	/// Lowers progress to no less than 0; levels are never lowered here.
	/// </summary>
	public void reduceProgress(ChallengeCategory cCategory, float byAmount)
	{
		Dictionary<ChallengeCategory, float> challengeProgress = _shortChallengeStatus.challengeProgress;
		Dictionary<ChallengeCategory, int> challengeLevels = _shortChallengeStatus.challengeLevels;
		challengeProgress[cCategory] -= byAmount;
		if(challengeProgress[cCategory] < 0)
		{
                challengeProgress[cCategory] = 0;
		}
	}
	
	public Dictionary<ChallengeCategory, int> getUpgradeDiffFromLastChallenge()
	{
		// Returns the live dictionary, so callers see later changes and can modify it.
		return _levelDifferenceFromLastChallenge;
	}
	#endregion
	
	#region Challenge Game	
	/// <summary>
	/// Returns participant / (participant + opponent) for the stat that the current type compares.
	/// Before calling, _participantData and _opponentData must hold the types that setParticipant
	/// and setOpponent produce.
	/// </summary>
	public float computeChallengeWinChance(ChallengeSessionType challengeSessionType) //0 ~ 1
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);
		if(challengeStatus.currentChallengeTypeID != string.Empty)
		{

			switch(challengeStatus.currentChallengeTypeID)
			{
				case "staff_HP":
					int i;
					// Stat arrays with a single entry always use index 0. Otherwise, the opponent
					// uses the Staff category level and the participant uses its saved staff
					// level.
					if((_opponentData as StaffData).staffLvData.Length == 1)
					{
						i = 0;
					}
					else
					{
						i = _shortChallengeStatus.challengeLevels[ChallengeCategory.Staff];
					}
					float opponentHP = (_opponentData as StaffData).staffLvData[i].health;
					if((_participantData as StaffData).staffLvData.Length == 1)
					{
						i = 0;
					}
					else
					{
						i = StaffManager.StaffSaveDatas_host[(_participantData as StaffData).staffID].currentLv;
					}
					float participantHP = (_participantData as StaffData).staffLvData[i].health;
					// Example: participant HP 60 against opponent HP 40 gives 60 / 100 = 0.6.
					return participantHP / (participantHP + opponentHP);
				case "staff_speed":
				    if((_opponentData as StaffData).staffLvData.Length == 1)
					{
						i = 0;
					}
					else
					{
						i = _shortChallengeStatus.challengeLevels[ChallengeCategory.Staff];
					}
					float opponentSpeed = (_opponentData as StaffData).staffLvData[i].speed;
					if((_participantData as StaffData).staffLvData.Length == 1)
					{
						i = 0;
					}
					else
					{
						i = StaffManager.StaffSaveDatas_host[(_participantData as StaffData).staffID].currentLv;
					}
					float participantSpeed = (_participantData as StaffData).staffLvData[i].speed;
					return participantSpeed / (participantSpeed + opponentSpeed);
				// Example: my store value 3000 against an opponent value 1000 gives 3000 / 4000 =
				// 0.75.
				case "env_value":
                    //consider premium coin too
					float opponentValue = getOpponentStoreValue();
					float myValue = getMyStoreValue();
					return myValue / (myValue + opponentValue);

				default:
					// Any other type (product_level) lands here. The Product level picks both the
					// group and the index into that group's benchmark array, and the player's
					// score comes from ProductSystem for the participant item.
					List<ChallengeProductGroup> productGroup = possibleProductToCompete;
					if(challengeSessionType == ChallengeSessionType.Long)
						productGroup = possibleProductToCompete_long;
					int level = _shortChallengeStatus.challengeLevels[ChallengeCategory.Product];
					float oppenentDrilling = productGroup[level].benchmarkProductCompletionAmount[level];
					float myDrilling = ProductSystem.GetCurrentProductDrillData((_participantData as SimpleItemData).categoryIndex, (_participantData as SimpleItemData).itemIndex);
					return myDrilling / (myDrilling + oppenentDrilling);
			}
		}
		Debug.Log("Cannot compute challenge win chance: No challenge is set");
		return 0;
	}
	
	/// <summary>
	/// Decides the result once and stores it in _win and _winLoseStatus for showChallengeResult and
	/// the animation coroutines. With the boost, chance stays 1, which always wins and, through the
	/// 0.8 threshold, always counts as BigWin.
	/// </summary>
	public bool computeChallengeResult(ChallengeSessionType challengeSessionType, bool isFirstCall)
	{
		_win = true;
		float chance = 1;

		if (!_usedBoostStatsConsumable) {
			chance = computeChallengeWinChance (challengeSessionType);
			// Random.value lies in [0, 1], so a chance of 0.65 wins on about 65% of calls.
			_win = UnityEngine.Random.value <= chance;
		}

		ChallengeStatus challengeStatus = resolveChallengeStatus(challengeSessionType);

		if(_win) {

			// isFirstCall lets callers repeat the computation without logging the analytics event
			// again.
			if(isFirstCall)
				FlurryController.LogEvent("Challenge - Win - " + challengeSessionType + " - " + challengeStatus.currentChallengeTypeID, "challenge level", getLevel(getChallengeTarget(challengeSessionType)).ToString());

			// Example: chance 0.85 with a win gives BigWin; chance 0.65 gives Win. On a loss,
			// chance 0.15 gives BigLose and 0.5 gives Lose.
			if(chance >= 0.8f)
				_winLoseStatus = ChallengeWinLoseStatus.BigWin;
			else
				_winLoseStatus = ChallengeWinLoseStatus.Win;
		}else{
			if(isFirstCall)
				FlurryController.LogEvent("Challenge - Lose - " + challengeSessionType + " - " + challengeStatus.currentChallengeTypeID, "challenge level", getLevel(getChallengeTarget(challengeSessionType)).ToString());
			if(chance <= 0.2f)
				_winLoseStatus = ChallengeWinLoseStatus.BigLose;
			else
				_winLoseStatus = ChallengeWinLoseStatus.Lose;
		}
		return _win;
	}
	
	public ChallengeWinLoseStatus getWinLoseStatus()
	{
		return _winLoseStatus;
	}
	
	/// <summary>
	/// Applies the stored result using the session type recorded by startChallenge. A win gives
	/// rewards and advances progress; loseChallenge changes nothing.
	/// </summary>
	public bool showChallengeResult()
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		
		if(_win)
			winChallenge(getCurrentChallengeTarget(challengeStatus.currentChallengeTypeID));
		else
			loseChallenge(getCurrentChallengeTarget(challengeStatus.currentChallengeTypeID));
		return _win;
	}
	
	private void winChallenge(ChallengeTarget cTarget)
	{
		giveRewards();
        advanceChallengeTargetProgress(cTarget);
    }
	
	private void loseChallenge(ChallengeTarget cTarget)
	{
    }
	
	/// <summary>
	/// Pays the coin and premium rewards and queues the first item reward's additionalInfo in
	/// pendToGiftRewardItems for redeemPendingGifts, then saves.
	/// </summary>
	private void giveRewards()
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		GameController.AddCoins(CurrencyType.BasicCoin, challengeStatus.currentRewards.coinReward);
		GameController.AddCoins(CurrencyType.PremiumCoin, challengeStatus.currentRewards.premiumCoinReward, true); //pending
		
		challengeStatus.pendToGiftRewardItems.Add(challengeStatus.currentRewards.itemRewards[0].additionalInfo);
        save();
	}
	#endregion
	
	#region Participant
	//competition participants
	public void setParticipant(object participant)
	{
		// Dispatches on the current type ID. The participant argument is used only for the staff
		// types; env_value and product_level derive their own participant.
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		if(!String.IsNullOrEmpty(challengeStatus.currentChallengeTypeID))
		{
			switch(challengeStatus.currentChallengeTypeID)
			{
				case "staff_HP": case "staff_speed":
					setStaffParticipant(participant as StaffData);
					break;
				case "env_value":
					setEnvValueParticipant();
					break;
				case "product_level":
					setProductParticipant();
					break;
			}
		}
		else
		{
			Debug.Log("Cannot setParticipant: No challenge is set");
		}
	}
	
	/// <summary>
	/// Builds the opponent for the current type and returns it. The default branch covers
	/// product_level and any other ID; it returns null when no type is set.
	/// </summary>
	public object setOpponent()
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		if(!String.IsNullOrEmpty(challengeStatus.currentChallengeTypeID))
		{
			switch(challengeStatus.currentChallengeTypeID)
			{
				case "staff_HP": case "staff_speed":
					return createAIStaffOpponent();
				case "env_value":
					return createEnvValueOpponent();
				default:
					return createProductLevelOpponent();
			}
		}
		else
		{
			Debug.Log("Cannot setOpponent: No challenge is set");
		}
		return null;
	}
	
	private void setStaffParticipant(StaffData participant)
	{
		_participantData = participant;
	}
	
	private StaffData createAIStaffOpponent()
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		if(!String.IsNullOrEmpty(challengeStatus.currentChallengeTypeID))
		{
			// Builds the key from "waiter" plus an index below the map's count, so the map must
			// contain keys waiter0 up to waiter(Count−1).
			_opponentData = StaffManager.StaffDatasMap_host["waiter" + UnityEngine.Random.Range(0, StaffManager.StaffDatasMap_host.Count)];
			return _opponentData as StaffData;
		}
		else
		{
			Debug.Log("Cannot getAIStaffOpponent: No challenge is set");
		}
		return null;
	}
	
	/// <summary>
	/// Keeps the highest-valued store items, up to NumStoreItemsConsideredInEnvValue of them,
	/// ranked by getMarketValue. Items without market data are skipped. cheapestItemValue tracks
	/// the minimum of the kept list, so a full list is only changed by a more valuable item.
	/// </summary>
	private void setEnvValueParticipant() //get the value of store
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		if(!String.IsNullOrEmpty(challengeStatus.currentChallengeTypeID))
		{
			if(_myStoreItems != null)
			{
				initMarketItemData();
				List<SimpleItemData> myStoreValuableItems = new List<SimpleItemData>();
				int cheapestItemValue = 0;
				for(int i = 0 ; i < _myStoreItems.Count ; ++ i)
				{
					string fullItemID = GameData.GetFullItemID(_myStoreItems[i].categoryIndex, _myStoreItems[i].itemIndex);
					if(_marketingItemDatas.ContainsKey(fullItemID))
					{
						MarketItemData marketItemData = _marketingItemDatas[fullItemID];
						int itemValue = getMarketValue(marketItemData);
						// Once the list is full, a new item enters only if it beats the current
						// cheapest kept value; equal values are ignored.
						if(myStoreValuableItems.Count >= NumStoreItemsConsideredInEnvValue)
						{
							if(itemValue > cheapestItemValue)
							{
								//we replace the item with cheapest value
								SimpleItemData replaceTargetItem = null;
								// Start high so the first compared value becomes the new minimum.
								int updatedCheapestItemValue = 99999999;
								bool replaceTargetFound = false;
								foreach(SimpleItemData data in myStoreValuableItems)
								{
									int dataValue = getMarketValue(_marketingItemDatas[GameData.GetFullItemID(data.categoryIndex, data.itemIndex)]);
									// The first kept item matching the cheapest value is marked
									// for removal. Every other item feeds the new minimum, so
									// duplicates of the cheapest value after the first still
									// count.
									if(dataValue == cheapestItemValue && !replaceTargetFound)
									{
										replaceTargetFound = true;
										replaceTargetItem = data;
									}
									else
									{
										if(dataValue < updatedCheapestItemValue)
											updatedCheapestItemValue = dataValue;
									}
								}
								
								// The incoming item can itself be the new minimum. Example: with
								// cheapest 100 and an incoming 250, the first 100 is removed, and
								// the new minimum is the smallest of the remaining items and 250.
								if(updatedCheapestItemValue > itemValue)
									updatedCheapestItemValue = itemValue;
								
								if(replaceTargetItem != null)
                                    myStoreValuableItems.Remove(replaceTargetItem);
                                else
                                    Debug.LogWarning("Should not be happening");

                                myStoreValuableItems.Add(new SimpleItemData {
									categoryIndex = _myStoreItems[i].categoryIndex,
									itemIndex = _myStoreItems[i].itemIndex });
								
								cheapestItemValue = updatedCheapestItemValue;
							}
						}
						else
						{
							// While filling up, every priced item is added and the minimum is kept
							// current; the first added item sets it directly.
							if(myStoreValuableItems.Count == 0)
							{
								cheapestItemValue = itemValue;
							}
							else
							{
								if(cheapestItemValue > itemValue)
									cheapestItemValue = itemValue;
							}
							Debug.Log("Item picked: " + fullItemID + " value: " + itemValue);
							myStoreValuableItems.Add(new SimpleItemData
							{
								categoryIndex = _myStoreItems[i].categoryIndex,
								itemIndex = _myStoreItems[i].itemIndex
							});
						}
					}
					else
					{
						Debug.Log("No market value is found: " + fullItemID);
					}
				}
				// Stored as List<SimpleItemData>, the shape getMyStoreValue and the env_value
				// animation expect.
				_participantData = myStoreValuableItems;
			}
			else
			{
				Debug.Log("Cannot setEnvValueParticipant: _myStoreItems is null");
			}
		}
		else
		{
			Debug.Log("Cannot setEnvValueParticipant: No challenge is set");
		}
	}
	
	/// <summary>
	/// Copies the pool for the Env level and draws up to NumStoreItemsConsideredInEnvValue distinct
	/// items without replacement. A pool smaller than that yields the whole pool in random order.
	/// </summary>
	private List<SimpleItemData> createEnvValueOpponent()
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		if(!String.IsNullOrEmpty(challengeStatus.currentChallengeTypeID))
		{
			List<SimpleItemData> opponentStoreValuableItems = new List<SimpleItemData>();
			List<SimpleItemData> possibleItemList = new List<SimpleItemData>();
			List<SimpleItemData> providedItemList = possibleStoreItemOpponents[_shortChallengeStatus.challengeLevels[ChallengeCategory.Env]].possibleItems;
			foreach(SimpleItemData item in providedItemList)
			{
				possibleItemList.Add(item);
			}
			
			for(int i = 0 ; i < NumStoreItemsConsideredInEnvValue && possibleItemList.Count > 0 ; ++ i)
			{
				SimpleItemData selectedItem = possibleItemList[UnityEngine.Random.Range(0, possibleItemList.Count)];
				opponentStoreValuableItems.Add(selectedItem);
				possibleItemList.Remove(selectedItem);
			}
			_opponentData = opponentStoreValuableItems;
			return opponentStoreValuableItems;
		}
		else
		{
			Debug.Log("Cannot getEnvValueOpponent: No challenge is set");
		}
		return null;
	}
	
	/// <summary>
	/// Chooses the long product once from the long pool at the Product level, stores it in the long
	/// status and saves. Later calls return the stored item while it is set.
	/// </summary>
	public SimpleItemData setLongChallengeProductParticipant()
	{
		if(_longChallengeStatus.productParticipant == null)
		{
			int itemCount = possibleProductToCompete_long[_shortChallengeStatus.challengeLevels[ChallengeCategory.Product]].possibleItems.Count;
			_longChallengeStatus.productParticipant = possibleProductToCompete_long[_shortChallengeStatus.challengeLevels[ChallengeCategory.Product]].possibleItems[UnityEngine.Random.Range(0, itemCount)];
			save();
		}
		return _longChallengeStatus.productParticipant;
	}
	
	/// <summary>
	/// For Long, both sides use the stored long product. For Short, it reuses a product opponent if
	/// setOpponent ran first; otherwise it picks one and mirrors it to the opponent, so both sides
	/// always compete with the same item.
	/// </summary>
	private void setProductParticipant()
	{
		if(_currentChallengeSessionType == ChallengeSessionType.Long)
		{
			_participantData = _longChallengeStatus.productParticipant;
			_opponentData = _longChallengeStatus.productParticipant;
		}
		else
		{
			if(_opponentData == null || !(_opponentData is SimpleItemData))
			{
				int itemCount = possibleProductToCompete[_shortChallengeStatus.challengeLevels[ChallengeCategory.Product]].possibleItems.Count;
				_participantData = possibleProductToCompete[_shortChallengeStatus.challengeLevels[ChallengeCategory.Product]].possibleItems[UnityEngine.Random.Range(0, itemCount)];
				_opponentData = _participantData;
			}
			else
			{
				_participantData = _opponentData;
			}
		}
	}
	
	/// <summary>
	/// Mirror of setProductParticipant. Whichever runs first picks the item, so the order of
	/// setParticipant and setOpponent does not change the outcome.
	/// </summary>
	private SimpleItemData createProductLevelOpponent()
	{
		if(_participantData == null || !(_participantData is SimpleItemData))
		{
			List<ChallengeProductGroup> productGroup = possibleProductToCompete;
			if(_currentChallengeSessionType == ChallengeSessionType.Long)
				productGroup = possibleProductToCompete_long;
			
			int itemCount = productGroup[_shortChallengeStatus.challengeLevels[ChallengeCategory.Product]].possibleItems.Count;
			_participantData = productGroup[_shortChallengeStatus.challengeLevels[ChallengeCategory.Product]].possibleItems[UnityEngine.Random.Range(0, itemCount)];
			_opponentData = _participantData;
		}
		else
		{
			_opponentData = _participantData;
		}
		return _opponentData as SimpleItemData;
	}
	#endregion
	
	#region Challenge Game Animation
	/// <summary>
	/// Spawns the two on-screen characters and starts the animation coroutine. Call it after
	/// computeChallengeResult, because the animations read _win and the win/lose status.
	/// </summary>
	public void playChallengeGame()
	{
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		
		ChallengeStaff staff = null;
		ChallengeStaff opponent = null;
		
		switch(challengeStatus.currentChallengeTypeID)
		{
			//use my staff and opponent staff for geust or waiter character
			case "staff_HP": case "staff_speed":
				// Staff types spawn the prefabs matching each side's staffID, so every staffID
				// used must be in challengeStaffs.
				staff = Instantiate(_challengeStaffData[(_participantData as StaffData).staffID]) as ChallengeStaff;
				opponent = Instantiate(_challengeStaffData[(_opponentData as StaffData).staffID]) as ChallengeStaff;
				break;
			
			case "env_value": case "product_level": //just pick any staff
			default:
				// Two independent draws, so both sides can spawn from the same prefab.
				staff = Instantiate(challengeStaffs[UnityEngine.Random.Range(0, challengeStaffs.Count)]) as ChallengeStaff;
				opponent = Instantiate(challengeStaffs[UnityEngine.Random.Range(0, challengeStaffs.Count)]) as ChallengeStaff;
				break;
		}
		
		// Held for the current game and cleared by resetChallenge.
		_staffsInCompetition = new ChallengeStaff[] {staff, opponent};
		
		StartCoroutine(playChallengeGameAnimation(staff, opponent));
	}
	
	IEnumerator playChallengeGameAnimation(ChallengeStaff cStaff, ChallengeStaff cStaff_opponent)
	{
		// Waits one frame before finding the scene controller and positioning the new instances.
		yield return null;
		
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		
		//focus characters
		ChallengeGameController cGameController = FindObjectOfType(typeof(ChallengeGameController)) as ChallengeGameController;
		cGameController.setCharactersPosition(cStaff.transform, cStaff_opponent.transform, challengeStatus.currentChallengeTypeID);

		// Each challenge type ID needs an entry in challengeAnimations.
		ChallengeAnimationGroup aGroup = _challengeAnimations[challengeStatus.currentChallengeTypeID];

		//play main animations for all
		if(_win)
		{
			if(getWinLoseStatus() == ChallengeWinLoseStatus.BigWin)
			{
				cStaff.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeWinBig, aGroup.ani_game_char_winBig);
				cStaff_opponent.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeLoseBig, aGroup.ani_game_char_loseBig);
			}
			else
			{
				cStaff.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeWin, aGroup.ani_game_char_win);
				cStaff_opponent.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeLose, aGroup.ani_game_char_lose);
			}
		}
		else
		{
			if(getWinLoseStatus() == ChallengeWinLoseStatus.BigLose)
			{
				cStaff_opponent.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeWinBig, aGroup.ani_game_char_winBig);
				cStaff.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeLoseBig, aGroup.ani_game_char_loseBig);
			}
			else
			{
				cStaff_opponent.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeWin, aGroup.ani_game_char_win);
				cStaff.playAnimationSequence(aGroup.ani_game_char_idle, aGroup.ani_game_char_activeLose, aGroup.ani_game_char_lose);
			}
		}
		
		cGameController.animateCamera();

		//fix the  size and material (drills or coffee machine .. ) when characters are ready
		cGameController.setCharactersProps(new ChallengeStaff[]{cStaff, cStaff_opponent}, challengeStatus.currentChallengeTypeID);
		
		// env_value also shows each side's chosen items as props and plays an extra action after
		// the idle phase.
		if(challengeStatus.currentChallengeTypeID == "env_value") //add few more extra animation
		{
			cGameController.setCharPropList(cStaff, cStaff.pt_grab_env, _participantData as List<SimpleItemData>, time_challengeGame_idle, 0.4f, 0.35f);
			cGameController.setCharPropList(cStaff_opponent, cStaff_opponent.pt_grab_env, _opponentData as List<SimpleItemData>, time_challengeGame_idle, 0.4f, 0.35f);

			cStaff.playAdditionalAnimation(time_challengeGame_idle, "env_active");
			cStaff_opponent.playAdditionalAnimation(time_challengeGame_idle, "env_flip_active");

		}
		
		StartCoroutine(advanceChallangeGame(cStaff, cStaff_opponent));
	}
	
	/// <summary>
	/// Timeline with defaults: 2 s idle, then OnChallengeGameStaffsAct and an optional boost
	/// effect; 4 + 1 s active, then the result effects and textures; 2 s more, then
	/// OnChallengeGameCompleted.
	/// </summary>
	IEnumerator advanceChallangeGame(ChallengeStaff staff, ChallengeStaff opponent)
	{
		ChallengeGameController cGameController = FindObjectOfType(typeof(ChallengeGameController)) as ChallengeGameController;
		ChallengeStatus challengeStatus = resolveChallengeStatus(_currentChallengeSessionType);
		
		yield return new WaitForSeconds(time_challengeGame_idle);
		if(OnChallengeGameStaffsAct != null) OnChallengeGameStaffsAct();
		
		if(_usedBoostStatsConsumable)
			cGameController.createBoostEffect(challengeStatus.currentChallengeTypeID);
		// The active phase is split into time_challengeGame_active − 1 seconds and a final second,
		// adding up to the configured length.
		yield return new WaitForSeconds(time_challengeGame_active - 1);
		yield return new WaitForSeconds(1);
		if(_win)
		{
			cGameController.showWinEffect();
			staff.render.material.SetTexture("_MainTex", staff.t_win);
			opponent.render.material.SetTexture("_MainTex", opponent.t_lose);
		}
		else
		{
			cGameController.showLoseEffect();
			opponent.render.material.SetTexture("_MainTex", opponent.t_win);
			staff.render.material.SetTexture("_MainTex", staff.t_lose);
		}
		cGameController.removeBoostEffect();
		
		yield return new WaitForSeconds(time_challengeGame_winLose);
		if(OnChallengeGameCompleted != null) OnChallengeGameCompleted();
	}
	
	/// <summary>
	/// Spends refillEnergyFee in premium coins and moves LastChallengeEndTime to the value
	/// TimeManager returns. isEnoughEnergyForShortChallenge compares that value plus
	/// ChallengeInterval with now.
	/// </summary>
	public bool buyEnergyFortShortChallenge()
	{
		if(GameController.CanSpendCoins(CurrencyType.PremiumCoin, refillEnergyFee))
		{
			GameController.SpendCoins(CurrencyType.PremiumCoin, refillEnergyFee);
			_shortChallengeStatus.LastChallengeEndTime = global::TimeManager.GetTargetDateTime(-8000);
			save();
			return true;
		}
		return false;
	}
	#endregion
	
	#region EnvValue
	/// <summary>
	/// Valid only when _participantData is a List&lt;SimpleItemData&gt; (env_value); otherwise the
	/// cast yields null for getStoreValue.
	/// </summary>
	public float getMyStoreValue()
	{
		return getStoreValue(_participantData as List<SimpleItemData>);
	}
	
	public float getOpponentStoreValue()
	{
		return getStoreValue(_opponentData as List<SimpleItemData>);
	}
	
	/// <summary>
	/// Sums getMarketValue over the listed items. IDs without market data add 0, and an empty list
	/// gives 0.
	/// </summary>
	private int getStoreValue(List<SimpleItemData> simpleItemDatas)
	{
		initMarketItemData();
		int totalValue = 0;
		
		for(int i = 0 ; i < simpleItemDatas.Count ; ++ i)
		{
			string fullItemID = GameData.GetFullItemID(simpleItemDatas[i].categoryIndex, simpleItemDatas[i].itemIndex);
			if(_marketingItemDatas.ContainsKey(fullItemID))
			{
				MarketItemData marketItemData = _marketingItemDatas[fullItemID];
				totalValue += getMarketValue(marketItemData);
			}
		}
		Debug.Log("Store Value: " + totalValue);
		return totalValue;
	}
	
	private int getMarketValue(MarketItemData marketItemData)
	{
		// Example: buyPrice 500 and buyPremiumPrice 3 give 500 + 3 × 100 = 800; the fractional
		// part is truncated.
		return (int)(marketItemData.buyPrice + (marketItemData.buyPremiumPrice * premiumCoinToCoinRatio));
	}
	
	/// <summary>
	/// Loads the market data only on first use and keeps it for the lifetime of this object.
	/// </summary>
	private void initMarketItemData()
	{
		if(_marketingItemDatas == null)
		{
			_marketingItemDatas = new Dictionary<string, MarketItemData>(); //marketItemDatas from all category
			
			// Reads Resources files Category_0 through Category_8; each must exist or data.text
			// fails.
			for(int category = 0 ; category < 9 ; ++ category) //9 categories of furnitures
			{
				TextAsset data = (TextAsset)Resources.Load("XML/MarketData/Category_" + category);
				List<MarketItemData> dataItems = new List<MarketItemData>(GameSerializer.DeserializeObject2<MarketItemData[]>(data.text));

				int count = dataItems.Count;
				for(int i = 0 ; i < count ; ++ i)
				{
					string key = ((InventoryPage)category).ToString();
					// When an ID appears more than once, the first record loaded wins.
					if(!_marketingItemDatas.ContainsKey(GameData.GetFullItemID(dataItems[i].categoryIndex, dataItems[i].itemIndex))) //avoid duplicated data
						_marketingItemDatas.Add(GameData.GetFullItemID(dataItems[i].categoryIndex, dataItems[i].itemIndex), dataItems[i]);
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Returns up to NumRandomStaffs distinct staff drawn from the player's saved staff. Every
	/// saved key must also exist in StaffDatasMap_host; fewer saved staff give fewer picks.
	/// </summary>
	public List<StaffData> getRandomStaffData()
	{
		List<StaffData> picks = new List<StaffData>();
		List<StaffData> possibleStaffList = new List<StaffData>();
		foreach(KeyValuePair<string, StaffSaveData> pair in StaffManager.StaffSaveDatas_host)
		{
			possibleStaffList.Add(StaffManager.StaffDatasMap_host[pair.Key]);
		}
		for(int i = 0 ; i < NumRandomStaffs && possibleStaffList.Count > 0 ; ++ i)
		{
			StaffData selectedStaff = possibleStaffList[UnityEngine.Random.Range(0, possibleStaffList.Count)];
			picks.Add(selectedStaff);
			possibleStaffList.Remove(selectedStaff);
		}
		return picks;
	}
	
	/// <summary>
	/// SpendCoins returns whether the spend succeeded. Only then is the boost flag set, which makes
	/// the next computeChallengeResult always win.
	/// </summary>
	public bool useStatsBoostConsumable()
	{
		if(GameController.SpendCoins(CurrencyType.PremiumCoin, statsBoostPremiumFee))
		{
			_usedBoostStatsConsumable = true;
			FlurryController.LogEvent("Challenge - Use Consumable", "Type-lv", resolveChallengeStatus(_currentChallengeSessionType).currentChallengeTypeID + "_" + getLevel(getChallengeTarget(_currentChallengeSessionType)));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Linear search by type ID; returns null when no target matches.
	/// </summary>
	public ChallengeTarget getCurrentChallengeTarget(string challengeTypeID)
	{
		foreach(ChallengeTarget target in challengeTargets) //Account have all challenge targets
		{
			if(target.challengeTypeID == challengeTypeID) 
				return target;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the live map built in init.
	/// </summary>
	public Dictionary<string, ChallengeTarget> getChallengeTargets()
	{
		return _challengeTargetsMap;
	}
	
	public object getOpponent()
	{
		return _opponentData;
	}
	
	public object getParticipant()
	{
		return _participantData;
	}
	
	/// <summary>
	/// Gathers queued gift item strings from both statuses, short first. Both lists are then
	/// cleared and saved, so each gift is returned once.
	/// </summary>
	public List<string> redeemPendingGifts()
	{
		List<string> result = new List<string>();
		if(_shortChallengeStatus != null)
		{
			foreach(string s in _shortChallengeStatus.pendToGiftRewardItems)
				result.Add(s);
		}
		if(_longChallengeStatus != null)
		{
			foreach(string s in _longChallengeStatus.pendToGiftRewardItems)
				result.Add(s);
		}
		
		// The lists are replaced after copying, so the returned list is not affected.
		_shortChallengeStatus.pendToGiftRewardItems = new List<string>();
		_longChallengeStatus.pendToGiftRewardItems = new List<string>();
		save();
		
		return result;
	}
	
	public ChallengeCategory getChallengeCategory(ChallengeTarget cTarget)
	{
		// Throws if the target's type ID is missing from _challengeTypeMap.
		return _challengeTypeMap[cTarget.challengeTypeID].category;
	}

	public string getCurrentChallengeType()
    {
        // Same short/long choice as resolveChallengeStatus, driven by the session type recorded in
        // startChallenge.
        var targetChallengeStatus = (_currentChallengeSessionType == ChallengeSessionType.Short) ? _shortChallengeStatus : _longChallengeStatus;
        return targetChallengeStatus.currentChallengeTypeID;
    }

	private ChallengeStatus resolveChallengeStatus(ChallengeSessionType cSessionType)
	{
		// Any value other than Short maps to the long status.
		return (cSessionType == ChallengeSessionType.Short)? _shortChallengeStatus : _longChallengeStatus;
	}

	/// <summary>
	/// Countdown to the long expiry in the same HH:mm:ss format; "00:00:00" once expired.
	/// </summary>
	public string getLongChallengeExpiryTime()
	{
		TimeSpan timeLeft = _longChallengeStatus.expiryTime - System.DateTime.Now;
		
		if(timeLeft.TotalSeconds <= 0)
			return "00:00:00";
		
		DateTime dt = new DateTime(timeLeft.Ticks);
		return dt.ToString("HH:mm:ss");
	}
	
	/// <summary>
	/// Countdown to the long startTime; "00:00:00" once started.
	/// </summary>
	public string getLongChallengTimeLeftToStart()
	{
		TimeSpan timeLeft = _longChallengeStatus.startTime - System.DateTime.Now;
		
		if(timeLeft.TotalSeconds <= 0)
			return "00:00:00";
		
		DateTime dt = new DateTime(timeLeft.Ticks);
		return dt.ToString("HH:mm:ss");
	}

	public bool isLongChallengeShowable()
	{
		if(_longChallengeStatus != null)
		{
			// Shown only within the half-open window [startTime, expiryTime).
			return (System.DateTime.Now >= _longChallengeStatus.startTime && System.DateTime.Now < _longChallengeStatus.expiryTime); 
		}
		else
		{
			return false;
		}
    }
	
	/// <summary>
	/// Rolls a new long target, then overrides its start to now, skipping the rest interval, and
	/// gives it the full expiry window before saving.
	/// </summary>
	public void refreshLongChallengeTime()
	{
        setRandomChallengeTarget(ChallengeSessionType.Long, string.Empty);

        _longChallengeStatus.startTime = DateTime.Now;
		_longChallengeStatus.expiryTime = _longChallengeStatus.startTime + new TimeSpan(0, 0, longChallengeExpiryInterval);
		save();
	}
	
	public string getOpponentShopName()
	{
		string[] shopNames = {"Cook Papa",  "Fat Cafe", "Slim Angelo's", "Felix's", "McRonald", "Moonbucks", "Ruby Sunday", "Cafe Carol", "Williboy", "Mandy's", "Harley's", "Artic Cafe", "Two Seasons", "Soft Rock"};
	    // Uniform pick from a fixed list of names, made independently on each call.
	    return shopNames[UnityEngine.Random.Range(0, shopNames.Length)];
	}

    public bool isUsingConsumableItem()
    {
        // Reflects the boost flag until resetChallenge clears it.
        return _usedBoostStatsConsumable;
    }
}
