/*
 * Holds the market catalogue, owned expansion areas and stored-item counts in static tables, and
 * drives the sliding inventory panels. Awake keeps a single instance, then initXML loads catalogue
 * files from Resources and player saves from the document root, rebuilding defaults when a save
 * reads as null. Buying an expansion goes through BoughtExpandArea, which marks owned sizes and
 * calls updatedSpecialPageData to rebuild and save the Special page. Panel methods move
 * TweenElement entries by fixed index and raise static events for other systems; most static
 * methods use _Instance and so need Awake to have run.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class InventorySystem : MonoBehaviour {
	
	/// <summary>
	/// Raised by ChangeInventoryDisplayMode after the tween for the new mode has been started.
	/// </summary>
	public static event Action<InventoryDisplayMode> OnInventoryDisplayModeChanged;
	public static event Action OnInventoryBookOpen;
	/// <summary>
	/// Raised with category and item index when a catalogue item the player can afford is picked.
	/// </summary>
	public static event Action<string,string> OnMarketItemSelected;
	/// <summary>
	/// Raised instead of OnMarketItemSelected when at least one of the picked item is already in
	/// storage.
	/// </summary>
	public static event Action<string,string> OnInventoryStorageSelected;
	public static event Action OnInventoryBookClose;
	
	/// <summary>
	/// Set in Awake before initXML, which needs it through updatedSpecialPageData.
	/// </summary>
	public static InventorySystem _Instance = null;
	
	/// <summary>
	/// Largest row count among the distinct expansion sizes gathered into ExpansionMarketDatas.
	/// </summary>
	public static int MaxmiumRows = 0;
	/// <summary>
	/// Category and item that OpenMarketInventoryWithSelectedCategory opens the book at.
	/// </summary>
	public static int PresetCategoryIndex = 0;
    public static string PresetItemIndex = string.Empty;
	public static InventoryDisplayMode CurrentInventoryDisplayMode = InventoryDisplayMode.Close;
	/// <summary>
	/// Catalogue items grouped by page name; the Special entry is later rebuilt by
	/// updatedSpecialPageData.
	/// </summary>
	public static Dictionary<string, List<MarketItemData>> CategorizedMarketingItemDatas = new Dictionary<string, List<MarketItemData>>();
	/// <summary>
	/// Every catalogue item keyed by full item ID as built by GameData.GetFullItemID.
	/// </summary>
	public static Dictionary<string, MarketItemData> MarketingItemDatas = new Dictionary<string, MarketItemData>();
	/// <summary>
	/// Stored count per full item ID, saved to InventoryStoreDatas_versioned.xml.
	/// </summary>
	public static SerializableDictionary<string, int> InventoryItemStoreDatas = new SerializableDictionary<string, int>();
	/// <summary>
	/// One catalogue item per expansion size and currency, keyed like "10_12_coins" or
	/// "10_12_premiumCoins".
	/// </summary>
	public static Dictionary<string, MarketItemData> ExpansionMarketDatas = new Dictionary<string, MarketItemData>();
	public static Dictionary<string, ExpansionBluePrint> ExpansionBluePrintDatas = new Dictionary<string, ExpansionBluePrint>();
	/// <summary>
	/// Whether each expansion size, keyed "rows_cols" such as "10_12", is owned; saved by
	/// SaveExpandion.
	/// </summary>
	public static SerializableDictionary<string, bool> OwnExpansionDatas = new SerializableDictionary<string, bool>();
	
	/// <summary>
	/// Element 0 is moved for Open and Close, 1 for HalfDisplay, 2 is the selected item panel, 3
	/// the stats panel and 5 the external item panel.
	/// </summary>
	public TweenElement[] tweenElement;
	public InventoryBookController inventoryBookController;
    public TextMesh ib_basicCoins;
    public TextMesh ib_premiumCoins;
	
	/// <summary>
	/// Number of catalogue files loaded, Category_0 through Category_8; each index is also cast to
	/// InventoryPage for its page name.
	/// </summary>
	private int _categoryOwnedPage = 9;
	
	/// <summary>
	/// Clears every static table and the init flag so the next Awake reloads everything; events and
	/// _Instance are left untouched.
	/// </summary>
	public static void Reset(){
		CurrentInventoryDisplayMode = InventoryDisplayMode.Close;
		MaxmiumRows = 0;
		CategorizedMarketingItemDatas = new Dictionary<string, List<MarketItemData>>();
		MarketingItemDatas = new Dictionary<string, MarketItemData>();
		InventoryItemStoreDatas = new SerializableDictionary<string, int>();
		ExpansionMarketDatas = new Dictionary<string, MarketItemData>();
		ExpansionBluePrintDatas = new Dictionary<string, ExpansionBluePrint>();
		OwnExpansionDatas = new SerializableDictionary<string, bool>();
		PresetCategoryIndex = 0;
		PresetItemIndex = string.Empty;
		
		_IsInited = false;
	}
	
	// Use this for initialization
	public void Awake () { 
		
		// The count includes this object, so above 1 means another instance already exists and
		// this one removes itself.
		if(FindObjectsOfType(typeof(InventorySystem)).Length > 1){
			Debug.LogWarning("More than 1 Inventory system");
			DestroyImmediate(gameObject);
			return;
		}
		
		_Instance = this;
		
		initXML();
		switchTweenNumForPlatform();
		
		_IsInited = true;
	}
	
	/// <summary>
	/// Static, so data loaded by one instance stays loaded until Reset.
	/// </summary>
	private static bool _IsInited = false;
	
	public void initXML(){
		// Without this guard a reload would append duplicate entries to the page lists.
		if(_IsInited)
			return;
		
		TextAsset textAsset;
		
		for(int i=0; i<_categoryOwnedPage; i++){
			textAsset = (TextAsset) Resources.Load("XML/MarketData/Category_" + i);
			List<MarketItemData> datas = new List<MarketItemData>(GameSerializer.DeserializeObject2<MarketItemData[]>(textAsset.text));
			for(int j=0, jMax = datas.Count; j < jMax; j++){
				string itemPage = ((InventoryPage) i).ToString();
				if(!CategorizedMarketingItemDatas.ContainsKey(itemPage))
					CategorizedMarketingItemDatas.Add(itemPage, new List<MarketItemData>());
				CategorizedMarketingItemDatas[itemPage].Add(datas[j]);
				// A repeated full ID overwrites the earlier entry in this table, while the page
				// list keeps both.
				MarketingItemDatas[GameData.GetFullItemID(datas[j].categoryIndex, datas[j].itemIndex)] = datas[j];
			}
		}
		
		List<ExpansionBluePrint> ebpDatas = GameSerializer.DeserializeObject2<List<ExpansionBluePrint>>(((TextAsset)Resources.Load("XML/MarketData/ExpansionBluePrint")).text);
		for(int i = 0, iMax = ebpDatas.Count; i < iMax; i++){
			// The first blueprint for a full ID wins; later repeats are only logged.
			if(!ExpansionBluePrintDatas.ContainsKey(GameData.GetFullItemID(ebpDatas[i].categoryIndex, ebpDatas[i].itemIndex))){
				ExpansionBluePrintDatas.Add(GameData.GetFullItemID(ebpDatas[i].categoryIndex, ebpDatas[i].itemIndex), ebpDatas[i]);
			}else{
				Debug.Log("expansion datas repeated");
			}
		}
		
		// Load order: the versioned save; otherwise, if no legacy file exists either, fresh
		// defaults saved straight to the versioned file; otherwise the legacy file.
		if(File.Exists(CrossPlatformManager.DocumentRoot() + "OwnExpansionDatas_versioned.xml")){
			OwnExpansionDatas = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, bool>>("OwnExpansionDatas_versioned.xml");
		}else if(!File.Exists(CrossPlatformManager.DocumentRoot() + "OwnExpansionDatas.xml")){
			// Needs the Special page list and the blueprints loaded above to know which sizes
			// exist.
			createNewExpansionSaveData();
			SaveExpandion();
		}else{
			OwnExpansionDatas = GameSerializer.DeserializeObject<SerializableDictionary<string, bool>>(CrossPlatformManager.DocumentRoot() + "OwnExpansionDatas.xml", true, true);
		}
		
		// A failed read yields null: the save is flagged corrupt, marked dirty through
		// ServerSyncController and rebuilt with every size unowned.
		if(OwnExpansionDatas == null){ // Data Corruption
			GameData.IsCriticalDataCorrupted = true;
			ServerSyncController.MarkVersionedSaveAsDirty("OwnExpansionDatas_versioned.xml");
			createNewExpansionSaveData();
			FlurryController.LogEvent("Data Recovery", "Data Type", "OwnExpansionDatas");
			Debug.LogWarning("Data Recovery: OwnExpansionDatas");
		}
		// Replaces the Special page list so it shows only expansions not yet owned, then saves the
		// ownership table.
		updatedSpecialPageData();
		
		if(File.Exists(CrossPlatformManager.DocumentRoot() + "InventoryStoreDatas_versioned.xml")){
			InventoryItemStoreDatas = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string, int>>("InventoryStoreDatas_versioned.xml");
		}else if(!File.Exists(CrossPlatformManager.DocumentRoot() + "InventoryStoreDatas.xml")){
			// No save of either kind: every catalogue item starts at count 0 and the table is
			// written at once.
			for(int i=0; i<_categoryOwnedPage; i++){
				textAsset = (TextAsset) Resources.Load("XML/MarketData/Category_" + i);
				List<MarketItemData> datas = new List<MarketItemData>(GameSerializer.DeserializeObject2<MarketItemData[]>(textAsset.text));
				for(int j=0, jMax = datas.Count; j < jMax; j++)
					InventoryItemStoreDatas.Add(GameData.GetFullItemID(datas[j].categoryIndex, datas[j].itemIndex), 0); //Add missing items.
			}
			SaveInventoryItemStoreDatas();
		}else{
			InventoryItemStoreDatas = GameSerializer.DeserializeObject<SerializableDictionary<string, int>>(CrossPlatformManager.DocumentRoot() + "InventoryStoreDatas.xml", true, true);
		}
		
		// Same recovery as for expansions, except the rebuilt table is not saved here.
		if(InventoryItemStoreDatas == null){ // Data Corruption
			GameData.IsCriticalDataCorrupted = true;
			ServerSyncController.MarkVersionedSaveAsDirty("InventoryStoreDatas_versioned.xml");
			InventoryItemStoreDatas = new SerializableDictionary<string, int>();
			for(int i=0; i<_categoryOwnedPage; i++){
				textAsset = (TextAsset) Resources.Load("XML/MarketData/Category_" + i);
				List<MarketItemData> datas = new List<MarketItemData>(GameSerializer.DeserializeObject2<MarketItemData[]>(textAsset.text));
				for(int j=0, jMax = datas.Count; j < jMax; j++)
					InventoryItemStoreDatas.Add(GameData.GetFullItemID(datas[j].categoryIndex, datas[j].itemIndex), 0); //Add missing items.
			}
			FlurryController.LogEvent("Data Recovery", "Data Type", "Inventory Store Data");
		}
		
		// Category_8 is read again to index expansion offers by size and currency.
		textAsset = (TextAsset) Resources.Load("XML/MarketData/Category_8");
		List<MarketItemData> ebpData = new List<MarketItemData>(GameSerializer.DeserializeObject2<MarketItemData[]>(textAsset.text));
		
		for(int i = 0, iMax = ebpData.Count; i < iMax; i++){
			if(ebpData[i].inventoryItemType == InventoryItemType.ExpandArea){
                string fullID = GameData.GetFullItemID(ebpData[i].categoryIndex, ebpData[i].itemIndex);
				ExpansionBluePrint item = ExpansionBluePrintDatas[fullID];
				string currencyType = string.Empty;
				// A positive buyPrice makes it a coins offer, anything else premiumCoins; e.g. 10
				// rows by 12 cols with buyPrice 0 gives key "10_12_premiumCoins".
				if(MarketingItemDatas[fullID].buyPrice > 0){
					currencyType = "coins";
				}else{
					currencyType = "premiumCoins";
				}
				
				// Only the first item per key is kept and counted toward MaxmiumRows.
				if(!ExpansionMarketDatas.ContainsKey(item.rows + "_"+ item.cols + "_" + currencyType)){
					ExpansionMarketDatas.Add(item.rows + "_"+ item.cols + "_" + currencyType, ebpData[i]);
					
					if(MaxmiumRows < item.rows)
						MaxmiumRows = item.rows;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a table with one false entry per expansion size on the Special page, sizes taken from
	/// each ExpandArea item's blueprint.
	/// </summary>
	private void createNewExpansionSaveData(){
		OwnExpansionDatas = new SerializableDictionary<string, bool>();
		
		int itemCountOfPage = CategorizedMarketingItemDatas[InventoryPage.Special.ToString()].Count;
		List<MarketItemData> marketDatas = CategorizedMarketingItemDatas[InventoryPage.Special.ToString()];
		for(int i=0; i < itemCountOfPage; i++){
			if(marketDatas[i].inventoryItemType == InventoryItemType.ExpandArea){
                string fullID = GameData.GetFullItemID(marketDatas[i].categoryIndex, marketDatas[i].itemIndex);
				string dictionaryID = ExpansionBluePrintDatas[fullID].rows + "_" + ExpansionBluePrintDatas[fullID].cols;
				if(!OwnExpansionDatas.ContainsKey(dictionaryID)){
					OwnExpansionDatas.Add(dictionaryID, false);
				}
			}
		}
	}

	/// <summary>
	/// Reloads Category_8 and rebuilds the Special list: non-expansion items are always kept,
	/// ExpandArea items only while their size is unowned. Sizes missing from OwnExpansionDatas are
	/// added as unowned, and the table is saved on every call.
	/// </summary>
	public static void updatedSpecialPageData(){
		TextAsset textAsset = (TextAsset) Resources.Load("XML/MarketData/Category_" + 8);
		List<MarketItemData> datas = new List<MarketItemData>(GameSerializer.DeserializeObject2<MarketItemData[]>(textAsset.text));
		int countOfData = datas.Count;
		
		CategorizedMarketingItemDatas.Remove(InventoryPage.Special.ToString());
		
		bool isValidData = false;
		for(int i = 0; i < countOfData; i++){
			string itemPage = InventoryPage.Special.ToString();
			if(datas[i].inventoryItemType == InventoryItemType.ExpandArea){
                string fullID = GameData.GetFullItemID(datas[i].categoryIndex, datas[i].itemIndex);
				string dictionaryID = ExpansionBluePrintDatas[fullID].rows + "_" + ExpansionBluePrintDatas[fullID].cols;
				if(!OwnExpansionDatas.ContainsKey(dictionaryID)){
					OwnExpansionDatas.Add(dictionaryID, false);
				}
				
				isValidData = !OwnExpansionDatas[dictionaryID];
			}else{
				isValidData = true;
			}
			
			if(isValidData){
				if(!CategorizedMarketingItemDatas.ContainsKey(itemPage))
					CategorizedMarketingItemDatas.Add(itemPage, new List<MarketItemData>());
				CategorizedMarketingItemDatas[itemPage].Add(datas[i]);
			}
		}
		
		// When selection item 0 is active the open book is redrawn on the Special page so owned
		// sizes disappear immediately.
		if(_Instance.inventoryBookController.inventorySelectionItem[0].active){
			_Instance.inventoryBookController.changeCategory(InventoryPage.Special);
		}
		
		SaveExpandion();
	}
	
	/// <summary>
	/// Marks each blueprint with order above -1 as owned when its order is at most the bought one,
	/// unowned otherwise; e.g. buying order 3 sets orders 0 to 3 true and 4 upward false. Order -1
	/// entries keep their value.
	/// </summary>
	public static void BoughtExpandArea(ExpansionBluePrint ebp){
		string dictionaryID = string.Empty;
		int boughtMarketOrder = ebp.order;
		
		foreach(KeyValuePair<string, ExpansionBluePrint> expData in ExpansionBluePrintDatas){
			if(expData.Value.order > -1){
				dictionaryID = expData.Value.rows + "_" + expData.Value.cols;
				OwnExpansionDatas[dictionaryID] = boughtMarketOrder >= expData.Value.order;
			}
		}
		
		updatedSpecialPageData();
	}
	
	/// <summary>
	/// Writes the versioned file name, the one initXML reads first.
	/// </summary>
	public static void SaveExpandion(){
		GameSerializer.SerializeObject(OwnExpansionDatas, CrossPlatformManager.DocumentRoot() + "OwnExpansionDatas_versioned.xml", true);
	}
	
	/// <summary>
	/// Scales the half-display y position by the aspect ratio over 1.5; e.g. 1024x768 gives
	/// 1.333/1.5 = 0.889 and y shrinks by that factor, while 960x640 gives exactly 1 and changes
	/// nothing.
	/// </summary>
	void switchTweenNumForPlatform(){
		// Runs only before init, so an already loaded system does not scale the position twice.
		if(_IsInited){
			return;
		}
		float aspectRatio = ((float)Screen.width / (float)Screen.height) / 1.5f;
		if(aspectRatio < 1){
			_Instance.tweenElement[1].displayPosition.y = _Instance.tweenElement[1].displayPosition.y * aspectRatio;
		}
	}
	
	public static void ChangeInventoryDisplayMode(InventoryDisplayMode idm){
		CurrentInventoryDisplayMode = idm;
		TweenElement tweenE = _Instance.tweenElement[0];
		TweenType tweenT = TweenType.MoveDisplay;
		switch(idm){
			case InventoryDisplayMode.Open:
				tweenE = _Instance.tweenElement[0];
				tweenT = TweenType.MoveDisplay;
			break;
		
			case InventoryDisplayMode.HalfDisplay:
				tweenE = _Instance.tweenElement[1];
				tweenT = TweenType.MoveDisplay;
			break;
		
			case InventoryDisplayMode.Close:
				tweenE = _Instance.tweenElement[0];
				tweenT = TweenType.MoveHide;
			break;
		}
		TweenController.TweenMovement(tweenE, tweenT);
		
		if(OnInventoryDisplayModeChanged != null){
			OnInventoryDisplayModeChanged(idm);
		}
	}

	public static void ShowSelectedItemPanel(bool isEnabled){
		ShowSelectedItemPanel(isEnabled, true, true);
	}
	
	/// <summary>
	/// Hiding stops any running tween and snaps the panel to its hide position at once. The fixed
	/// rotation buttons show only while this panel is hidden.
	/// </summary>
	public static void ShowSelectedItemPanel(bool isEnabled, bool showRotateBtn, bool showSellBtn){
		if(isEnabled){
			TweenController.TweenMovement(_Instance.tweenElement[2], TweenType.MoveDisplay);
		}else{
			iTween.Stop(_Instance.tweenElement[2].mainObject);
			_Instance.tweenElement[2].mainObject.transform.localPosition = _Instance.tweenElement[2].hidePosition;
		}
		
		FurnishingItemPanel_Controller tfgic = _Instance.tweenElement[2].mainObject.GetComponent<FurnishingItemPanel_Controller>();
		tfgic.switchBtn(0, showRotateBtn);
		tfgic.switchBtn(1, showSellBtn);
		
		NavigationPanelController.ShowFixedRotationBtns(!isEnabled);
	}

	public static void ShowExternalItemPanel(bool isEnabled){
		ShowExternalItemPanel(isEnabled, false, true);
	}
	
	public static void ShowExternalItemPanel(bool isEnabled, bool showBuyBtn){
		ShowExternalItemPanel(isEnabled, showBuyBtn, true);
	}
	
	/// <summary>
	/// Exactly one of buttons 1 and 2 is shown: 1 when showBuyBtn is true, otherwise 2.
	/// </summary>
	public static void ShowExternalItemPanel(bool isEnabled, bool showBuyBtn, bool showRotateBtn){
		if(isEnabled){
			TweenController.TweenMovement(_Instance.tweenElement[5], TweenType.MoveDisplay);
		}else{
			iTween.Stop(_Instance.tweenElement[5].mainObject);
			_Instance.tweenElement[5].mainObject.transform.localPosition = _Instance.tweenElement[5].hidePosition;
		}
		
		FurnishingItemPanel_Controller tfgic = _Instance.tweenElement[5].mainObject.GetComponent<FurnishingItemPanel_Controller>();
		if(showBuyBtn){
			tfgic.switchBtn(1, true);
			tfgic.switchBtn(2, false, true);
		}else{
			tfgic.switchBtn(1, false, true);
			tfgic.switchBtn(2, true);
		}
		tfgic.switchBtn(0, showRotateBtn);
		
		NavigationPanelController.ShowFixedRotationBtns(!isEnabled);
	}

	public static void ShowInventoryStatsPanel(bool isOn){
		if(isOn){
			TweenController.TweenMovement(_Instance.tweenElement[3], TweenType.MoveDisplay);
			// Coin texts are refreshed each time the panel is shown.
			_Instance.updateStats();
		}else{
			TweenController.TweenMovement(_Instance.tweenElement[3], TweenType.MoveHide);
		}
	}
	
	public static void OpenMarketInventory(){
		// Does nothing unless GameData.IsCurrentPlayerShop is true.
		if(!GameData.IsCurrentPlayerShop())
			return;
		if(OnInventoryBookOpen != null)
			OnInventoryBookOpen();
		ChangeInventoryDisplayMode(InventoryDisplayMode.Open);
		_Instance.inventoryBookController.initInventoryBook();
	}
	
	public static void OpenMarketInventoryWithSelectedCategory(){
		if(!GameData.IsCurrentPlayerShop())
			return;
		if(OnInventoryBookOpen != null)
			OnInventoryBookOpen();
		ChangeInventoryDisplayMode(InventoryDisplayMode.Open);
		_Instance.inventoryBookController.initInventoryBook(PresetCategoryIndex, PresetItemIndex);
	}
	
	/// <summary>
	/// Checks affordability only; nothing is spent here. Items already in storage skip the price
	/// check entirely.
	/// </summary>
	public static void SelectedMarketItem(string categoryIndex, string itemIndex){
		CurrencyType currencyType;
		bool isPass = true;
		int price = 0;
		int needValue = 0;
		
		if(HaveStoreItem(GameData.GetFullItemID(categoryIndex, itemIndex))){
			if(OnInventoryStorageSelected != null)
				OnInventoryStorageSelected(categoryIndex, itemIndex);
			ChangeInventoryDisplayMode(InventoryDisplayMode.HalfDisplay);
			return;
		}
		
		int priceBaseOnBasicCoin = MarketSystem.GetBuyPrice(categoryIndex, itemIndex, CurrencyType.BasicCoin);
		int priceBaseOnPremiumCoin = MarketSystem.GetBuyPrice(categoryIndex, itemIndex, CurrencyType.PremiumCoin);
		// A price of -1 in both currencies ends here with no dialog or event.
		if(priceBaseOnBasicCoin == -1 && priceBaseOnPremiumCoin == -1){	
			return;
		}
		
		
		// A nonzero basic price is charged in basic coins, else the premium price; e.g. price 500
		// with 320 coins gives needValue 180 and the not-enough-coins dialog showing 180.
		if(priceBaseOnBasicCoin != 0){
			currencyType = CurrencyType.BasicCoin;
			price = priceBaseOnBasicCoin;
			if(GameData.CurrentPlayerData.basicCoins >= price){
				isPass = true;
			}else{
				isPass = false;
				needValue = price - GameData.CurrentPlayerData.basicCoins;
			}
		}else{
			currencyType = CurrencyType.PremiumCoin;
			price = priceBaseOnPremiumCoin;			
			if(GameData.CurrentPlayerData.premiumCoins >= price){
				isPass = true;
			}else{
				isPass = false;
				needValue = price - GameData.CurrentPlayerData.premiumCoins;
			}
		}
		
		if(isPass){
			if(OnMarketItemSelected != null)
				OnMarketItemSelected(categoryIndex, itemIndex);
			ChangeInventoryDisplayMode(InventoryDisplayMode.HalfDisplay);
		}else{
			if(currencyType == CurrencyType.BasicCoin){
				GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, needValue);
			}else{
				GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
			}
		}
	}
	
	public static void CloseMarketInventory(){
		if(OnInventoryBookClose != null)
			OnInventoryBookClose();
		ChangeInventoryDisplayMode(InventoryDisplayMode.Close);
		// Fires OnInventoryBookClose before the panel starts hiding, then plays music track 0.
		AudioController.PlayMusic(0);
	}
	
	/// <summary>
	/// Switching category returns a half-displayed book to full; a closed book stays closed.
	/// </summary>
	public static void ChangeMarketItemCategory(){
		if(CurrentInventoryDisplayMode != InventoryDisplayMode.Close)
			ChangeInventoryDisplayMode(InventoryDisplayMode.Open);
	}
	
	public static void GiftItem(string categoryIndex, string ItemIndex, int amount){
		GiftItem(GameData.GetFullItemID(categoryIndex, ItemIndex), amount);
	}
	
	/// <summary>
	/// Calls StoreItem once per unit; amount 0 or less adds nothing, and a refused host table is
	/// refused on each call.
	/// </summary>
	public static void GiftItem(string fullID, int amount){
		for(int i = 0; i < amount; i++){
			StoreItem(fullID);
		}
	}

	public static bool StoreItem(string categoryIndex, string ItemIndex){
		return StoreItem(GameData.GetFullItemID(categoryIndex, ItemIndex));
	}
	
	/// <summary>
	/// A host table is stored only while the current store keeps more than one; otherwise an alert
	/// shows, the count stays and false is returned. Other items always increment, starting from 0
	/// if unseen.
	/// </summary>
	public static bool StoreItem(string fullID){	
		bool isPass = true;
		if(MarketingItemDatas[fullID].inventoryItemType == InventoryItemType.HostTable){
			if(Store.CurrentStore.hostTables.Count > 1){ 
				if(!InventoryItemStoreDatas.ContainsKey(fullID)){
					InventoryItemStoreDatas[fullID] = 0;
				}

				InventoryItemStoreDatas[fullID] += 1;
			}else{
				GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get("STORE_LAST_TABLE_ALERT"));
				isPass = false;
			}
		}else{
				if(!InventoryItemStoreDatas.ContainsKey(fullID)){
					InventoryItemStoreDatas[fullID] = 0;
				}
				
				InventoryItemStoreDatas[fullID] += 1;
		}
		return isPass;
	}
	
	/// <summary>
	/// The ID must already be a key; the count never drops below 0.
	/// </summary>
	public static void ReleaseStoreItem(string categoryIndex, string ItemIndex){
		if(InventoryItemStoreDatas[GameData.GetFullItemID(categoryIndex, ItemIndex)] > 0){
			InventoryItemStoreDatas[GameData.GetFullItemID(categoryIndex, ItemIndex)] -= 1;
		}
	}
	
	public void updateStats(){
		ib_basicCoins.text = GameData.CurrentPlayerData.basicCoins.ToString();
		ib_premiumCoins.text = GameData.CurrentPlayerData.premiumCoins.ToString();
	}
	
	/// <summary>
	/// Adds an unseen ID with count 0 as a side effect, so a later NumOfStoredItem finds it.
	/// </summary>
	public static bool HaveStoreItem(string fullID){
		bool haveEnough = false;
		if(!InventoryItemStoreDatas.ContainsKey(fullID))
			InventoryItemStoreDatas.Add(fullID, 0);
		if(InventoryItemStoreDatas[fullID] > 0){
			haveEnough = true;
		}
		return haveEnough;
	}
	
	/// <summary>
	/// Expects a full item ID already present in the table.
	/// </summary>
	public static int NumOfStoredItem(string itemName){
		return InventoryItemStoreDatas[itemName];
	}
	
	public static void FinishBoughtOrPlaceMarketItem(){
		_Instance.inventoryBookController.backPreviousCategory();
	}

	/// <summary>
	/// Writes the versioned file name that initXML checks first.
	/// </summary>
	public static void SaveInventoryItemStoreDatas(){
		GameSerializer.SerializeObject(InventoryItemStoreDatas, CrossPlatformManager.DocumentRoot() + "InventoryStoreDatas_versioned.xml", true);
	}
}
