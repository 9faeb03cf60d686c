/*
 * Fills a session bar by setting its X scale to the given fraction, keeping the Y and Z scale.
 */
using UnityEngine;

public class TypeLvBarSession : MonoBehaviour
{
	public GameObject go_SessionBar;
	
	public void updateSessionBar(float percentage)
	{
		go_SessionBar.transform.localScale = new Vector3(percentage,go_SessionBar.transform.localScale.y, go_SessionBar.transform.localScale.z); 
	}
}
