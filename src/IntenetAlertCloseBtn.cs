/*
 * Closing the connection alert delays its reappearance by another 10 seconds.
 */
using UnityEngine;

public class IntenetAlertCloseBtn : GeneralCloseBtn 
{
	public Initialization initialization;
	
	override protected void closeAction()
	{
		initialization.resetInternetConnectionAlertTime();
	}
}
