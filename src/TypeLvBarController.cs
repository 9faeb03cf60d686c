/*
 * Fills a category level bar. Sessions below the level are full, the session at the level shows
 * the clamped progress, and later sessions are empty. Owned star icons are shown only for
 * completed sessions. It then works out the wins still needed and sets the category icon and
 * localized name. barCategoryType is assigned before the loop, so the star, icon and name helpers
 * all read the new category.
 */
using UnityEngine;
using System.Collections.Generic;

public class TypeLvBarController : MonoBehaviour
{
	public List<TypeLvBarSession> typeLvBarSessionsList;
	public List<GameObject> ownedStarList;
	
	public TextMesh tm_NextLv;
	public TextMesh tm_Type;
	
	public Renderer ren_ChallengeCategoryIcon;
	
	public ChallengeCategory barCategoryType;
	
	public Texture t_ProductIcon;
	public Texture t_EnvIcon;
	public Texture t_StaffIcon;
	
	public Texture t_ProductStarIcon;
	public Texture t_EnvStarIcon;
	public Texture t_StaffStarIcon;
	
	public void updateTypeLvBar(ChallengeCategory cc)
	{
		int lvNum = ChallengeSystemController.sharedInstance.getLevel(cc);
		// Progress is clamped to the range 0 to 1 so that the bar scale and the remaining-wins
		// count stay within range.
		float progressPercentage = Mathf.Clamp(ChallengeSystemController.sharedInstance.getProgress(cc),0,1);
		barCategoryType = cc;
		
		for(int i=0; i<typeLvBarSessionsList.Count ; ++i)
		{
			if(i < lvNum)
			{
				typeLvBarSessionsList[i].updateSessionBar(1);	
				updateStarIcon(true,i);
			}
			else if(i == lvNum)
			{
				typeLvBarSessionsList[i].updateSessionBar(progressPercentage);
				updateStarIcon(false,i);
			}
			else
			{
				typeLvBarSessionsList[i].updateSessionBar(0);	
				updateStarIcon(false,i);
			}
		}
		
		// progressIncreasePerWin is indexed by level, so it needs an entry for every level that
		// can be reached. For example, progress 0.3 with 0.25 per win gives ceil(0.7 / 0.25) =
		// ceil(2.8) = 3 more wins.
		float progressIncrease = ChallengeSystemController.sharedInstance.progressIncreasePerWin[lvNum];
		
		int moreWin = (int)Mathf.Ceil((1-progressPercentage)/progressIncrease);
		
		tm_NextLv.text = moreWin.ToString() + Language.Get("CHALLENGE_MOREWINTONEXTLV","Challenge");
		
		updateIcon();
		updateType();
	}
	
	private void updateStarIcon(bool isEnable, int i)
	{
		if(isEnable)
		{
			// The star object is activated first and then given the texture for the current
			// category.
			ownedStarList[i].SetActiveRecursively(true);
			ownedStarList[i].renderer.material.mainTexture = getStarTexture();
		}
		else
		{
			ownedStarList[i].SetActiveRecursively(false);
		}
	}
	
	private Texture getStarTexture()
	{
		Texture temp = t_EnvIcon;
		
		switch(barCategoryType)
		{
			case ChallengeCategory.Env :
				temp = t_EnvStarIcon;
				break;
			case ChallengeCategory.Product :
				temp = t_ProductStarIcon;
				break;
			case ChallengeCategory.Staff :
				temp = t_StaffStarIcon;
				break;
		}
		
		return temp;
	}
	
	private void updateIcon()
	{
		Texture t = t_EnvIcon;
		switch(barCategoryType)
		{
			case ChallengeCategory.Env :
				t = t_EnvIcon;
				break;
			case ChallengeCategory.Product :
				t = t_ProductIcon;
				break;
			case ChallengeCategory.Staff :
				t = t_StaffIcon;
				break;
		}
		ren_ChallengeCategoryIcon.material.mainTexture = t;
	}
	
	private void updateType()
	{
		// A category not matched below leaves the label empty.
		string t = string.Empty;
		switch(barCategoryType)
		{
			case ChallengeCategory.Env :
				t = Language.Get("CHALLENGE_ENV","Challenge");
				break;
			case ChallengeCategory.Product :
				t = Language.Get("CHALLENGE_COOK","Challenge");
				break;
			case ChallengeCategory.Staff :
				t = Language.Get("CHALLENGE_STAFF","Challenge");
				break;
		}
		tm_Type.text = t;
	}
	  
}
