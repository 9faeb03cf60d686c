/*
 * A challenge character that plays its idle, anticipation and result clips in order on ani. After
 * a delay, a coroutine can also play a clip on the separate ani_additional component.
 */
using UnityEngine;
using System.Collections;

public class ChallengeStaff : MonoBehaviour {
	public string ID;
	public Renderer render;
	public Texture t_win;
	public Texture t_lose;
	[System.NonSerialized]
	public GameObject propHolding;
	public Animation ani;
	public Animation ani_additional;
	public Transform pt_grab;
	public Transform pt_grab_env;
	public GameObject propGrabbed {get;set;}

	// This function is to play the anticipation - result sequence;
	public void playAnimationSequence(string idle, string active, string result){
		ani.CrossFade(idle);
		// CrossFadeQueued waits for the clip before it, so the clips run idle, then active, then
		// result.
		ani.CrossFadeQueued(active);
		ani.CrossFadeQueued(result);
	}

	public void playAdditionalAnimation(float delay , string clipName){
		StartCoroutine(playAdditionalAnimationAfter(delay,clipName));
	}

	IEnumerator playAdditionalAnimationAfter(float delay,string clipName){
		yield return new WaitForSeconds(delay);
		ani_additional.Play(clipName);
	}
}
