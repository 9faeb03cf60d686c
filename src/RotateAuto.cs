/*
 * Spins the object by rotateVelocity degrees every frame while enabled. The coroutine is stopped
 * before any restart, so repeated enables never stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateAuto : MonoBehaviour {

	public Vector3 rotateVelocity;
	
	public void enable(bool b)
	{
		gameObject.SetActiveRecursively(b);
		StopCoroutine("rotate");
		if(b) StartCoroutine("rotate");
	}
	
	System.Collections.IEnumerator rotate()
	{
		while(true)
		{
			transform.localEulerAngles += rotateVelocity;
			yield return null;
		}
	}
}
