/*
 * A floating coin label that shrinks with the main camera's zoom, fades out, and then destroys
 * itself. Its alpha tweens to zero over the second half of a one-second life. init must be called
 * after spawning, because both timers start there.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Coins display info.
/// </summary>
public class CoinsDisplayInfo : MonoBehaviour
{

		public TextMesh gainOrSpendIconText;
		public TextMesh coinsText;
	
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
			
			iTween.ColorTo(gameObject, iTween.Hash("a", 0, "easetype", iTween.EaseType.linear, "time", waitTime * 0.5f));
	
		}
		
		void LateUpdate() {
			
			// The label shrinks only when the camera is zoomed in below the 2.5 reference size.
			// For example, size 1.25 gives ratio 0.5 and scale (0.325, 0.325, 0.175). Larger sizes
			// leave the scale unchanged.
			var ratio = Camera.main.orthographicSize / _OriginalOrthoSize;
	
            if (ratio < 1.0f) {
				
				transform.localScale = _originalScale * ratio;	
				
			}
			
		}
}
