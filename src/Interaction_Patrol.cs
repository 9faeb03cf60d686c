using UnityEngine;

/// <summary>
/// Walks the agent to the node last set. Unlike Interaction_RequestOnce, whose node list only grows
/// and whose index is never reset, setNode replaces the target and is requested at the next Update,
/// even mid-walk.
/// </summary>
[RequireComponent( typeof(NavigationAgentComponent) )]
public class Interaction_Patrol : MonoBehaviour {

	NavigationAgentComponent	m_navigationAgent;

	// Waits for the next Update; null once requested.
	private GameObject			_node;
	private string				_plannerID;

	void Awake()
	{
		m_navigationAgent = GetComponent<NavigationAgentComponent>();
	}

	void Update ()
	{
		if(_node == null)
		{
			return;
		}

		m_navigationAgent.MoveToPosition(_node.transform.position, float.MaxValue, _plannerID);
		_node = null;
	}

	public void setNode(GameObject node){
		setNode(node, null);
	}

	public void setNode(GameObject node, string plannerID){
		_node = node;
		_plannerID = plannerID;
	}

	// Drops a node not yet requested; the caller stops the steering and the path request itself.
	public void abandonPatrol(){
		_node = null;
	}
}
