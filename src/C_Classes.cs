using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ChallengeRewardGroup{
	
		//This is use when we create new challenge 
	public int coinReward;
	public int premiumCoinReward;
	public int expReward;
	public List<RewardData> itemRewards;
}

[Serializable]
public class ChallengeStoreItemGroup{
	public List<SimpleItemData> possibleItems;
}

[Serializable]
public class ChallengeProductGroup{
	/// <summary>
	/// One count per entry; each tells how often the product must be submitted.
	/// </summary>
	public int[] benchmarkProductCompletionAmount; // This tell us how many time player need to submit this item in this challenge 
	public List<SimpleItemData> possibleItems;
}

[Serializable]
public class ChallengeAnimationGroup{
	public string  challengeTypeID;
	public string ani_game_char_idle;
	public string ani_game_char_activeWin;
	public string ani_game_char_activeWinBig;
	public string ani_game_char_activeLose;
	public string ani_game_char_activeLoseBig;
	public string ani_game_char_win;
	public string ani_game_char_winBig;
	public string ani_game_char_lose;
	public string ani_game_char_loseBig;
	
}

/// <summary>
/// Per-player challenge state; the constructor makes every category start at progress 0 and level
/// 0.
/// </summary>
public class ChallengeStatus{
	public ChallengeSystemController.ChallengeSessionType sessionType; // This is use to determine if the current session is challenge;

	public string currentChallengeTypeID; // This is the challenge type e.g. ch001;

	public ChallengeRewardGroup currentRewards; // This will store the current Challenge rewards which will use when we complete;
	/// <summary>
	/// Item IDs obtained from rewards that have not been handed over yet.
	/// </summary>
	public List<string> pendToGiftRewardItems; // This will store item ID which is obtain from the reward;
	
	public DateTime LastChallengeEndTime; // This is use to calculate if the delay of 30 mins till displaying the target fu off;
	public DateTime startTime; // This is challenge start time;
	public DateTime expiryTime; // This is challenge expiry time;

	public SerializableDictionary<ChallengeCategory, float> challengeProgress;
	public SerializableDictionary<ChallengeCategory, int> challengeLevels;

	public SimpleItemData productParticipant;
	
	public ChallengeStatus(){
		currentRewards = new ChallengeRewardGroup();
		pendToGiftRewardItems = new List<string>();

		// All three categories are added, so lookups by category never miss on a new status.
		SerializableDictionary<ChallengeCategory, float> _challengeProgress = new SerializableDictionary<ChallengeCategory, float>();
		_challengeProgress.Add(ChallengeCategory.Env,0);
		_challengeProgress.Add(ChallengeCategory.Product,0);
		_challengeProgress.Add(ChallengeCategory.Staff,0);
		challengeProgress = _challengeProgress;
		
		SerializableDictionary<ChallengeCategory, int> _challengeLevels = new SerializableDictionary<ChallengeCategory, int>();
		_challengeLevels.Add(ChallengeCategory.Env,0);
		_challengeLevels.Add(ChallengeCategory.Product,0);
		_challengeLevels.Add(ChallengeCategory.Staff,0);
		challengeLevels = _challengeLevels;
	}
}
