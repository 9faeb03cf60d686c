/*
 * Marks its position in the scene view with a cyan wire sphere.
 */
using UnityEngine;


public class PatrolNodeComponent : MonoBehaviour {

	private void OnDrawGizmos(){
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, 0.45f);
	}

}
