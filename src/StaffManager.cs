/*
 * Keeps the roster of hired staff and their timed duty cycle for whichever shop is loaded: static
 * StaffData definitions and ability limits come from resource XML, and per-staff StaffSaveData
 * comes from the player's own files, a neighbour's save or NPC shop data. Spawned Staff objects
 * live in two static dictionaries, on-duty active and on-duty inactive (sleeping or waiting to
 * wake). Per-facility idle and non-idle lists record which staff can reach each counter, table and
 * host table, and task picking reads from them. Hire, recover, train and duty switches all go
 * through ChangeStaffDutyStats, which recomputes work and rest finish times and saves. LateUpdate
 * drives task assignment and the check that puts overworked staff to sleep.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A single scene component whose data is mostly static, so static methods reach the instance
/// through _Instance. Awake must run before anything calls HireStaff, SwitchDuty or the path-check
/// methods, because those read _Instance.
/// </summary>
public class StaffManager : MonoBehaviour
{
    /// <summary>
    /// Raised with a staff ID just before that staff's path checks are queued, both for the initial
    /// run and for single re-checks.
    /// </summary>
    public static event Action<string> OnIndividualStaffPathCheckStarted;
    public static event Action OnXMLInited;
    /// <summary>
    /// Carries the current count of on-duty inactive staff, so listeners get a number rather than a
    /// flag.
    /// </summary>
    public static event Action<int> OnHaveStaffSleeping;
    public static event Action<string> OnFinishHireStaff;
    public static event Action<string> OnWakeUpStaff;
    public static event Action<string> OnRecoveredStaff;

    private static StaffManager _Instance;
    public static StaffManager GetInstance()
    {
        return _Instance;
    }

    /// <summary>
    /// Returns all static state to empty so the next Awake or InitXML loads from scratch. Clearing
    /// _IsInited is what lets InitXML read the XML and save files again. The live instance also
    /// drops its event subscriptions here, so handlers from a previous session do not keep firing.
    /// </summary>
    public static void Reset()
    {
        OnDutyActiveStaffs = new Dictionary<string, Staff>();
        OnDutyInactiveStaffs = new Dictionary<string, Staff>();
        ProductCounterReachableIdleStaffs = new Dictionary<ProductCounter, List<Staff>>();
        ProductCounterReachableNonIdleStaffs = new Dictionary<ProductCounter, List<Staff>>();
        TableReachableIdleStaffs = new Dictionary<Table, List<Staff>>();
        TableReachableNonIdleStaffs = new Dictionary<Table, List<Staff>>();
        HostTableReachableIdleStaffs = new Dictionary<HostTable, List<Staff>>();
        HostTableReachableNonIdleStaffs = new Dictionary<HostTable, List<Staff>>();
        StaffDatas = new List<StaffData>();
        StaffDatasMap = new Dictionary<string, StaffData>();
        StaffSaveDatas = new SerializableDictionary<string, StaffSaveData>();
        StaffAbilityLimitDatas = new Dictionary<StaffAbilityType, StaffAbilityLimitData>();
        ToBeExcludedCellsInPathFinding = new List<int>();
        _IsInited = false;
        _isOnStaffBook = false;

        if(_Instance != null)
        {
            _Instance.removeListeners();
        }
    }

    //store global data
    public static Dictionary<string, Staff> OnDutyActiveStaffs = new Dictionary<string, Staff>();
    /// <summary>
    /// Staff that are spawned in the scene but sleeping or waiting to wake, keyed by staff ID. A
    /// staff ID sits in this dictionary or in OnDutyActiveStaffs, never in both, as long as the
    /// Add, Remove and Switch helpers below are used.
    /// </summary>
    public static Dictionary<string, Staff> OnDutyInactiveStaffs = new Dictionary<string, Staff>();
    /// <summary>
    /// For each product counter, the on-duty staff that can reach it and are free for a task. The
    /// matching NonIdle dictionary holds those who can reach it but are busy. AddStaffToIdleLists
    /// and RemoveStaffFromIdleLists move a staff between the two so that it stays reachable either
    /// way.
    /// </summary>
    public static Dictionary<ProductCounter, List<Staff>> ProductCounterReachableIdleStaffs = new Dictionary<ProductCounter, List<Staff>>();
    public static Dictionary<ProductCounter, List<Staff>> ProductCounterReachableNonIdleStaffs = new Dictionary<ProductCounter, List<Staff>>();
    public static Dictionary<Table, List<Staff>> TableReachableIdleStaffs = new Dictionary<Table, List<Staff>>();
    public static Dictionary<Table, List<Staff>> TableReachableNonIdleStaffs = new Dictionary<Table, List<Staff>>();
    public static Dictionary<HostTable, List<Staff>> HostTableReachableIdleStaffs = new Dictionary<HostTable, List<Staff>>();
    public static Dictionary<HostTable, List<Staff>> HostTableReachableNonIdleStaffs = new Dictionary<HostTable, List<Staff>>();
    public static List<StaffData> StaffDatas = new List<StaffData>();
    /// <summary>
    /// Staff definitions keyed by staffID. When IDs repeat in the XML, the first entry wins and
    /// later ones only log a warning.
    /// </summary>
    public static Dictionary<string, StaffData> StaffDatasMap = new Dictionary<string, StaffData>();
    public static Dictionary<string, StaffData> StaffDatasMap_host = new Dictionary<string, StaffData>();// host data
    public static SerializableDictionary<string, StaffSaveData> StaffSaveDatas = new SerializableDictionary<string, StaffSaveData>();// this data must be actual data
    public static SerializableDictionary<string, StaffSaveData> StaffSaveDatas_host = new SerializableDictionary<string, StaffSaveData>();// host data
    public static Dictionary<StaffAbilityType, StaffAbilityLimitData> StaffAbilityLimitDatas = new Dictionary<StaffAbilityType, StaffAbilityLimitData>();
    public static List<int> ToBeExcludedCellsInPathFinding = new List<int>();
    /// <summary>
    /// Grids already handed out as spawn points, keyed as "row_col" (row 3, column 5 gives "3_5").
    /// InitPathFinding empties it.
    /// </summary>
    private static Dictionary<string, bool> _UsedSpawnGrids = new Dictionary<string, bool>();

    //other important vars
    public StaffPathChecker staffPathChecker;
    public Transform container_staffs;
    private bool _needInitIcon;
    private static bool _IsInited = false;
    /// <summary>
    /// Maximum number of save records with isOnDuty set that CheckCanOnDuty still accepts before
    /// refusing another.
    /// </summary>
    private int staffLimit = 10;
    /// <summary>
    /// While true, checkStaffStats does nothing, so staff do not change state while the staff book
    /// is showing them.
    /// </summary>
    public static bool _isOnStaffBook = false;

    /// <summary>
    /// A second StaffManager destroys itself before touching any shared state. InitXML has to run
    /// before the two quest checks because both iterate StaffSaveDatas and StaffDatasMap. The
    /// on-duty dictionaries are recreated after the instance is set, so no Staff from before
    /// survives.
    /// </summary>
    void Awake()
    {
        if (FindSceneObjectsOfType(typeof(StaffManager)).Length > 1)
        {
            Debug.LogError("More than 1 StaffManager?");
            DestroyImmediate(gameObject);
            return;
        }

        InitXML();
        checkStaffHireQuests();
        checkOwnedStaffQuests();

        _IsInited = true;
        _Instance = this;
        OnDutyActiveStaffs = new Dictionary<string, Staff>();
        OnDutyInactiveStaffs = new Dictionary<string, Staff>();
    }

    /// <summary>
    /// Loads definitions, save data and ability limits once per session, guarded by _IsInited. The
    /// save data source depends on the shop type: the player's own shop, a neighbour's shop or an
    /// NPC shop. For the own shop, the versioned file is preferred, then the legacy file. With
    /// neither present, SaveStaffSaveData(false) only logs and writes nothing, so StaffSaveDatas
    /// keeps its current (normally empty) contents. OnXMLInited fires at the end in every case.
    /// </summary>
    public static void InitXML()
    {
        if (_IsInited)
        {
            return;
        }

        //staff data
        TextAsset xmlFile = (TextAsset)Resources.Load("XML/StaffData");
        StaffData[] sds = GameSerializer.DeserializeObject2<StaffData[]>(xmlFile.text);
        StaffDatas = new List<StaffData>(sds);
        for (int i = 0; i < StaffDatas.Count; i++)
        {
            if (!StaffDatasMap.ContainsKey(StaffDatas[i].staffID))
            {
                StaffDatasMap.Add(StaffDatas[i].staffID, StaffDatas[i]);
            }
            else
            {
                Debug.LogWarning("Staff Datas Map repeated");
            }
        }
        // Both names refer to the same dictionary object, so any change made through one shows
        // through the other.
        StaffDatasMap_host = StaffDatasMap;

        if (GameData.IsCurrentPlayerShop())
        {
            if (System.IO.File.Exists(CrossPlatformManager.DocumentRoot() + "StaffSaveDatas_versioned.xml"))
            {
                StaffSaveDatas = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, StaffSaveData>>("StaffSaveDatas_versioned.xml");
            }
            else
            {
                if (!System.IO.File.Exists(CrossPlatformManager.DocumentRoot() + "StaffSaveDatas.xml"))
                {
                    SaveStaffSaveData(false);
                }
                else
                {
                    StaffSaveDatas = GameSerializer.DeserializeObject<SerializableDictionary<string, StaffSaveData>>(CrossPlatformManager.DocumentRoot() + "StaffSaveDatas.xml", true, true);
                }
            }

            // A null result from either load path counts as corrupted critical data. The versioned
            // save is marked dirty and the shop continues with an empty roster instead of failing.
            if (StaffSaveDatas == null)
            {
                GameData.IsCriticalDataCorrupted = true;
                ServerSyncController.MarkVersionedSaveAsDirty("StaffSaveDatas_versioned.xml");
                StaffSaveDatas = new SerializableDictionary<string, StaffSaveData>();
                FlurryController.LogEvent("Data Recovery", "Data Type", "StaffSaveDatas");
                Debug.LogWarning("Data Recovery: StaffSaveDatas");
            }
        }
        else if (GameData.IsNeighbourShop()) // for neighbour shop
        {
            // A neighbour with no staff save entry simply has no staff. An entry that fails to
            // decode sets the separate neighbour corruption flag and also falls back to an empty
            // roster.
            if (ServerSyncController.NeighbourSaves["StaffSaveDatas_versioned.xml"] == null)
            {
                StaffSaveDatas = new SerializableDictionary<string, StaffSaveData>();
            }
            else
            {
                StaffSaveDatas = GameSerializer.DeserializeObject2<SerializableDictionary<string, StaffSaveData>>(SecurityUtils.Decrypt(ServerSyncController.NeighbourSaves["StaffSaveDatas_versioned.xml"].data));
                if (StaffSaveDatas == null)
                {
                    Debug.Log("Error getting instance from neighbour's versioned save: StaffSaveDatas_versioned.xml");
                    FlurryController.LogEvent("Neighbour: Null instance deserialized from versioned save", "file", "StaffSaveDatas_versioned.xml");
                    GameData.IsCriticalNeighbourDataCorrupted = true;
                    StaffSaveDatas = new SerializableDictionary<string, StaffSaveData>();
                }
            }
        }
        else if (GameData.isNPCShop())
        {
            var data = NPCShopController.SharedInstance.getData();
            StaffSaveDatas = GameSerializer.DeserializeObject2<SerializableDictionary<string, StaffSaveData>>(SecurityUtils.Decrypt(data.staffData.text));
        }

        // Same object as StaffSaveDatas after this line, just as for StaffDatasMap_host.
        StaffSaveDatas_host = StaffSaveDatas;

        //ability limit datas
        xmlFile = (TextAsset)Resources.Load("XML/StaffAbilityData");
        StaffAbilityLimitData[] sad = GameSerializer.DeserializeObject2<StaffAbilityLimitData[]>(xmlFile.text);
        List<StaffAbilityLimitData> abilityDatas = new List<StaffAbilityLimitData>(sad);
        int abilityDataCount = abilityDatas.Count;
        // Ability limits are keyed by ability type. A later entry with the same type is silently
        // skipped, with no warning as there is for staff IDs.
        for (int i = 0; i < abilityDataCount; i++)
        {
            if (!StaffAbilityLimitDatas.ContainsKey(abilityDatas[i].abilityType))
            {
                StaffAbilityLimitDatas.Add(abilityDatas[i].abilityType, abilityDatas[i]);
            }
        }

        if(OnXMLInited != null)
        {
            OnXMLInited();
        }
    }

    /// <summary>
    /// Registers every staff that already has a save record, which means every hired staff, as a
    /// target for the "Staff" quest type.
    /// </summary>
    private void checkStaffHireQuests()
    {
        foreach (var kvp in StaffSaveDatas)
        {
            filterStaffQuest("Staff", kvp.Key);
        }
    }

    /// <summary>
    /// Works out the staff that are defined but have no save record, meaning not yet hired: it
    /// copies StaffDatasMap and removes every key found in StaffSaveDatas. A save key missing from
    /// the map is ignored by Remove. Each remaining ID is registered for both "Staff2" and "Staff3"
    /// quest types.
    /// </summary>
    private void checkOwnedStaffQuests()
    {
        var freshStaffDics = new Dictionary<string, StaffData>();

        foreach (var kvp in StaffDatasMap)
        {
            freshStaffDics.Add(kvp.Key, kvp.Value);
        }

        foreach (var kvp in StaffSaveDatas)
        {
            freshStaffDics.Remove(kvp.Key);
        }

        foreach (var kvp in freshStaffDics)
        {
            filterStaffQuest("Staff2", kvp.Key);
            filterStaffQuest("Staff3", kvp.Key);
        }
    }

    /// <summary>
    /// Register only, NOT commit
    /// </summary>
    private void filterStaffQuest(string questType, string id)
    {
        QuestSystem.RegisterFilteredQuestTargetID(questType, id);
    }

    // Use this for initialization
    void Start()
    {
        addListeners();
        checkStaffStats();
        checkStaffSleep();
    }

    private void checkStaffSleep()
    {
        _needInitIcon = true;
    }

    void OnDestroy()
    {
        removeListeners();
    }

    private void addListeners()
    {
        Staff.OnStaffBecameIdle += OnStaffBecameIdle;
        StaffBookController.OnCloseStaffBook += onCloseStaffBook;
    }

    /// <summary>
    /// Also drops the one-shot path check subscription, in case Reset or destruction happens while
    /// the initial check is still pending.
    /// </summary>
    private void removeListeners()
    {
        Staff.OnStaffBecameIdle -= OnStaffBecameIdle;
        StaffBookController.OnCloseStaffBook -= onCloseStaffBook;
        StaffPathChecker.OnPathsChecked -= OnInitialPathChecksCompleted;
    }

    private static void OnStaffBecameIdle(Staff s)
    {
        AddStaffToIdleLists(s);
    }

    /// <summary>
    /// Handles the first completed path check run only: it unsubscribes itself before telling the
    /// store, so later runs started by CheckPath do not repeat the store notification.
    /// </summary>
    private void OnInitialPathChecksCompleted(StaffPathChecker spk)
    {
        StaffPathChecker.OnPathsChecked -= OnInitialPathChecksCompleted;
        Store.CurrentStore.initialStaffPathCheckCompleted();
    }

    /// <summary>
    /// Used when no active staff exist and no path check will run. Waiting one frame lets the store
    /// finish its own setup before it receives the completion call it is waiting for.
    /// </summary>
    private System.Collections.IEnumerator pendToCompleteStaffPathChecking()
    {
        yield return null;
        OnInitialPathChecksCompleted(null);
    }

    private void onCloseStaffBook()
    {
        DispatchSleepToggleEvent();
    }

    /// <summary>
    /// Called before path checks to forget spawn grids used earlier and to recompute the cells
    /// around the active host table. Without a host table, ToBeExcludedCellsInPathFinding keeps its
    /// previous contents.
    /// </summary>
    public static void InitPathFinding()
    {
        _UsedSpawnGrids = new Dictionary<string, bool>();

        if (Store.CurrentStore.activeHostTable != null)
        {
            ToBeExcludedCellsInPathFinding =   GetCellsToExclude(Store.CurrentStore.activeHostTable.gameObject);
        }
    }

    /// <summary>
    /// Clears reachability for every active staff, then queues path checks from each active staff
    /// to every facility and runs them as one batch. The completion handler is subscribed first so
    /// that it sees the end of this batch. With zero active staff, the coroutine stands in for the
    /// completion call, which still unsubscribes the handler.
    /// </summary>
    public static void InitReachableLists()
    {
        RemoveAllStaffsFromAllReachableLists();

        StaffPathChecker.OnPathsChecked += GetInstance().OnInitialPathChecksCompleted;

        if (OnDutyActiveStaffs.Count > 0)
        {
            foreach (KeyValuePair<string, Staff> kvp in OnDutyActiveStaffs)
            {
                if (OnIndividualStaffPathCheckStarted != null)
                {
                    OnIndividualStaffPathCheckStarted(kvp.Value.ID);
                }

                PrepareFacilitiesToStaffPathCheck(kvp.Value);
            }

            GetInstance().staffPathChecker.initAndRun();
        }
        else
        {
            GetInstance().StartCoroutine(GetInstance().pendToCompleteStaffPathChecking());
        }
    }

    /// <summary>
    /// Queues one check per facility for staff s, covering empty counters, non-empty counters,
    /// tables and finally the host table itself. With an active host table, its GameObject is the
    /// extra argument for every counter and table. Without one, tables pass their owned chair, and
    /// counters pass an empty array. Destroyed tables, which test false, are skipped.
    /// </summary>
    private static void PrepareFacilitiesToStaffPathCheck(Staff s)
    {
        bool hasActiveHostTable = false;
        if (Store.CurrentStore.activeHostTable)
        {
            hasActiveHostTable = true;
        }

        foreach (ProductCounter pc in Store.CurrentStore.emptyProductCounters)
        {
            if (hasActiveHostTable)
            {
                GetInstance().staffPathChecker.addPathCheck(s, pc.gameObject, new[] { Store.CurrentStore.activeHostTable.gameObject });
            }
            else
            {
                GetInstance().staffPathChecker.addPathCheck(s, pc.gameObject, new GameObject[0]);
            }
        }

        foreach (ProductCounter pc in Store.CurrentStore.nonEmptyProductCounters)
        {
            if (hasActiveHostTable)
            {
                GetInstance().staffPathChecker.addPathCheck(s, pc.gameObject, new[] { Store.CurrentStore.activeHostTable.gameObject });
            }
            else
            {
                GetInstance().staffPathChecker.addPathCheck(s, pc.gameObject, new GameObject[0]);
            }
        }

        foreach (Table tb in Store.CurrentStore.tables)
        {
            if (tb)
            {
                // Can be null when the table has no chair. It is only used on the branch where no
                // host table exists.
                GameObject[] additionalExcludedGOs = GetAdditionalExcludedGOsFromTableTarget(tb);

                if (hasActiveHostTable)
                {
                    GetInstance().staffPathChecker.addPathCheck(s, tb.gameObject, new[] { Store.CurrentStore.activeHostTable.gameObject });
                }
                else
                {
                    GetInstance().staffPathChecker.addPathCheck(s, tb.gameObject, additionalExcludedGOs);
                }
            }
        }

        if (hasActiveHostTable)
        {
            GetInstance().staffPathChecker.addPathCheck(s, Store.CurrentStore.activeHostTable.gameObject, new GameObject[0]);
        }
    }

    /// <summary>
    /// Stops the batch in progress first, then discards the queued checks, so nothing left in the
    /// queue starts after the stop.
    /// </summary>
    public static void CancelAllPathChecking()
    {
        GetInstance().staffPathChecker.stopRunningNow();
        GetInstance().staffPathChecker.cancelAllPendingPathChecking();
    }

    /// <summary>
    /// Re-runs path checks for a single staff, for example after it spawns or wakes. It relies on
    /// the checker accepting new checks even after an earlier batch has finished.
    /// </summary>
    private static void CheckPath(Staff s)
    {
        if (OnIndividualStaffPathCheckStarted != null)
        {
            OnIndividualStaffPathCheckStarted(s.ID);
        }

        PrepareFacilitiesToStaffPathCheck(s);
        GetInstance().staffPathChecker.initAndRun();
    }

    /// <summary>
    /// Runs after all Update calls each frame. It assigns tasks, then may put staff to sleep whose
    /// work time has run out, then sends the pending sleep icon update.
    /// </summary>
    void LateUpdate()
    {
        assignTasks();
        checkStaffStats();
        checkInitGameViewIconForStart();
    }

    /// <summary>
    /// Waits until the store state is Closed or Running before it dispatches. The flag is cleared
    /// only after a dispatch, so it retries every frame until then.
    /// </summary>
    private void checkInitGameViewIconForStart()
    {
        if (_needInitIcon)
        {
            if (Store.CurrentStore.state == StoreState.Closed || Store.CurrentStore.state == StoreState.Running)
            {
                DispatchSleepToggleEvent();
                _needInitIcon = false;
            }
        }
    }

    private void assignTasks()
    {
        StaffServiceManager.AssignTasks();
    }

    /// <summary>
    /// Return false if cannot be on duty
    /// </summary>
    public static bool SetStaffOnDuty(string staffID, bool onDuty, bool doPathCheckNow)
    {
        if (onDuty)
        {
            if (IsStaffOnDuty(staffID))
            {
                return false;
            }

            //if there is no available grid to spawn staff, return
            if (Store.CurrentStore.availableGrids.Count <= 0)
            {
                return false;
            }

            if (!StaffDatasMap.ContainsKey(staffID))
            {
                return false;
            }

            // Loads the staff's prefab from its asset path and parents it under container_staffs
            // with a random Y rotation. init has to run before s.ID is used below.
            GameObject staffGO = Instantiate(Resources.Load(StaffDatasMap[staffID].assetPath) as GameObject) as GameObject;
            staffGO.transform.parent = GetInstance().container_staffs;
            staffGO.transform.eulerAngles = new Vector3(0f, UnityEngine.Random.Range(0f, 360f), 0f);

            Staff s = staffGO.GetComponent<Staff>();
            s.init(Store.CurrentStore, staffID);

            bool hasAssignedSpawnGrid = false;
            // All spawn grids are taken from the first grid system of the furnishing system.
            GridSystem gridSystem = Store.CurrentStore.furnishingSystem.gridSystems[0];

            //spawn near host table if staff is first time on duty and host table exists and host table has no staff
            if (StaffSaveDatas[staffID].isFirstTimeOnDuty && !hasAssignedSpawnGrid && Store.CurrentStore.activeHostTable && !Store.CurrentStore.activeHostTable.isStaffOnDuty())
            {
                GridObject go = Store.CurrentStore.activeHostTable.GetComponentInChildren<GridObject>();
                List<GridSystemSpace.Grid> availGrids = gridSystem.getAvailableSurroundingGrids(go.occupyingGrids[0].row, go.occupyingGrids[0].col, false);

                if (availGrids.Count > 0)
                {
                    GridSystemSpace.Grid grid = availGrids[UnityEngine.Random.Range(0, availGrids.Count)];

                    if (!_UsedSpawnGrids.ContainsKey(grid.row + "_" + grid.col))
                    {
                        _UsedSpawnGrids[grid.row + "_" + grid.col] = true;
                        hasAssignedSpawnGrid = true;
                        staffGO.transform.position = gridSystem.getGridPosition(grid);
                    }
                }
            }

            //spawn around non-empty counters if host table cannot spawn staff
            if (!hasAssignedSpawnGrid)
            {
                List<ProductCounter> nonEmptyCounters = Store.CurrentStore.nonEmptyProductCounters;

                if (nonEmptyCounters.Count > 0)
                {
                    foreach (ProductCounter pc in nonEmptyCounters)
                    {
                        GridObject gridObj = pc.GetComponentInChildren<GridObject>();
                        List<GridSystemSpace.Grid> availGrids = gridSystem.getAvailableSurroundingGrids(gridObj.occupyingGrids[0].row, gridObj.occupyingGrids[0].col, false);

                        if (availGrids.Count > 0)
                        {
                            GridSystemSpace.Grid grid = availGrids[UnityEngine.Random.Range(0, availGrids.Count)];

                            if (!_UsedSpawnGrids.ContainsKey(grid.row + "_" + grid.col))
                            {
                                _UsedSpawnGrids[grid.row + "_" + grid.col] = true;
                                hasAssignedSpawnGrid = true;
                                staffGO.transform.position = gridSystem.getGridPosition(grid);
                                break;
                            }
                        }
                    }
                }
            }

            //spawn at random available grid
            if (!hasAssignedSpawnGrid)
            {
                hasAssignedSpawnGrid = true;

                int[] idxPair = Store.CurrentStore.availableGrids[UnityEngine.Random.Range(0, Store.CurrentStore.availableGrids.Count)];
                GridSystemSpace.Grid targetGrid = gridSystem.getGrids()[idxPair[0], idxPair[1]];
                _UsedSpawnGrids[targetGrid.row + "_" + targetGrid.col] = true;

                staffGO.transform.position = gridSystem.getGridPosition(targetGrid);
            }

            //add to list
            if (CheckStaffActiveFromSave(s.ID))
            {
                AddOnDutyActiveStaff(s);

                if (doPathCheckNow)
                {
                    CheckPath(s);
                }
            }
            else
            {
                AddOnDutyInactiveStaff(s);
            }

            return true;
        }
        else
        {
            //if staff is already off-duty
            if (!IsStaffOnDuty(staffID))
            {
                Debug.Log("Cannot set staff off-duty as it is already off");
                return false;
            }

            // Order matters here: the Staff reference is fetched before it is removed from the
            // on-duty dictionaries, and every facility list is purged before the object is
            // destroyed, so no destroyed Staff stays selectable for tasks.
            Staff s = GetStaffFromOnDutyLists(staffID);
            RemoveOnDutyStaff(staffID);
            RemoveStaffFromAllReachableLists(s);
            s.destroy();

            return true;
        }
    }

    public static Staff GetStaffFromOnDutyLists(string staffID)
    {
        if (OnDutyActiveStaffs.ContainsKey(staffID))
        {
            return OnDutyActiveStaffs[staffID];
        }

        if (OnDutyInactiveStaffs.ContainsKey(staffID))
        {
            return OnDutyInactiveStaffs[staffID];
        }

        return null;
    }

    /// <summary>
    /// Return true if staff data from save file suggests active status
    /// </summary>
    public static bool CheckStaffActiveFromSave(string staffID)
    {
        return !(StaffSaveDatas[staffID].staffDutyState == StaffDutyState.Sleeping || StaffSaveDatas[staffID].staffDutyState == StaffDutyState.WaitWakeUp);
    }

    /// <summary>
    /// Moves the staff to the other dictionary. The add comes before the remove, so
    /// GetStaffFromOnDutyLists still finds it at every step.
    /// </summary>
    public static void SwitchOnDutyStaffActiveList(Staff s)
    {
        if (IsStaffOnDutyAndActive(s.ID))
        {
            AddOnDutyInactiveStaff(s);
            RemoveOnDutyActiveStaff(s.ID);
        }
        else if (IsStaffOnDutyAndInactive(s.ID))
        {
            AddOnDutyActiveStaff(s);
            RemoveOnDutyInactiveStaff(s.ID);
        }
        else
        {
            Debug.LogWarning("Staff " + s.ID + "is not in both active/inactive list");
        }
    }

    private static void AddOnDutyActiveStaff(Staff s)
    {
        if (IsStaffOnDutyAndActive(s.ID))
        {
            Debug.Log("Cannot add on-duty staff as it is already on duty and active: " + s.ID);
        }
        else
        {
            OnDutyActiveStaffs.Add(s.ID, s);
        }
    }

    private static void AddOnDutyInactiveStaff(Staff s)
    {
        if (IsStaffOnDutyAndInactive(s.ID))
        {
            Debug.Log("Cannot add on-duty staff as it is already on duty and inactive: " + s.ID);
        }
        else
        {
            OnDutyInactiveStaffs.Add(s.ID, s);
        }
    }

    /// <summary>
    /// Removes from whichever dictionary holds the ID, checking active first. It only logs when
    /// neither holds it.
    /// </summary>
    private static void RemoveOnDutyStaff(string staffID)
    {
        if (IsStaffOnDutyAndActive(staffID))
        {
            RemoveOnDutyActiveStaff(staffID);
        }
        else if (IsStaffOnDutyAndInactive(staffID))
        {
            RemoveOnDutyInactiveStaff(staffID);
        }
        else
        {
            Debug.Log("Cannot remove on-duty staff as it is not in the active/inactive list");
        }
    }

    private static void RemoveOnDutyActiveStaff(string staffID)
    {
        if (IsStaffOnDutyAndActive(staffID))
        {
            OnDutyActiveStaffs.Remove(staffID);
        }
        else
        {
            Debug.Log("Cannot remove on-duty active staff as it is not in the list");
        }
    }

    private static void RemoveOnDutyInactiveStaff(string staffID)
    {
        if (IsStaffOnDutyAndInactive(staffID))
        {
            OnDutyInactiveStaffs.Remove(staffID);
        }
        else
        {
            Debug.Log("Cannot remove on-duty inactive staff as it is not in the list");
        }
    }

    public static bool IsStaffOnDuty(string staffID)
    {
        return (OnDutyActiveStaffs.ContainsKey(staffID) || OnDutyInactiveStaffs.ContainsKey(staffID));
    }

    public static bool IsStaffOnDutyAndActive(string staffID)
    {
        return OnDutyActiveStaffs.ContainsKey(staffID);
    }

    public static bool IsStaffOnDutyAndInactive(string staffID)
    {
        return OnDutyInactiveStaffs.ContainsKey(staffID);
    }

    /// <summary>
    /// Returns a uniformly random idle staff that can reach table t, or null when t has no entry or
    /// its list is empty. The HostTable and ProductCounter overloads below follow the same rule.
    /// </summary>
    public static Staff PickAvaialbleStaff(Table t)
    {
        if (TableReachableIdleStaffs.ContainsKey(t))
        {
            if (TableReachableIdleStaffs[t].Count > 0)
            {
                return TableReachableIdleStaffs[t][UnityEngine.Random.Range(0, TableReachableIdleStaffs[t].Count)];
            }
            return null;
        }
        else
        {
            return null;
        }
    }

    public static Staff PickAvaialbleStaff(HostTable t)
    {
        if (HostTableReachableIdleStaffs.ContainsKey(t))
        {
            if (HostTableReachableIdleStaffs[t].Count > 0)
            {
                return HostTableReachableIdleStaffs[t][UnityEngine.Random.Range(0, HostTableReachableIdleStaffs[t].Count)];
            }
            return null;
        }
        else
        {
            return null;
        }
    }

    public static Staff PickAvaialbleStaff(ProductCounter t)
    {
        if (ProductCounterReachableIdleStaffs.ContainsKey(t))
        {
            if (ProductCounterReachableIdleStaffs[t].Count > 0)
            {
                return ProductCounterReachableIdleStaffs[t][UnityEngine.Random.Range(0, ProductCounterReachableIdleStaffs[t].Count)];
            }
            return null;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Creates the list for a facility the first time it is used and refuses duplicates, so a staff
    /// appears at most once per facility list. The five Add methods below share this pattern.
    /// </summary>
    public static void AddStaffToProductCounterReachableIdleList(ProductCounter pc, Staff s)
    {
        if (!ProductCounterReachableIdleStaffs.ContainsKey(pc))
        {
            ProductCounterReachableIdleStaffs[pc] = new List<Staff>();
        }

        if (!ProductCounterReachableIdleStaffs[pc].Contains(s))
        {
            ProductCounterReachableIdleStaffs[pc].Add(s);
        }
    }

    public static void AddStaffToProductCounterReachableNonIdleList(ProductCounter pc, Staff s)
    {
        if (!ProductCounterReachableNonIdleStaffs.ContainsKey(pc))
        {
            ProductCounterReachableNonIdleStaffs[pc] = new List<Staff>();
        }

        if (!ProductCounterReachableNonIdleStaffs[pc].Contains(s))
        {
            ProductCounterReachableNonIdleStaffs[pc].Add(s);
        }
    }

    public static void AddStaffToHostTableReachableIdleList(HostTable ht, Staff s)
    {
        if (!HostTableReachableIdleStaffs.ContainsKey(ht))
        {
            HostTableReachableIdleStaffs[ht] = new List<Staff>();
        }

        if (!HostTableReachableIdleStaffs[ht].Contains(s))
        {
            HostTableReachableIdleStaffs[ht].Add(s);
        }
    }

    public static void AddStaffToHostTableReachableNonIdleList(HostTable ht, Staff s)
    {
        if (!HostTableReachableNonIdleStaffs.ContainsKey(ht))
        {
            HostTableReachableNonIdleStaffs[ht] = new List<Staff>();
        }

        if (!HostTableReachableNonIdleStaffs[ht].Contains(s))
        {
            HostTableReachableNonIdleStaffs[ht].Add(s);
        }
    }

    public static void AddStaffToTableReachableIdleList(Table t, Staff s)
    {
        if (!TableReachableIdleStaffs.ContainsKey(t))
        {
            TableReachableIdleStaffs[t] = new List<Staff>();
        }

        if (!TableReachableIdleStaffs[t].Contains(s))
        {
            TableReachableIdleStaffs[t].Add(s);
        }
    }

    public static void AddStaffToTableReachableNonIdleList(Table t, Staff s)
    {
        if (!TableReachableNonIdleStaffs.ContainsKey(t))
        {
            TableReachableNonIdleStaffs[t] = new List<Staff>();
        }

        if (!TableReachableNonIdleStaffs[t].Contains(s))
        {
            TableReachableNonIdleStaffs[t].Add(s);
        }
    }

    /// <summary>
    /// Runs when a staff reports becoming idle. Every facility that lists it as busy now lists it
    /// as idle, so it keeps exactly the facilities it could reach. Only list contents change while
    /// each dictionary is iterated; the idle dictionaries gain keys, but they are not the ones
    /// being looped over.
    /// </summary>
    public static void AddStaffToIdleLists(Staff s)
    {
        foreach (KeyValuePair<ProductCounter, List<Staff>> kvp in ProductCounterReachableNonIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                AddStaffToProductCounterReachableIdleList(kvp.Key, s);
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<Table, List<Staff>> kvp in TableReachableNonIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                AddStaffToTableReachableIdleList(kvp.Key, s);
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<HostTable, List<Staff>> kvp in HostTableReachableNonIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                AddStaffToHostTableReachableIdleList(kvp.Key, s);
                kvp.Value.Remove(s);
            }
        }
    }

    /// <summary>
    /// Mirror of AddStaffToIdleLists: it moves the staff from every idle list to the matching busy
    /// list, so it can no longer be picked while keeping its reachability.
    /// </summary>
    public static void RemoveStaffFromIdleLists(Staff s)
    {
        foreach (KeyValuePair<ProductCounter, List<Staff>> kvp in ProductCounterReachableIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                AddStaffToProductCounterReachableNonIdleList(kvp.Key, s);
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<Table, List<Staff>> kvp in TableReachableIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                AddStaffToTableReachableNonIdleList(kvp.Key, s);
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<HostTable, List<Staff>> kvp in HostTableReachableIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                AddStaffToHostTableReachableNonIdleList(kvp.Key, s);
                kvp.Value.Remove(s);
            }
        }
    }

    /// <summary>
    /// Only staff in OnDutyActiveStaffs are purged. Inactive staff are expected to be out of the
    /// lists already, because onStaffSleep removes them when they go inactive.
    /// </summary>
    public static void RemoveAllStaffsFromAllReachableLists()
    {
        foreach (KeyValuePair<string, Staff> kvp in OnDutyActiveStaffs)
        {
            RemoveStaffFromAllReachableLists(kvp.Value);
        }
    }

    /// <summary>
    /// Drops the staff from all six facility dictionaries, idle and busy alike. Empty lists are
    /// left under their keys, and PickAvaialbleStaff treats an empty list as null.
    /// </summary>
    public static void RemoveStaffFromAllReachableLists(Staff s)
    {
        foreach (KeyValuePair<ProductCounter, List<Staff>> kvp in ProductCounterReachableIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<Table, List<Staff>> kvp in TableReachableIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<HostTable, List<Staff>> kvp in HostTableReachableIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<ProductCounter, List<Staff>> kvp in ProductCounterReachableNonIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<Table, List<Staff>> kvp in TableReachableNonIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                kvp.Value.Remove(s);
            }
        }

        foreach (KeyValuePair<HostTable, List<Staff>> kvp in HostTableReachableNonIdleStaffs)
        {
            if (kvp.Value.Contains(s))
            {
                kvp.Value.Remove(s);
            }
        }
    }

    /// <summary>
    /// Gives the same result as GetStaffFromOnDutyLists, but compares each Staff's ID by scanning
    /// the values rather than looking up by key.
    /// </summary>
    public static Staff GetActiveOrInactiveStaff(string staffID)
    {
        foreach (KeyValuePair<string, Staff> kvp in OnDutyActiveStaffs)
        {
            if (kvp.Value.ID == staffID)
            {
                return kvp.Value;
            }
        }

        foreach (KeyValuePair<string, Staff> kvp in OnDutyInactiveStaffs)
        {
            if (kvp.Value.ID == staffID)
            {
                return kvp.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects the counters whose idle list contains s, then keeps only counters whose product
    /// pool exists with quantity above zero, and returns one at random. It returns null when s
    /// reaches no counter or every reachable counter is empty.
    /// </summary>
    public static ProductCounter PickRandomProductCounterAvailableTo(Staff s)
    {
        List<ProductCounter> availableCounters = new List<ProductCounter>();

        foreach (KeyValuePair<ProductCounter, List<Staff>> kvp in ProductCounterReachableIdleStaffs)
        {
            List<Staff> staffs = kvp.Value;

            foreach (Staff ss in staffs)
            {
                if (ss == s)
                {
                    availableCounters.Add(kvp.Key);
                    break;
                }
            }
        }

        if (availableCounters.Count > 0)
        {
            //strip empty counter
            List<ProductCounter> fullPoolCounters = new List<ProductCounter>();

            foreach (ProductCounter counter in availableCounters)
            {
                if (counter.productPool != null && counter.productPool.quantity > 0)
                {
                    fullPoolCounters.Add(counter);
                }
            }

            if (fullPoolCounters.Count > 0)
                return fullPoolCounters[UnityEngine.Random.Range(0, fullPoolCounters.Count)];
            return null;

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Return seat gameobject belongs to this table
    /// </summary>
    public static GameObject[] GetAdditionalExcludedGOsFromTableTarget(Table t)
    {
        if (t && t.doesTableHaveAnyChair())
        {
            GameObject[] gos = new GameObject[1];

            foreach (Chair c in t.ownedChairs)
            {
                if (c.belongTo == t)
                {
                    gos[0] = c.gameObject;
                    break;
                }
            }

            return gos;
        }

        return null;
    }

    public static List<int> GetCellsToExclude(GameObject go)
    {
        return GetCellsToExclude(go, 1);
    }

    /// <summary>
    /// Returns every cell in the object's footprint obstructed cell pool. The result is an empty
    /// list when the object has no FootprintComponent in its children.
    /// </summary>
    public static List<int> GetCellsToExclude(GameObject go, int maxAllowedNumOccupation)
    {
        List<int> toRemove = new List<int>();

        FootprintComponent f = go.GetComponentInChildren<FootprintComponent>();

        if (f)
        {
            int[] pool = f.GetObstructedCellPool();

            for (int i = 0; i < pool.Length; i++)
            {
                int num = Store.CurrentStore.gridComponent.PathGrid.GetOccupation(pool[i]);
                toRemove.Add(pool[i]);
            }
        }

        return toRemove;
    }

    /// <summary>
    /// Makes every spawned staff, active or inactive, behave like a placeable grid item, for
    /// example while the furnishing system is in use. RemoveStaffsFromFurnishSys undoes the added
    /// parts.
    /// </summary>
    public static void IntegrateStaffsIntoFurnishSys()
    {
        foreach (KeyValuePair<string, Staff> kvp in OnDutyActiveStaffs)
        {
            IntegrateStaffIntoFurnishSys(kvp.Value);
        }

        foreach (KeyValuePair<string, Staff> kvp in OnDutyInactiveStaffs)
        {
            IntegrateStaffIntoFurnishSys(kvp.Value);
        }
    }

    private static void IntegrateStaffIntoFurnishSys(Staff staff)
    {
        // Every staff faces the same fixed 90 degree Y rotation here, replacing the random one
        // given at spawn.
        staff.transform.eulerAngles = new Vector3(0f, 90f, 0f);

        if (staff.collider == null)
        {
            BoxCollider bc = staff.gameObject.AddComponent<BoxCollider>();
            // The cube side is 90% of a grid cell, so adjoining staff colliders do not touch.
            float strait = Store.GridSize * 0.9f;
            bc.size = new Vector3(strait, strait, strait);
        }

        // ItemData and GridObject are added only once, because RemoveStaffFromFurnishSys does not
        // destroy them. On later passes the existing GridObject refetches the collider just added
        // again above.
        if (staff.GetComponent<ItemData>() == null)
        {
            GameController.AddItemData(staff.gameObject, GridObject.Type.Staff.ToString(), staff.ID);
            GameController.AddGridObject(staff.gameObject, GridObject.Type.Staff.ToString());
        }
        else
        {
            staff.GetComponent<GridObject>().fetechCollider();
        }

        if (staff.GetComponent<SimpleSelectableItem>() == null)
        {
            SimpleSelectableItem simpleSelectableItem = staff.gameObject.AddComponent<SimpleSelectableItem>();
            simpleSelectableItem.setBelongTo(staff.gameObject);
            simpleSelectableItem.p_normalNote = null;
            simpleSelectableItem.renderer = staff.renderer;
        }

        GridObject gridObj = staff.GetComponent<GridObject>();
        // Snaps the staff to its nearest grid. When that grid is taken, it uses the first
        // available surrounding grid. When nothing is free, it logs a warning and still places the
        // staff on the occupied grid.
        GridSystemSpace.Grid grid = gridObj.gridSystem.getNearestGrid(gridObj);

        if (!gridObj.gridSystem.isGridAvailable(grid.row, grid.col))
        {
            List<GridSystemSpace.Grid> availGrids = gridObj.gridSystem.getAvailableSurroundingGrids(grid.row, grid.col, true);

            if (availGrids != null && availGrids.Count > 0)
            {
                grid = availGrids[0];
            }
            else
            {
                Debug.LogWarning("No grid can be found for staff to fit in??");
            }
        }

        staff.transform.position = gridObj.gridSystem.getGridPosition(grid);
        Store.CurrentStore.furnishingSystem.registerGridObject(staff.gameObject);
    }

    public static void RemoveStaffsFromFurnishSys()
    {
        foreach (KeyValuePair<string, Staff> kvp in OnDutyActiveStaffs)
        {
            RemoveStaffFromFurnishSys(kvp.Value);
        }

        foreach (KeyValuePair<string, Staff> kvp in OnDutyInactiveStaffs)
        {
            RemoveStaffFromFurnishSys(kvp.Value);
        }
    }

    /// <summary>
    /// Destroys only the collider and the selectable component, so the ItemData and GridObject
    /// added by IntegrateStaffIntoFurnishSys remain for the next integration.
    /// </summary>
    private static void RemoveStaffFromFurnishSys(Staff staff)
    {
        Store.CurrentStore.furnishingSystem.unregisterGridObject(staff.gameObject);
        Destroy(staff.collider);
        Destroy(staff.gameObject.GetComponent<SimpleSelectableItem>());
    }

    public static void SaveStaffSaveData()
    {
        SaveStaffSaveData(true);
    }

    /// <summary>
    /// Writes only the versioned file. With safeSave false, or an empty or null roster, it writes
    /// nothing and logs the skip, so an empty dictionary never overwrites a saved roster.
    /// </summary>
    public static void SaveStaffSaveData(bool safeSave)
    {
        if (safeSave && StaffSaveDatas != null && StaffSaveDatas.Count > 0)
        {
            GameSerializer.SerializeObject<SerializableDictionary<string,StaffSaveData>>(StaffSaveDatas, CrossPlatformManager.DocumentRoot() + "StaffSaveDatas_versioned.xml", true);
        } else {
            Debug.LogWarning("Stop saving null or zero-lengh StaffSaveDatas");
            FlurryController.LogEvent("Stop saving null or zero-lengh StaffSaveDatas");
        }
    }

    /// <summary>
    /// A newly hired staff starts at level 0, Resting and off duty, marked as first time on duty,
    /// with both finish times set to GetTargetDateTime(0).
    /// </summary>
    public StaffSaveData createNewStaffSaveData(StaffData sd)
    {
        StaffSaveData ssd = new StaffSaveData();
        ssd.staffID = sd.staffID;
        ssd.currentLv = 0;
        ssd.staffDutyState = StaffDutyState.Resting;
        ssd.isOnDuty = false;
        ssd.isFirstTimeOnDuty = true;
        ssd.restFinishTime = TimeManager.GetTargetDateTime(0);
        ssd.workFinishTime = TimeManager.GetTargetDateTime(0);
        return ssd;
    }

    public static StaffSaveData GetStaffSaveData(StaffData sd)
    {
        return StaffSaveDatas[sd.staffID];
    }

    /// <summary>
    /// Charges the hire price, adds a save record only when none exists yet, then either puts the
    /// staff on duty or just saves. CheckCanOnDuty runs after the new record is added, but that
    /// record is off duty, so it does not count against the limit. Hire events and the quest
    /// registration happen after that step, whichever branch ran.
    /// </summary>
    public static void HireStaff(StaffData sd)
    {
        int lackingBasicCoin = 0;
        if (GameController.CanSpendCoins(sd.currencyType, (int)sd.hirePrice))
        {
            GameController.SpendCoins(sd.currencyType, (int)sd.hirePrice);
            AudioController.PlayOneShot((int)AudioController.Effects.SpendCoins);
            if (!StaffSaveDatas.ContainsKey(sd.staffID))
                StaffSaveDatas.Add(sd.staffID, _Instance.createNewStaffSaveData(sd));
            if (CheckCanOnDuty())
                StaffManager.SwitchDuty(sd);
            else
                SaveStaffSaveData();

            TutorSystem.ShowGameTips(TipsType.HireStaffTips);
            _Instance.filterStaffQuest("Staff", sd.staffID);

            if (OnFinishHireStaff != null) OnFinishHireStaff(sd.staffID);

            FlurryController.LogEvent("General Staff Data", "Hired", sd.staffName.ToString());
            FlurryController.LogEvent("Staff Hired");
            FlurryController.LogEvent("General Staff Data", "Num Of Hired Helper", StaffSaveDatas.Count.ToString());
            
        }
        else
        {
            if (sd.currencyType == CurrencyType.BasicCoin)
            {
                // The shortfall passed to the dialog is hire price minus current basic coins; a
                // price of 500 with 320 coins shows 180.
                lackingBasicCoin = sd.hirePrice - GameData.CurrentPlayerData.basicCoins;
                GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, lackingBasicCoin);
            } else {
                GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
            }
        }
    }

    /// <summary>
    /// The price comes from RecoverPrice before any state changes, so it reflects the current
    /// fatigue. The recovery currency is set by the definition's recoverCurrenyType: premium when
    /// it says so, basic otherwise.
    /// </summary>
    public static void RecoverStaff(StaffData sd)
    {
        StaffSaveData ssd = GetStaffSaveData(sd);
        int price = RecoverPrice(sd);
        int lackingBasicCoins = 0;
        CurrencyType currenyType = CurrencyType.PremiumCoin;
        bool canBuy = false;
        if (sd.recoverCurrenyType == CurrencyType.PremiumCoin)
        {
            currenyType = CurrencyType.PremiumCoin;
            if (GameController.CanSpendCoins(CurrencyType.PremiumCoin, price))
            {
                canBuy = true;
            }
            else
            {
                canBuy = false;
                GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
            }
        }
        else
        {
            currenyType = CurrencyType.BasicCoin;
            if (GameController.CanSpendCoins(CurrencyType.BasicCoin, price))
            {
                canBuy = true;
            }
            else
            {
                canBuy = false;
                lackingBasicCoins = price - GameData.CurrentPlayerData.basicCoins;
                GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, lackingBasicCoins);
            }
        }

        if (canBuy == true)
        {
            GameController.SpendCoins(currenyType, price);
            // Making rest finish now means the Working case of ChangeStaffDutyStats below adds no
            // buff time from the old rest period.
            ssd.restFinishTime = TimeManager.GetTargetDateTime(0);

            // Sleeping on-duty staff go back to Working and their spawned instance is reactivated.
            // Working staff get fresh work and rest times. Sleeping off-duty staff become
            // FullPowerAndOffDuty. Any other state is only saved.
            if (ssd.staffDutyState == StaffDutyState.Sleeping && ssd.isOnDuty)
            {
                ChangeStaffDutyStats(sd, StaffDutyState.Working);
                _Instance.onStaffWakeUp(sd.staffID);
            }
            else if (ssd.staffDutyState == StaffDutyState.Working)
            {
                ChangeStaffDutyStats(sd, StaffDutyState.Working);
            }
            else if (ssd.staffDutyState == StaffDutyState.Sleeping && !ssd.isOnDuty)
            {
                ChangeStaffDutyStats(sd, StaffDutyState.FullPowerAndOffDuty);
            }
            else
            {
                SaveStaffSaveData();
            }

            if (OnRecoveredStaff != null) OnRecoveredStaff(sd.staffID);

            FlurryController.LogEvent("General Staff Data", "Coin type used in Recovery", currenyType.ToString());
            FlurryController.LogEvent("Staff Recovery");
            FlurryController.LogEvent("Individual Staff Data", StaffDatasMap[ssd.staffID].staffName, "Recover");

            if (currenyType == CurrencyType.PremiumCoin)
            {
                FlurryController.LogEvent("General Staff Data", "Premium Coins used in Each Recovery", price.ToString());
            }

            AudioController.PlayOneShot((int)AudioController.Effects.Balloons);
        }

    }

    /// <summary>
    /// Charges the upgrade price of the current level, then raises the level, clamped to the last
    /// entry of staffLvData. The extra health of the new level extends the current work finish
    /// time.
    /// </summary>
    public static void TrainStaff(StaffData sd)
    {
        StaffSaveData ssd = GetStaffSaveData(sd);
        int lackingBasicCoins = 0;

        if (GameController.CanSpendCoins(sd.staffLvData[ssd.currentLv].currencyType, (int)sd.staffLvData[ssd.currentLv].upgradePrice))
        {
            GameController.SpendCoins(sd.staffLvData[ssd.currentLv].currencyType, (int)sd.staffLvData[ssd.currentLv].upgradePrice);

            ssd.currentLv++;
            AudioController.PlayOneShot((int)AudioController.Effects.End);

            if (ssd.currentLv > sd.staffLvData.Length - 1)
            {
                ssd.currentLv = sd.staffLvData.Length - 1;
            }

            // The added time is the health gained times workSecPerHealth. Going from health 10 to
            // 12 with workSecPerHealth 60 pushes workFinishTime 120 further out than the time it
            // had left.
            ssd.workFinishTime = TimeManager.GetTargetDateTime((int)Mathf.Round(TimeManager.GetRemainingTime(ssd.workFinishTime) + (sd.staffLvData[ssd.currentLv].health - sd.staffLvData[ssd.currentLv - 1].health) * sd.workSecPerHealth));

            FlurryController.LogEvent("General Staff Data", "Staff Level", ssd.currentLv.ToString());
            FlurryController.LogEvent("Staff Level Up");
            FlurryController.LogEvent("Individual Staff Data", StaffDatasMap[ssd.staffID].staffName, "Level Up");
            SaveStaffSaveData();
        }
        else
        {
            if (sd.staffLvData[ssd.currentLv].currencyType == CurrencyType.BasicCoin)
            {
                int p = (int)sd.staffLvData[ssd.currentLv].upgradePrice;
                lackingBasicCoins = p - GameData.CurrentPlayerData.basicCoins;
                GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, lackingBasicCoins);
            }
            else
            {
                GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
            }
        }
    }

    public static void ChangeStaffDutyStats(StaffData sd, StaffDutyState sds)
    {
        ChangeStaffDutyStats(sd, sds, true);
    }

    /// <summary>
    /// Sets the new state, then recomputes the timers from workingTime, which is the 10800 base
    /// plus health times workSecPerHealth. ratio is workingTime divided by recoverNeedSec. With
    /// health 10, workSecPerHealth 60 and recoverNeedSec 3800: workingTime is 11400 and ratio is 3.
    /// The record is saved unless save is false.
    /// </summary>
    public static void ChangeStaffDutyStats(StaffData sd, StaffDutyState sds, bool save)
    {
        StaffSaveData ssd = GetStaffSaveData(sd);
        ssd.staffDutyState = sds;

        int workingTime = staffBaseWorkingTime() + sd.staffLvData[ssd.currentLv].health * sd.workSecPerHealth;
        float ratio = (float)workingTime / sd.recoverNeedSec;
        int addedBuffTime = 0;

        switch (sds)
        {
            case StaffDutyState.Resting:
                // Rest lasts the work already used divided by ratio. With 5400 of 11400 remaining,
                // 6000 is used, so rest is 6000 / 3 = 2000.
                ssd.workRemainingTime = (int)Mathf.Round(TimeManager.GetRemainingTime(ssd.workFinishTime));
                int restTime = (int)Mathf.Round((workingTime - ssd.workRemainingTime) / ratio);
                ssd.restFinishTime = TimeManager.GetTargetDateTime(restTime);
                break;
            case StaffDutyState.Sleeping:
                // Sleeping only moves the spawned staff to the inactive list. Timers are left as
                // they are.
                _Instance.onStaffSleep(sd.staffID);
                break;
            case StaffDutyState.Working:
                // Time left on the rest timer, scaled by ratio, counts as a buff that shortens the
                // new shift. An unfinished rest with 1000 left gives 3000, so work finishes in
                // 11400 - 3000 = 8400. A rest that has already passed gives a negative value,
                // which is clamped to 0.
                addedBuffTime = (int)Mathf.Round(TimeManager.GetRemainingTime(ssd.restFinishTime) * ratio);

                if (addedBuffTime < 0)
                {
                    addedBuffTime = 0;
                }

                ssd.workFinishTime = TimeManager.GetTargetDateTime(workingTime - addedBuffTime);
                // Rest is set to end recoverNeedSec after work ends: 8400 + 3800 = 12200 from now
                // in the example.
                ssd.restFinishTime = TimeManager.GetTargetDateTime((int)Mathf.Round(TimeManager.GetRemainingTime(ssd.workFinishTime) + sd.recoverNeedSec));
                break;
            case StaffDutyState.WaitWakeUp:
                break;
            case StaffDutyState.FullPowerAndOffDuty:
                // addedBuffTime is computed and clamped here but not used afterwards. The only
                // lasting change is that rest finishes now.
                addedBuffTime = (int)Mathf.Round(TimeManager.GetRemainingTime(ssd.restFinishTime));

                if (addedBuffTime < 0)
                {
                    addedBuffTime = 0;
                }

                ssd.restFinishTime = TimeManager.GetTargetDateTime(0);
                break;
        }

        if (save)
        {
            SaveStaffSaveData();
        }
    }

    /// <summary>
    /// Toggles duty based on the saved flag and state. Off-duty Resting or FullPowerAndOffDuty
    /// staff go to Working and spawn. On-duty Sleeping staff leave duty with the state still
    /// Sleeping. On-duty Working staff start Resting. On-duty WaitWakeUp staff become
    /// FullPowerAndOffDuty. The despawning branches call offDutyStaffClicked only after the state
    /// change is saved.
    /// </summary>
    public static void SwitchDuty(StaffData sd)
    {
        StaffSaveData ssd = GetStaffSaveData(sd);
        if (!ssd.isOnDuty && ssd.staffDutyState == StaffDutyState.Resting)
        {
            ssd.isOnDuty = true;
            // isOnDuty is set before ChangeStaffDutyStats saves, so the saved record already shows
            // the staff on duty when the spawn happens.
            ChangeStaffDutyStats(sd, StaffDutyState.Working);
            _Instance.onDutyStaffClicked(sd.staffID);

            if (ssd.isFirstTimeOnDuty)
            {
                // Cleared after the spawn, because SetStaffOnDuty reads isFirstTimeOnDuty to
                // decide whether to spawn beside the host table.
                ssd.isFirstTimeOnDuty = false;
            }
        }
        else if (ssd.isOnDuty && ssd.staffDutyState == StaffDutyState.Sleeping)
        {
            ssd.isOnDuty = false;
            _Instance.DispatchSleepToggleEvent();
            ChangeStaffDutyStats(sd, StaffDutyState.Sleeping);
            _Instance.offDutyStaffClicked(sd.staffID);
        }
        else if (ssd.isOnDuty && ssd.staffDutyState == StaffDutyState.Working)
        {
            ssd.isOnDuty = false;
            ChangeStaffDutyStats(sd, StaffDutyState.Resting);
            _Instance.offDutyStaffClicked(sd.staffID);
        }
        else if (ssd.isOnDuty && ssd.staffDutyState == StaffDutyState.WaitWakeUp)
        {
            ssd.isOnDuty = false;
            ChangeStaffDutyStats(sd, StaffDutyState.FullPowerAndOffDuty);
            _Instance.offDutyStaffClicked(sd.staffID);
        }
        else if (!ssd.isOnDuty && ssd.staffDutyState == StaffDutyState.FullPowerAndOffDuty) // for battling the case where "isOnDuty toggling" failed to happen
        {
            ssd.isOnDuty = true;
            ChangeStaffDutyStats(sd, StaffDutyState.Working);
            _Instance.onDutyStaffClicked(sd.staffID);
        } else {
            Debug.Log("Should not be happening");
        }
    }

    /// <summary>
    /// Always sets Working, which resets the work and rest timers. Only staff that are on duty are
    /// reactivated in the scene and logged.
    /// </summary>
    public static void WakeUpStaff(StaffData sd)
    {
        StaffSaveData ssd = GetStaffSaveData(sd);
        ChangeStaffDutyStats(sd, StaffDutyState.Working);

        if (ssd.isOnDuty)
        {
            _Instance.onStaffWakeUp(sd.staffID);
            
            FlurryController.LogEvent("General Staff Data", "Staff Wake Up Btn Clicked", StaffDatasMap[ssd.staffID].staffName);
            FlurryController.LogEvent("Staff Wake Up Btn Clicked");
            FlurryController.LogEvent("Individual Staff Data", StaffDatasMap[ssd.staffID].staffName, "Wake Up");
        }
    }

    public static void FinishResting(StaffData sd, bool save)
    {
        ChangeStaffDutyStats(sd, StaffDutyState.FullPowerAndOffDuty, save);
    }

    /// <summary>
    /// Price scales with fatigue. A Resting staff pays in proportion to the rest left over
    /// recoverNeedSec. Any other state pays in proportion to the work already used. The result is
    /// clamped between 1 and recoverPrice. Example: workingTime 11400 with 2850 work left gives a
    /// ratio of 0.75, so a recoverPrice of 20 costs 15.
    /// </summary>
    public static int RecoverPrice(StaffData sd)
    {
        StaffSaveData ssd = GetStaffSaveData(sd);
        int workingTime = staffBaseWorkingTime() + sd.workSecPerHealth * sd.staffLvData[ssd.currentLv].health;
        int remainRestTime = (int)Mathf.Round(TimeManager.GetRemainingTime(ssd.workFinishTime));

        float ratioTimeToPrice = (float)workingTime / sd.recoverNeedSec;
        int addedBuffTime = (int)Mathf.Round(TimeManager.GetRemainingTime(ssd.restFinishTime) * ratioTimeToPrice);

        // When the work timer has already run out, the remaining work is treated as workingTime
        // minus the buff that the rest timer would give, as ChangeStaffDutyStats' Working case
        // would compute it.
        if (remainRestTime <= 0)
        {
            remainRestTime = workingTime - addedBuffTime;
        }

        float ratio = 0;

        if (ssd.staffDutyState == StaffDutyState.Resting)
        {
            ratio = TimeManager.GetRemainingTime(ssd.restFinishTime) / sd.recoverNeedSec;
        }
        else
        {
            ratio = (float)(workingTime - remainRestTime) / (float)workingTime;
        }

        int recoverAmount = Mathf.Clamp((int)Mathf.Round(sd.recoverPrice * ratio), 1, sd.recoverPrice);
        return recoverAmount;

    }

    /// <summary>
    /// Counts save records marked on duty, including sleeping ones, against staffLimit. With 10
    /// already on duty it returns false.
    /// </summary>
    public static bool CheckCanOnDuty()
    {
        int onDutyCount = 0;

        foreach (var kvp in StaffSaveDatas)
        {
            if (kvp.Value.isOnDuty)
            {
                onDutyCount++;
            }
        }

        return (onDutyCount < _Instance.staffLimit);
    }

    #region For callback of buttons in AvatarTooltipController

    private void onDutyStaffClicked(string staffID)
    {
        SetStaffOnDuty(staffID, true, true);
    }

    private void offDutyStaffClicked(string staffID)
    {
        SetStaffOnDuty(staffID, false, false);
    }

    /// <summary>
    /// Does nothing for staff that are not spawned. For an active staff it moves it to the inactive
    /// list, removes it from every facility list so it gets no tasks, shows it sleeping, and
    /// updates the sleeping count.
    /// </summary>
    private void onStaffSleep(string staffID)
    {
        if (OnDutyInactiveStaffs.ContainsKey(staffID))
        {
            Debug.LogWarning("Warning: Staff with staffID: " + staffID + " is already inactive.");
            return;
        }

        if (OnDutyActiveStaffs.ContainsKey(staffID))
        {
            Staff s = OnDutyActiveStaffs[staffID];
            SwitchOnDutyStaffActiveList(s);
            RemoveStaffFromAllReachableLists(s);
            s.setSleep(true);
            DispatchSleepToggleEvent();
        }
    }

    /// <summary>
    /// Requires the staff to be in OnDutyInactiveStaffs; otherwise the indexer throws
    /// KeyNotFoundException. After reactivation it re-runs path checks, since onStaffSleep removed
    /// its reachability.
    /// </summary>
    private void onStaffWakeUp(string staffID)
    {
        if (OnDutyActiveStaffs.ContainsKey(staffID))
        {
            Debug.LogWarning("Warning: Staff with staffID: " + staffID + " is already active.");
            return;
        }

        Staff s = OnDutyInactiveStaffs[staffID];
        SwitchOnDutyStaffActiveList(s);
        CheckPath(s);
        s.toNextPresetState();
        if(OnWakeUpStaff !=null) OnWakeUpStaff(staffID);
        DispatchSleepToggleEvent();
    }

    #endregion

    /// <summary>
    /// Runs on Start and every LateUpdate. For the player's own shop, it sends on-duty staff whose
    /// work finish time has passed to Sleeping, unless they are already Sleeping or WaitWakeUp.
    /// Only field values of the records change, not the dictionary, so the foreach stays valid.
    /// </summary>
    private void checkStaffStats()
    {
        if (!_isOnStaffBook && GameData.IsCurrentPlayerShop() && StaffSaveDatas != null)
        {
            foreach (KeyValuePair<string, StaffSaveData> kvp in StaffSaveDatas)
            {
                if (StaffSaveDatas[kvp.Key].isOnDuty && TimeManager.GetRemainingTime(StaffSaveDatas[kvp.Key].workFinishTime) < 0 && StaffSaveDatas[kvp.Key].staffDutyState != StaffDutyState.Sleeping && StaffSaveDatas[kvp.Key].staffDutyState != StaffDutyState.WaitWakeUp)
                {
                    ChangeStaffDutyStats(getStaffData(kvp.Key), StaffDutyState.Sleeping);
                }
            }
        }
    }

    public static void SwitchStaffBook(bool isOn)
    {
        _isOnStaffBook = isOn;
    }

    /// <summary>
    /// Linear scan that keeps the last match, so if an ID repeats in StaffDatas the later
    /// definition is returned. It returns null when none matches.
    /// </summary>
    private StaffData getStaffData(string staffID)
    {
        StaffData sd = null;

        for (int i = 0; i < StaffDatas.Count; i++)
        {
            if (staffID == StaffDatas[i].staffID)
            {
                sd = StaffDatas[i];
            }
        }

        return sd;
    }

    /// <summary>
    /// Every staff works for at least 60 * 3 * 60 = 10800 before health bonuses are added.
    /// </summary>
    public static int staffBaseWorkingTime()
    {
        int minute = 60;
        return minute * 3 * minute;
    }

    /// <summary>
    /// Stores the work time left for each on-duty staff that is not Sleeping, never below 0, and
    /// stores 0 for all others, then saves.
    /// </summary>
    public static void LeaveAppStaffRemainingTimeChecking()
    {
        foreach (KeyValuePair<string, StaffSaveData> kvp in StaffSaveDatas)
        {
            if (kvp.Value.isOnDuty && kvp.Value.staffDutyState != StaffDutyState.Sleeping)
            {
                kvp.Value.workRemainingTime = (int)Mathf.Max(TimeManager.GetRemainingTime(kvp.Value.workFinishTime), 0);
            }
            else
            {
                kvp.Value.workRemainingTime = 0;
            }
        }

        SaveStaffSaveData();
    }

    /// <summary>
    /// Sends the number of staff in the inactive list, which means sleeping or waiting to wake, to
    /// OnHaveStaffSleeping.
    /// </summary>
    public void DispatchSleepToggleEvent()
    {
        OnHaveStaffSleeping(OnDutyInactiveStaffs.Count);
    }
}
