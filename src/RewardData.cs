/*
 * Serializable reward entry; for item rewards, additionalInfo is the item lookup key.
 */
using UnityEngine;

[System.Serializable]
public class RewardData
{
	public string rewardType;
	public float amount;
	public string additionalInfo;

	#region Constructor

	public RewardData()
	{

	}
	#endregion
}
