/*
 * Walks this object through its node list once, in order: on each Update, if the last move request
 * has finished and nodes remain, it sends the navigation agent to the next node's position with
 * that node's planner ID. The two path-request handlers mark the request finished on either
 * success or failure, which lets the next node go out.
 */
using UnityEngine;
using SimpleAI;
using SimpleAI.Navigation;

[RequireComponent( typeof(NavigationAgentComponent) )]
public class Interaction_RequestOnce : MonoBehaviour {


	[HideInInspector]
	public	GameObject[]		m_patrolNodes;

	[HideInInspector]
	public	string[]		m_plannerIDs;

	public 	float 			m_replanInterval = float.MaxValue;

	NavigationAgentComponent	m_navigationAgent;

	private bool				m_bNavRequestCompleted;

	private int					m_currentPatrolNodeGoalIndex;

	// Use this for initialization
	void Awake()
	{
		// Starts at -1 so the first increment in Update targets index 0.
		m_currentPatrolNodeGoalIndex = -1;
		// Starts true so the first node is requested on the first Update after nodes are set.
		m_bNavRequestCompleted = true;

		m_navigationAgent = GetComponent<NavigationAgentComponent>();
	}

	// Update is called once per frame
	public void Update ()
	{
		if(m_patrolNodes == null || m_patrolNodes.Length == 0)
		{
			return;
		}


		if(m_bNavRequestCompleted)
		{
			// With 3 nodes, index 2 gives 3 >= 3, so no further requests are made.
			if(m_currentPatrolNodeGoalIndex+1 >= m_patrolNodes.Length)
			{
				return;
			}

			m_currentPatrolNodeGoalIndex++;
			Vector3 curPatrolNodePos = GetPatrolNodePosition(m_currentPatrolNodeGoalIndex);
			m_navigationAgent.MoveToPosition(curPatrolNodePos, m_replanInterval, m_plannerIDs[m_currentPatrolNodeGoalIndex]);
			m_bNavRequestCompleted = false;
		}
	}

	public void setNode(GameObject node){
		setNodes(new GameObject[]{node} );
	}

	public void setNodes(GameObject[] nodes){
		m_patrolNodes = nodes;
		// Gives one null planner ID per node so both arrays stay the same length, as Update and
		// addNode index them together.
		m_plannerIDs = new string[nodes.Length];
	}

	public void addNode(GameObject node, string plannerID)
	{

		// Copies both arrays into ones a slot longer and appends the node and its planner ID;
		// m_patrolNodes must already be set.
		GameObject[] newNodes = new GameObject[m_patrolNodes.Length + 1];

		string[] newIDs = new string[newNodes.Length];

		for(int i = 0; i < m_patrolNodes.Length; i++)
		{
			newNodes[i] = m_patrolNodes[i];
			newIDs[i] = m_plannerIDs[i];
		}

		newNodes[newNodes.Length - 1] = node;
		newIDs[newIDs.Length - 1] = plannerID;

		m_patrolNodes = newNodes;
		m_plannerIDs = newIDs;
	}

	Vector3 GetPatrolNodePosition(int index)
	{
		if(m_patrolNodes == null || m_patrolNodes.Length == 0)
		{
			Debug.LogWarning("No patrol nodes are set");
			return transform.position;
		}

		if(index < 0 || index >= m_patrolNodes.Length)
		{
			Debug.LogError("PatrolNode index out of bounds: " + index);
			return transform.position;
		}

		Vector3 patrolNodePos = m_patrolNodes[index].transform.position;

		return patrolNodePos;
	}

	private void OnPathRequestSucceeded(IPathRequestQuery request)
	{
		m_bNavRequestCompleted = true;
	}

	private void OnPathRequestFailed(IPathRequestQuery request)
	{
		m_bNavRequestCompleted = true;
	}
}
