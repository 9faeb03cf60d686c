/*
 * Tracks main tutorial progress, the sales-tutor dialog and timed gameplay tips. Progress lives in
 * GameData.TutorFinishedDatas: the current step is the first unfinished entry, and static helpers
 * read, finish or rewind steps and save through GameData. Nearly all of them act only when
 * GameData.IsCurrentPlayerShop holds. The single live instance loads sales-tutor entries and the
 * tips save at Start. It listens for Store.OnAllPropsGenerated so the sales dialog's button stays
 * in a loading state until the store is built. Tips appear as toasts, rate-limited per type, and
 * some show only once and are persisted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


public class TutorSystem : MonoBehaviour {

	// Tutor steps named by their callers: the book opens (0), a product is picked (1), the first
	// dish reaches the counter (6); the other steps are passed as plain numbers.
	public class TutorIndex{
		public const int ProductBook = 0;
		public const int ProductCounter = 1;
		public const int IngredientCounter = 6;
	}

	public static int currentTutorStep = 0;

	public static bool isProductCreatorShowingTutorial = false;

	private static TutorTipsSaveData _TutorTipsSaveData;

	public class TipsSetting{
		public float nextShowTime;
		public bool showOnceInLife;
	}

	/// <summary>
	/// Maps a tip type to the Time.time after which it may show again; held in memory only.
	/// </summary>
	private static Dictionary<TipsType, float> _TipsShownInfo = new Dictionary<TipsType, float>();
	/// <summary>
	/// False until the store reports all props generated; gates the sales button's text, alpha and
	/// click.
	/// </summary>
	private static bool _IsFinishedGenStore;

	/// <summary>
	/// Static, so it outlives any one instance; init skips IDs already present.
	/// </summary>
	private static Dictionary<string,SalesTutorData> SalesTutorDatas = new Dictionary<string,SalesTutorData>();
	private static SalesTutorData CurrentSalesTutorData;

	private static string emptyDisplayIconPath = "texture/transparent";

	public void Awake(){

		// A duplicate destroys itself before subscribing. Its OnDestroy still unsubscribes, which
		// does nothing for a handler that was never added.
		if (FindObjectsOfType(typeof(TutorSystem)).Length > 1) {
			Debug.LogWarning("More than 1 Tutor System");
			DestroyImmediate(gameObject);
			return;
		}

		addListener();


	}

	public void Start(){

		currentTutorStep = checkCurrentTutorStep();

		init();
		loadSaves();
		// Starts in the loading state until OnAllPropsGenerated sets it.
		_IsFinishedGenStore = false;

	}

	private void OnDestroy(){
		removeListener();
	}


	private void addListener(){
		Store.OnAllPropsGenerated += onAllStorePropsGenerated;

	}

	private void removeListener(){
		Store.OnAllPropsGenerated -= onAllStorePropsGenerated;

	}

	private void onAllStorePropsGenerated(){


		_IsFinishedGenStore = true;
		UpdateBtn();

	}


	private void init(){

		TextAsset SalesTutorDataXML = (TextAsset)Resources.Load("XML/SalesTutorData");
		
		List<SalesTutorData> _SalesTutorDatas = new List<SalesTutorData> (GameSerializer.DeserializeObject2<List<SalesTutorData>> (SalesTutorDataXML.text));
		
		for (int i = 0; i < _SalesTutorDatas.Count; i++) {
			
			// Duplicate tutorIDs keep the first entry rather than throwing from Add.
			if(!SalesTutorDatas.ContainsKey(_SalesTutorDatas[i].tutorID)){
				SalesTutorDatas.Add(_SalesTutorDatas[i].tutorID, _SalesTutorDatas[i]);
			}
		}
		
	}

	private void loadSaves(){
		if (!GameData.IsCurrentPlayerShop()) {
			return;
		}
		// The versioned file takes precedence. Only when neither it nor the legacy
		// TutorTipsSaveData.xml exists are the defaults loaded from resources and written out as
		// the versioned file. Otherwise the legacy file is read.
		if (File.Exists (CrossPlatformManager.DocumentRoot () + "TutorTipsSaveData_versioned.xml")) {
			_TutorTipsSaveData = ServerSyncController.GetInstanceFromVersionedSave<TutorTipsSaveData> ("TutorTipsSaveData_versioned.xml");
		} else if (!File.Exists (CrossPlatformManager.DocumentRoot () + "TutorTipsSaveData.xml")) {
			_TutorTipsSaveData = GameSerializer.DeserializeObject2<TutorTipsSaveData> ((Resources.Load ("XML/DefaultTutorTipsSaveData") as TextAsset).text);
			GameSerializer.SerializeObject (_TutorTipsSaveData, CrossPlatformManager.DocumentRoot () + "TutorTipsSaveData_versioned.xml" , true);
		} else {
			_TutorTipsSaveData = GameSerializer.DeserializeObject<TutorTipsSaveData> (CrossPlatformManager.DocumentRoot () + "TutorTipsSaveData.xml", true, true);
		}
	}




	/// <summary>
	/// Example: flags [true, true, false] give step 2; all true gives Count, one past the last
	/// index; outside the player's own shop the result is -1.
	/// </summary>
	public static int checkCurrentTutorStep(){
		if (!GameData.IsCurrentPlayerShop()) {
			return -1;
		}
		for (int i = 0; i < GameData.TutorFinishedDatas.Count; i++) {
						if (!GameData.TutorFinishedDatas[i].isFinished) {
								return i;
						}
				} 



		return GameData.TutorFinishedDatas.Count;

	}

	public static bool CheckTutorFinish(int step){
		if (!GameData.IsCurrentPlayerShop()) {
			return true;
		}

		
		// A step at or past the list's end appends one fresh, unfinished TutorSaveData before the
		// lookup.
		if (step >= GameData.TutorFinishedDatas.Count) {
				GameData.TutorFinishedDatas.Add(new TutorSaveData());
		}

		if (GameData.TutorFinishedDatas.Count <= 0) {
			return false;
		}

		if (GameData.TutorFinishedDatas[step].isFinished) {
				return true;
		} else {
				return false;
		}
	}

	public static bool FinishedAllTutor(){
		if (!GameData.IsCurrentPlayerShop()) {
			return true;
		}
		// Compares against the count of tutorial definitions, not saved flags, so every defined
		// step must be finished.
		if (checkCurrentTutorStep() >= GameData.TutorDatas.Count) {
			return true;
		} else {
			return false;
		}
	}




	public static string GetTutorSentencese(int step){
		if (!GameData.IsCurrentPlayerShop()) {
			return string.Empty;
		}
		return GameData.TutorDatas[step].localizedMsg;
	}

	public static void FinishedTutorStep(int tutorStep){
		if (!GameData.IsCurrentPlayerShop()) {
			return;
		}
		// Saves only when the flag actually flips. The navigation panel is refreshed on every call
		// and stays hidden until all steps are done.
		if (!GameData.TutorFinishedDatas[tutorStep].isFinished) {
						GameData.TutorFinishedDatas[tutorStep].isFinished = true;

						GameData.SaveTutorData ();
				}
		

		if (!FinishedAllTutor()) {
			GameView.ShowNavigationPanel(false);
		} else {
			GameView.ShowNavigationPanel(true);
		}

	}


	public static bool checkNeedTutor(int step){
		if (!GameData.IsCurrentPlayerShop()) {
			return false;
		}
		// True only when step is exactly the current one: earlier steps are done and later ones
		// are not reached yet.
		if (checkCurrentTutorStep() > step) {
			return false;
		} else if (checkCurrentTutorStep() == step) {
			return true;
		} 
		return false;
	}


	public static void BackToTutorStep(int step){
		if (!GameData.IsCurrentPlayerShop()) {
			return;
		}
		// Clearing the flag makes checkCurrentTutorStep return this step again, provided all
		// earlier steps are finished.
		GameData.TutorFinishedDatas[step].isFinished = false;


		GameData.SaveTutorData ();
	}




	public static void DisplaySalesDialog(string id){

		// The panel opens first so ManagePanelMaps holds it when SalesTutorDialogInfo is fetched
		// below; an unknown id throws from the dictionary indexer.
		GameController.ShowManagePanel(GameDialogPanelType.SalesTutor);
		CurrentSalesTutorData = SalesTutorDatas[id];


		SalesTutorDialogInfo salesTutorDialogInfo = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();

		salesTutorDialogInfo.titleText.text = LocalizedTextUtils.WordWrap(CurrentSalesTutorData.localizedTitle, 40);
		salesTutorDialogInfo.descText.text = LocalizedTextUtils.WordWrap(CurrentSalesTutorData.localizedDesc, 40);

		salesTutorDialogInfo.currentSalesTutorData = CurrentSalesTutorData;

		// An empty icon path falls back to the transparent texture instead of keeping the previous
		// entry's icon.
		if(CurrentSalesTutorData.displayIconPath != string.Empty){
			salesTutorDialogInfo.displayIconRen.material.mainTexture = (Texture)Resources.Load(CurrentSalesTutorData.displayIconPath);
		}else{
			salesTutorDialogInfo.displayIconRen.material.mainTexture = (Texture)Resources.Load(emptyDisplayIconPath);
		}

		UpdateBtn();

		// The button is hidden when no category is set, because openTargetInventory parses that
		// string.
		if(salesTutorDialogInfo.currentSalesTutorData.categoryIndex != string.Empty){
			salesTutorDialogInfo.button.SetActiveRecursively(true);
		}else{
			salesTutorDialogInfo.button.SetActiveRecursively(false);
		}


	}

	public static void UpdateBtn(){

		// Called both when the dialog opens and when the store finishes generating; it returns
		// quietly if the panel was never created.
		if (!GameData.IsCurrentPlayerShop() || !GameController.ManagePanelMaps.ContainsKey(GameDialogPanelType.SalesTutor)) {
		    return;
		}

		SalesTutorDialogInfo salesTutorDialogInfo = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();

		if(salesTutorDialogInfo == null){
			return;
		}

		// Before generation, the button shows the loading text at half alpha; afterwards it shows
		// the entry's own text at full alpha. Both changes use zero duration.
		if(_IsFinishedGenStore){
			salesTutorDialogInfo.btnText.text = CurrentSalesTutorData.localizedBtnText;
			iTween.ColorTo(salesTutorDialogInfo.button, iTween.Hash("a", 1, "time", 0, "includechildren", false));
		}else{
			salesTutorDialogInfo.btnText.text = Language.Get("INIT_LOADING");
			iTween.ColorTo(salesTutorDialogInfo.button, iTween.Hash("a", 0.5, "time", 0, "includechildren", false));
		}




	}



	public void clicked(TutorBtnType tbt){
		switch(tbt){
		case TutorBtnType.ToTarget:
			openTargetInventory();
			break;

		case TutorBtnType.CloseDialog:
			closeSalesTutorDialog();
			break;

		}

	}

	private void closeSalesTutorDialog(){
		
		GameController.CloseManagePanel(GameDialogPanelType.SalesTutor);

	}

	private void openTargetInventory(){

		// Clicks are ignored while the button is in the loading state.
		if(!_IsFinishedGenStore){
			return;
		}

		SalesTutorDialogInfo salesTutorDialogInfo = GameController.ManagePanelMaps[GameDialogPanelType.SalesTutor].GetComponentInChildren<SalesTutorDialogInfo>();

		
		// The value is parsed as unsigned and then cast, so a negative or non-numeric
		// categoryIndex throws here.
		InventorySystem.PresetCategoryIndex = (int)(uint.Parse(salesTutorDialogInfo.currentSalesTutorData.categoryIndex));
		InventorySystem.PresetItemIndex = salesTutorDialogInfo.currentSalesTutorData.itemIndex;
		
		InventorySystem.OpenMarketInventoryWithSelectedCategory();

		

		closeSalesTutorDialog();
	}




	public static void ShowGameTips(TipsType tipsType){
		ShowGameTips(tipsType, false);
	}
	public static void ShowGameTips(TipsType tipsType, bool forcedShow){
		
		// Shows when forcedShow is set, or when all tutor steps are done and the type has never
		// shown or its cooldown has passed. Example: a ProductLowInStock tip at Time.time 100
		// blocks that type until after 400.
		if ((FinishedAllTutor()) && ((!_TipsShownInfo.ContainsKey(tipsType) || Time.time > _TipsShownInfo[tipsType])) || forcedShow) {
			_TipsShownInfo[tipsType] = Time.time + 300;

			List<string> tipsMsg = new List<string>();

			
			switch(tipsType){
			case TipsType.NoProduct: 
				// Overrides the default 300-second cooldown with 60; NotEnoughSeats below uses
				// 180.
				_TipsShownInfo[tipsType] = Time.time + 60; 
				tipsMsg.Add(Language.Get("TIPS_NO_FOOD", "Tutorial"));
				break;
			case TipsType.ProductLowInStock: 
				tipsMsg.Add(Language.Get("TIPS_DISH_LOW", "Tutorial"));
				break;
			case TipsType.NotEnoughSeats: 
				_TipsShownInfo[tipsType] = Time.time + 180;
				tipsMsg.Add(Language.Get("TIPS_TABLE_LOW", "Tutorial"));  
				break;
			case TipsType.StoreIsClosed:  
				tipsMsg.Add(Language.Get("TIPS_STORE_CLOSED", "Tutorial"));
				break;
			case TipsType.NotEnoughStaffs:
				tipsMsg.Add(Language.Get("TIPS_NEED_MORE_STAFFS", "Tutorial"));   
				break;
			case TipsType.InteractiveEvent:  
				tipsMsg.Add(Language.Get("TIPS_SPECIAL_EVENT", "Tutorial"));
				break;
			case TipsType.VIPAppearance:  
				tipsMsg.Add(Language.Get("TIPS_VIP", "Tutorial"));
				break;
			case TipsType.DesignModeExpTips: 

				// Once-per-life tip: the flag is set and written to the versioned save before the
				// toast, and later calls return here even when forced.
				if (_TutorTipsSaveData.isDesignExpTipsShown) {
						return; 
				}
				_TutorTipsSaveData.isDesignExpTipsShown = true;
				GameSerializer.SerializeObject(_TutorTipsSaveData, CrossPlatformManager.DocumentRoot() + "TutorTipsSaveData_versioned.xml", true);
				tipsMsg.Add(Language.Get("TIPS_PURCHASE_EXP", "Tutorial")); 
				break;
			case TipsType.ProductCreatorTips:  

				if (_TutorTipsSaveData.isCookerTipsShown) {
					return; 
				}
				_TutorTipsSaveData.isCookerTipsShown = true;
				GameSerializer.SerializeObject(_TutorTipsSaveData, CrossPlatformManager.DocumentRoot() + "TutorTipsSaveData_versioned.xml", true);
				tipsMsg.Add(Language.Get("TIPS_DIFFERENT_RECIPE", "Tutorial")); 
				break;
			case TipsType.StaffUpgradeTips:  


				if (_TutorTipsSaveData.isStaffUpgradeTipsShown) {
					return; 
				}
				_TutorTipsSaveData.isStaffUpgradeTipsShown = true;
				GameSerializer.SerializeObject(_TutorTipsSaveData, CrossPlatformManager.DocumentRoot() + "TutorTipsSaveData_versioned.xml", true);
				tipsMsg.Add(Language.Get("TIPS_LEVEL_UP_STAFF", "Tutorial")); 
				break;
			case TipsType.HireStaffTips: 


				if (_TutorTipsSaveData.isHireTipsShown) {
					return; 
				}
				_TutorTipsSaveData.isHireTipsShown = true;
				GameSerializer.SerializeObject(_TutorTipsSaveData, CrossPlatformManager.DocumentRoot() + "TutorTipsSaveData_versioned.xml", true);
				tipsMsg.Add(Language.Get("TIPS_SCHEDULE_STAFF", "Tutorial")); 
				tipsMsg.Add(Language.Get("TIPS_STAFF_DUTY", "Tutorial")); 
				break;

			case TipsType.PreparingStore:
				tipsMsg.Add(Language.Get("TIPS_PREPARING_STORE", "Tutorial"));  
				break;
			case TipsType.NoNetworkReachability:
				tipsMsg.Add(Language.Get("TIPS_BACKUP_DATA", "Tutorial"));   
				break;
			case TipsType.CanConnectToOnlineSaveAPI:
			tipsMsg.Add(Language.Get("TIPS_SAVE_SAFE", "Tutorial"));
				break;
			case TipsType.CannotConnectToOnlineSaveAPI:
				tipsMsg.Add(Language.Get("TIPS_SERVER_DOWN", "Tutorial"));  
				break;
			case TipsType.CheckingOnlineSaveConnection:
				tipsMsg.Add(Language.Get("TIPS_CHECKING_NETWORK", "Tutorial"));
				break;
			}

			// HireStaffTips queues two toasts; every other type queues at most one.
			foreach (string msg in tipsMsg){
				ToastController.ShowToast(msg);
			}

		}
		
	}


}
