using UnityEngine;

/// <summary>
/// Coins reward detector.
/// </summary>
public class CoinsRewardDetector : GUI3D {

	public CoinsReward coinsReward; 

	/// <summary>
	/// A touch picks up the linked reward. CoinsReward ignores repeated touches.
	/// </summary>
	void FingerBegin(FingerTouch fingerTouch) {

		coinsReward.applyReward();
				
	}
}
