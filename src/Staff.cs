/*
 * Runs one staff member as a per-frame state machine that takes service tasks, walks to targets,
 * serves products and sleeps. Each Update first makes any timed transition, then runs the current
 * state's per-frame check, then picks an animation. changeState runs a state's entry actions and
 * sets nextState, and toNextPresetState follows that preset when a timer expires, a rotation
 * completes or a per-frame check decides. Tasks arrive through setServiceTask, and abandoned tasks
 * are re-queued with StaffServiceManager. Walking uses forced-open pathfinding nodes keyed by ID,
 * and the static walk-arrival and training events are filtered by this staff's object or ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Staff : MonoBehaviour
{
    /// <summary>
    /// Signature of the static OnStaffBecameIdle event, which passes the staff that entered Idle.
    /// </summary>
    public delegate void StaffDelegate(Staff staff);

    [HideInInspector]
    public string ID;
    public StaffState state;
    /// <summary>
    /// Where toNextPresetState goes next; most entry actions in changeState overwrite it.
    /// </summary>
    public StaffState nextState;
    public Transform pt_productCarried;
    public Product productBeingCarried;
    private ServiceTask _currentServiceTask;
    /// <summary>
    /// Read only by patrolToTaskTarget to decide whether the chair cells saved by an earlier
    /// ProductServing task are reserved again.
    /// </summary>
    private ServiceTask _previousServiceTask;
    private GameObject _taskTarget;
    private float _rotationTime;
    private float _productPrepartionTime;
    /// <summary>
    /// Absolute Time.time at which checkToNextState advances the state; -1 disables the timer.
    /// </summary>
    private float _toNextStateTime = -1;
    /// <summary>
    /// Compared with a squared distance, so a value of 2 means arrival within about 1.41 units, and
    /// a value of 1 means 1 unit.
    /// </summary>
    public float detectDestinationReachedRadius = 1f;

    public Interaction_Patrol patrolAgent;
    public PathAgentComponent pathAgent;
    private SimplePathSteerable _steerAgent;
    private SimpleWalkAgentComponent _simpleWalkAgent;
    /// <summary>
    /// One iTween hash reused by every lookAt; its oncomplete entry makes iTween call
    /// onITweenMoveComplete on this object when a rotation ends.
    /// </summary>
    private Hashtable _rotateHash;
    private Transform _moveDestination;
    /// <summary>
    /// True from lookAt until onITweenMoveComplete; while set, animate forces the idle clip.
    /// </summary>
    private bool _isRotating;

    [HideInInspector]
    public float tipsChance;
    [HideInInspector]
    public float tipsQuantityRatio;
    [HideInInspector]
    public float makeCustomerHappyChance;
    [HideInInspector]
    public float makeCustomerHappyPower;

    public Animation animation;
    private GameObject _eff_sleeping;
    public static string SleepingEffPath = "prefabs/visual/particle_sleeping";

    public Renderer renderer;
    public Texture t_normal;
    public Texture t_sleeping;

    /// <summary>
    /// Static, so subscribers hear every staff's change to Idle, not just one instance.
    /// </summary>
    public static event StaffDelegate OnStaffBecameIdle;

    private Store _store;
    private ProductCounter _targetProductCounter;
    private HostTable _targetHostTable;

    private List<int> _previousStateExcludedCells = new List<int>();
    /// <summary>
    /// Cells around extra tables found for the last table target, kept so the next task can reserve
    /// them again.
    /// </summary>
    private List<int> _toBeExcludedChairCells = new List<int>();

    private void Awake()
    {
        // Built once so lookAt only needs to set time and target.
        _rotateHash = iTween.Hash("oncomplete", "onITweenMoveComplete");
        _steerAgent = GetComponent(typeof(SimplePathSteerable)) as SimplePathSteerable;
        _simpleWalkAgent = GetComponent<SimpleWalkAgentComponent>();
    }

    /// <summary>
    /// Order matters: the stats need ID, and the Init state set last picks Idle or Sleeping, which
    /// the first Update then enters through act.
    /// </summary>
    public void init(Store s, string id)
    {
        _store = s;
        ID = id;
        initStat();
        registerListeners();
        changeState(StaffState.Init);
    }

    public void initStat()
    {
        // Looks up this staff's level data by ID and the current level stored in the save data.
        StaffLvData datas = StaffManager.StaffDatasMap[ID].staffLvData[StaffManager.StaffSaveDatas[ID].currentLv];
        // The single speed level drives walk speed, rotation time and preparation time, each
        // scaled between its own limits.
        _simpleWalkAgent.m_maxSpeed = GetAbility(datas.speed, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.Speed]);
        _rotationTime = GetAbility(datas.speed, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.RotationTime]);
        _productPrepartionTime = GetAbility(datas.speed, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.ProductPreparationTime]);
        tipsChance = GetAbility(datas.bonusTips, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsChance]);
        tipsQuantityRatio = GetAbility(datas.bonusTips, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsQuantityRatio]);
        makeCustomerHappyChance = GetAbility(datas.bonusHappiness, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.MakeCustomerHappyChance]);
        makeCustomerHappyPower = GetAbility(datas.bonusHappiness, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.MakeCustomerHappyPower]);
    }

    /// <summary>
    /// Linear interpolation from minAbility at level 1 to maxAbility at maxLv. For example, min 2,
    /// max 6, maxLv 5 and level 3 give 2 + 4 * 2 / 4 = 4.
    /// </summary>
    public static float GetAbility(int currentAbilityLv, StaffAbilityLimitData abilityData)
    {
        return abilityData.minAbility + (abilityData.maxAbility - abilityData.minAbility) * (currentAbilityLv - 1) / (abilityData.maxLv - 1);
    }

    private void registerListeners()
    {
        // Both events are static, so each handler checks that the event concerns this staff.
        SimpleWalkAgentComponent.OnNodeArrived += OnDestinationReached;
        StaffBookController.OnStaffTrained += OnStaffTrained;
    }

    private void removeListeners()
    {
        SimpleWalkAgentComponent.OnNodeArrived -= OnDestinationReached;
        StaffBookController.OnStaffTrained -= OnStaffTrained;
    }

    private void Update()
    {
        // The timer runs first so that act and animate in the same frame see the state it may have
        // entered.
        checkToNextState();
        act();
        animate();
    }

    private void animate()
    {
        // A rotation in progress overrides the state's own clip.
        if (_isRotating)
        {
            animation.CrossFade("idle0");
            return;
        }
        switch (state)
        {
            case StaffState.Idle:
            case StaffState.ProductPreparation:
            case StaffState.StayAtCustomerTable:
                animation.CrossFade("idle0");
                break;
            case StaffState.DoingReception:
                animation.CrossFade("reception0");
                break;
            case StaffState.GoToCustomerTable:
                animation.CrossFade("walk1");
                break;
            case StaffState.Sleeping:
                animation.CrossFade("sleep0");
                break;
            default:
                animation.CrossFade("walk0");
                break;
        }
    }

    /// <summary>
    /// Only states with pending work have a per-frame handler; Sleeping and StayAtCustomerTable
    /// wait for setSleep or a coroutine.
    /// </summary>
    public void act()
    {
        switch (state)
        {
            case StaffState.Init:
                init();
                break;
            case StaffState.Idle:
                idle();
                break;
            case StaffState.GoToHostTable:
                goToHostTable();
                break;
            case StaffState.DoingReception:
                doingReception();
                break;
            case StaffState.GoToProductCounter:
                goToProductCounter();
                break;
            case StaffState.ProductPreparation:
                productPreparation();
                break;
            case StaffState.GoToCustomerTable:
                goToCustomerTable();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Init lasts one frame, then moves to the Idle or Sleeping preset chosen when Init was
    /// entered.
    /// </summary>
    private void init()
    {
        toNextPresetState();
    }

    private void idle()
    {
    }

    private void goToHostTable()
    {
    }

    private void doingReception()
    {
    }

    private void goToProductCounter()
    {
        // If the counter ran out while the staff was walking, the task is re-queued and the staff
        // goes Idle.
        if (_targetProductCounter.productPool == null || _targetProductCounter.productPool.quantity == 0)
        {
            abandonTaskAssigned();
        }
        else
        {
            // On arrival the staff stops walking, snaps to a free grid cell and turns to the
            // counter; onITweenMoveComplete then enters ProductPreparation.
            if ((_taskTarget.transform.position - transform.position).sqrMagnitude <= detectDestinationReachedRadius)
            {
                stopPatrol();
                moveToValidPosition(true);
                lookAt(_taskTarget.transform);
            }
        }
    }

    private void productPreparation()
    {
    }

    private void goToCustomerTable()
    {
        // Entering GoToCustomerTable found no table and preset Idle, so the staff leaves on the
        // first frame.
        if (nextState == StaffState.Idle)
        {
            toNextPresetState();
        }
        else
        {
            // On arrival the staff turns to the table; the rotation callback marks it at site and
            // enters StayAtCustomerTable.
            if ((_taskTarget.transform.position - transform.position).sqrMagnitude <= detectDestinationReachedRadius)
            {
                stopPatrol();
                lookAt(_taskTarget.transform);
            }
        }
    }

    /// <summary>
    /// StayAtCustomerTable lasts one frame before following its Idle preset.
    /// </summary>
    private IEnumerator stayAtCustomerTableForAFrame()
    {
        yield return null;
        toNextPresetState();
    }

    /// <summary>
    /// A staff in reception is put back on the idle lists one frame later, because setServiceTask
    /// accepts reassignment from DoingReception.
    /// </summary>
    private IEnumerator enterStaffIdleListAfterAFrame()
    {
        yield return null;
        StaffManager.AddStaffToIdleLists(this);
    }

    /// <summary>
    /// state is assigned only after the entry actions, so code inside a case still sees the
    /// previous state.
    /// </summary>
    public void changeState(StaffState ss)
    {
        switch (ss)
        {
            case StaffState.Init:
                setToNextStateTime(-1);
                // The saved active flag decides whether the staff starts working or asleep.
                if (StaffManager.CheckStaffActiveFromSave(ID))
                {
                    setNextPresetState(StaffState.Idle);
                }
                else
                {
                    setNextPresetState(StaffState.Sleeping);
                }
                break;

            case StaffState.Idle:
                setToNextStateTime(-1);
                // Clears the duty on the last task target so that object no longer lists this
                // staff.
                removeTaskTargetDuty();
                removeSleepingEffect();
                // The null check covers the case where no listener has subscribed to the event.
                if (OnStaffBecameIdle != null)
                {
                    OnStaffBecameIdle(this);
                }
                break;

            case StaffState.GoToHostTable:
                setToNextStateTime(-1);
                setNextPresetState(StaffState.DoingReception);
                removeCarryingProduct();
                // _taskTarget must be set before patrolToTaskTarget, which reads it for the
                // destination and the excluded cells.
                setTaskTarget(_currentServiceTask.target.gameObject, ss);
                patrolToTaskTarget();
                moveToValidPosition(true);
                break;

            case StaffState.DoingReception:
                // There is no timer or preset here, so the staff stays in reception until a new
                // task arrives.
                StartCoroutine(enterStaffIdleListAfterAFrame());
                setToNextStateTime(-1);
                break;


            case StaffState.GoToProductCounter:
                setToNextStateTime(-1);
                setNextPresetState(StaffState.ProductPreparation);
                removeTaskTargetDuty();
                moveToValidPosition(true);
                setTaskTarget(_currentServiceTask.target.gameObject, ss);
                patrolToTaskTarget();
                break;

            case StaffState.ProductPreparation:
                // Takes one unit from the counter through the Store, destroys any product already
                // held and attaches a new copy to the carry point.
                Product p = _store.consumeProduct(_targetProductCounter, 1);
                removeCarryingProduct();
                productBeingCarried = Instantiate(p, pt_productCarried.transform.position, pt_productCarried.transform.rotation) as Product;
                productBeingCarried.transform.parent = pt_productCarried;
                // Timed exit: with a preparation time of 2 s entered at Time.time 10,
                // checkToNextState moves to GoToCustomerTable at 12.
                setToNextStateTime(_productPrepartionTime + Time.time);
                setNextPresetState(StaffState.GoToCustomerTable);
                break;


            case StaffState.GoToCustomerTable:
                setToNextStateTime(-1);
                // The destination is the table the customer uses now; without one, the task is
                // re-queued and the Idle preset ends the state next frame.
                if (_currentServiceTask.customer.getTableUsed() != null)
                {
                    setNextPresetState(StaffState.StayAtCustomerTable);
                    setTaskTarget(_currentServiceTask.customer.getTableUsed().gameObject, ss);
                    patrolToTaskTarget();
                }
                else
                {
                    Debug.LogWarning("Customer does not use table now?");
                    abandonTaskAssigned(false);
                    setNextPresetState(StaffState.Idle);
                }
                break;
            case StaffState.StayAtCustomerTable:
                setToNextStateTime(-1);
                setNextPresetState(StaffState.Idle);
                // The coroutine follows the Idle preset one frame later.
                StartCoroutine(stayAtCustomerTableForAFrame());
                break;

            // The Idle preset lets setSleep(false) wake the staff to Idle. The task is re-queued
            // without the nested change to Idle.
            case StaffState.Sleeping:
                setToNextStateTime(-1);
                setNextPresetState(StaffState.Idle);
                moveToValidPosition(false);
                createSleepingEffect();
                abandonTaskAssigned(false);
                break;
            default:
                break;
        }
        state = ss;
    }

    public void checkToNextState()
    {
        // -1 is the sentinel for no timed transition.
        if (_toNextStateTime != -1 && Time.time >= _toNextStateTime)
        {
            toNextPresetState();
        }
    }

    public void toNextPresetState()
    {
        changeState(nextState);
    }

    public void setNextPresetState(StaffState cs)
    {
        nextState = cs;
    }

    public void setToNextStateTime(float t)
    {
        _toNextStateTime = t;
    }

    /// <summary>
    /// Only a real change acts: sleeping when awake, or waking into the preset Idle when asleep.
    /// Repeated calls do nothing.
    /// </summary>
    public void setSleep(bool b)
    {
        if (state != StaffState.Sleeping && b == true)
        {
            changeState(StaffState.Sleeping);
        }
        else if (state == StaffState.Sleeping && b == false)
        {
            toNextPresetState();
        }
    }

    #region Service Task

    public void setServiceTask(ServiceTask st)
    {
        // A staff doing reception may be reassigned directly. In any other state the task is
        // refused, only a warning is logged, and the current task is kept.
        if (state == StaffState.Idle || state == StaffState.DoingReception)    //for reception
        {
            // The previous task is kept so patrolToTaskTarget can carry over chair cells from a
            // ProductServing task.
            _previousServiceTask = _currentServiceTask;
            _currentServiceTask = st;
            // Other task types replace the current task but leave the state unchanged.
            switch (_currentServiceTask.type)
            {
                case ServiceType.Reception:
                    changeState(StaffState.GoToHostTable);
                    break;
                case ServiceType.ProductServing:
                    changeState(StaffState.GoToProductCounter);
                    break;
            }
        }
        else
        {
            Debug.LogWarning("Staff is not inited or it is performing another task, can't assign task");
        }
    }

    private void OnDestinationReached(SimpleWalkAgentComponent swac)
    {
        // The arrival event is static and fires for every walker, so only this staff's own
        // arrivals count.
        if (swac.gameObject == gameObject)
        {
            switch (state)
            {
                case StaffState.GoToHostTable:
                    // Turning to the focus point starts the rotation whose completion enters
                    // DoingReception.
                    lookAt(_targetHostTable.focusPoint);
                    break;
            }
        }
    }

    /// <summary>
    /// Invoked by iTween when a LookTo started in lookAt finishes; it clears the rotating flag and
    /// completes arrival for the walking states.
    /// </summary>
    private void onITweenMoveComplete()
    {
        _isRotating = false;
        switch (state)
        {
            case StaffState.GoToHostTable:
                (_taskTarget.GetComponent(typeof(StaffServeable)) as StaffServeable).setStaffAtSite(true);
                toNextPresetState();
                break;
            case StaffState.GoToProductCounter:
                toNextPresetState();
                break;
            case StaffState.GoToCustomerTable:
                (_taskTarget.GetComponent(typeof(StaffServeable)) as StaffServeable).setStaffAtSite(true);
                toNextPresetState();
                break;
            default:
                break;
        }
    }


    private void OnStaffTrained(string staffID)
    {
        if (staffID == ID)
        {
            initStat();
        }
    }

    /// <summary>
    /// If the nearest grid cell is occupied, the staff jumps to a free neighbouring cell; a free
    /// cell leaves the position unchanged.
    /// </summary>
    private void moveToValidPosition(bool compareInAngle)
    {
        // Always uses the first grid system of the current store.
        GridSystem g = Store.CurrentStore.furnishingSystem.gridSystems[0];
        GridSystemSpace.Grid startGrid = g.getNearestGrid(transform.position.x, transform.position.z);
        if (!g.isGridAvailable(startGrid.row, startGrid.col))
        {
            if (startGrid.ownedGridObject)
            {
                if (startGrid.ownedGridObject.GetComponent<HostTable>())    //Host table, no need to jump.
                    return;
                if (startGrid.ownedGridObject.GetComponent<Chair>())        //Stay in chair, no need to jump.
                    return;
            }

            // The neighbouring free cells come from the grid; with none, the staff stays put and a
            // warning is logged.
            List<GridSystemSpace.Grid> availableGrids = g.getAvailableSurroundingGrids(startGrid.row, startGrid.col, false);
            if (availableGrids.Count == 0)
            {
                Debug.LogWarning("No valid grid");
                return;
            }
            Vector3 tar = transform.position;
            if (compareInAngle)
            {
                float minAngle = float.PositiveInfinity;
                foreach (GridSystemSpace.Grid grid in availableGrids)
                {
                    Vector3 gridPos = g.getGridPosition(grid);
                    float a = Vector3.Angle(transform.forward, transform.position - gridPos);
                    if (a < minAngle) { minAngle = a; tar = gridPos; }
                }
                transform.position = tar;
            }
            else
            {
                // Otherwise the first free cell in list order is used.
                transform.position = g.getGridPosition(availableGrids[0]);
            }
        }
    }
    #endregion

    #region Position & Rotation
    private void createSleepingEffect()
    {
        renderer.material.mainTexture = t_sleeping;
        // The effect is created once and reused while it exists; only the texture is swapped on
        // each call.
        if (_eff_sleeping == null)
        {
            _eff_sleeping = Instantiate(Resources.Load(SleepingEffPath)) as GameObject;
            _eff_sleeping.transform.parent = transform;
            _eff_sleeping.transform.localPosition = new Vector3(0, 0.8f, 0);
        }
    }

    private void removeSleepingEffect()
    {
        renderer.material.mainTexture = t_normal;
        if (_eff_sleeping != null)
        {
            Destroy(_eff_sleeping);
        }
    }

    public void abandonTaskAssigned()
    {
        abandonTaskAssigned(true);
    }
    /// <summary>
    /// Drops any carried product, frees the duty on the task's target and re-queues a new task of
    /// the same type and customer, then optionally goes Idle. With no current task, only the
    /// product is dropped.
    /// </summary>
    public void abandonTaskAssigned(bool backToIdle)
    {
        removeCarryingProduct();
        if (_currentServiceTask != null)
        {
            Transform tar = null;
            // For product serving, the target is re-derived as the customer's current table, or
            // null if the customer has none.
            if (_currentServiceTask.type == ServiceType.ProductServing)
            {
                if (_currentServiceTask.customer != null && _currentServiceTask.customer.getTableUsed() != null)
                {
                    tar = _currentServiceTask.customer.getTableUsed().transform;
                    _currentServiceTask.customer.getTableUsed().setStaffOnDuty(null, false);
                }
            }
            else
            {
                tar = _currentServiceTask.target;
                StaffServeable s = _currentServiceTask.target.GetComponent(typeof(StaffServeable)) as StaffServeable;
                if (s != null)
                {
                    s.setStaffOnDuty(null, false);
                }
            }
            StaffServiceManager.AddTaskToPendingList(new ServiceTask(_currentServiceTask.type, _currentServiceTask.customer, tar));
            _currentServiceTask = null;
            stopPatrol();
            if (backToIdle)
                changeState(StaffState.Idle);
        }
    }

    private void removeCarryingProduct()
    {
        if (productBeingCarried != null)
            Destroy(productBeingCarried.gameObject);
    }

    private void removeTaskTargetDuty()
    {
        if (_taskTarget != null)
        {
            StaffServeable s = _taskTarget.GetComponent(typeof(StaffServeable)) as StaffServeable;
            if (s != null) s.setStaffOnDuty(null, false);
        }
    }

    /// <summary>
    /// Only the counter and host-table states cache the typed component; other states just set
    /// _taskTarget.
    /// </summary>
    private void setTaskTarget(GameObject go, StaffState attemptedState)
    {
        _taskTarget = go;
        switch (attemptedState)
        {
            case StaffState.GoToProductCounter:
                _targetProductCounter = _taskTarget.GetComponent<ProductCounter>();
                break;
            case StaffState.GoToHostTable:
                _targetHostTable = _taskTarget.GetComponent<HostTable>();
                break;
        }
    }

    /// <summary>
    /// Rebuilds this staff's forced-open pathfinding nodes before walking: it clears the old ones
    /// and reserves the target's cells, the saved chair cells, cells around the extra tables and
    /// the global exclusions.
    /// </summary>
    private void patrolToTaskTarget()
    {
        if (_currentServiceTask != null)
        {
            switch (_currentServiceTask.type)
            {
                case ServiceType.Reception:
                case ServiceType.ProductServing:
                    ///
                    ///Prepare excluded cells for pathfinding
                    ///
                    WorldPresetData.RemoveForcedOpenNodes(ID);

                    //Reserve the cells around the target
                    List<int> excludedCells = StaffManager.GetCellsToExclude(_taskTarget);

                    //Unreserve previously excluded cells when intermediate nodes come.
                    if (_previousServiceTask != null && _previousServiceTask.type == ServiceType.ProductServing)
                    {
                        foreach (int cell in _toBeExcludedChairCells)
                        {
                            excludedCells.Add(cell);
                        }
                    }

                    //Reserve the cells around the target that can be accessed via target table
                    Table t = _taskTarget.GetComponent<Table>();
                    if (t != null)
                    {
                        GameObject[] tables = StaffManager.GetAdditionalExcludedGOsFromTableTarget(t);
                        if (tables != null)
                        {
                            // After the loop the field holds only the last table's cells, which
                            // the next ProductServing follow-up reserves again, while every
                            // table's cells go into excludedCells.
                            _toBeExcludedChairCells = new List<int>();
                            foreach (GameObject table in tables)
                            {
                                _toBeExcludedChairCells = StaffManager.GetCellsToExclude(table, 2);
                                foreach (int cell in _toBeExcludedChairCells)
                                {
                                    excludedCells.Add(cell);
                                }
                            }
                        }
                    }
                    foreach (int cell in excludedCells)
                    {
                        WorldPresetData.AddForcedOpenNode(new NodePathPair(ID, cell));
                    }

                    //if there are some foreign case -- need manual exclusion
                    foreach (int cell in StaffManager.ToBeExcludedCellsInPathFinding)
                    {
                        WorldPresetData.AddForcedOpenNode(new NodePathPair(ID, cell));
                    }

                    ///
                    ///Action
                    ///
                    iTween.Stop(gameObject);
                    // Patrols to the target's stay point if it has one, using ID as the key for
                    // the forced-open nodes.
                    patrolAgent.setNode(getTaskTargetDestination(), ID);
                    _previousStateExcludedCells = excludedCells;
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.LogWarning("No task is assigned");
        }
    }

    /// <summary>
    /// A Stayable target is approached at its stay point rather than at its own position.
    /// </summary>
    private GameObject getTaskTargetDestination()
    {
        Stayable s = _taskTarget.GetComponent(typeof(Stayable)) as Stayable;
        if (s != null)
        {
            return (s.getStayPoint().gameObject);
        }
        return _taskTarget;
    }


    /// <summary>
    /// Rotates over the level-based rotation time; the state advances in onITweenMoveComplete, not
    /// here.
    /// </summary>
    private void lookAt(Transform t)
    {
        _rotateHash["time"] = _rotationTime;
        _rotateHash["looktarget"] = t;
        _isRotating = true;
        iTween.LookTo(gameObject, _rotateHash);
    }
    #endregion


    /// <summary>
    /// Halts steering, cancels any pending path request and ends the patrol, so the staff stops
    /// where it is.
    /// </summary>
    private void stopPatrol()
    {
        _steerAgent.StopSteering();
        pathAgent.CancelActiveRequest();
        patrolAgent.abandonPatrol();
    }

    /// <summary>
    /// Unsubscribes, re-queues any task and goes Idle, which raises OnStaffBecameIdle, then
    /// destroys the object.
    /// </summary>
    public void destroy()
    {
        removeListeners();
        abandonTaskAssigned();
        pathAgent.CancelActiveRequest();
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Also unsubscribes here for objects destroyed without destroy(); removing a handler twice
        // is harmless for C# events.
        removeListeners();
    }
}
