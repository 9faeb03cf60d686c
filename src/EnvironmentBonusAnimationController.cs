using UnityEngine;

/// <summary>
/// Has no behaviour yet; the Unity callbacks are empty.
/// </summary>
public class EnvironmentBonusAnimationController : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
