/*
 * Shows a path node in the scene view as a white wire sphere.
 */
using UnityEngine;

public class PathPoint : MonoBehaviour {
	
	void OnDrawGizmos() {
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(transform.position, 0.4f);
	}
	
	
}
