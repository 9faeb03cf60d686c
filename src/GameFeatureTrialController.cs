/*
 * Starts feature trials for the CoinRobot and TrashRobot items. It subscribes to offline-reward,
 * online-coin and trial-start events on Awake and unsubscribes on destroy. Each reward handler
 * checks tutorial progress, player level, reward size and that the item is neither owned nor
 * parked before asking FeatureTrialController to start a trial, and a started trial of either kind
 * opens a sales dialog.
 */
using UnityEngine;

public class GameFeatureTrialController : FeatureTrialController
{
	void Awake()
	{
		base.Awake();
        // isHostPlayer is registered as an extra trial check, true only while the player's own
        // shop is loaded.
        FeatureTrialController.SetAdditionalTrialCheck(isHostPlayer);
		addListeners();
	}
	
	void OnDestroy()
	{
		removeListeners();
	}

	void addListeners()
	{
		GenOfflineRewardSystem.OnOfflineRewardsCreated += onOfflineRewardsCreated;
		CoinsRewardCreator.OnCreateOnlineCoins += onCreateOnlineCoins;
        FeatureTrialController.OnTrialStarted += onTrialStarted;
	}
	
	void removeListeners()
	{
		GenOfflineRewardSystem.OnOfflineRewardsCreated -= onOfflineRewardsCreated;
		CoinsRewardCreator.OnCreateOnlineCoins -= onCreateOnlineCoins;
        FeatureTrialController.OnTrialStarted -= onTrialStarted;
	}
    
    private void onTrialStarted(FeatureTrial trial) {
        switch (trial.featureID) {
            case "CoinRobot": case "TrashRobot":
                TutorSystem.DisplaySalesDialog(trial.featureID);
                break;
        }
    }

	void onOfflineRewardsCreated(int num)
	{
		// For example, 5 offline rewards at level 10 with all tutorials done and item 3_53_0
		// neither owned nor parked starts TrashRobot; 4 rewards does not.
		if (TutorSystem.FinishedAllTutor() 
			&& GameData.CurrentPlayerData.playerLevel >= 10 
			&& num >= 5 
			&& !InventorySystem.HaveStoreItem("3_53_0") 
			&& Store.GetNumParkingItems("3", "53_0") == 0)
		{
			FeatureTrialController.CheckAndStartTrial("TrashRobot"); //engage low trash offline bonus trial
		}
	}
	
	void onCreateOnlineCoins()
	{
		// Same gates as the TrashRobot check but for item 3_52_0, with at least 3 current bonus
		// coins required.
		if (TutorSystem.FinishedAllTutor()
			&& GameData.CurrentPlayerData.playerLevel >= 10 
			&& GameController.GetInstance().currentBonusCoin >= 3 
			&& !InventorySystem.HaveStoreItem("3_52_0")
			&& Store.GetNumParkingItems("3", "52_0") == 0)
		{
			FeatureTrialController.CheckAndStartTrial("CoinRobot");
		}
	}

    private bool isHostPlayer() {
        return GameData.IsCurrentPlayerShop();
    }

    /// <summary>
    /// Only the two robot ids meet the condition; any other id returns false.
    /// </summary>
    protected override bool checkMeetCondition(string featureID) {
        switch (featureID) {
            case "TrashRobot": return true;
            case "CoinRobot": return true;
        }
        return false;
    }
}
