/*
 * Shows or hides the panel's whole object tree, and can toggle it from the current active state.
 */
using UnityEngine;

public class FunctionalItemPanel : MonoBehaviour 
{
	public void enable(bool b)
	{
		gameObject.SetActiveRecursively(b);
	}
	
	public void togglePanel()
	{
		enable(!gameObject.active);
	}
}
