/*
 * Shows one reward's icon and its count with a plus, e.g. 3 becomes "+3".
 */
using UnityEngine;

public class ChallengeRewardInfo : MonoBehaviour {

	public Renderer rewardIcon;
	public TextMesh tm_NumOfReward;

	public void updateRewardIcon(Texture t, int numOfReward){
		rewardIcon.material.mainTexture = t;
		tm_NumOfReward.text = "+" + numOfReward.ToString();
	}

}
