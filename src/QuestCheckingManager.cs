/*
 * Turns game events into quest progress. Handlers are attached to static events on the product,
 * furnishing, staff, controller, photo, interactive event and coin reward systems in Awake, and
 * detached in OnDestroy. Each handler passes QuestSystem a quest category and either a subtype
 * code or a target ID, along with the step to add.
 */
using UnityEngine;

public class QuestCheckingManager : MonoBehaviour
{
	void Awake()
	{
		addListeners();
	}
	
	void OnDestroy()
	{
		removeListeners();
	}
	
	void addListeners()
    {
        ProductSystem.OnFinishMakeProduct += onFinishMakeProduct;
        FurnishingSystem.OnFinishBuyItemQuest += onFinishBuyItemQuest;
        StaffManager.OnFinishHireStaff += onFinishHireStaff;
		StaffManager.OnWakeUpStaff += onWakeUpStaff;
		StaffManager.OnRecoveredStaff += onRecoveredStaff;
        GameController.OnFinishOfflineEarning += onFinishOfflineEarning;
		GameController.OnFinishLevelUp += onFinishLevelUp;
		GameController.OnFinishBuyInAppPurchase += onFinishBuyInAppPurchase;
		PhotoTakingAndUploadSystem.OnFinishSavePhoto += onFinishSavePhoto;
		InteractiveEventSystem.OnFinishInteractiveEvent += onFinishInteractiveEvent;
		CoinsReward.OnCollectCoins += onCollectCoins;
    }
		
	/// <summary>
	/// This must mirror addListeners one for one; any static event left subscribed would call into
	/// a destroyed manager.
	/// </summary>
	void removeListeners()
    {
        ProductSystem.OnFinishMakeProduct -= onFinishMakeProduct;
        FurnishingSystem.OnFinishBuyItemQuest -= onFinishBuyItemQuest;
        StaffManager.OnFinishHireStaff -= onFinishHireStaff;
		StaffManager.OnWakeUpStaff -= onWakeUpStaff;
		StaffManager.OnRecoveredStaff -= onRecoveredStaff;
        GameController.OnFinishOfflineEarning -= onFinishOfflineEarning;
		GameController.OnFinishLevelUp -= onFinishLevelUp;
		GameController.OnFinishBuyInAppPurchase -= onFinishBuyInAppPurchase;
		PhotoTakingAndUploadSystem.OnFinishSavePhoto -= onFinishSavePhoto;
		InteractiveEventSystem.OnFinishInteractiveEvent -= onFinishInteractiveEvent;
		CoinsReward.OnCollectCoins -= onCollectCoins;
    }

	/// <summary>
	/// Each collection adds one step; only the reward type chooses the subtype, and saveStats,
	/// currency and amount are ignored.
	/// </summary>
	void onCollectCoins (RewardType rt, bool saveStats, CurrencyType ct, int amount)
	{
		if(rt == RewardType.Reward)
		{
			QuestSystem.AdvanceActiveQuestsProgress("Misc", "7", 1);
		}
		else
		{
			QuestSystem.AdvanceActiveQuestsProgress("Misc", "8", 1);
		}
	}

	private void onFinishInteractiveEvent(InteractiveEventData eventData, Vector3 pos)
	{
		// The interactive event's own ID is the target, so only quests aimed at that event
		// progress.
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Misc", eventData.ID, 1);
	}

    private void onFinishMakeProduct(string categoryIndex, string itemIndex)
    {
        // Targets use the combined item ID from GameData, so a cooking quest matches a single
        // dish.
        QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Cooking", GameData.GetFullItemID(categoryIndex, itemIndex), 1);
    }

    private void onFinishBuyItemQuest(string categoryIndex, string itemIndex)
    {
        QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Buying", GameData.GetFullItemID(categoryIndex, itemIndex), 1);
    }

    private void onFinishHireStaff(string staffID)
    {
		// Advancing both forms lets quests counting any hire and quests for this particular staff
		// member progress together; waking and recovering follow the same pattern under their own
		// categories.
		QuestSystem.AdvanceActiveQuestsProgress("Staff", "0", 1);
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Staff", staffID, 1);
    }
	
	private void onWakeUpStaff(string staffID)
    {
		QuestSystem.AdvanceActiveQuestsProgress("Staff2", "0", 1);
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Staff2", staffID, 1);
    }
	
	private void onRecoveredStaff(string staffID)
    {
		QuestSystem.AdvanceActiveQuestsProgress("Staff3", "0", 1);
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Staff3", staffID, 1);
    }

    private void onFinishOfflineEarning(int amount)
    {
        // Progress grows by the coins earned rather than by one; for example, 250 offline coins
        // adds 250.
        QuestSystem.AdvanceActiveQuestsProgress("Goal", "0", amount);
    }
	
	private void onFinishLevelUp(int newLV)
	{
		// The new level number is unused; each level-up counts as one step.
		QuestSystem.AdvanceActiveQuestsProgress("Goal", "1", 1);
	}

	private void onFinishBuyInAppPurchase(string package)
	{
	}

	private void onFinishSavePhoto()
	{
		QuestSystem.AdvanceActiveQuestsProgress("Misc", "0", 1);
	}

    private string getProductRelatedQuestSubType(string categoryIndex)
    {
        switch (categoryIndex)
        {
            case "Stove_Breakfast":
            case "Stove_Lunch":
            case "Stove_Dinner":
            case "Stove_Dessert":
                return "0";
            case "Oven_Breakfast":
            case "Oven_Lunch":
            case "Oven_Dinner":
            case "Oven_Dessert":
                return "2";
            case "Grill_Breakfast":
            case "Grill_Lunch":
            case "Grill_Dinner":
            case "Grill_Dessert":
                return "1";
        }
        return string.Empty;
    }
}
