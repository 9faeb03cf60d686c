/*
 * Keeps the snow particles matched to the camera zoom by moving their root and resizing them each
 * frame.
 */
using UnityEngine;

public class ParticleFollowCamController : MonoBehaviour {

	public Camera cam;
	
	public float startingPos;
	
	public Transform trans_snow;
	
	float defaultCamSet = 2.5f;
	float moveYPerOrtho = 1.5f;
	float defaultParticleHeight;
	
	float currentCamOrtho;
	
	public ParticleSystem[] snowSet;
	
	// Use this for initialization
	void Start () 
	{
	
		currentCamOrtho = cam.orthographicSize;
		
		
	}
	
	// Update is called once per frame
	void Update () {
	
		updateParticlePos();
	}
	
	
	void updateParticlePos()
	{
		// Skips only while the size equals the one recorded in Start.
		if (cam.orthographicSize == currentCamOrtho)
		{
			return;	
		}
		
		// At size 2.5 the offset is 0. At size 4 it is (4-2.5)/1.5 = 1 unit up, and the particle
		// size is 4/3*0.2, about 0.27.
		trans_snow.localPosition = new Vector3(0, (cam.orthographicSize - defaultCamSet) / moveYPerOrtho, 0);
		
		for (int i = 0; i < snowSet.Length; i++)
		{
			snowSet[i].startSize = cam.orthographicSize / 3 * 0.2f; 
		}
		
	}
}
