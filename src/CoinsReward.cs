/*
 * Applies a pickable coin reward once. It works out the amount, spawns a floating gain label, and
 * credits the coins to the current player or as a neighbour pickup. It then raises OnCollectCoins,
 * logs an analytics event and destroys the pickup. initCoins re-arms the one-shot guard and sets
 * the currency and reward kind. setSaveAction sets the flag passed to AddCoins and the event.
 */
using UnityEngine;

/// <summary>
/// Coins reward.
/// This script handles applying Reward of any coins, when it is generated.
/// </summary>
public class CoinsReward : MonoBehaviour{

	public static event System.Action<RewardType, bool, CurrencyType, int> OnCollectCoins;
	
	public RewardType rewardType;
	
	public int coinAmount;
	
	public int randomCoinLimit;
	
	public CurrencyType currencyType;
	
	
	bool _canClick = true; // can only pick once
	
	public static string starEffPath = "prefabs/visual/coins";
	
	bool _saveAction = true; // if not NPC's gain coins then save to server
	
	public void initCoins(CurrencyType ct, RewardType rt) {
		
		_canClick = true;
		
		currencyType = ct;
		
		rewardType = rt;
		
	}

	public void applyReward() {
		
		if (!_canClick) return;
		
		_canClick = false;
		
		// Adds a random bonus in [0, randomCoinLimit) to the base, since the integer max is
		// excluded. With coinAmount 10 and limit 5 this gives 10 to 14, and a limit of 0 adds
		// nothing.
		int amount = coinAmount + Random.Range(0, randomCoinLimit);
		
		// The double tier is checked first and doubles only coinAmount, so the random part is
		// dropped: base 10 gives 20. The 1.5x tier floors the rolled amount, so 13 becomes 19.
		if (GameData.GameStatisticsDatas.numOfPickBonus <= GameController.DoubleBonusTimes) {
			
			amount = coinAmount * 2;
			
		}
		else if (GameData.GameStatisticsDatas.numOfPickBonus <= GameController.OneFiveBonusTimes) {

			amount = (int)Mathf.Floor(amount * 1.5f);
			
		}
		
		if (currencyType == CurrencyType.PremiumCoin) {
			
			RecieveAndSpendCoinEffController.CreateGainPremiumCoinsEff(gameObject.transform.position, amount);
			
		}
		else {
			
			RecieveAndSpendCoinEffController.CreateGainCoinsEff(gameObject.transform.position, amount);
			
		}
		
		
		// Coins picked in someone else's shop go through PickUpNeighbourCoin rather than AddCoins.
		if (GameData.IsCurrentPlayerShop()) {
			
			GameController.AddCoins(currencyType, amount, _saveAction);
			
		}
		else {
			
			GameController.PickUpNeighbourCoin(currencyType, amount);
			
		}
		
		if (OnCollectCoins != null) OnCollectCoins(rewardType, _saveAction, currencyType, amount);
		
		FlurryController.LogEvent("Get Bonus Coins Type", currencyType == CurrencyType.PremiumCoin ? Language.Get(CurrentPlatformSetting.premiumPointNameID) : "Coins", amount.ToString());
		
		Destroy(gameObject);
		
	}
	
	public void setSaveAction(bool b) {
		
		_saveAction = b;
	
	}
	
}
