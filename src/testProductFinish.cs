/*
 * Spawns a reward star at this object's position on start, with no experience event.
 */
using UnityEngine;

public class testProductFinish : MonoBehaviour
{
	public void Start()
	{
		RewardStarCreator.CreateRewardStar(gameObject.transform.position, null);
	}
}
