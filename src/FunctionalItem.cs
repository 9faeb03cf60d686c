/*
 * Base for items that register with FunctionalItemManager in Awake and remove themselves in
 * OnDestroy. Subclasses override the activation and deactivation actions, and activate is ignored
 * unless the status is Ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FunctionalItem : MonoBehaviour 
{
	public FunctionalItemType	itemType;
	
	protected FunctionalItemStatus _status = FunctionalItemStatus.Ready;
	public enum FunctionalItemStatus
	{
		Ready, 
		InActivation, 
	}
	
	public float				functionalDuration = -1; // -1 means it is instant, not looping
	
	void Awake()
	{
		FunctionalItemManager.RegisterFunctionalItem(this);
	}
	
	void OnDestroy()
	{
		FunctionalItemManager.RemoveFunctionalItem(this);
	}
	
	public void activate()
	{
		if (_status == FunctionalItemStatus.Ready)
		{
			StartCoroutine(iActivate());
		}
	}
	
	IEnumerator iActivate()
	{
		_status = FunctionalItemStatus.InActivation;
		activateAction();
		
		// A positive duration returns the status to Ready after that many seconds. With -1 or 0
		// the status stays InActivation, so later activate calls do nothing until deactivate is
		// called directly.
		if (functionalDuration > 0)
		{
			yield return new WaitForSeconds(functionalDuration);
			deactivate();
		}
		else
		{
			yield break;
		}
	}
	
	public virtual void activateAction()
	{
	}
	
	public void deactivate()
	{
		_status = FunctionalItemStatus.Ready;
		deactivateAction();
	}
	
	public virtual void deactivateAction()
	{
	}
}
