/*
 * Shows an attachment position in the scene view as a red wire sphere.
 */
using UnityEngine;

public class AttachPoint : MonoBehaviour {
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, 0.2f);
	}
	
	
}
