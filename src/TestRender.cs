using UnityEngine;

/// <summary>
/// Logs "A" when a camera starts rendering this object and "B" when none does.
/// </summary>
public class TestRender : MonoBehaviour {

	public TestRender()
	{

	}
		
	void OnBecameVisible() {
		Debug.Log("A");
	}
	
	
	void OnBecameInvisible() {
		Debug.Log("B");
	}
}
