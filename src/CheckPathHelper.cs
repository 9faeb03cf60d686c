using UnityEngine;
using SimpleAI;
using SimpleAI.Navigation;

/// <summary>
/// Check path helper. Checks whether paths to the given nodes are clear.
/// </summary>
public class CheckPathHelper : MonoBehaviour {

	// Used to brodcast path result
	public event RequestBoolDelegate OnPathRequestComplete;

	// brodcast blocked cell
	public event Vector3Delegate OnTargetCellBlocked;


	public Interaction_RequestOnce patrolAgent;

	public PathAgentComponent pathAgent;
	public NavigationAgentComponent navigationAgent;

	// start

	void Awake(){
		// Subscribed in Awake, so navigationAgent must be assigned before this object wakes;
		// destroy() removes the handler again.
		navigationAgent.OnMoveRequestDone += onMoveRequestDone;
	}

	// event handler

	void onMoveRequestDone (Vector3  targetInitialPos, PathPlanParams ppp){
		// check for blockage
		if (targetInitialPos != ppp.GoalPos) {
			// A goal position that differs from the requested one is treated as a blocked target
			// cell, and listeners receive the requested position.
			if (OnTargetCellBlocked != null)
				OnTargetCellBlocked(targetInitialPos);
		}
	}


	// methods

	public void checkIsPathClearTo(GameObject go){	
		// Replaces the whole node list; every planner ID is reset to null.
		patrolAgent.setNodes(new GameObject[]{go});
	}

	// add another node to the patrol node
	public void addPathToCheck(GameObject go){	
		patrolAgent.addNode(go, string.Empty);
	}

	public void addPathToCheck(GameObject go, string plannerID){	
		patrolAgent.addNode(go, plannerID);
	}

	public void checkIsPathClearTo(GameObject[] gos){	
		patrolAgent.setNodes(gos);
	}

	// handler

	private void OnPathRequestSucceeded(IPathRequestQuery request){
		if (OnPathRequestComplete != null) OnPathRequestComplete(request, true);
	}

	private void OnPathRequestFailed(IPathRequestQuery request){
		if (OnPathRequestComplete != null) OnPathRequestComplete(request, false);	
	}

	//cleanup
	public void destroy(){
		// Unsubscribe first so the navigation agent keeps no handler pointing at this helper.
		navigationAgent.OnMoveRequestDone -= onMoveRequestDone;
		Destroy(this.gameObject);
	}

	// --
	// Delegates
	// --

	public delegate void 	RequestBoolDelegate(IPathRequestQuery request, bool succeed);

	public delegate void 	Vector3Delegate(Vector3 v);
}
