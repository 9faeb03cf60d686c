/*
 * On Awake, builds one reward list per level by joining short-term and then long-term item
 * rewards, and binds the icon slots to the last level's item IDs. The info page shows the star
 * bar, the category level bars and the category star rows. The reward page steps through levels 0
 * to 5, wrapping at both ends. clickedBtn moves between the info, reward and VIP dialogs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopInfoViewController : MonoBehaviour {
	
	public StarBarController shopInfoStarBarController;
	public TypeLvBarController product_TypeLvBarController;
	public TypeLvBarController env_TypeLvBarController;
	public TypeLvBarController staff_TypeLvBarController;
	
	public StarBarController rewardStarBarController;
	
	public List<RewardIconInfo> rewardIconInfo;
	/// <summary>
	/// Maps an item ID to its slot so each reward at a level finds its icon directly; only the
	/// first slot with a given ID is kept.
	/// </summary>
	public Dictionary<string, RewardIconInfo> rewardIconMaps = new Dictionary<string, RewardIconInfo>();

	public List<ShopCategoryStarInfo> shopCategoryStarInfoList;
	
	public List<List<RewardData>> challengeRewardList = new List<List<RewardData>>();
	public List<RewardData> finalRewardData = new List<RewardData>();

	int _currentPage = 0;
	/// <summary>
	/// Number of reward pages; paging wraps within 0 to totalStarLv - 1.
	/// </summary>
	int totalStarLv = 6;	
	
	void Awake()
	{
		initRewardData();
	}

	
	public void openShopInfoPage()
	{
		GameController.ShowManagePanel(GameDialogPanelType.ShopStarInfo);
		initInfoPage();
	}
	
	public void closeShopInfoPage()
	{
		GameController.CloseManagePanel(GameDialogPanelType.ShopStarInfo);
	}
	
	public void initInfoPage()
	{
		int lv = MichelinController.sharedInstance.getLevel();
		shopInfoStarBarController.updateStar(lv);
		product_TypeLvBarController.updateTypeLvBar(ChallengeCategory.Product);
		env_TypeLvBarController.updateTypeLvBar(ChallengeCategory.Env);
		staff_TypeLvBarController.updateTypeLvBar(ChallengeCategory.Staff);
		
		for(int i = 0; i < shopCategoryStarInfoList.Count; i++)
		{
			shopCategoryStarInfoList[i].updateInfo();
		}
	}
	
	/// <summary>
	/// Starts on the page for the current MichelinController level.
	/// </summary>
	public void openRewardList()
	{
		GameController.ShowManagePanel(GameDialogPanelType.RewardList);
		
		_currentPage = MichelinController.sharedInstance.getLevel();
		
		updateRewardPage(_currentPage);
	}
	
	public void closeRewardList()
	{
		GameController.CloseManagePanel(GameDialogPanelType.RewardList);
	}

	/// <summary>
	/// Entry i of challengeRewardList holds level i's short-term item rewards followed by its
	/// long-term ones, and levelMax is the larger list count. Slot i takes the ID of item i in the
	/// last level's list. Slots beyond that list keep their existing itemID.
	/// </summary>
	public void initRewardData()
	{
		List<ChallengeRewardGroup> shortTermChallengeRewardList = ChallengeSystemController.sharedInstance.possibleRewardsInLevel;
		List<ChallengeRewardGroup> longTermChallengeRewardList = ChallengeSystemController.sharedInstance.possibleRewardsInLevel_longChallenge;
		
		int levelMax = Mathf.Max(shortTermChallengeRewardList.Count, longTermChallengeRewardList.Count);
		for(int i = 0; i < levelMax; i++)
		{
			List<RewardData> levelReward = new List<RewardData>();
			
			for(int j = 0; j < shortTermChallengeRewardList[i].itemRewards.Count; j++)
			{
				levelReward.Add(shortTermChallengeRewardList[i].itemRewards[j]);
			}
			
			for(int j = 0; j < longTermChallengeRewardList[i].itemRewards.Count; j++)
			{
				levelReward.Add(longTermChallengeRewardList[i].itemRewards[j]);
			}
			challengeRewardList.Add(levelReward);
		}
		
		//init Reward
		finalRewardData = challengeRewardList[challengeRewardList.Count - 1];
		
		for(int i = 0; i < rewardIconInfo.Count ; i++)
		{
			if(i < finalRewardData.Count)
			{
				rewardIconInfo[i].itemID = finalRewardData[i].additionalInfo;
			}
		}
		
		for(int i = 0; i < rewardIconInfo.Count; i++)
		{
			if(!rewardIconMaps.ContainsKey(rewardIconInfo[i].itemID))
			{
				rewardIconMaps.Add(rewardIconInfo[i].itemID, rewardIconInfo[i]);
			}
		}
	}
	
	private void updateRewardPageStar(int lv)
	{
		rewardStarBarController.updateStar(lv);
	}
	
	/// <summary>
	/// Every slot is first locked with its item hidden. Each reward at level lv then unlocks its
	/// mapped slot and loads the thumbnail. Slots beyond the final level's item count are hidden
	/// entirely; with 8 slots and 5 final items, slots 5 to 7 are hidden.
	/// </summary>
	private void updateRewardPage(int lv)
	{
		updateRewardPageStar(lv);
		
		List<RewardData> currentReward = challengeRewardList[lv];
		
		for(int i = 0; i < rewardIconInfo.Count; i++)
		{
			rewardIconInfo[i].go_LockIcon.SetActiveRecursively(true);
			rewardIconInfo[i].ren_ItemIcon.gameObject.SetActiveRecursively(false);
		}
		
		for(int i = 0; i < currentReward.Count; i++)
		{
			string key = currentReward[i].additionalInfo;
			
			rewardIconMaps[key].go_LockIcon.SetActiveRecursively(false);
			rewardIconMaps[key].ren_ItemIcon.gameObject.SetActiveRecursively(true);
			rewardIconMaps[key].ren_ItemIcon.material.mainTexture = (Texture)Resources.Load(GameData.GetItemGenericData(key).thumbnailPath);
		}
		
		for(int i = finalRewardData.Count; i < rewardIconInfo.Count; i++)
		{
			rewardIconInfo[i].gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// RewardPage opens the reward list before closing the info page. Closing the reward list or
	/// the VIP dialog reopens the info page.
	/// </summary>
	public void clickedBtn(ShopInfoBtnType sbt)
	{
		switch (sbt) 
		{
		case ShopInfoBtnType.CloseInfoPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			closeShopInfoPage();
			break;
		case ShopInfoBtnType.CloseRewardPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			closeRewardList();
			openShopInfoPage();
			break;
		case ShopInfoBtnType.NextRewardPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			clickedNextPage();
			break;
		case ShopInfoBtnType.PreviousRewardPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			clickedPreviousPage();
			break;
		case ShopInfoBtnType.RewardPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			openRewardList();
			closeShopInfoPage();
			break;
		case ShopInfoBtnType.VIPPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			closeShopInfoPage();
			VIPDialogController.InitVipDialog();
			break;
		case ShopInfoBtnType.CloseVIPPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			VIPDialogController.CloseVIPSelectionDialog();
			openShopInfoPage();
			break;
		}
	}
	
	/// <summary>
	/// From page 5, Next wraps to 0; from page 0, Previous wraps to 5.
	/// </summary>
	private void clickedNextPage()
	{
		_currentPage++;
		
		if(_currentPage >= totalStarLv)
		{
			_currentPage = 0;
		}
		updateRewardPage(_currentPage);
	}
	
	private void clickedPreviousPage()
	{	
		_currentPage--;
		if(_currentPage < 0)
		{
			_currentPage = totalStarLv - 1;
		}
		updateRewardPage(_currentPage);
	}

	public List<List<RewardData>> getRewardDataList()
	{
		return challengeRewardList;
	}
}
