/*
 * Per-car prefab settings read by the moving-object code: speed, unlock level and an optional
 * sound.
 */
using UnityEngine;

public class EnviromentCarInfo : MonoBehaviour {
	public float maxSpeed;
	public int unlockLv;
	
	public AudioClip carAudioClip;
	public AudioSource carAudioSource;
}
