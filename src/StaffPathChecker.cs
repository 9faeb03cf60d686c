/*
 * Checks one at a time whether each queued staff member can path to an end point, and records each
 * success in StaffManager's reachable-staff lists. addPathCheck only enqueues. initAndRun creates
 * a CheckPathHelper, subscribes to it and starts the first check. Each completed or blocked
 * callback records its result and starts the next check. When the queue is empty, the helper is
 * torn down and OnPathsChecked is raised. _pathManager is looked up in Start, so initAndRun must
 * not run before Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleAI.Navigation;

/// <summary>
/// One queued check: the staff, the destination, and extra objects whose grid cells are forced open
/// for that staff while the check runs.
/// </summary>
public class StaffCheckInfo
{
	public StaffCheckType		checkType;
	public Staff				staff;
	public GameObject			endPoint;

	public GameObject[] toBeExcludedNodesFromPathCheck;
	public StaffCheckInfo(StaffCheckType checkType, Staff staff, GameObject endPoint, params GameObject[] toBeExcludedNodes)
	{
		this.checkType 		= checkType;
		this.staff 			= staff;
		this.endPoint 		= endPoint;

		this.toBeExcludedNodesFromPathCheck = toBeExcludedNodes;
	}
}

public class StaffPathChecker : MonoBehaviour {
	public delegate void StaffPathCheckerDelegate(StaffPathChecker cpk);
	public static event StaffPathCheckerDelegate OnPathsChecked;

	public PathTerrainComponent			terrainComponent;

	/// <summary>
	/// FIFO, so checks run in the order addPathCheck queued them.
	/// </summary>
	private Queue< StaffCheckInfo > 	_staffCheckInfos = new Queue< StaffCheckInfo >();

	public		CheckPathHelper			p_checkPathHelper;

			PathManagerComponent		_pathManager;
			CheckPathHelper 			_pc;
			StaffCheckInfo				_currentStaffCheckInfo;
			/// <summary>
			/// Read at the start of the next check, so the check already in flight still finishes
			/// and records its result before teardown.
			/// </summary>
			bool						_stopRunningNow;

	// Use this for initialization
	void Start () 
	{
		_pathManager = GameObject.Find("PathManager_quick").GetComponent<PathManagerComponent>();
	}

	private void addListeners()
	{
		_pc.OnPathRequestComplete					+=  onPathRequestCompleted;
		_pc.OnTargetCellBlocked 					+=  onTargetCellBlocked;
	}

	private void removeListeners()
	{
		_pc.OnPathRequestComplete -=  onPathRequestCompleted;
		_pc.OnTargetCellBlocked -=  onTargetCellBlocked;
	}

	/// <summary>
	/// Both helper callbacks record a result and then advance; this is what chains the queue.
	/// </summary>
	void onPathRequestCompleted( IPathRequestQuery request, bool succeed )
	{
		manipulateCheckedPathInfo(_currentStaffCheckInfo, succeed);
		runNextPathCheck();
	}

	private void onTargetCellBlocked(Vector3 targetPos)
	{
		manipulateCheckedPathInfo(_currentStaffCheckInfo, false);
		runNextPathCheck();
	}

	/// <summary>
	/// Resolves the end point in the same order as addPathCheck: ProductCounter, then HostTable,
	/// then Table. The staff's state when the result arrives chooses the idle or non-idle list. A
	/// failed check only clears the forced-open cells.
	/// </summary>
	private void manipulateCheckedPathInfo(StaffCheckInfo sci, bool succeed)
	{
		// Clears the cells forced open for this staff before the next check reopens its own
		// set, whether the check succeeded or failed.
		WorldPresetData.RemoveForcedOpenNodes(sci.staff.ID);

		if(succeed)
		{
			Staff 		staff 		= sci.staff;
			GameObject 	endPoint 	= sci.endPoint;

			ProductCounter pCounter = endPoint.GetComponent<ProductCounter>();
			if(pCounter != null)	
			{		
				if(staff.state == StaffState.Idle)
					StaffManager.AddStaffToProductCounterReachableIdleList(pCounter, staff);
				else
					StaffManager.AddStaffToProductCounterReachableNonIdleList(pCounter, staff);
			}
			else
			{
				HostTable hTable = endPoint.GetComponent<HostTable>();
				if(hTable != null)	
				{
					if(staff.state == StaffState.Idle)
						StaffManager.AddStaffToHostTableReachableIdleList(hTable, staff);
					else
						StaffManager.AddStaffToHostTableReachableNonIdleList(hTable, staff);
				}
				else
				{
					Table table = endPoint.GetComponent<Table>();
					if(table != null)	
					{
						if(staff.state == StaffState.Idle)
							StaffManager.AddStaffToTableReachableIdleList(table, staff);
						else
							StaffManager.AddStaffToTableReachableNonIdleList(table, staff);
					}
					else
						Debug.LogWarning("The end point doesn't belong to any expected component type");
				}
			}

		}
	}

	// Cancel all the pending request
	public void cancelAllPendingPathChecking()
	{
		// Replaces only the queue. A check already in flight still reports its result and then
		// finds the queue empty.
		_staffCheckInfos = new Queue<StaffCheckInfo>();
	}

	// Stop running the path checker
	public void stopRunningNow()
	{
		// The flag is set only while a helper exists, so a stop request made while idle cannot
		// cancel a later run.
		if(_pc != null)
		{
			_stopRunningNow = true;
		}
	}

	// Init the path checker
	public void initAndRun()
	{
		// Repeated calls during a run do nothing. With an empty queue, the helper is created,
		// immediately torn down, and OnPathsChecked fires.
		if(_pc == null)
		{
			_pc 			= Instantiate(p_checkPathHelper, Vector3.zero, Quaternion.identity) as CheckPathHelper;
			_pathManager.enabled	= true;
			_pathManager.RemoveAllRequest();
			addListeners();

			runNextPathCheck();
		}
	}

	private void runNextPathCheck()
	{

		// The flag is cleared before teardown so the next initAndRun starts cleanly.
		// OnPathsChecked is not raised on a stop.
		if(_stopRunningNow)
		{
			_stopRunningNow = false;
			stopRunningAction();
			return;
		}

		if(_staffCheckInfos.Count > 0)
		{
			_currentStaffCheckInfo = _staffCheckInfos.Dequeue();

			// The destination cell and each excluded object's cell are registered as forced open
			// under the staff's ID. manipulateCheckedPathInfo removes them by that same ID once
			// the result is in.
			WorldPresetData.AddForcedOpenNode(new NodePathPair(_currentStaffCheckInfo.staff.ID,(terrainComponent as PathGridComponent).PathGrid.GetPathNodeIndex(_currentStaffCheckInfo.endPoint.transform.position)));

			if(_currentStaffCheckInfo.toBeExcludedNodesFromPathCheck != null)
			{
				foreach(GameObject tobeExcludedGameObject in _currentStaffCheckInfo.toBeExcludedNodesFromPathCheck)
				{
					WorldPresetData.AddForcedOpenNode(new NodePathPair(_currentStaffCheckInfo.staff.ID,(terrainComponent as PathGridComponent).PathGrid.GetPathNodeIndex(tobeExcludedGameObject.transform.position)));
				}
			}

			// Moving the helper to the staff's position makes the search start where the staff
			// stands.
			_pc.transform.position = _currentStaffCheckInfo.staff.transform.position;

			_pc.addPathToCheck(_currentStaffCheckInfo.endPoint, _currentStaffCheckInfo.staff.ID);
		}
		else
		{
			stopRunningAction();
			// Tell everybody that the paths have been all checked
			if(OnPathsChecked != null) OnPathsChecked(this);
		}
	}

	private void stopRunningAction()
	{
		_pathManager.RemoveAllRequest();

		// removeListeners still dereferences _pc, so the reference is cleared last.
		_pc.destroy();
		removeListeners();
		_pc = null;
	}

	/// <summary>
	/// Queues a check typed by the end point's component. End points with none of the three
	/// components are logged and never queued.
	/// </summary>
	public void addPathCheck(Staff s, GameObject endPoint, params GameObject[] toBeExcludedGameObjectsInPathFinding)
	{
		ProductCounter pCounter = endPoint.GetComponent<ProductCounter>();
		if(pCounter != null)	
		{
			_staffCheckInfos.Enqueue(new StaffCheckInfo(StaffCheckType.ProductCounter, s, endPoint, toBeExcludedGameObjectsInPathFinding));
		}
		else
		{
			HostTable hTable = endPoint.GetComponent<HostTable>();
			if(hTable != null)	
			{
				_staffCheckInfos.Enqueue(new StaffCheckInfo(StaffCheckType.HostTable, s, endPoint, toBeExcludedGameObjectsInPathFinding));
			}
			else
			{
				Table table = endPoint.GetComponent<Table>();
				if(table != null)	
				{
					_staffCheckInfos.Enqueue(new StaffCheckInfo(StaffCheckType.Table, s, endPoint, toBeExcludedGameObjectsInPathFinding));
				}
				else
				{
					Debug.LogWarning("The end point doesn't belong to any expected component type");
				}
			}
		}
	}

}
