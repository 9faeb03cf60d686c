/*
 * Drives the short-term challenge panel. When shown, it fills the title, level, fees and banner
 * from the shared challenge controller, lights the play and refill buttons according to the
 * current start status, and shows the player's owned coins. Each frame it runs the countdown label
 * while energy is empty. Button presses arrive through clickedBtn, which routes to entering,
 * refilling energy, refreshing the target, or raising the static purchase events. Shortages go out
 * through OnNotEnoughCurrency with the currency and the amount needed. The currency handler is
 * attached in Start and detached in OnDestroy, so no handler is left on the static event after the
 * object is destroyed.
 */
using UnityEngine;
/// <summary>
/// Values passed to clickedBtn to pick which panel action runs.
/// </summary>
public enum ShortTermChallengeBtnType
{
	CloseShortTermPage,
	EnterChallenge,
	PayForNextChallenge,
	RefreshChallenge,
	PurchasePP,
	PurchaseCoins
}

public class ShortTermChallengeViewController : MonoBehaviour
{	
	/// <summary>
	/// Raised with the currency type and the fee the player could not cover, and only when a
	/// handler is attached.
	/// </summary>
	public static System.Action<CurrencyType, int > OnNotEnoughCurrency;
	public static System.Action OnPurchasePP;
	public static System.Action OnPurchaseCoins;
	
	public TextMesh tm_ChallengeTitle;
	public TextMesh tm_TypeLv;
	public TextMesh tm_RemindingTime;
	public TextMesh tm_ChallengeFee;
	public TextMesh tm_RefillEnergy;
	public TextMesh tm_SkipPrice;
	public TextMesh tm_ownedCoin;
	public TextMesh tm_ownedPP;
	
	public GameObject go_Refill;
	public GameObject go_RefillTime;	
	
	public Renderer ren_ChallengeType;
	public Renderer ren_ChallengeIcon;
	public Renderer ren_PlayNow;
	public Renderer ren_Refill;

	public GameObject root_UI;
	
	public Texture t_PlayNow;
	public Texture t_Refill;
	public Texture t_grey;
	
	public Renderer	ren_Background;
	/// <summary>
	/// Resources path of the background material, loaded each time the page is shown and dropped
	/// when it is hidden.
	/// </summary>
	string backgroundPath = "UI/Materials/UI_Kitchelin_battle_table_a";  
	
	void Start()
	{
		addListener();
	}
	
	void OnDestroy()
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
	/// Showing refreshes every label and loads the background material. Hiding clears the material
	/// and then asks for unused assets to be unloaded, so the material is no longer referenced when
	/// unloading runs.
	/// </summary>
	public void enableChallengePage(bool b)
	{		
		
		root_UI.SetActiveRecursively(b);
		
		if(b)
		{
			updateChallengePage();
			updateCoinState(); 
			
			ren_Background.material = (Material)Resources.Load(backgroundPath);
		}
		else
		{
			ren_Background.material = null;
			OptimizationUtils.UnloadResourceAssets(260f);
		}
		
		// Tutorials are considered only when the page is being shown inside the "ChallengeGame"
		// scene.
		if(!b || Application.loadedLevelName != "ChallengeGame") 
			return;
		
		// At most one tutorial is generated per call, namely the first unfinished one in the order
		// skip, refill-energy, back-to-cafe, and only while the player level is 10 or less.
		if(!ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.SkipChallenge) && GameData.CurrentPlayerData.playerLevel <= 10)
		{
			Debug.Log("create skip tutor");
			ChallengeTutorialViewController.GenChallengeTutorial(ChallengeTutorialType.SkipChallenge);	
		}
		
