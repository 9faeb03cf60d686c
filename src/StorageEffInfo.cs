/*
 * A storage effect that shrinks when the main camera zooms in below 2.5. It fades to transparent
 * over the second half of its one-second life, then destroys its GameObject.
 */
using UnityEngine;
using System.Collections;

public class StorageEffInfo : MonoBehaviour
{

	private static float _OriginalOrthoSize = 2.5f;
	
	private float waitTime = 1f;

	private Vector3 _originalScale = new Vector3(0.65f, 0.65f, 0.35f);
	
	public void init()
	{
		
		StartCoroutine(destoryIcon());
		
		StartCoroutine(tweeningEff());

	}
	
	public IEnumerator destoryIcon()
	{
		
		yield return new WaitForSeconds(waitTime);
		
		DestroyImmediate(gameObject);
		
	}
	
	public IEnumerator tweeningEff()
	{
		
		yield return new WaitForSeconds(waitTime * 0.5f);
		
		// Starts at 0.5 seconds and tweens alpha to 0 over the remaining 0.5, ending as
		// destoryIcon removes the object.
		iTween.ColorTo(gameObject, iTween.Hash("a", 0, "easetype", iTween.EaseType.linear, "time", waitTime * 0.5f));

	}
	
	void LateUpdate() {
		
		var ratio = Camera.main.orthographicSize / _OriginalOrthoSize;

        if (ratio < 1.0f) {
			
			transform.localScale = _originalScale * ratio;	
			
		}
		
	}
}
