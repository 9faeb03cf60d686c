/*
 * Runs the long-term challenge page. It asks ChallengeSystemController whether a long challenge
 * can start, then fills the title, fee, target art and reward icons, and keeps the expiry text and
 * currency counts current. Every button goes through clickedBtn, which opens or closes views,
 * enters the challenge or raises the static purchase events. While the page is open,
 * updateExpireTime repeats each second. While the waiting dialog is open, updateAvaiableDialogMsg
 * repeats. Each repeat is cancelled when its view closes. Currency labels follow
 * CurrencyController.OnUpdatedCurrency from Start until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class LongTermChallengeViewController : MonoBehaviour {

	/// <summary>
	/// Raised when entering fails for lack of coins, with the coin type and the fee for the current
	/// MichelinController level; with no handler attached the failure is silent.
	/// </summary>
	public static System.Action<CurrencyType, int> OnNotEnoughCurrencyForLongChallenge = null;
	/// <summary>
	/// This and OnPurchaseCoins are raised by the matching purchase buttons; with no handler
	/// attached the click does nothing.
	/// </summary>
	public static System.Action OnPurchasePP = null;
	public static System.Action OnPurchaseCoins = null;
	
	public TextMesh tm_ChallengeTitle;
	public TextMesh tm_TypeLv;
	public TextMesh tm_ExpireTimeWording;
	public TextMesh tm_ExpireTime;
	public TextMesh tm_ChallengeTargetName;
	public TextMesh tm_ChallengeFee;
	public TextMesh tm_ChallengeTargetName2;
	public TextMesh tm_AvaliableDialogMsg;
	public TextMesh tm_ownedCoin;
	public TextMesh tm_ownedPP;
	
	public Renderer ren_TargetChallenge;
	public Renderer ren_ChallengeType;
	public Renderer ren_ChallengeIcon;
	public Renderer ren_Background;
	
	public GameObject root_UI;
	
	public Texture t_Coin;
	public Texture t_PCoin;
	public Texture t_MExp;	
	
	bool _isInAvailableDialog = false;
	
	public string staffSpeedEventIcon;
	public string staffHPEventIcon;
	public string envEventIcon;

	
	/// <summary>
	/// Local x spacing between neighbouring reward icons, used by genReward to centre the row.
	/// </summary>
	float rewardBtnDistance = 1.2f;
	
	/// <summary>
	/// Reward slots that genReward fills in order; at most the first three receive data.
	/// </summary>
	public List<ChallengeRewardInfo> challengeRewardIconList;
	
	/// <summary>
	/// Resources path of the background material, loaded when the page opens and released when it
	/// closes.
	/// </summary>
	string backgroundPath = "UI/Materials/UI_Kitchelin_battle_table_b";
	
	private void Start()
	{
		addListener();
	}
	private void OnDestroy()
	{
		removeListener();
	}
	
	private void addListener()
	{
		CurrencyController.OnUpdatedCurrency += onUpdateCurrency;
	}
	
	private void removeListener()
	{
		CurrencyController.OnUpdatedCurrency -= onUpdateCurrency;
	}
	
	private void onUpdateCurrency()
	{
		updateCoinState();
	}
	
	/// <summary>
	/// The challenge status overrides b. If the start time is not reached, the page is hidden and
	/// the countdown dialog opens. If no challenge exists, a message appears instead. Only
	/// otherwise does b decide. Opening fills the page, starts the one-second expiry refresh and
	/// loads the background. Closing stops the refresh, drops the background material and unloads
	/// resources.
	/// </summary>
	public void enableChallengePage(bool b)
	{
		Debug.Log(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long));
		if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long) == ChallengeSystemController.ChallengeStartStatus.StartTimeNotReached)
		{
			root_UI.SetActiveRecursively(false);
			CancelInvoke("updateExpireTime");
			showLongTermChallengeNotReachStartTime();
		}
		else if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long) == ChallengeSystemController.ChallengeStartStatus.NoChallengeAvailable)
		{
			root_UI.SetActiveRecursively(false);
			CancelInvoke("updateExpireTime");
			showLongTermChallengeNotReady();
		}
		else 
		{
			root_UI.SetActiveRecursively(b);
			if(b)
			{
				updateChallengePage();
				// A zero delay fills the expiry label immediately instead of one second later.
				InvokeRepeating("updateExpireTime", 0, 1);
				
				ren_Background.material = (Material)Resources.Load(backgroundPath);
				updateCoinState();
			}
			else 
			{
				CancelInvoke("updateExpireTime");
				// Drops this renderer's reference to the background material before unused
				// resource assets are unloaded.
				ren_Background.material = null;
				OptimizationUtils.UnloadResourceAssets(260);
			}
		}
		
	}
	
	/// <summary>
	/// The title, banner and icon come from the current long target. A level of 0 shows "-", any
	/// other level shows "Lv.N". The fee is read from longChallengeFee at the MichelinController
	/// level, so level 2 reads element 2.
	/// </summary>
	void updateChallengePage()
	{
		ChallengeTarget target = ChallengeSystemController.sharedInstance.getChallengeTarget(ChallengeSystemController.ChallengeSessionType.Long);
		tm_ChallengeTitle.text = Language.Get(ChallengeSystemController.sharedInstance.getChallengeName(target),"Challenge");
		tm_TypeLv.text = ChallengeSystemController.sharedInstance.getLevel(target) == 0 ? "-" : "Lv." + ChallengeSystemController.sharedInstance.getLevel(target) ;
		
		// "#,###" groups thousands, so 12500 shows as 12,500.
		tm_ChallengeFee.text = ChallengeSystemController.sharedInstance.longChallengeFee[MichelinController.sharedInstance.getLevel()].ToString("#,###");
		
		string targetPath = string.Empty;
		string productName = string.Empty;
		string challengeFunction = string.Empty;
		// Only Product targets get a thumbnail and an item name, both taken from the participant
		// returned by setLongChallengeProductParticipant. Env and Staff targets get only a
		// caption. A Staff target whose ID is neither "staff_speed" nor "staff_HP" leaves all
		// three strings empty.
		switch (ChallengeSystemController.sharedInstance.getChallengeCategory(target)) 
		{
		case ChallengeCategory.Product:
			SimpleItemData participantInfo = ChallengeSystemController.sharedInstance.setLongChallengeProductParticipant();
			ItemGenericData itemGenericData = GameData.ItemGenericDataIDMaps[GameData.GetFullItemID(participantInfo.categoryIndex, participantInfo.itemIndex)];
			targetPath = itemGenericData.thumbnailPath;
			productName =  Language.Get(itemGenericData.name, "Product");
			challengeFunction = string.Empty;
			break;
		case ChallengeCategory.Env:
			targetPath = string.Empty;
			productName = string.Empty;
			challengeFunction = Language.Get("CHALLENGE_BEAUTY", "Challenge");
			break;
		case ChallengeCategory.Staff:
			if(target.challengeTypeID == "staff_speed")
			{
				targetPath = string.Empty;
				productName = string.Empty;
				challengeFunction = Language.Get("CHALLENGE_SPEEDTEST", "Challenge");
			}
			else if(target.challengeTypeID == "staff_HP")
			{
				targetPath = string.Empty;
				productName = string.Empty;
				challengeFunction = Language.Get("CHALLENGE_HEALTHTEST", "Challenge");
			}
			break;
		}
		tm_ChallengeTargetName.text = LocalizedTextUtils.WordWrap(productName, 40) ;
		tm_ChallengeTargetName2.text = LocalizedTextUtils.WordWrap(challengeFunction, 10);
		
		// An empty path means the target has no thumbnail, so its renderer object is hidden
		// instead of keeping the previous texture.
		if(targetPath != string.Empty)
		{
			ren_TargetChallenge.gameObject.SetActiveRecursively(true);
			ren_TargetChallenge.material.mainTexture = (Texture)Resources.Load(targetPath);
		}
		else
			ren_TargetChallenge.gameObject.SetActiveRecursively(false);
		
		ren_ChallengeType.material.mainTexture =(Texture)Resources.Load(ChallengeSystemController.sharedInstance.getBanner(target));
		ren_ChallengeIcon.material.mainTexture = (Texture)Resources.Load(ChallengeSystemController.sharedInstance.getThumbnailPath(target));
		
		genReward();
	}
	
	/// <summary>
	/// Slots are filled in a fixed order: coins, premium coins, experience, then items, each only
	/// when positive or present. A group with coins and experience therefore takes slots 0 and 1,
	/// leaving one slot for items. Slots past the filled count are hidden.
	/// </summary>
	void genReward()
	{
		ChallengeRewardGroup rewardGroup = ChallengeSystemController.sharedInstance.getRewards(ChallengeSystemController.ChallengeSessionType.Long);
		int rewardIconCount = 0;
		int controllerCounter = 0;
		if(rewardGroup.coinReward > 0)
		{
			challengeRewardIconList[controllerCounter].updateRewardIcon(t_Coin, rewardGroup.coinReward);
			rewardIconCount++;
			controllerCounter++;
		}
		
		if(rewardGroup.premiumCoinReward > 0)
		{
			challengeRewardIconList[controllerCounter].updateRewardIcon(t_PCoin, rewardGroup.premiumCoinReward);
			rewardIconCount++;
			controllerCounter++;
		}
		
		if(rewardGroup.expReward > 0)
		{
			challengeRewardIconList[controllerCounter].updateRewardIcon(t_MExp, rewardGroup.expReward);
			rewardIconCount++;
			controllerCounter++;
		}
		
		for(int i = 0; i < rewardGroup.itemRewards.Count; i++)
		{
			Texture itemTexture = (Texture)Resources.Load(GameData.ItemGenericDataIDMaps[rewardGroup.itemRewards[i].additionalInfo].thumbnailPath);
		
			
			// Three slots at most; extra items are dropped.
			if(controllerCounter >= 3)//reward more than 3, stop setting.
			{
				Debug.Log("More than 3 reward");
				break;
			}
			
			challengeRewardIconList[controllerCounter].updateRewardIcon(itemTexture, (int)rewardGroup.itemRewards[i].amount);
			rewardIconCount++;
			controllerCounter++;
		}
		
		for(int i = 0; i < challengeRewardIconList.Count; i++)
		{
			if(i < controllerCounter)
			{
				challengeRewardIconList[i].gameObject.SetActiveRecursively(true);
			}
			else
			{
				challengeRewardIconList[i].gameObject.SetActiveRecursively(false);
			}
		}
		
		// Worked example for centring three icons: startPoint = (3 - 1) / 2 * 1.2 = 1.2, which
		// gives x values of 1.2, 0 and -1.2. With one or no icon it stays 0. Hidden slots are
		// positioned too.
		float startPoint = 0;
		if(rewardIconCount > 1)
		{
			startPoint = (rewardIconCount - 1) / 2f * rewardBtnDistance;
		}

		
		for(int i = 0; i < challengeRewardIconList.Count; i++)
		{
			challengeRewardIconList[i].transform.localPosition = new Vector3(startPoint - i * rewardBtnDistance, 0, 0);
		}
	}
	
	/// <summary>
	/// Does nothing while the expiry label is inactive. Once isLongChallengeShowable returns false,
	/// it closes the page and shows the expired message; every branch of enableChallengePage
	/// cancels this repeat. Otherwise it copies the expiry string into the label.
	/// </summary>
	void updateExpireTime()
	{
		if(tm_ExpireTime.gameObject.active)
		{
			string expireTime = ChallengeSystemController.sharedInstance.getLongChallengeExpiryTime();
			
			if(ChallengeSystemController.sharedInstance.isLongChallengeShowable() == false)
			{
				clickedBtn(LongTermChallengeBtnType.CloseLongTermPage);
				showLongTermChellengeExpireMsg();
			}
			else
			{
				tm_ExpireTime.text = expireTime;
			}
		}	
	}
	
	void showLongTermChallengeNotReady()
	{
		GameController.ShowManagePanel(GameDialogPanelType.MsgDialog, Language.Get("CHALLENGE_EVENTNOTREADY", "Challenge"));
	}
	
	void showLongTermChallengeNotReachStartTime()
	{
		enableLongChallengeAvailableDialog(true);
	}
	
	void Update()
	{
	}
	
	void showLongTermChellengeExpireMsg()
	{
		GameController.ShowManagePanel(GameDialogPanelType.LongChallengeAvaiableTimeDialog, Language.Get("CHALLENGE_EVENTEXPIRED", "Challenge"));
	}
	
	/// <summary>
	/// Close, enter and dialog-close play the cancel sound first. The purchase cases play nothing
	/// and only raise their static event.
	/// </summary>
	public void clickedBtn(LongTermChallengeBtnType ltcbt)
	{
		switch (ltcbt) 
		{
		case LongTermChallengeBtnType.CloseLongTermPage:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			enableChallengePage(false);
			break;
		case LongTermChallengeBtnType.EnterChallenge:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			clickedEnterChallenge();
			break;
		case LongTermChallengeBtnType.CloseAvaliableDialog:
			AudioController.PlayOneShot(AudioCenter.SE.UI_Cancel);
			enableLongChallengeAvailableDialog(false);
			break;
		case LongTermChallengeBtnType.PurchasePP:
			if(OnPurchasePP != null)
			{
				OnPurchasePP();
			}
			break;
		case LongTermChallengeBtnType.PurchaseCoins:
			if(OnPurchaseCoins != null)
			{
				OnPurchaseCoins();
			}
			break;
		}
	}
	
	/// <summary>
	/// Before the status check, a player at level 10 or below who has never entered gets coins
	/// equal to the current fee. The "FirstLongChallenge" flag is set only inside that grant. On
	/// Ready, the page closes and the session type is recorded before startChallenge runs. On
	/// NotEnoughCoin, the shortage event is raised; any other status does nothing.
	/// </summary>
	private void clickedEnterChallenge()
	{
		if(PlayerPrefs.GetInt("FirstLongChallenge", 0 ) == 0)
		{
			if(GameData.CurrentPlayerData.playerLevel <= 10)
			{
				int longChallengeFee = ChallengeSystemController.sharedInstance.longChallengeFee[MichelinController.sharedInstance.getLevel()];
				GameController.AddCoins(CurrencyType.BasicCoin, longChallengeFee);
				PlayerPrefs.SetInt("FirstLongChallenge", 1 );
			}
		}
		if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long) == ChallengeSystemController.ChallengeStartStatus.Ready)
		{
			enableChallengePage(false);
			ChallengeSystemViewController.currentChallengeSessionType =  ChallengeSystemController.ChallengeSessionType.Long;
			ChallengeSystemController.sharedInstance.startChallenge(ChallengeSystemController.ChallengeSessionType.Long);
		}
		else if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Long) == ChallengeSystemController.ChallengeStartStatus.NotEnoughCoin)
		{
			if(OnNotEnoughCurrencyForLongChallenge != null)
			{
				OnNotEnoughCurrencyForLongChallenge(CurrencyType.BasicCoin, ChallengeSystemController.sharedInstance.longChallengeFee[MichelinController.sharedInstance.getLevel()]);
			}
		}
	}
	
	/// <summary>
	/// Opening shows the countdown message with the time left and refreshes it every second after a
	/// one-second delay. Closing hides the dialog and stops the refresh.
	/// </summary>
	public void enableLongChallengeAvailableDialog(bool enable)
	{
		_isInAvailableDialog = enable;
		
		if(enable)
		{
			GameController.ShowManagePanel(GameDialogPanelType.LongChallengeAvaiableTimeDialog, Language.Get("CHALLENGE_NEXTEVENTSTARTAFTER", "Challenge") + " " + ChallengeSystemController.sharedInstance.getLongChallengTimeLeftToStart());
			InvokeRepeating("updateAvaiableDialogMsg", 1f, 1f);
		}
		else 
		{
			GameController.CloseManagePanel(GameDialogPanelType.LongChallengeAvaiableTimeDialog);
			CancelInvoke("updateAvaiableDialogMsg");
		}
	}
	
	/// <summary>
	/// Rebuilds the countdown text, wrapped with a width of 28.
	/// </summary>
	private void updateAvaiableDialogMsg()
	{
		tm_AvaliableDialogMsg.text = LocalizedTextUtils.WordWrap(Language.Get("CHALLENGE_NEXTEVENTSTARTAFTER", "Challenge") + " " + ChallengeSystemController.sharedInstance.getLongChallengTimeLeftToStart(), 28);
	}
	
	/// <summary>
	/// Runs when the page opens and on each currency update event.
	/// </summary>
	private void updateCoinState()
	{
		tm_ownedPP.text = CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin].ToString();
		tm_ownedCoin.text = CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin].ToString();
	}
	
}
