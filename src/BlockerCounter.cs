/*
 * Global static blocker state: a count that DecreaseCountBlocker never lets go below zero, even
 * when called at zero, plus a separate on/off flag.
 */
using UnityEngine;

public class BlockerCounter : MonoBehaviour {

	public static void IncreaseCountBlocker() 
	{
		blockerCount++;
	}

	public static void DecreaseCountBlocker()
	{
		blockerCount = Mathf.Max(--blockerCount, 0);
	}

	public static int blockerCount = 0;

	public static bool isBlockerOn;
	public static void ActiveBlocker ()
	{
		isBlockerOn = true;
	}

	public static void DeactiveBlocker ()
	{
		isBlockerOn = false;
	}
}
