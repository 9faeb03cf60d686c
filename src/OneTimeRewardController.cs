/*
 * Grants timed rewards once each: GiveTimedRewards checks every reward's window against the
 * current time and passes it to AwardLatestReward. That method accepts only a numeric index higher
 * than the highest index already received, stores the new index and grants the coins. TimedReward
 * holds one reward's window, message texts and the share paid after expiry.
 */
using UnityEngine;
using System;

public class TimedReward
{
	public string index;
	public CurrencyType currencyType;
	public int amount;
	public string msg;
	public string msg_expiry;
	public DateTime rewardStartTime;
	public DateTime rewardEndTime;
	public float expiryRewardRatio;
	public TimedReward ()
	{
	}
	
	public TimedReward(string index, CurrencyType currencyType, int amount, string msg, string msg_expiry, DateTime rewardStartTime, DateTime rewardEndTime, float expiryRewardRatio)
	{
		this.index = index;
		this.currencyType = currencyType;
		this.amount = amount;
		this.msg = msg;
		this.msg_expiry = msg_expiry;
		this.rewardStartTime = rewardStartTime;
		this.rewardEndTime = rewardEndTime;
		this.expiryRewardRatio = expiryRewardRatio;
	}
}

public class OneTimeRewardController
{
	public static void AwardLatestReward(string index, CurrencyType ct, int amount, string msg)
	{
		if(GameData.GameStatisticsDatas!=null)
		{
			int num = 0;
			if(int.TryParse(index,out  num))
			{
				// Rewards must arrive in increasing index order; a lower index that follows a
				// higher one in the list is skipped for good, and a non-numeric index is ignored.
				if(num > GameData.GameStatisticsDatas.receivedOneTimeRewardIndex)
				{
					GameData.GameStatisticsDatas.receivedOneTimeRewardIndex = int.Parse(index);
					GameData.SaveGameStatisticsData();
					Debug.Log(GameData.GameStatisticsDatas.numOfLoggedIn);
					// On a player's first login the index is still recorded and saved, but no
					// coins or message are given.
					if(GameData.GameStatisticsDatas.numOfLoggedIn > 1)
					{
						GameController.AddCoins(ct, amount);
						GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, msg);
					}
				}
			}
		}
	}
	
	public static void GiveTimedRewards()
	{
		if(GameData.TimedRewardDatas!=null)
		{
			foreach(TimedReward reward in GameData.TimedRewardDatas)
			{
				if(TimeManager.GetCurrentDateTime()>=reward.rewardStartTime)
				{
					if(TimeManager.GetCurrentDateTime()<=reward.rewardEndTime)
					{
						Debug.Log("in time get reward");
						AwardLatestReward(reward.index,reward.currencyType,reward.amount, reward.msg);
					}
					else if(reward.expiryRewardRatio>0)
					{
						Debug.Log("out of time get expiry reward");
						// Example: a 100-coin reward with an expiry ratio of 0.25 pays 25 after
						// its window has closed.
						AwardLatestReward(reward.index,reward.currencyType,(int)Mathf.Round(reward.amount*reward.expiryRewardRatio), reward.msg_expiry);
					}
				}
			}
		}
	}
	
	public static void AddTimedReward(TimedReward reward)
	{
		Debug.Log("*************************one time reward controller add time reward***********************");
		// The added reward is saved at once, so it persists before GiveTimedRewards next runs.
		GameData.TimedRewardDatas.Add(reward);
		GameData.SaveTimedRewardData();
	}
}
