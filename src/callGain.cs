/*
 * Spawns a +100 coin label at its own position on every frame.
 */
using UnityEngine;

public class callGain : MonoBehaviour {
	
	void Update(){
		
		Vector3 v = transform.position;
		
		RecieveAndSpendCoinEffController.CreateGainCoinsEff(v, 100);
		
	}
	
	
}
