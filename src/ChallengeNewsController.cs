/*
 * Builds the news shown on the challenge screen. In Start, when the scene was entered from
 * initialization or the challenge game, it fetches each category's upgrade difference since the
 * last challenge. Every non-zero change for product, staff, environment or Michelin becomes a news
 * item, and the list goes to the view. Random news is rolled only for the shop player, and only if
 * no change news was queued. Per-level flags in GameData.ChallengeNewsRewardDatas mark the first
 * rise to a level as new and later rises to that level as raises.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeNewsController : MonoBehaviour
{
	public ChallengeNewsViewController challengeNewsViewController;

	private List<ChallengeNewsClass> showNewsList = new List<ChallengeNewsClass>();

	private Dictionary<ChallengeCategory, int> dc_LastUpgrade = new Dictionary<ChallengeCategory, int>();

	/// <summary>
	/// Exclusive upper bound of the roll in checkRandomNews; with 3 the roll is 0, 1 or 2, and 1 or
	/// 2 shows news, about two times in three.
	/// </summary>
	private int _totalRandomNewsType = 3;

	private void Start()
	{
		this.addListener();
		this.checkLevelUpChallengeCategory();
		this.checkRandomNews();
	}

	private void addListener()
	{
	}

	private void removeListener()
	{
	}

	private void OnDestroy()
	{
		this.removeListener();
	}

	public void checkRandomNews()
	{
		if (!GameData.IsCurrentPlayerShop())
		{
			return;
		}
		// News about level changes queued in Start takes priority, so random news is skipped
		// whenever any exists.
		if (this.showNewsList.Count > 0)
		{
			return;
		}
		if (ChallengeTutorialViewController.IsInChallengeTutorial)
		{
			return;
		}
		if (!TutorSystem.FinishedAllTutor())
		{
			return;
		}
		int num = UnityEngine.Random.Range(0, this._totalRandomNewsType);
		if (num > 0)
		{
			UnityEngine.Debug.Log("show news");
			this.showRandomNews();
		}
	}

	public void checkLevelUpChallengeCategory()
	{
		// News is built only when arriving from these two scenes; coming from any other scene
		// queues nothing here.
		if (LoadScene.PreviousScene == "initialization" || LoadScene.PreviousScene == "ChallengeGame")
		{
			this.getLastUpgradeDictionary();
			this.checkProductChallengeCategory();
			this.checkStaffChallengeCategory();
			this.checkEnvChallengeCategory();
			this.checkMichelin();
			this.showNews();
		}
	}

	private void getLastUpgradeDictionary()
	{
		this.dc_LastUpgrade = ChallengeSystemController.sharedInstance.getUpgradeDiffFromLastChallenge();
	}

	private void checkProductChallengeCategory()
	{
		if (!this.dc_LastUpgrade.ContainsKey(ChallengeCategory.Product))
		{
			return;
		}
		// A category with no change produces no news.
		if (this.dc_LastUpgrade[ChallengeCategory.Product] == 0)
		{
			return;
		}
		int level = ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Product);
		// Makes sure a flag exists for this level so the lookup below cannot throw; false means
		// this level's first-reach news has not been shown yet.
		if (!GameData.ChallengeNewsRewardDatas.productNews.ContainsKey(level))
		{
			GameData.ChallengeNewsRewardDatas.productNews.Add(level, false);
		}
		ChallengeNewsClass challengeNewsClass = new ChallengeNewsClass();
		if (this.dc_LastUpgrade[ChallengeCategory.Product] > 0)
		{
			// The first rise to a level gives NewProduct and sets the flag, saved at once; a later
			// rise to that level gives RaiseProduct. For example, reaching level 3 twice yields
			// NewProduct and then RaiseProduct. A drop gives DropProduct and leaves the flag
			// unchanged.
			if (!GameData.ChallengeNewsRewardDatas.productNews[level])
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.NewProduct;
				GameData.ChallengeNewsRewardDatas.productNews[level] = true;
				GameData.SaveChallengeNewsRewardData();
			}
			else
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.RaiseProduct;
			}
		}
		else if (this.dc_LastUpgrade[ChallengeCategory.Product] < 0)
		{
			challengeNewsClass.challengeNewsType = ChallengeNewsType.DropProduct;
		}
		challengeNewsClass.toLevel = level;
		this.showNewsList.Add(challengeNewsClass);
	}

	/// <summary>
	/// Same steps as the product check, using staffNews and the Staff news types.
	/// </summary>
	private void checkStaffChallengeCategory()
	{
		if (!this.dc_LastUpgrade.ContainsKey(ChallengeCategory.Staff))
		{
			return;
		}
		if (this.dc_LastUpgrade[ChallengeCategory.Staff] == 0)
		{
			return;
		}
		int level = ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Staff);
		if (!GameData.ChallengeNewsRewardDatas.staffNews.ContainsKey(level))
		{
			GameData.ChallengeNewsRewardDatas.staffNews.Add(level, false);
		}
		ChallengeNewsClass challengeNewsClass = new ChallengeNewsClass();
		if (this.dc_LastUpgrade[ChallengeCategory.Staff] > 0)
		{
			if (!GameData.ChallengeNewsRewardDatas.staffNews[level])
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.NewStaff;
				GameData.ChallengeNewsRewardDatas.staffNews[level] = true;
				GameData.SaveChallengeNewsRewardData();
			}
			else
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.RaiseStaff;
			}
		}
		else if (this.dc_LastUpgrade[ChallengeCategory.Staff] < 0)
		{
			challengeNewsClass.challengeNewsType = ChallengeNewsType.DropStaff;
		}
		challengeNewsClass.toLevel = level;
		this.showNewsList.Add(challengeNewsClass);
	}

	/// <summary>
	/// Same steps as the product check, using envNews and the Env news types.
	/// </summary>
	private void checkEnvChallengeCategory()
	{
		if (!this.dc_LastUpgrade.ContainsKey(ChallengeCategory.Env))
		{
			return;
		}
		if (this.dc_LastUpgrade[ChallengeCategory.Env] == 0)
		{
			return;
		}
		int level = ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Env);
		if (!GameData.ChallengeNewsRewardDatas.envNews.ContainsKey(level))
		{
			GameData.ChallengeNewsRewardDatas.envNews.Add(level, false);
		}
		ChallengeNewsClass challengeNewsClass = new ChallengeNewsClass();
		if (this.dc_LastUpgrade[ChallengeCategory.Env] > 0)
		{
			if (!GameData.ChallengeNewsRewardDatas.envNews[level])
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.NewEnv;
				GameData.ChallengeNewsRewardDatas.envNews[level] = true;
				GameData.SaveChallengeNewsRewardData();
			}
			else
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.RaiseEnv;
			}
		}
		else if (this.dc_LastUpgrade[ChallengeCategory.Env] < 0)
		{
			challengeNewsClass.challengeNewsType = ChallengeNewsType.DropEnv;
		}
		challengeNewsClass.toLevel = level;
		this.showNewsList.Add(challengeNewsClass);
	}

	private void checkMichelin()
	{
		// Michelin has one level and one difference rather than an entry in the category
		// dictionary; a zero difference produces no news.
		int upgradeDiffFromLastChallenge = MichelinController.sharedInstance.getUpgradeDiffFromLastChallenge();
		if (upgradeDiffFromLastChallenge == 0)
		{
			return;
		}
		int level = MichelinController.sharedInstance.getLevel();
		if (!GameData.ChallengeNewsRewardDatas.michelinNews.ContainsKey(level))
		{
			GameData.ChallengeNewsRewardDatas.michelinNews.Add(level, false);
		}
		ChallengeNewsClass challengeNewsClass = new ChallengeNewsClass();
		if (upgradeDiffFromLastChallenge > 0)
		{
			if (!GameData.ChallengeNewsRewardDatas.michelinNews[level])
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.NewMichelin;
				GameData.ChallengeNewsRewardDatas.michelinNews[level] = true;
				GameData.SaveChallengeNewsRewardData();
			}
			else
			{
				challengeNewsClass.challengeNewsType = ChallengeNewsType.RaiseMichelin;
			}
		}
		else
		{
			challengeNewsClass.challengeNewsType = ChallengeNewsType.DropMichelin;
		}
		challengeNewsClass.toLevel = level;
		this.showNewsList.Add(challengeNewsClass);
	}

	private void showNews()
	{
		// The view is called only when at least one category changed.
		if (this.showNewsList.Count > 0)
		{
			this.challengeNewsViewController.showNews(this.showNewsList);
		}
	}

	private void showRandomNews()
	{
		this.challengeNewsViewController.showRandomNews();
	}
}
