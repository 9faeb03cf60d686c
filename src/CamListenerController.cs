/*
 * Each frame, places this object locally at x and z zero and at half the camera's world height.
 */
using UnityEngine;

public class CamListenerController : MonoBehaviour {

	public GameObject cam;
	public GameObject focusPt;

	public void Update () 
	{
		updateListenerZPos();
	}

	public void updateListenerZPos ()
	{
		gameObject.transform.localPosition = new Vector3(0, cam.transform.position.y/2,0);
	}
}
