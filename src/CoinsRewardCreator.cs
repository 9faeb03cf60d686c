using UnityEngine;
/// <summary>
/// Coins reward creator.
/// This script creates Random Reward for Vistors. 
/// </summary>
public class CoinsRewardCreator : MonoBehaviour {

	/// <summary>
	/// Raised once for each online coin, before it is spawned.
	/// </summary>
	public static event System.Action OnCreateOnlineCoins;
	
	public static string coinsPath = "prefabs/visual/coins";
	public static string pcoinsPath = "prefabs/visual/pcoins";
	
	public static string[] garbages = new string[] {"prefabs/visual/garbages_a",
													"prefabs/visual/garbages_b",
													"prefabs/visual/garbages_c"};

	
	
	// Controls the Percentage of generating premium point
	// 200 / 1000 currently, now at 20%
	public static float GetPremiumPointChance = 0.2f;
	
	
	/// <summary>
	/// Uses the default upward force of 200 and no forced premium coin.
	/// </summary>
	public static void CreateRewardCoin(Vector3 v, RewardType rt, Transform parentTransform) {
		
		CreateRewardCoin(v, rt, parentTransform, false, 200);
		
	}
	
	public static void CreateRewardCoin(Vector3 v, RewardType rt, Transform parentTransform, bool forcePremium) {
		
		CreateRewardCoin(v, rt, parentTransform, forcePremium, 200);
		
	}
	
	
	/// <summary>
	/// Creates the reward.
	/// </summary>
	/// <returns>
	/// The reward.
	/// </returns>
	/// <param name='v'>
	/// V.
	/// </param>
	/// <param name='rt'>
	/// Rt.
	/// </param>
	/// <param name='parentTransform'>
	/// Parent transform.
	/// </param>
	public static void CreateRewardCoin(Vector3 v, RewardType rt, Transform parentTransform, bool forcePremium, float yForce) {
		
		// Type
		var rewardPath = string.Empty;
		var currencyType = CurrencyType.BasicCoin;
		
		// for Online Coins
		if (rt == RewardType.Online) {
		
			
			// Generate Corresponding Coin
			if (forcePremium || Random.value <= GetPremiumPointChance) {
		
				rewardPath = pcoinsPath;
				currencyType = CurrencyType.PremiumCoin;
				
			}
			else {
				
				rewardPath = coinsPath;
				currencyType = CurrencyType.BasicCoin;
				
			}
			
			// Additional setting for Online Coin
            if (OnCreateOnlineCoins != null) OnCreateOnlineCoins();
			
		}
		else {
			
			// Generate Random Type Trash
			var index = Random.Range(0, garbages.Length);
			rewardPath = garbages[index];
			currencyType = CurrencyType.BasicCoin;
			
		}

		
		var bonus = (GameObject)Instantiate(Resources.Load(rewardPath));
		bonus.transform.position = v;
		bonus.transform.parent = parentTransform;
		
		var coinsDis = bonus.GetComponent<CoinsReward>();
		
		// Sideways push runs from -100 to 99 on x and z. The upward push is fixed by yForce.
		var rx = Random.Range(-100, 100);
		var ry = yForce;
		var rz = Random.Range(-100, 100);
		var forceV3 = new Vector3(rx, ry, rz);
		
		// The prefab needs a Rigidbody and a CoinsReward component.
		bonus.rigidbody.AddForce(forceV3);
		
		coinsDis.initCoins(currencyType, rt);
		
		FlurryController.LogEvent("Gen Bonus Coins");
	}
}
