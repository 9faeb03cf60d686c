using UnityEngine;
using System.Collections;

/// <summary>
/// Sends the shop a guest at the rate Store.getCustomerGenerationPerMin gives, while the shop is
/// running and not locked (design mode locks it).
/// </summary>
public class CustomerGenerator : MonoBehaviour
{
	public Store store;
	
	private bool _isLocked;
	
	public void setLockState(bool isLocked)
	{
		_isLocked = isLocked;
	}
	
	public void startGenerateRoutine()
	{
		// The string form, so that stopGenerateRoutine can stop it by name.
		StopCoroutine("generateRoutine");
		StartCoroutine("generateRoutine");
	}
	
	public void stopGenerateRoutine()
	{
		StopCoroutine("generateRoutine");
	}
	
	private IEnumerator generateRoutine()
	{
		while (true)
		{
			// 6 guests a minute give one every 10 seconds
			yield return new WaitForSeconds(60f / store.getCustomerGenerationPerMin(store.customerGenerationFreqMultiplier));
			
			if (!_isLocked && store.state == StoreState.Running)
			{
				store.addCustomer();
			}
		}
	}
}
