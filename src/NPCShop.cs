/*
 * A press that ends without any finger movement visits this NPC shop; a drag cancels the visit.
 */
using UnityEngine;

public class NPCShop : MonoBehaviour 
{	
	public string ID;
	
	private bool _canEnter;
	
	void FingerBegin()
	{
		_canEnter = true;
	}
		
	void FingerMove()
	{
		_canEnter = false;
	}
	
	void FingerEnd()
	{
		if(_canEnter)
		{
			GameController.VisitNPCShop(ID);
			_canEnter = false;
		}
	}	
}
