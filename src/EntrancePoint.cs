/*
 * Marks an entrance position with a green gizmo sphere. It also carries blocking flags that are
 * hidden in the Inspector.
 */
using UnityEngine;

public class EntrancePoint : MonoBehaviour {
	
	[HideInInspector]
	public bool checkedBlocking = false;
	
	[HideInInspector]
	public bool isBlocked = false;
	
	void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, 0.2f);
	}
	
	
}
