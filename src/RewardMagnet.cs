/*
 * Trigger volume that collects coin rewards entering it on the chosen layers. activate scales it
 * up from zero over 0.5 s, or down to zero and then deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class RewardMagnet : MonoBehaviour 
{
	public Magnetic		magnetic;
	public LayerMask	layers;
	
	void Start()
	{
		transform.localScale = Vector3.zero;
		magnetic.activate(false);
	}
	
	void OnTriggerEnter(Collider c)
	{
		// Layer bit test. For example, a collider on layer 8 passes only if mask bit 1<<8 = 256 is
		// set.
		if ((layers.value & (1 << c.gameObject.layer)) > 0)
		{
			CoinsReward cr = c.GetComponent<CoinsReward>();
			
			// make this not save
			cr.setSaveAction(false);
			cr.applyReward();
		}
	}
	
	public void activate(bool b)
	{
		Hashtable ht = null;
		if (b)
		{
			gameObject.SetActiveRecursively(true);
			transform.localScale = Vector3.zero;
			ht = iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.5f);
		}
		else
		{
			ht = iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.5f,
				"oncompletetarget", gameObject, "oncomplete", "onScaleDownCompleted");
		}
		
		iTween.ScaleTo(gameObject, ht);

		magnetic.activate(b);
	}
	
	private void onScaleDownCompleted()
	{
		gameObject.SetActiveRecursively(false);
	}
}
