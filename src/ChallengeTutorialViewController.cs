/*
 * Runs the challenge tutorial overlays. A static entry point picks a tutorial type, and the single
 * live instance instantiates that type's prefab under its configured parent. Each next-page click
 * shows the type's next localized sentence. When the sentences run out, the prefab is destroyed
 * and scene- and level-dependent follow-ups run, such as opening pages, granting coins, pressing
 * buttons or queueing another tutorial. The type is then marked done in PlayerPrefs and
 * OnCloseChallengeTutorial is raised. IsInChallengeTutorial stays true from a tutorial's start
 * until it finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChallengeTutorialViewController : MonoBehaviour {

	/// <summary>
	/// Raised last in finishTutor, after the completion flag is saved, so a handler calling
	/// CheckTutorFinish already sees the type as done.
	/// </summary>
	public static Action<ChallengeTutorialType> OnCloseChallengeTutorial;

	public List<ChallengeTutorialSet> challengeTutorialSet;
	public Dictionary<ChallengeTutorialType, ChallengeTutorialSet> challengeTutorialSetMaps = new Dictionary<ChallengeTutorialType, ChallengeTutorialSet>();

	public GameObject tutorial_root;
	private GameObject _currentTutorialObj;


	private ChallengeTutorialType _currentChallengeTutorialType;

	public ShortTermChallengeViewController shortTermChallengeViewController;
	public LongTermChallengeViewController longTermChallengeViewController;

	public ShopInfoViewController shopInfoViewController;
	public ChallengeSystemViewController challengeSystemViewController;

	private int _currentPage;
	private string[] _currentTutorialMsg;


	/// <summary>
	/// Set by the first instance to wake; every static method dereferences it, so that instance
	/// must be alive.
	/// </summary>
	private static ChallengeTutorialViewController _Instance;

	public static bool IsInChallengeTutorial;

	private void Awake(){

		// A second controller destroys itself before touching _Instance, leaving the first in
		// charge.
		if (FindObjectsOfType(typeof(ChallengeTutorialViewController)).Length > 1) {
			Debug.LogWarning("More than 1 ChallengeTutorialViewController");
			DestroyImmediate(gameObject);
			return;
		}

		_Instance = this;

		init();

	}

	private void OnDestroy(){
		// A destroyed duplicate must not clear the live instance's state.
		if (_Instance == this) {
			_Instance = null;
			IsInChallengeTutorial = false;
		}
	}


	private void init(){

		for (int i = 0; i < challengeTutorialSet.Count; i++) {
			
			// When two sets share a type, the earlier one in the list wins and the later one is
			// only logged.
			if(!challengeTutorialSetMaps.ContainsKey(challengeTutorialSet[i].challengeTutorialType)){
				challengeTutorialSetMaps.Add(challengeTutorialSet[i].challengeTutorialType, challengeTutorialSet[i]);
			}else{
				Debug.LogWarning("double challenge tutorial set");
			}

		}
		
	}



	private void enableTutorialRoot(bool b){

		tutorial_root.SetActiveRecursively (b);

	}



	public static void GenChallengeTutorial(ChallengeTutorialType ctt){

		// While the VIP view is open the request is dropped, so the tutorial is neither shown nor
		// recorded as done.
		if (VIPSystem.IsVIPViewOn) {
			return;
		}


		_Instance._currentChallengeTutorialType = ctt;

		IsInChallengeTutorial = true;

		_Instance.setTutorInfo ();



	}


	/// <summary>
	/// Order matters: the prefab must exist (genPage) and the sentences must be loaded (setMsg)
	/// before updateMsgInfo reads both at page 0.
	/// </summary>
	private void setTutorInfo(){

		_currentPage = 0;

		enableTutorialRoot (true);
		genPage ();
		setMsg ();
		updateMsgInfo ();

	}


	private void genPage(){

		if (VIPSystem.IsVIPViewOn) {
			enableTutorialRoot (false);
			return;
		}

		string path = challengeTutorialSetMaps [_currentChallengeTutorialType].tutorialPagePath;

		
		Transform tran = challengeTutorialSetMaps [_currentChallengeTutorialType].tran_genPosition;
		
		_currentTutorialObj = (GameObject)Instantiate (Resources.Load (path));
		
		_currentTutorialObj.transform.parent = tran;
		
		_currentTutorialObj.transform.localPosition = Vector3.zero;


	}

	private void setMsg(){
		_currentTutorialMsg = challengeTutorialSetMaps [_currentChallengeTutorialType].tutorialSentence;
	}



	public void updateMsgInfo(){


		ChallengeTutorialDialogInfo currentDialogInfoScript = _Instance._currentTutorialObj.GetComponent<ChallengeTutorialDialogInfo>();

		// Each sentence entry is a key looked up in the Tutorial table, then wrapped with width
		// 23.
		currentDialogInfoScript.tutorialMsg.text = LocalizedTextUtils.WordWrap (Language.Get(_currentTutorialMsg [_currentPage], "Tutorial"), 23);



	}


	public void clickedBtn(ChallengeTutorBtnType ctbt){

		switch(ctbt){
		case ChallengeTutorBtnType.NextPage:
			clickedNextPage();
			break;
		}

	}


	private void clickedNextPage(){

		_currentPage ++;

		// With three sentences, clicks move the page 0→1→2; the third click makes it 3, which
		// equals Length, so the tutorial ends instead of indexing past the array.
		if (_currentPage >= _currentTutorialMsg.Length) {
			finishTutor();
		} else {
			updateMsgInfo();
		}


	}


	private void finishTutor(){
		
		Destroy(_currentTutorialObj);
		
		enableTutorialRoot (false);


		// Follow-ups depend on the loaded scene and apply only at player level 10 or below;
		// otherwise the overlay just closes.
		if(Application.loadedLevelName == "store"){

			if(_currentChallengeTutorialType == ChallengeTutorialType.FirstBattle
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				shortTermChallengeViewController.enableChallengePage(true);
			}  


			if(_currentChallengeTutorialType == ChallengeTutorialType.FinishFirstBattle
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				// Chains FinishFirstBattle → TryToOpenKitchelinInfo → FinishOpenKitchelinInfo →
				// BackToCafeAfterOpenKitchelin. The coroutine is started by its name string, so
				// renaming genOtherTutorial breaks the chain at run time, not at compile time.
				StartCoroutine("genOtherTutorial", ChallengeTutorialType.TryToOpenKitchelinInfo);				
			} 


			if(_currentChallengeTutorialType == ChallengeTutorialType.TryToOpenKitchelinInfo
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				shopInfoViewController.openShopInfoPage();
				StartCoroutine("genOtherTutorial", ChallengeTutorialType.FinishOpenKitchelinInfo);				
			} 

			if(_currentChallengeTutorialType == ChallengeTutorialType.FinishOpenKitchelinInfo
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				shopInfoViewController.closeShopInfoPage();
				StartCoroutine("genOtherTutorial", ChallengeTutorialType.BackToCafeAfterOpenKitchelin);
			} 


			if(_currentChallengeTutorialType == ChallengeTutorialType.FirstLongChallenge
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				longTermChallengeViewController.enableChallengePage(true);
			}  

		}else if (Application.loadedLevelName == "ChallengeGame"){

			if(_currentChallengeTutorialType == ChallengeTutorialType.ShortChallengeBuyPowerUp
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				GameController.AddCoins(CurrencyType.PremiumCoin, 5);
				challengeSystemViewController.clickedBtn(ChallengeGameBtnType.BuyConsumableItem);
			}  

			if(_currentChallengeTutorialType == ChallengeTutorialType.LongChallengeBuyPowerUp
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				GameController.AddCoins(CurrencyType.PremiumCoin, 5);
				challengeSystemViewController.clickedBtn(ChallengeGameBtnType.BuyConsumableItem);
			}  


			if(_currentChallengeTutorialType == ChallengeTutorialType.SkipChallenge
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				shortTermChallengeViewController.clickedBtn(ShortTermChallengeBtnType.RefreshChallenge);

				StartCoroutine("genOtherTutorial", ChallengeTutorialType.PlayChallengeWithRefillEnergy);
			}  

			if(_currentChallengeTutorialType == ChallengeTutorialType.PlayChallengeWithRefillEnergy
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				Debug.Log("finish refill energy tutor");
				shortTermChallengeViewController.clickedBtn(ShortTermChallengeBtnType.PayForNextChallenge);
			}  

			if(_currentChallengeTutorialType == ChallengeTutorialType.AfterSecondGameBackCafe
			   && GameData.CurrentPlayerData.playerLevel <= 10){
				shortTermChallengeViewController.clickedBtn(ShortTermChallengeBtnType.CloseShortTermPage);
			}  


		}

		// This runs after any follow-up is queued. Because the follow-up waits 0.5 seconds, its
		// GenChallengeTutorial sets IsInChallengeTutorial back to true after this clears it.
		PlayerPrefs.SetInt (challengeTutorialSetMaps [_currentChallengeTutorialType].saveName, 1);
		IsInChallengeTutorial = false;

		if(OnCloseChallengeTutorial != null){
			OnCloseChallengeTutorial(_currentChallengeTutorialType);
		}


		
	}

	public static bool CheckTutorFinish(ChallengeTutorialType ctt){
		// Done means the type's saveName key holds exactly 1; a missing key reads as 0.
		return PlayerPrefs.GetInt (_Instance.challengeTutorialSetMaps [ctt].saveName, 0) == 1;
	}




	private System.Collections.IEnumerator genOtherTutorial(ChallengeTutorialType ctt){


		yield return new WaitForSeconds(0.5f);

		GenChallengeTutorial(ctt);

	}


}
