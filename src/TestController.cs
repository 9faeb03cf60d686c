/*
 * On start, opens the delegate dialog with test text and a callback that only logs.
 */
using UnityEngine;

public class TestController : MonoBehaviour 
{
	void Start () 
	{
		open();
	}
	
	public void open()
	{
		Debug.Log("A");
		DelegateController.Open(new Info("title", "desc", "abc", close));	
	}
	
	public void close()
	{
		
		Debug.Log("in test controller close");
	}
}
