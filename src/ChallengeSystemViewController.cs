/*
 * Runs the challenge screen from setup to result. On Start, setGame reads the static session type
 * to get the challenge target and its icon. For env or product challenges it clears the
 * participant, then sets the opponent. It then opens either the staff selection page (staff_HP,
 * staff_speed) or the VS page (env_value, product_level). The VS page previews the outcome and the
 * enemy rating. StartVs shows the gameplay UI and starts the game. Controller events then play the
 * animations and, after a fade, open the result page with rewards. The _needResetData flag makes
 * the win percentage and enemy rating be computed once per round, so refreshes after a power-up
 * keep them.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Actions handled by ChallengeSystemViewController.clickedBtn; None has no case there, so passing
/// it does nothing.
/// </summary>
public enum ChallengeGameBtnType{
		None,
		BuyConsumableItem,
		ResultFinish,
		StartVs,
	StaffPageNext,
	
	
	//----------Msg-Dialog--------
		CloseMsgBox,
	
		CloseNotEnoughCoinsDialog,
		CloseNotEnoughPPDialog,
		ClosePurchaseIAPDialog,
		

		ConvertCoins,


		BuyPremiumCoins,

		CloseConvert,



		OpenPurchaseIAP,
		OpenConvertCoins,

		
		
		
		
	}
	
/// <summary>
/// Subscribes to static events of several controllers in Awake and removes them in OnDestroy.
/// Rendering and page switching happen here, while results, rewards and currency come from
/// ChallengeSystemController and CurrencyController.
/// </summary>
public class ChallengeSystemViewController : MonoBehaviour {
	
	/// <summary>
	/// Reopened by the ResultFinish button only when the session type is Short.
	/// </summary>
	public ShortTermChallengeViewController shortTermChallengeViewController;
	
	
	/// <summary>
	/// Set in setGame and read by every page initializer and the result page, so setGame must run
	/// before any of them.
	/// </summary>
	ChallengeTarget currentChallengeTarget;
	
	#region Gameplay
		public GameObject go_GamePlayUI;
		public Animation playerAnimation;
		
		public Animation enemryAnimation;
		
		public TextMesh tm_Player;
		public TextMesh tm_Enemy;
	
	#endregion
	
	#region UI_base
	
		public GameObject go_NotEnoughPremiumCoinsPage;
		public GameObject go_NotEnoughCoinsPage;
	
		public GameObject go_purchaseLoadingPage;
		public GameObject go_PurchaseIAPPage;
	
	
		public GameObject go_ResultPage;
		public GameObject go_StaffSelectionPage;
		public GameObject go_VSPage;
		
		public GameObject go_MsgDialog;
	
		public GameObject go_ConvertCoinsPage;

		public TextMesh tm_msg;

	
	#endregion
	
	#region UI_VSPage


		public TextMesh tm_VSPageChallengeTitle;
		public TextMesh tm_VSPageTypeLv;
		public TextMesh tm_VSPageChallengeTopic;

		public TextMesh tm_VSPagePlayerWinPercentage;
		public TextMesh tm_VSPageEnemyWinPercentage;
	
		public TextMesh tm_ownedCoins;
		public TextMesh tm_ownedPP;
	
		public TextMesh tm_PlayerName;
		public TextMesh tm_OppName;
		public TextMesh tm_PowerUpPrice;
	
		public TextMesh tm_PlayerStaffAbility;
		public TextMesh tm_EnemyStaffAbility;
	
		public Renderer ren_VSPagePlayerIcon;
		public Renderer ren_VSPageEnemyIcon;
	
		public Renderer ren_VSPageChallengeIcon;
	
	
		public GameObject go_PlayerFire;
	
		public GameObject go_ConsumableItem;
	
	
		public StaffAbilityBar playerAbilityBar;
		public StaffAbilityBar enemyAbilityBar;
	
		public GameObject go_PlayerTotalValue;
		public GameObject go_EnemyTotalValue;
	
		public GameObject go_PlayerProduct;
		public GameObject go_EnemyProduct;
	
		public AudioClip ac_Powerup;
	
	
	
		public Material ratingOnMat;
		public Material ratingOffMat;
	
	
		public GameObject[] playerProductLvRating;
	
		public GameObject[] enemyProductLvRating;
	
		public GameObject[] playerEnvRating;		
		public GameObject[] enemyEnvRating;
			
	
		/// <summary>
		/// Resource path used for both the player and the enemy icon in Env challenges.
		/// </summary>
		public string envCompIconPath = "UI/challenge/UI_Kitchelin_battle_Env_image";
	
	#endregion
	
	#region UI_ResultPage
	
		public List<ChallengeRewardInfo> challengeRewardIconList;
	
		public TextMesh tm_ResultPageChallengeTitle;
		public TextMesh tm_ResultPageTypeLv;
		public TextMesh tm_ResultPageLoseTips;
	
		public TypeLvBarController resultPage_TypeLvBarController;
		public Texture t_Coin;
		public Texture t_PCoin;
		public Texture t_MExp;
	
		public Renderer ren_ResultPageChallengeIcon;
	
		public GameObject go_Win;
		public GameObject go_Lost;
	
	
		/// <summary>
		/// Horizontal gap between reward icons; with 1.5 the slots sit at x = 0, -1.5, -3 and so
		/// on, growing to the left.
		/// </summary>
		public float rewardIconDistance = 1.5f;
	
	#endregion
	
	#region UI_StaffSelectionPage
			
			public List<ChallengeStaffSelectionBtn> challengeStaffSelectionBtn;
			/// <summary>
			/// Refilled from the controller on every enableStaffPage call, including calls that
			/// hide the page.
			/// </summary>
			List<StaffData> _currentRandomStaffList = new List<StaffData>();
		
			/// <summary>
			/// Assigned only by setDefaultStaff (StaffPageNext); clickedSelectStaff hands its staff
			/// to the controller without storing it here.
			/// </summary>
			StaffData _sd_selectedStaff;
	
			public Renderer ren_StaffPageChallengeIcon;
			public TextMesh tm_StaffPageChallengeTitle;
			public TextMesh tm_StaffPageChallengeTypeLv;
			public TextMesh tm_StaffPageChallengeTopic;
	#endregion
	
	
	#region local variable
		Texture currentChallengeIcon = null;
		string currentOppName = null;
		/// <summary>
		/// Static, so it must be set before this component's Start runs; setGame, the VS page, the
		/// result page and the tutorial checks all read it.
		/// </summary>
		public static ChallengeSystemController.ChallengeSessionType currentChallengeSessionType;
	
		/// <summary>
		/// True after setGame and after ResultFinish. While true, updateVSPageInfo recomputes the
		/// win percentage and rolls a new enemy rating, then clears it. Later refreshes, such as
		/// after buying a power-up, reuse the stored values.
		/// </summary>
		bool _needResetData = false;
	
		/// <summary>
		/// Enemy rating kept between refreshes: 1–4 for Product, 1–5 for Env, 1–10 for Staff, as
		/// clamped in updateVSPageInfo.
		/// </summary>
		int currentEnemyState;
	
		/// <summary>
		/// Player win chance as a whole percent, floored; recomputed only while _needResetData is
		/// true.
		/// </summary>
		int _currentWinPercentage;
	#endregion
	
	#region SoundEffect
		public AudioClip ac_win;
		public AudioClip ac_lose;
		public AudioClip ac_ProductWin;
		public AudioClip ac_HealthAndBeautyWin;
		public AudioClip ac_PowerUp;
		public AudioSource as_PowerUp;

		public AudioClip ac_SpeedLose;
		public AudioClip ac_SpeedWin;

		public AudioClip ac_EnvLose;

		public AudioClip ac_HealthLose;
		public AudioClip ac_ProductLose;
	#endregion
	

	/// <summary>
	/// Subscribing here and unsubscribing in OnDestroy keeps the static events from calling back
	/// into a destroyed component.
	/// </summary>
	void Awake ()
	{
		addListener();
	}
	
	
	// Use this for initialization
	void Start () {
		setGame();
		
		
	}
	
	/// <summary>
	/// The steps run in order: the target is needed for the icon and type checks, and the
	/// participant must be settled before setOpponent. If the type ID matches none of the four
	/// known IDs, both pages stay hidden.
	/// </summary>
	void setGame(){
		
		_needResetData = true;
		
		AudioController.FadeInMusic(3);
		currentChallengeTarget = ChallengeSystemController.sharedInstance.getChallengeTarget(currentChallengeSessionType);
		
		currentChallengeIcon = (Texture)Resources.Load(
			ChallengeSystemController.sharedInstance.getThumbnailPath(currentChallengeTarget)
		);
		
		
		
		// Env and product challenges have no chosen participant; staff challenges pick one later
		// on the staff page.
		if(currentChallengeTarget.challengeTypeID.Equals("env_value")){
				ChallengeSystemController.sharedInstance.setParticipant(null);
				
		} else if(currentChallengeTarget.challengeTypeID.Equals("product_level")){
				ChallengeSystemController.sharedInstance.setParticipant(null);
		}
		
		ChallengeSystemController.sharedInstance.setOpponent();
		
		// Hides the loading page that onWillStartChallenge may have shown before this scene
		// started.
		enableLoadingPage(false);
		
		enableStaffPage(
			currentChallengeTarget.challengeTypeID.Equals("staff_HP") || 
			currentChallengeTarget.challengeTypeID.Equals("staff_speed")
			);
		
		enableVSInfoPage(
			currentChallengeTarget.challengeTypeID.Equals("env_value") || 
			currentChallengeTarget.challengeTypeID.Equals("product_level")
			);
		
		
			
	}
	
	
	void OnDestroy ()
	{
		removeListener();
	}
	
	#region Event listener
	void addListener(){
		ChallengeSystemController.OnChallengeGameCompleted += onChallengeGameCompleted;
		ChallengeSystemController.OnWillStartChallenge += onWillStartChallenge;
	
		ChallengeSystemController.OnChallengeGameStaffsAct += onChallengeGameStaffsAct;
	
		PurchaseManager.OnPurchaseLoading += onPurchaseLoading;
	
		CurrencyController.OnFinishConvertCurrency += onFinishConvertCurrency;
	
		CurrencyController.OnUpdatedCurrency += onUpdateCurrency;
	
		ShortTermChallengeViewController.OnNotEnoughCurrency += onNotEnoughCurrency;
		
		ShortTermChallengeViewController.OnPurchasePP += onPurchasePP;
		ShortTermChallengeViewController.OnPurchaseCoins += onPurchaseCoins;
		
		
		ConvertAndPurchaseController.OnUpdateCurrencyData += onUpdateCurrencyData;
		ConvertAndPurchaseController.OnNotEnoughPCoin += onNotEnoughPCoin;
		ConvertAndPurchaseController.OnOpenIAPDialog += onOpenIAPDialog;
		ConvertAndPurchaseController.OnOpenMsgDialog += onOpenMsgDialog;
	
		GameController.OnPurchaseProductSuccess += onPurchaseSuccess;
	
		GameController.OnPurchaseProductSuccessMsg += onPurchaseSuccessMsg;
	
		GameController.OnPurchaseProductFailMsg += onPurchaseFailMsg;
	}
	
	void removeListener ()
	{
		ChallengeSystemController.OnChallengeGameCompleted -= onChallengeGameCompleted;
		ChallengeSystemController.OnWillStartChallenge -= onWillStartChallenge;
		ChallengeSystemController.OnChallengeGameStaffsAct -= onChallengeGameStaffsAct;
	
		PurchaseManager.OnPurchaseLoading -= onPurchaseLoading;
	
		CurrencyController.OnFinishConvertCurrency -= onFinishConvertCurrency;
	
		CurrencyController.OnUpdatedCurrency -= onUpdateCurrency;
	
		ShortTermChallengeViewController.OnNotEnoughCurrency -= onNotEnoughCurrency;
		
		
		
		ShortTermChallengeViewController.OnPurchasePP -= onPurchasePP;
		ShortTermChallengeViewController.OnPurchaseCoins -= onPurchaseCoins;
		
		
		
		ConvertAndPurchaseController.OnUpdateCurrencyData -= onUpdateCurrencyData;
		ConvertAndPurchaseController.OnNotEnoughPCoin -= onNotEnoughPCoin;
		ConvertAndPurchaseController.OnOpenIAPDialog -= onOpenIAPDialog;
		ConvertAndPurchaseController.OnOpenMsgDialog -= onOpenMsgDialog;
		
		GameController.OnPurchaseProductSuccess -= onPurchaseSuccess;
		
		GameController.OnPurchaseProductSuccessMsg -= onPurchaseSuccessMsg;
		
		GameController.OnPurchaseProductFailMsg -= onPurchaseFailMsg;
	}
	
	/// <summary>
	/// Called when the game ends. Stops the power-up sound only if a consumable was used, then
	/// waits 2.5 seconds for the music fade before swapping pages. Invoke looks the method up by
	/// its string name, so renaming onFinishFadeOut breaks this without a compile error.
	/// </summary>
	void onChallengeGameCompleted(){
		
		AudioController.FadeOutMusic();
		
		// Esc Sound efect player
		if(ChallengeSystemController.sharedInstance.isUsingConsumableItem()){
			AudioController.StopSoundEff(as_PowerUp);
		}
		
		Invoke("onFinishFadeOut", 2.5f);
	}
	void onFinishFadeOut(){
		enableGamePlay(false);
		enableResultPage(true);
	}
	
	/// <summary>
	/// Copies both balances from CurrencyController into the player data after a conversion so the
	/// two stay equal.
	/// </summary>
	void onFinishConvertCurrency(){
		GameData.CurrentPlayerData.basicCoins = CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin];
		GameData.CurrentPlayerData.premiumCoins = CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin];
	}
	
	/// <summary>
	/// Fired when the staffs act in the game; starts the win or lose animations and, if a power-up
	/// was bought, its sound on the dedicated source.
	/// </summary>
	void onChallengeGameStaffsAct(){
		initGamePlay();
		
		if(ChallengeSystemController.sharedInstance.isUsingConsumableItem()){
			AudioController.PlayOneShot(as_PowerUp, ac_Powerup);
		}
	}
	
	void onPurchaseLoading(){
		enableLoadingPage(true);
	}
	
	void onUpdateCurrencyData(){
		
	}
	
	void onUpdateCurrency(){
		updateCoinState();
	}
	void onNotEnoughPCoin(){
		
		enableNotEnoughPPPage(true);
		
	}
	void onOpenIAPDialog(){
		enableIAPPage(true);
	}
	void onOpenMsgDialog(string msg){
		enableMsgDialog(true, msg);
	}
	
	/// <summary>
	/// Opens the dialog matching the missing currency; any other currency type is ignored, and the
	/// amount is not used.
	/// </summary>
	void onNotEnoughCurrency(CurrencyType ct, int amount){
		if(ct == CurrencyType.BasicCoin){
			
			enableNotEnoughCoinPage(true);
		
		} else if(ct == CurrencyType.PremiumCoin){
			
			enableNotEnoughPPPage(true);
			
		}
	}
	
	void onWillStartChallenge(){
		enableLoadingPage(true);
	}
	
	void onPurchaseSuccess(){
		enableLoadingPage(false);
	}
	void onPurchaseSuccessMsg(string msg){
		enableMsgDialog(true, msg);
	}
	
	void onPurchaseFailMsg(string msg){
		enableMsgDialog(true, msg);
	}
	
	void onPurchasePP(){
		
		
		enableIAPPage(true);
	}
	
	void onPurchaseCoins(){
		
		
		
	}
	#endregion
	
	#region Public functions
	/// <summary>
	/// Entry point for button presses; every case except None first plays sound 0 before its own
	/// action.
	/// </summary>
	public void clickedBtn(ChallengeGameBtnType ccbt){
				switch(ccbt){
					
					case ChallengeGameBtnType.BuyConsumableItem:{
						AudioController.PlayOneShot(0);
						buyConsumable();
						
					}break;
					
					// For Short sessions the result page is closed here and the short-term
					// challenge page reopened; other sessions are ended through the controller.
					// Setting _needResetData makes the next VS page compute a fresh win percentage
					// and enemy rating.
					case ChallengeGameBtnType.ResultFinish:{
						
						AudioController.PlayOneShot(0);
						if(ChallengeSystemViewController.currentChallengeSessionType == ChallengeSystemController.ChallengeSessionType.Short){
							enableResultPage(false);
							ChallengeSystemController.sharedInstance.resetChallenge();
							shortTermChallengeViewController.enableChallengePage(true);	
						} else {
							ChallengeSystemController.sharedInstance.resetChallenge();
							ChallengeSystemController.sharedInstance.endChallenge();
						}
						_needResetData = true;
					}break;
					// enableGamePlay already plays the win or lose sound from the status computed
					// on the VS page. The game itself starts 0.9 seconds later through Invoke, by
					// string name.
					case ChallengeGameBtnType.StartVs:{
						AudioController.PlayOneShot(0);
						
						enableVSInfoPage(false);
						enableGamePlay(true);
						Invoke("playChallenge", 0.9f);
						
					}break;
					
					
					// Takes index 0 of the current random staff list; an empty list makes the List
					// indexer throw here.
					case ChallengeGameBtnType.StaffPageNext:{
						AudioController.PlayOneShot(0);	
						// Goes on with the first staff shown.
						setDefaultStaff();
						ChallengeSystemController.sharedInstance.setParticipant(_sd_selectedStaff);
						enableStaffPage(false);
						enableVSInfoPage(true);
						
					}break;
					
					
					case ChallengeGameBtnType.CloseMsgBox:{
						
						AudioController.PlayOneShot(0);
						enableMsgDialog(false, string.Empty);
						
					}break;
					
					case ChallengeGameBtnType.CloseNotEnoughCoinsDialog:{
						AudioController.PlayOneShot(0);
						enableNotEnoughCoinPage(false);
					}break;
					
					case ChallengeGameBtnType.CloseNotEnoughPPDialog:{
						AudioController.PlayOneShot(0);
						enableNotEnoughPPPage(false);
						
					}break;
					
					case ChallengeGameBtnType.ClosePurchaseIAPDialog:{
						AudioController.PlayOneShot(0);
						enableIAPPage(false);
						
					}break;
					
					// Converts with Pack1 and closes the not-enough-coins dialog right away; the
					// updated balances arrive later through the currency events.
					case ChallengeGameBtnType.ConvertCoins:{
						
						AudioController.PlayOneShot(0);
						ConvertAndPurchaseController.ConvertPCoinsToCoins(ConvertGameCoinsBtnType.Pack1, false);
						
						enableNotEnoughCoinPage(false);
						
					}break;
					
					
					// Swaps the not-enough-premium dialog for the purchase dialog.
					case ChallengeGameBtnType.BuyPremiumCoins:{
						AudioController.PlayOneShot(0);
						enableIAPPage(true);
						enableNotEnoughPPPage(false);
					}break;
					
					case ChallengeGameBtnType.CloseConvert:{
						AudioController.PlayOneShot(0);
						enableConvertCoinsPage(false);
						
						
					}break;
						
					
					case ChallengeGameBtnType.OpenPurchaseIAP:{
						AudioController.PlayOneShot(0);
						enableIAPPage(true);
						
					}break;
					
					case ChallengeGameBtnType.OpenConvertCoins:{
						AudioController.PlayOneShot(0);
						enableConvertCoinsPage(true);
						
					}break;
				}
	}
	
	/// <summary>
	/// If the controller accepts the premium payment, the result is recomputed with the second
	/// argument false, but only while a consumable is active. The VS page is then refreshed: with
	/// _needResetData already false, the shown percentage and enemy rating stay, while the player's
	/// bar or stars go to full. Finally the buy button is hidden and the fire effect shown. A
	/// refused payment opens the not-enough-premium dialog.
	/// </summary>
	void buyConsumable(){
		if(
			ChallengeSystemController.sharedInstance.useStatsBoostConsumable()
			){
			if(ChallengeSystemController.sharedInstance.isUsingConsumableItem()){
				ChallengeSystemController.sharedInstance.computeChallengeResult(
				 currentChallengeSessionType,
				 false
				);	
			}
			
			
			
			updateVSPageInfo();
			
			
			go_ConsumableItem.SetActiveRecursively(false);
			go_PlayerFire.SetActiveRecursively(true);
			
			
			
			AudioController.PlayOneShot(ac_Powerup);
		} else {
			enableNotEnoughPPPage(true);
		}
	}
	
	/// <summary>
	/// The staff list is fetched before the check, so even hiding the page replaces
	/// _currentRandomStaffList.
	/// </summary>
	public void enableStaffPage(bool b){
		
		go_StaffSelectionPage.SetActiveRecursively(b);
		_currentRandomStaffList = ChallengeSystemController.sharedInstance.getRandomStaffData();
		
		if(b){
			initStaffPage();
			initStaffPageBtn();
		}
		
		
	}
	
	/// <summary>
	/// A level of 0 shows "-", otherwise "Lv." plus the level, e.g. 3 gives "Lv.3".
	/// </summary>
	public void initStaffPage(){
		ren_StaffPageChallengeIcon.material.mainTexture = currentChallengeIcon;
		tm_StaffPageChallengeTitle.text = 
			Language.Get(
				ChallengeSystemController.sharedInstance.getChallengeName(currentChallengeTarget), 
				"Challenge"
				);
			
		tm_StaffPageChallengeTypeLv.text = ChallengeSystemController.sharedInstance.getLevel(currentChallengeTarget) == 0 ? "-" : "Lv." + ChallengeSystemController.sharedInstance.getLevel(currentChallengeTarget);
		tm_StaffPageChallengeTopic.text = getChallengeTopicInStaffSelection(currentChallengeTarget);
	}
	
	/// <summary>
	/// Returns text only for the two staff types; any other type gives an empty string.
	/// </summary>
	string getChallengeTopicInStaffSelection(ChallengeTarget ct){
		string s = string.Empty;
		switch(ct.challengeTypeID){
			case "staff_speed": s = Language.Get("CHALLENGE_SPEEDTEST", "Challenge"); break;
			case "staff_HP": s = Language.Get("CHALLENGE_HEALTHTEST", "Challenge"); break; 
		}
		
		return s;
	}
	
	/// <summary>
	/// Both staff types share one description key; an unknown type ID gives an empty string.
	/// </summary>
	string getChallengeTopicVSPage(ChallengeTarget ct){
		string s = string.Empty;
		switch(ct.challengeTypeID){
			case "staff_speed": s = Language.Get("CHALLENGE_VSPAGEDESC_STAFF", "Challenge"); break;
			case "staff_HP": s = Language.Get("CHALLENGE_VSPAGEDESC_STAFF", "Challenge"); break; 
			case "product_level": s = Language.Get("CHALLENGE_VSPAGEDESC_PRODUCT", "Challenge"); break; 
			case "env_value": s = Language.Get("CHALLENGE_VSPAGEDESC_ENV", "Challenge"); break; 
		}
		
		return s;	
	}
	
	public StaffData getCurrentSelectedStaff(){
		return _sd_selectedStaff;
	}
	
	/// <summary>
	/// Makes the given staff the participant and moves straight to the VS page, which previews the
	/// result with that staff.
	/// </summary>
	public void clickedSelectStaff(StaffData sd){
		AudioController.PlayOneShot(0);
		ChallengeSystemController.sharedInstance.setParticipant(sd);
		enableStaffPage(false);
		enableVSInfoPage(true);
		
		
	}
	
	/// <summary>
	/// Fills one button per random staff and disables the rest; e.g. 3 buttons and 2 staff fill
	/// buttons 0 and 1 and disable button 2.
	/// </summary>
	void initStaffPageBtn(){
		for(int i = 0; i < challengeStaffSelectionBtn.Count; i ++){
			if(i < _currentRandomStaffList.Count){
				challengeStaffSelectionBtn[i].enableStaffBtn(true);
				challengeStaffSelectionBtn[i].initStaffBtn( _currentRandomStaffList[i]);
			} else{
					challengeStaffSelectionBtn[i].enableStaffBtn(false);
				}
		}
		
		
	}
	
	void setDefaultStaff(){
		_sd_selectedStaff = _currentRandomStaffList[0];
	}
	
	/// <summary>
	/// The coin labels are refreshed each time the page opens, after the page content.
	/// </summary>
	public void enableVSInfoPage(bool b){
		go_VSPage.SetActiveRecursively(b);
		if(b){
			initVSPage();
			updateCoinState();
		}
	}
	
	/// <summary>
	/// The preview result must be computed before updateVSPageInfo, since that method reads the
	/// win/lose status through isWinGame. Opening the page also hides the fire effect from any
	/// earlier power-up. The topic is wrapped at 34 characters.
	/// </summary>
	public void initVSPage(){
		
		ren_VSPageChallengeIcon.material.mainTexture = currentChallengeIcon;
		go_PlayerFire.SetActiveRecursively(false);
		
		
		currentOppName = ChallengeSystemController.sharedInstance.getOpponentShopName();
		
		tm_VSPageChallengeTitle.text = 
			Language.Get(
				ChallengeSystemController.sharedInstance.getChallengeName(currentChallengeTarget), 
				"Challenge"
				);
			
		tm_VSPageTypeLv.text = ChallengeSystemController.sharedInstance.getLevel(currentChallengeTarget) == 0 ? "-" : "Lv." + ChallengeSystemController.sharedInstance.getLevel(currentChallengeTarget);
		tm_VSPageChallengeTopic.text = LocalizedTextUtils.WordWrap(
			getChallengeTopicVSPage(currentChallengeTarget), 34);
		
		tm_PowerUpPrice.text = ChallengeSystemController.sharedInstance.statsBoostPremiumFee.ToString();
		
		tm_PlayerName.text = GameData.CurrentPlayerData.playerName;
		tm_OppName.text = currentOppName;
		
		ChallengeSystemController.sharedInstance.computeChallengeResult(currentChallengeSessionType, true);
		updateVSPageInfo();
		
		
		// tutorial 
		if(ChallengeSystemViewController.currentChallengeSessionType == ChallengeSystemController.ChallengeSessionType.Long){
			// Power-up tutorials appear only for players at level 10 or below who have not
			// finished the tutorial for this session type.
			if(!ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.LongChallengeBuyPowerUp)  && GameData.CurrentPlayerData.playerLevel <= 10){
				ChallengeTutorialViewController.GenChallengeTutorial(ChallengeTutorialType.LongChallengeBuyPowerUp);
			}
		
		} else if(ChallengeSystemViewController.currentChallengeSessionType == ChallengeSystemController.ChallengeSessionType.Short){
			if(GameData.CurrentPlayerData.playerLevel <= 10
			   && !ChallengeTutorialViewController.CheckTutorFinish(ChallengeTutorialType.ShortChallengeBuyPowerUp)){
				ChallengeTutorialViewController.GenChallengeTutorial(ChallengeTutorialType.ShortChallengeBuyPowerUp);
			}
		}
		
		
	}
	
	/// <summary>
	/// BigWin and Win count as a win; Lose, BigLose and any other status count as a loss.
	/// </summary>
	bool isWinGame(){
		if(ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.BigLose ||
			ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.Lose){
			return false;
		}
		
		if(ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.BigWin ||
			ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.Win){
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Builds the VS comparison for the current category: icons, which widgets are visible, the
	/// player's rating from real data and a random enemy rating near it. The random parts run on
	/// every call, but their results are stored only while _needResetData is true.
	/// </summary>
	public void updateVSPageInfo(){
		
		string playerIconPath = string.Empty;
		string enemyIconPath = string.Empty;
		
		bool isPlayerUsingStatsBoost = ChallengeSystemController.sharedInstance.isUsingConsumableItem();
		
		// Compute actual value if first time load this page.
		if(_needResetData){
			// E.g. a win chance of 0.737 gives 73.7, floored to 73.
			_currentWinPercentage = (int)Mathf.Floor(ChallengeSystemController.sharedInstance.computeChallengeWinChance(currentChallengeSessionType) * 100);
		}
		updateWinPercentage(_currentWinPercentage);
		
		
		switch(ChallengeSystemController.sharedInstance.getChallengeCategory(
			ChallengeSystemController.sharedInstance.getChallengeTarget(currentChallengeSessionType))) {
			
				
			case ChallengeCategory.Product: {
					
					
					
					// UI
					SimpleItemData playerData = ChallengeSystemController.sharedInstance.getParticipant() as SimpleItemData;
					// Icons and product data are looked up by the full item ID built from category
					// and item index.
					ItemGenericData ig_playerGenericData = GameData.ItemGenericDataIDMaps[GameData.GetFullItemID(playerData.categoryIndex, playerData.itemIndex)];
					
					
					SimpleItemData simpleDataS_enemy = ChallengeSystemController.sharedInstance.getOpponent() as SimpleItemData;
					ItemGenericData ig_enemyGenericData = GameData.ItemGenericDataIDMaps[GameData.GetFullItemID(simpleDataS_enemy.categoryIndex, simpleDataS_enemy.itemIndex)];
				
						
					playerIconPath = ig_playerGenericData.thumbnailPath;
					enemyIconPath = ig_enemyGenericData.thumbnailPath;
					
					playerAbilityBar.gameObject.SetActiveRecursively(false);
					enemyAbilityBar.gameObject.SetActiveRecursively(false);
					go_PlayerProduct.SetActiveRecursively(true);
					go_EnemyProduct.SetActiveRecursively(true);
					go_PlayerTotalValue.SetActiveRecursively(false);
					go_EnemyTotalValue.SetActiveRecursively(false);
					
					
					// Controller
					int level = 0;
					float percentage = 0;
					ProductGenericData productGenericData = ProductSystem.GetProductGenericData(ig_playerGenericData.categoryIndex, ig_playerGenericData.itemIndex);
					// Fills level and percentage by reference from the product's experience data.
					ProductSystem.checkProductCurrentExpPercentage_host(productGenericData, ref percentage, ref level);
					
					int currentEnemyStateTmp = 0;
					
					// Unity's integer Random.Range leaves out the maximum. For level 3, Range(2,
					// 4) gives 2 or 3. For level 0, Range(1, 1) returns 1. The clamp keeps the
					// result within 1–4.
					if(isWinGame()){
						// expect lose
						currentEnemyStateTmp = Mathf.Clamp(Random.Range(Mathf.Max(level - 1, 1),Mathf.Min(level + 1, 5)), 1, 4);
						
					} else {
						currentEnemyStateTmp = Mathf.Clamp(Random.Range(Mathf.Max(level - 1, 1),Mathf.Min(level + 1, 5)), 1, 4);
					}
				
					
					// Only the first call after a reset keeps the roll; this also clears the flag,
					// so later calls reuse currentEnemyState.
					if(_needResetData){
						currentEnemyState = currentEnemyStateTmp;
						_needResetData = false;
					}
						
					// Update UI
					for(int i = 0; i < playerProductLvRating.Length; i ++){
						Renderer r = playerProductLvRating[i].renderer;
						
						if(isPlayerUsingStatsBoost == false){
						
							if(i <= level){
								r.material = ratingOnMat;
							} else {
									r.material = ratingOffMat;
							}
						} else {
							r.material = ratingOnMat;
						}
					}
					
					// Uses <=, so an enemy state of 3 lights indices 0 through 3.
					for(int i = 0; i < enemyProductLvRating.Length; i++){
						Renderer r = enemyProductLvRating[i].renderer;
						if(i <= currentEnemyState){
							r.material = ratingOnMat;
						} else{
							r.material = ratingOffMat;
						}
					}
				
				
				
				}break;
				
				
				
			case ChallengeCategory.Env:{
					
					
					// UI
					playerIconPath = envCompIconPath;
					enemyIconPath = envCompIconPath;
					playerAbilityBar.gameObject.SetActiveRecursively(false);
					enemyAbilityBar.gameObject.SetActiveRecursively(false);
					go_PlayerProduct.SetActiveRecursively(false);
					go_EnemyProduct.SetActiveRecursively(false);
					go_PlayerTotalValue.SetActiveRecursively(true);
					go_EnemyTotalValue.SetActiveRecursively(true);
					
					// Controller
					
					
					
					int predictionLevel = (int)Mathf.Floor(_currentWinPercentage / 20);
					int enemeyLevel  = 0;
					
					// With predictionLevel 3, a predicted win rolls Range(2, 4), giving 2 or 3,
					// while a predicted loss rolls Range(3, 6), giving 3 to 5. Both are clamped to
					// 1–5.
					if(isWinGame()){
						
						// expect lose
						enemeyLevel = Mathf.Clamp(Random.Range(Mathf.Max(predictionLevel - 1, 1),Mathf.Min(predictionLevel + 1, 6)), 1, 5);
						
					} else {
						enemeyLevel = Mathf.Clamp(Random.Range(predictionLevel, 6), 1, 5);
					}
					
					if(_needResetData){
						currentEnemyState = enemeyLevel;
						_needResetData = false;
					}
						
					// Uses <, so predictionLevel 3 shows indices 0 to 2; with a power-up active
					// all are shown.
					for(int i = 0; i < playerEnvRating.Length; i ++){
						if(!isPlayerUsingStatsBoost){
							if(i < predictionLevel){
							
								playerEnvRating[i].SetActiveRecursively(true);	
							} else {
								playerEnvRating[i].SetActiveRecursively(false);
							}
							
						} else {
							playerEnvRating[i].SetActiveRecursively(true);
						}
					}
					
					// Shows the first currentEnemyState markers, e.g. 4 shows indices 0 to 3.
					for(int i = 0; i < enemyEnvRating.Length; i ++){
						if(i < currentEnemyState){
							enemyEnvRating[i].SetActiveRecursively(true);
						} else {
							enemyEnvRating[i].SetActiveRecursively(false);
						}
					}
					
						
				}break;
			
			case ChallengeCategory.Staff:{
					
					StaffData playerSD = ChallengeSystemController.sharedInstance.getParticipant() as StaffData;
					StaffData enemySD = ChallengeSystemController.sharedInstance.getOpponent() as StaffData;
					
					playerIconPath = playerSD.normalThumbnailPath;
					enemyIconPath = enemySD.normalThumbnailPath;
					
					playerAbilityBar.gameObject.SetActiveRecursively(true);
					enemyAbilityBar.gameObject.SetActiveRecursively(true);
					go_PlayerProduct.SetActiveRecursively(false);
					go_EnemyProduct.SetActiveRecursively(false);
					go_PlayerTotalValue.SetActiveRecursively(false);
					go_EnemyTotalValue.SetActiveRecursively(false);
				
					

					// The staff's saved current level indexes staffLvData, so the save data and
					// the level table must share one indexing.
					int level = StaffManager.StaffSaveDatas_host[playerSD.staffID].currentLv;
					
					string abilityString = string.Empty;
					int enemyState = 0;
					int level_base0to9 = 0;
					switch(
						ChallengeSystemController.sharedInstance.getCurrentChallengeType()
						) {
						
						case "staff_speed":
							
							// A power-up fills the bar to 10. level_base0to9 keeps the real stat,
							// so the enemy roll below does not depend on the power-up.
							if(isPlayerUsingStatsBoost){
								playerAbilityBar.initBar(10, 0, false);
							} else {
								playerAbilityBar.initBar(playerSD.staffLvData[level].speed, 0, false);
							}
							
							
							level_base0to9 = playerSD.staffLvData[level].speed;
							abilityString = Language.Get("STORE_SPEED");
							break;

								
						case "staff_HP":
							if(isPlayerUsingStatsBoost){
								playerAbilityBar.initBar(10, 0, false);
							} else {
								playerAbilityBar.initBar(playerSD.staffLvData[level].health, 0, false);
							}
							level_base0to9 = playerSD.staffLvData[level].health;
							abilityString = Language.Get("STORE_HEALTH");
							break;
					}
					
					tm_PlayerStaffAbility.text = abilityString;
					tm_EnemyStaffAbility.text = abilityString;
					
					
					int currentEnemyStateTmp = 0;
					
					// For stat 6, a predicted win rolls Range(5, 7), giving 5 or 6, while a
					// predicted loss rolls Range(5, 11), giving 5 to 10. Both are clamped to 1–10.
					// For a type that is neither case, the stat stays 0 and both ability labels
					// are empty.
					if(isWinGame()){
						// expect lose
						currentEnemyStateTmp = Mathf.Clamp(Random.Range(Mathf.Max(level_base0to9 - 1, 1),Mathf.Min(level_base0to9 + 1, 10)),1, 10);
										
					} else {
						currentEnemyStateTmp = Mathf.Clamp(Random.Range(Mathf.Max(level_base0to9 - 1, 1), 11),1, 10);
					}
					
						
					if(_needResetData){
						currentEnemyState = currentEnemyStateTmp;
						_needResetData = false;
					}
					
					
					// Uses the stored state, so the enemy bar stays the same across refreshes
					// after the first.
					enemyAbilityBar.initBar(currentEnemyState, 0, false);
									
					
				}break;
			
		}
		
		
		
		// Icons load from the paths chosen above.
		ren_VSPagePlayerIcon.material.mainTexture = (Texture)Resources.Load(
			playerIconPath
		);
		
		ren_VSPageEnemyIcon.material.mainTexture = (Texture)Resources.Load(
			enemyIconPath
		);
		
	}
	
	/// <summary>
	/// Any side under 50 shows "&lt;50%". E.g. 73 gives the player "73%" and the enemy (27)
	/// "&lt;50%", and 50 shows "50%" on both sides.
	/// </summary>
	public void updateWinPercentage(int playerWinPercentage){
		tm_VSPagePlayerWinPercentage.text = playerWinPercentage < 50 ? "<50%" : playerWinPercentage.ToString()+"%";
		int enemyWinPercentage = 100 - playerWinPercentage;
		tm_VSPageEnemyWinPercentage.text = enemyWinPercentage < 50 ? "<50%" : enemyWinPercentage.ToString()+"%";
	}
	
	public void enableResultPage(bool b){
		go_ResultPage.SetActiveRecursively(b);
		if(b){
			initResultPage();
		}
	}
	
	/// <summary>
	/// Fills the result page from the controller. showChallengeResult gives the win flag, and only
	/// a win fills and lays out reward slots.
	/// </summary>
	public void initResultPage(){
		
		ren_ResultPageChallengeIcon.material.mainTexture = currentChallengeIcon;
		
		tm_ResultPageChallengeTitle.text = 
			Language.Get(
				ChallengeSystemController.sharedInstance.getChallengeName(currentChallengeTarget), 
				"Challenge"
				);
			
		tm_ResultPageTypeLv.text = ChallengeSystemController.sharedInstance.getLevel(currentChallengeTarget) == 0 ? "-" : "Lv." + ChallengeSystemController.sharedInstance.getLevel(currentChallengeTarget);
		
		
		
		bool isWin = ChallengeSystemController.sharedInstance.showChallengeResult();
		
		go_Win.SetActiveRecursively(isWin);
		go_Lost.SetActiveRecursively(!isWin);
		
		// The lose tip is chosen by type ID; an unknown type leaves it empty.
		if(!isWin){
			
			string s = string.Empty;;
			
			if(currentChallengeTarget.challengeTypeID.Equals("staff_HP") || currentChallengeTarget.challengeTypeID.Equals("staff_speed")){
				s = Language.Get("CHALLENGE_LOSETIPS_STAFF", "Challenge");
			}
			if(currentChallengeTarget.challengeTypeID.Equals("env_value")){
				s = Language.Get("CHALLENGE_LOSETIPS_ENV", "Challenge");
			}
			if(currentChallengeTarget.challengeTypeID.Equals("product_level")){
				s = Language.Get("CHALLENGE_LOSETIPS_PRODUCT", "Challenge");
			}
			
			tm_ResultPageLoseTips.text = s;
			
		}
		
		resultPage_TypeLvBarController.barCategoryType = ChallengeSystemController.sharedInstance.getChallengeCategory(currentChallengeTarget);
		resultPage_TypeLvBarController.updateTypeLvBar(ChallengeSystemController.sharedInstance.getChallengeCategory(currentChallengeTarget));
		
		ChallengeRewardGroup crg = ChallengeSystemController.sharedInstance.getRewards(ChallengeSystemViewController.currentChallengeSessionType);
		
		int amtOfPrize = 0;
		
		int iconCount = 0;
		
		AudioController.PlayOneShot(
			isWin ? ac_win : ac_lose
		);
		
		// On a loss the method ends here, so the reward slots below are not touched.
		if(!isWin) return;
		
		
		
		if(isWin){
			// Coins, premium coins and experience each take the next slot only when their amount
			// is positive; these three do not check the slot count.
			if(crg.coinReward > 0){
				challengeRewardIconList[iconCount].updateRewardIcon(
				t_Coin, crg.coinReward);
						
				amtOfPrize ++;
				iconCount ++;
			}
			
			if(crg.premiumCoinReward > 0){
				challengeRewardIconList[iconCount].updateRewardIcon(
				t_PCoin, crg.premiumCoinReward);
						
				amtOfPrize ++;
				iconCount ++;

			}
			
			if(crg.expReward > 0){
				challengeRewardIconList[iconCount].updateRewardIcon(
				t_MExp, crg.expReward);
			
				amtOfPrize ++;
				iconCount ++;
			
			}
			
			// Item rewards fill the slots that are left; an item's icon loads from the thumbnail
			// path stored under its ID.
			for(int i = 0; i < crg.itemRewards.Count; i ++){
				
				Texture t = (Texture)Resources.Load(
					GameData.ItemGenericDataIDMaps[crg.itemRewards[i].additionalInfo].thumbnailPath);
				
				
				// When the slots run out, the remaining items are not shown.
				if(iconCount >= challengeRewardIconList.Count){
					break;
				}
				
				
				challengeRewardIconList[iconCount].updateRewardIcon(t, (int)crg.itemRewards[i].amount);
							
				amtOfPrize ++;
				
				iconCount ++;
			}
		}
		
		
		
		// Only the first iconCount slots stay visible; e.g. coins plus one item shows slots 0 and
		// 1.
		for(int i = 0; i < challengeRewardIconList.Count; i ++){
			if(i < iconCount){
				challengeRewardIconList[i].gameObject.SetActiveRecursively(true);
			} else {
				challengeRewardIconList[i].gameObject.SetActiveRecursively(false);
			}
		}
		
		
		float startPosX = 0.0f;
		
		
		// Every slot, hidden or not, is placed by its index from x = 0 leftward.
		for(int i = 0; i < challengeRewardIconList.Count; i ++){
			challengeRewardIconList[i].transform.localPosition = new Vector3(startPosX - i * rewardIconDistance , 0f , 0);
		}
		
		
	}
	
	public void enableNotEnoughCoinPage(bool b){
		go_NotEnoughCoinsPage.SetActiveRecursively(b);
	}
	
	public void enableNotEnoughPPPage(bool b){
		go_NotEnoughPremiumCoinsPage.SetActiveRecursively(b);
	}
	
	public void enableLoadingPage(bool b){
		go_purchaseLoadingPage.SetActiveRecursively(b);
	}
	
	public void enableIAPPage(bool b){
		go_PurchaseIAPPage.SetActiveRecursively(b);
	}
	
	public void enableConvertCoinsPage(bool b){
		go_ConvertCoinsPage.SetActiveRecursively(b);
	}
	
	/// <summary>
	/// The text is set even when hiding; CloseMsgBox passes an empty string to clear it.
	/// </summary>
	public void enableMsgDialog(bool b, string msg){
		
		Debug.Log("enable msg dialog " + msg);
		go_MsgDialog.SetActiveRecursively(b);
		tm_msg.text = msg;
	}
	#endregion
	
	#region Internal Function
	
	/// <summary>
	/// Run through Invoke from the StartVs button so the gameplay UI shows first.
	/// </summary>
	void playChallenge(){
		ChallengeSystemController.sharedInstance.playChallengeGame();
	}
	
	/// <summary>
	/// Fills both names and plays a win or lose sound by challenge type, using the status computed
	/// on the VS page. staff_HP and env_value share the same win sound.
	/// </summary>
	void enableGamePlay(bool b){
		go_GamePlayUI.SetActiveRecursively(b);
		if(b){
			
			
			tm_Enemy.text = currentOppName;
			tm_Player.text = GameData.CurrentPlayerData.playerName;
			
			
			
			// sound effect start
			// Product product win/loss
	        if (ChallengeSystemController.sharedInstance.getCurrentChallengeType().Equals("product_level")){
				
				if (ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.BigWin ||
	                ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.Win) {
					AudioController.PlayOneShot(ac_ProductWin);
	            }
	            else {
	                AudioController.PlayOneShot(ac_ProductLose);
	            }
			  }
			
			// Speed: win/loss
	        if (ChallengeSystemController.sharedInstance.getCurrentChallengeType().Equals("staff_speed")){
				
				if (ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.BigWin ||
	                ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.Win) {
					AudioController.PlayOneShot(ac_SpeedWin);
	            } else {
	                AudioController.PlayOneShot(ac_SpeedLose);
	            }
			  }
			
			
	        if (ChallengeSystemController.sharedInstance.getCurrentChallengeType().Equals("staff_HP")){
				
				if (ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.BigWin ||
	                ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.Win) {
					AudioController.PlayOneShot(ac_HealthAndBeautyWin);
	            }
	            else {
	                AudioController.PlayOneShot(ac_HealthLose);
	            }
			  }
	        if (ChallengeSystemController.sharedInstance.getCurrentChallengeType().Equals("env_value")){
				
				if (ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.BigWin ||
	                ChallengeSystemController.sharedInstance.getWinLoseStatus() == ChallengeSystemController.ChallengeWinLoseStatus.Win) {
					AudioController.PlayOneShot(ac_HealthAndBeautyWin);
	            }
	            else {
	                AudioController.PlayOneShot(ac_EnvLose);
	            }
			  }
			
		}
	}
	
	/// <summary>
	/// Big results use animation group "0" and normal results group "1"; any other status plays
	/// nothing.
	/// </summary>
	void initGamePlay(){
		switch(ChallengeSystemController.sharedInstance.getWinLoseStatus()){
			case ChallengeSystemController.ChallengeWinLoseStatus.Win:
				playGameAnimation(true, "1");
				break;
			case ChallengeSystemController.ChallengeWinLoseStatus.Lose:
				playGameAnimation(false, "1");
				break;
			
			case ChallengeSystemController.ChallengeWinLoseStatus.BigWin:
				playGameAnimation(true, "0");
				break;
			case ChallengeSystemController.ChallengeWinLoseStatus.BigLose:
				playGameAnimation(false, "0");
				break;
		}
	}
	
	/// <summary>
	/// The winner plays suffix 0 and the loser suffix 1; e.g. Win plays "active_1_0" on the player
	/// and "active_1_1" on the enemy.
	/// </summary>
	void playGameAnimation(bool isPlayerWin, string ac){
		playerAnimation.Play("active_" + ac + "_" + (isPlayerWin ? "0" : "1"));
		enemryAnimation.Play("active_" + ac + "_" + (isPlayerWin ? "1" : "0"));
	}
	
	/// <summary>
	/// Reads both balances from CurrencyController; runs when the VS page opens and on every
	/// OnUpdatedCurrency event.
	/// </summary>
	void updateCoinState(){
		tm_ownedPP.text = CurrencyController.PlayerOwnedCurrency[CurrencyType.PremiumCoin].ToString();
		tm_ownedCoins.text = CurrencyController.PlayerOwnedCurrency[CurrencyType.BasicCoin].ToString();
	}
	#endregion
}
