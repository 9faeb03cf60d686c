/*
 * Shows an event position in the scene view as a larger red wire sphere.
 */
using UnityEngine;

public class EventPoint : MonoBehaviour {
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, 0.6f);
	}
	
	
}
