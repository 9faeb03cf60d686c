using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleAI;

/// <summary>
/// Test that waits three seconds, clears all path requests and queues path checks from a spawned
/// CheckPathHelper to a random enterable. The target's grid node is first forced open for key "1",
/// then four checks for "1" and one for "3" are queued; both result callbacks are empty.
/// </summary>
public class Test_SwitchPathComponent : MonoBehaviour {
	public PathManagerComponent pmc;
	public List<GameObject> enterables;
	public PathTerrainComponent terrainComponent;
	public CheckPathHelper p_checkPathHelper;
	CheckPathHelper  pc;

	// Use this for initialization
	void Start () {
		pmc = GameObject.Find("PathManager_quick").GetComponent<PathManagerComponent>();
		// The coroutine's first yield returns at once, so pc exists and is subscribed well before
		// doPathCheck runs three seconds later.
		StartCoroutine(test());
		pc = Instantiate(p_checkPathHelper, Vector3.zero, Quaternion.identity) as CheckPathHelper;
		pc.OnPathRequestComplete += onPathRequestSucceeded;
		pc.OnTargetCellBlocked += onTargetCellBlocked;
	}

	private void onPathRequestSucceeded(SimpleAI.Navigation.IPathRequestQuery request, bool succeed)
	{
	}

	private void onTargetCellBlocked(Vector3 targetPos)
	{
	}
	
	IEnumerator test(){
		yield return new WaitForSeconds(3);
		pmc.RemoveAllRequest();
		doPathCheck();
	}

	void doPathCheck()
	{
		pmc.enabled = true;
		pc.transform.position = new Vector3(0.2f,0,0.2f);
		GameObject targetEnterable = enterables[Random.Range(0,enterables.Count)];
		
		// Forces the grid node under the target open for key "1"; terrainComponent must be a
		// PathGridComponent or the cast gives null.
		WorldPresetData.AddForcedOpenNode(new NodePathPair("1", (terrainComponent as PathGridComponent).PathGrid.GetPathNodeIndex(targetEnterable.transform.position)));
		
		pc.addPathToCheck(targetEnterable,"1");
		pc.addPathToCheck(targetEnterable,"1");
		pc.addPathToCheck(targetEnterable,"1");
		pc.addPathToCheck(targetEnterable,"1");
		pc.addPathToCheck(targetEnterable,"3");
	}
}
