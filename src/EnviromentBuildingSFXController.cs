/*
 * Plays the assigned clip on its audio source when the object starts.
 */
using UnityEngine;

public class EnviromentBuildingSFXController : MonoBehaviour {
	public AudioSource audioSource;
	public AudioClip audioClip;
	
	public void Start(){
		AudioController.PlayMusic(audioSource,audioClip);
	}
}