		else if(!ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.PlayChallengeWithRefillEnergy) && GameData.CurrentPlayerData.playerLevel <= 10)
		{
			ChallengeTutorialViewController.GenChallengeTutorial(ChallengeTutorialType.PlayChallengeWithRefillEnergy);	
		}
		
		else if(!ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.AfterSecondGameBackCafe) && GameData.CurrentPlayerData.playerLevel <= 10)
		{
			ChallengeTutorialViewController.GenChallengeTutorial(ChallengeTutorialType.AfterSecondGameBackCafe);	
		}
	}

	private void updateChallengePage()
	{
		ChallengeTarget ct = ChallengeSystemController.sharedInstance.getChallengeTarget(ChallengeSystemController.ChallengeSessionType.Short);			
		
		tm_ChallengeTitle.text = Language.Get(ChallengeSystemController.sharedInstance.getChallengeName(ct),"Challenge");		
		// A level of 0 shows "-", and any other level shows, for example, "Lv.3" for level 3.
		tm_TypeLv.text = ((ChallengeSystemController.sharedInstance.getLevel(ct) == 0) ? "-" : "Lv." + ChallengeSystemController.sharedInstance.getLevel(ct));
		// The fee list is indexed by the current level from MichelinController. The "#,###" format
		// groups thousands, so 12500 shows "12,500", while 0 shows an empty string.
		tm_ChallengeFee.text = ChallengeSystemController.sharedInstance.challengeFee[MichelinController.sharedInstance.getLevel()].ToString("#,###");
		tm_RefillEnergy.text = ChallengeSystemController.sharedInstance.refillEnergyFee.ToString("#,###");
		tm_SkipPrice.text = ChallengeSystemController.sharedInstance.refreshFee.ToString("#,###");
		
		ren_ChallengeType.material.mainTexture = (Texture)Resources.Load(ChallengeSystemController.sharedInstance.getBanner(ct));
		ren_ChallengeIcon.material.mainTexture = (Texture)Resources.Load(ChallengeSystemController.sharedInstance.getThumbnailPath(ct));
		
		updateBtnState();
	}
	
	
	private void updateBtnState()
	{	
		// NotEnoughCoin still counts as having energy, so the play button stays lit and a click
		// reports the coin shortage instead of starting.
		bool isPlayerHaveEnergy = ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.Ready || ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.NotEnoughCoin;
		
		bool isPlayerNoEnergy = ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.NoEnergy;
		
		ren_PlayNow.material.mainTexture = isPlayerHaveEnergy ? t_PlayNow : t_grey;
		ren_Refill.material.mainTexture = isPlayerNoEnergy ? t_Refill: t_grey;
		
		// The refill button and its timer are shown only in the NoEnergy state.
		go_Refill.SetActiveRecursively(isPlayerNoEnergy);
		go_RefillTime.SetActiveRecursively(isPlayerNoEnergy);
	}
	
	private void payForChallenge()
	{		
		// Acts only when the status is NoEnergy; in every other state the refill button does
		// nothing.
		if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.NoEnergy)
		{
			bool isSuccess = ChallengeSystemController.sharedInstance.buyEnergyFortShortChallenge();

            // After a successful energy purchase the page is refreshed and entry is attempted at
            // once. If the purchase fails, a premium-coin shortage is reported with the refill
            // fee.
            if (isSuccess)
            {
                updateChallengePage();
                clickedEnterChallenge();
            }
            else
            {
                if (OnNotEnoughCurrency != null)
                    OnNotEnoughCurrency(CurrencyType.PremiumCoin, ChallengeSystemController.sharedInstance.refillEnergyFee);
            }
		}
	}
	
	/// <summary>
	/// updating the count down remind time label 
	/// </summary>

	private void updateRemindingTime()
	{
		// Runs only while the label is active. While energy is empty it shows the time left. Once
		// the status turns Ready or NotEnoughCoin, the buttons are refreshed and the label is
		// hidden, so later frames skip this work.
		if(tm_RemindingTime.gameObject.active)
		{
			if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.NoEnergy)
			{
				tm_RemindingTime.text = ChallengeSystemController.sharedInstance.getTimeLeftToStartShortChallenge();	
			}
			else
			{
				if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.Ready 
				|| ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.NotEnoughCoin)
				{
					updateBtnState();
					tm_RemindingTime.gameObject.SetActiveRecursively(false);
				}
				else
				{
					tm_RemindingTime.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	void Update()
	{
		updateRemindingTime();
	}	
	
	/// <summary>
	/// shorttermchallenge button collection
	/// </summary>

	public void clickedBtn(ShortTermChallengeBtnType stcbt)
	{
		// Every case except the two purchase cases plays the default UI click sound first.
		switch(stcbt)
		{
			case ShortTermChallengeBtnType.CloseShortTermPage :
				AudioController.PlayOneShot(AudioController.AudioClipID.UI_Default_mono);
				// In the challenge scene, closing ends the challenge; anywhere else it only hides
				// the page.
				if(Application.loadedLevelName == "ChallengeGame")
					ChallengeSystemController.sharedInstance.endChallenge();
				else	
					enableChallengePage(false);
				break;
				
			case ShortTermChallengeBtnType.EnterChallenge :
				AudioController.PlayOneShot(AudioController.AudioClipID.UI_Default_mono);
				clickedEnterChallenge();
				break;			
			
			case ShortTermChallengeBtnType.PayForNextChallenge :
				AudioController.PlayOneShot(AudioController.AudioClipID.UI_Default_mono);
				Debug.Log("refill energy");
				payForChallenge();
				break;
				
			case ShortTermChallengeBtnType.RefreshChallenge :
				AudioController.PlayOneShot(AudioController.AudioClipID.UI_Default_mono);
				Debug.Log("refresh mission");
				clickedRefreshChallenge();
				break;
			
			case ShortTermChallengeBtnType.PurchasePP :
				if(OnPurchasePP != null)
					OnPurchasePP();
			break;
			
			case ShortTermChallengeBtnType.PurchaseCoins :
				if(OnPurchaseCoins	!= null)
					OnPurchaseCoins();
				break;
		}	
	}

	private void clickedEnterChallenge()
	{
		// Only the Ready status hides the page, records Short as the current session type and then
		// starts the session. NotEnoughCoin reports the basic-coin fee for the current level, and
		// any other status does nothing.
		if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.Ready)
		{
			enableChallengePage(false);
			ChallengeSystemViewController.currentChallengeSessionType = ChallengeSystemController.ChallengeSessionType.Short;
			ChallengeSystemController.sharedInstance.startChallenge(ChallengeSystemController.ChallengeSessionType.Short);
		}
		else if(ChallengeSystemController.sharedInstance.canStartChallenge(ChallengeSystemController.ChallengeSessionType.Short) == ChallengeSystemController.ChallengeStartStatus.NotEnoughCoin)
		{
            if (OnNotEnoughCurrency != null)
                OnNotEnoughCurrency(CurrencyType.BasicCoin, ChallengeSystemController.sharedInstance.challengeFee[MichelinController.sharedInstance.getLevel()]);
		}
	}
	
	private void clickedRefreshChallenge()
	{
		int skipPrice = ChallengeSystemController.sharedInstance.refreshFee;
		// The refresh goes ahead only if the basic-coin balance covers refreshFee; otherwise that
		// fee is reported as the shortage.
		if(GameController.CanSpendCoins(CurrencyType.BasicCoin, skipPrice))
		{
			ChallengeSystemController.sharedInstance.refreshChallengeTarget(ChallengeSystemController.ChallengeSessionType.Short);
			updateChallengePage();
		}
		else
		{
            if (OnNotEnoughCurrency != null)
                OnNotEnoughCurrency(CurrencyType.BasicCoin, skipPrice);
		}
		
	}
	
	private void updateCoinState()
	{
		// Both labels read PlayerOwnedCurrency by currency type. This runs when the page is shown
		// and again on every currency update.
		tm_ownedPP.text = CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin].ToString();
		tm_ownedCoin.text = CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin].ToString();		
	}
}
