/*
 * Marks a stay position with a yellow gizmo sphere. It carries blocking flags that are hidden in
 * the Inspector.
 */
using UnityEngine;

public class StayPoint : MonoBehaviour {
	
	[HideInInspector]
	public bool checkedBlocking = false;
	
	[HideInInspector]
	public bool isBlocked = false;
	
	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, 0.32f);
	}
}
