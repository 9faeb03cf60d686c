/*
 * Removes this scene prop in Awake unless its challenge type ID matches the challenge currently
 * being played.
 */
using UnityEngine;

public class ChallengeGameSceneProp : MonoBehaviour
{
	public string challengeTypeID;

	private void Awake()
	{
		if (ChallengeSystemController.sharedInstance.getCurrentChallengeType() != this.challengeTypeID)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
