using UnityEngine;
using SimpleAI.Navigation;

/// <summary>
/// Walks the agent to its patrol nodes in turn. Unlike Interaction_RequestOnce, which moves on as
/// soon as a path is planned, the next node is requested once the steerable has arrived (or the
/// path failed). setNode replaces the patrol and is requested at the next Update, even mid-walk.
/// </summary>
[RequireComponent( typeof(NavigationAgentComponent) )]
public class Interaction_Patrol : MonoBehaviour {

	[HideInInspector]
	public	GameObject[]		m_patrolNodes;

	[HideInInspector]
	public	string[]		m_plannerIDs;

	public 	float 			m_replanInterval = float.MaxValue;

	NavigationAgentComponent	m_navigationAgent;

	private bool				m_bNodeDone;

	private int					m_currentPatrolNodeGoalIndex;

	void Awake()
	{
		m_currentPatrolNodeGoalIndex = -1;
		m_bNodeDone = true;

		m_navigationAgent = GetComponent<NavigationAgentComponent>();
	}

	public void Update ()
	{
		if(m_patrolNodes == null || !m_bNodeDone || m_currentPatrolNodeGoalIndex+1 >= m_patrolNodes.Length)
		{
			return;
		}

		m_currentPatrolNodeGoalIndex++;
		m_navigationAgent.MoveToPosition(m_patrolNodes[m_currentPatrolNodeGoalIndex].transform.position, m_replanInterval, m_plannerIDs[m_currentPatrolNodeGoalIndex]);
		m_bNodeDone = false;
	}

	public void setNode(GameObject node){
		setNode(node, null);
	}

	public void setNode(GameObject node, string plannerID){
		m_patrolNodes = new GameObject[]{node};
		m_plannerIDs = new string[]{plannerID};
		m_currentPatrolNodeGoalIndex = -1;
		m_bNodeDone = true;
	}

	// Drops the nodes; the caller stops the steering and the path request itself.
	public void abandonPatrol(){
		m_patrolNodes = null;
		m_plannerIDs = null;
		m_currentPatrolNodeGoalIndex = -1;
		m_bNodeDone = true;
	}

	// Sent upwards by the steerable on reaching the end of its path.
	private void OnSteeringRequestSucceeded()
	{
		m_bNodeDone = true;
	}

	private void OnPathRequestFailed(IPathRequestQuery request)
	{
		m_bNodeDone = true;
	}
}
