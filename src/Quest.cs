/// <summary>
/// Per-player progress for one quest ID, saved with the quest data. Its definition is looked up in
/// QuestSystem.QuestInfos on every access, and progress is numCompletedSteps divided by the
/// definition's totalSteps. The reward lookups each return the first entry whose rewardType
/// matches.
/// </summary>
[System.Serializable]
public class Quest
{
	public string	ID;

	public int		numCompletedSteps;

	public int		numCompletedTimes;

	public bool		isActive;

	public Quest()
	{
		
	}

	public Quest(string ID, bool isActive)
	{
		this.ID = ID;
		this.isActive = isActive;
	}

	public QuestInfo questInfo
	{
		get
		{
			return QuestSystem.QuestInfos[ID];
		}
	}

	public float getProgress()
	{
		// The float casts avoid integer division: 2 of 5 steps gives 0.4, not 0.
		return (float)numCompletedSteps / (float)questInfo.totalSteps;
	}

	public void reset()
	{
		// Only the step count is cleared; numCompletedTimes and isActive keep their values.
		numCompletedSteps = 0;
	}

	public bool isLvInRange(int lv)
	{
		return lv >= questInfo.minLV && lv <= questInfo.maxLV;
	}

	public bool containsRewardType(string type)
	{
		for (int i = 0; i < questInfo.rewards.Count; i++)
		{
			if (questInfo.rewards[i].rewardType == type)
			{
				return true;
			}
		}
		return false;
	}

	public float getRewardAmount(string type)
	{
		for (int i = 0; i < questInfo.rewards.Count; i++)
		{
			if (questInfo.rewards[i].rewardType == type)
			{
				return questInfo.rewards[i].amount;
			}
		}
		// -1 means the quest has no reward of that type.
		return -1;
	}

	public RewardData getTargetReward(string type)
	{
		for (int i = 0; i < questInfo.rewards.Count; i++)
		{
			if (questInfo.rewards[i].rewardType == type)
			{
				return questInfo.rewards[i];
			}
		}
		return null;
	}
}
