using UnityEngine;
/// <summary>
/// Cam_FollowSize is uesed To follow The camera size.
/// </summary>
public class Cam_FollowSize : MonoBehaviour {
	

	public Camera camToMatchWith;

     /// <summary>
     /// Copies the size in LateUpdate so it matches the target camera's size after that frame's
     /// Update changes.
     /// </summary>
     void LateUpdate () 
	{
		camera.orthographicSize = camToMatchWith.orthographicSize;	
	}
}
