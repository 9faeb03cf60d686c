/*
 * Handles selling items, expanding the store area, and price lookups against InventorySystem
 * market data. Selling takes two steps. ClickedSellItem stores the object in ToBeSoldItem and
 * shows a confirm dialog, then clickedSellingBtn sells or cancels and hides the panel.
 * ConfirmExpandArea spends coins through GameController. On success it updates inventory, the
 * store grid, the view and analytics, then raises OnExpandArea. Awake keeps one instance in
 * _Instance and loads the slot-unlock requirements.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketSystem : MonoBehaviour {
	public static int ProductCreatorLimit;
	
	public GameDialogPanel sellingBelongedPanel;
	public GameDialogPanel expandBelongedPanel;
	
	public static MarketSystem _Instance;
	
	#region sellItem
	public static GameObject ToBeSoldItem;
	public static event System.Action<GameObject> OnItemSold;
	public static event System.Action<GameObject> OnItemSellingDenied;
	#endregion
	
	#region expandArea
	public static event System.Action<int, int> OnExpandArea;
	#endregion

	public static Dictionary<int, UnlockSlotReq>	UnlockSlotReqDatas = new Dictionary<int, UnlockSlotReq>();

	/// <summary>
	/// A later duplicate destroys its own game object before claiming _Instance, so the first
	/// instance stays.
	/// </summary>
	void Awake(){
		if( FindObjectsOfType( typeof( MarketSystem ) ).Length > 1 )
		{
			DestroyImmediate( gameObject );
			return;
		}
		
		_Instance = this;
		
		initXML();
	}
	
	void initXML(){
		// Keyed by level; on a duplicate level the first entry wins. The dictionary is static, so
		// it persists across scene instances.
		List<UnlockSlotReq> unlockSlotReqList = GameSerializer.DeserializeObject2< List<UnlockSlotReq> >(( Resources.Load( "XML/MarketData/UnlockSlotReq" ) as TextAsset ).text);
		int len = unlockSlotReqList.Count;
		for(int i = 0; i < len; ++i){
			if( !UnlockSlotReqDatas.ContainsKey(unlockSlotReqList[ i ].level) ){
				UnlockSlotReqDatas.Add(unlockSlotReqList[ i ].level, unlockSlotReqList[ i ]);
			}
		}
		
		// Reads the entry keyed Count-1, so levels must run consecutively from 0. For example,
		// levels 0 to 9 give level 9's value. Any gap throws KeyNotFoundException.
		ProductCreatorLimit = UnlockSlotReqDatas[UnlockSlotReqDatas.Count-1].UnlockProductCreator; // get final target
	}
	
	
#region SellItem
	public static bool ClickedSellItem( GameObject go ) {
		AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
		
		// Set before any check, so ToBeSoldItem stays assigned even when selling is refused.
		ToBeSoldItem = go;
		ItemData itemData = go.GetComponent< ItemData >();
		
		bool isOK = false;
		if( InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( itemData.categoryIndex, itemData.itemIndex ) ].inventoryItemType == InventoryItemType.HostTable ){
			// A host table can be sold only while at least two exist. Otherwise the player gets an
			// alert and the method returns false.
			if( Store.CurrentStore.hostTables.Count > 1 ) {
				isOK = true;
			} else {
				isOK = false;
				GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, Language.Get( "STORE_LAST_TABLE_ALERT" ));
				return false;
			}
		} else {
			isOK = true;
		}
		
		if(isOK){
			if ( ( bool )itemData ) {
				string ItemID = GameData.GetFullItemID( itemData.categoryIndex, itemData.itemIndex );
				if ( InventorySystem.MarketingItemDatas.ContainsKey( ItemID ) ) {
					// The float sell price is truncated to an int for the message.
					int sellPrice = ( int )InventorySystem.MarketingItemDatas[ ItemID ].sellPrice;
					GameController.ShowManagePanel(GameDialogPanelType.SellingDialog,  Language.Get( "STORE_SELL_MSG" ) + " " + sellPrice + " " + Language.Get( "COINS" ) + "?");
					return true;
				}
				
				Debug.LogWarning( "Cannot sell as no corresponding market data" );
				return false;
			}
			
			Debug.LogWarning( "Cannot sell as no corresponding item data" );
			return false;
		} else return false;
	}

	public void clickedSellingBtn ( MarketSellingItemBtnType msibt ) {
		switch ( msibt ) {
		
		// 确认卖掉
		case MarketSellingItemBtnType.Yes:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			GameController.SellItem( ToBeSoldItem );
			if( OnItemSold != null ) {
				OnItemSold( ToBeSoldItem );	
			}
			break;
		
		// 取消
		case MarketSellingItemBtnType.No:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			
			if( OnItemSellingDenied != null ) {
				OnItemSellingDenied( ToBeSoldItem );	
			}
			ToBeSoldItem = null;
			break;
		}
		
		// Runs for Yes, No and any other value, so the dialog always closes.
		sellingBelongedPanel.enable( false, TweeningType.Hide );
	}
#endregion

#region ExpandArea
	/// <summary>
	/// isFromMap false leaves the expand panel open after success.
	/// </summary>
	public static void ConfirmExpandArea( string categoryIndex, string itemIndex ) {
		ConfirmExpandArea( categoryIndex, itemIndex, false );
	}
	
	public static void ConfirmExpandArea( string categoryIndex, string itemIndex, bool isFromMap ) {
		CurrencyType ct = CurrencyType.BasicCoin;
		int price = 0;
		int shortCoin = 0;
		
		// Prices are rounded up, so a buyPrice of 99.2 charges 100 coins.
		if( InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].buyPrice != 0 ) {
			ct = CurrencyType.BasicCoin;
			price = (int)Mathf.Ceil(InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].buyPrice);
		} else {
			ct = CurrencyType.PremiumCoin;
			price = (int)Mathf.Ceil(InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].buyPremiumPrice);
		}
			
		// SpendCoins reports whether the player could pay. The expansion happens only when it
		// could.
		if ( GameController.SpendCoins( ct, price ) ) {
			ExpansionBluePrint ebp = InventorySystem.ExpansionBluePrintDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ];
			// Row gain computed from the current numRow before the store is expanded. For example,
			// a 5-row blueprint on a 4-row store gives 1.
			int increaseCount =  ebp.rows - Store.CurrentStore.storeData.numRow;
			
			InventorySystem.BoughtExpandArea( ebp );
			Store.CurrentStore.expandArea( increaseCount );
			
			//update Btn
			GameView.UpdateExpandAreaBtn();
			
			//close panel
			if(isFromMap){
				// Needs _Instance, so a MarketSystem must have run Awake.
				_Instance.expandBelongedPanel.enable(false);
			}
			
			GameController.ShowManagePanel(GameDialogPanelType.MsgDialog,  Language.Get( "STORE_EXPANDED" ));
			GameController.updateAudioControllerPos();
			
			FlurryController.LogEvent( "Expand Area", "size", ebp.cols + "X" + ebp.rows );
			FlurryController.LogEvent( "Expand Area", "Coin type used in expand area", ct.ToString() );
			
			FlurryController.LogEvent("All Expanded Area");
			if( OnExpandArea != null ) {
				OnExpandArea( ebp.rows, ebp.cols );	
			}
		} else {
			// Value 0 shows the shortfall against GameData basic coins; for example, a price of
			// 500 with 320 coins shows 180. Any other currency gets the premium dialog.
			if( ( int )ct == 0 ) {
				shortCoin = price - GameData.CurrentPlayerData.basicCoins;
				GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, shortCoin);
			} else {
				GameController.ShowManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
			}
		}
	}
	
	public static void clickedExpandBtn(){
		GameController.ShowManagePanel( GameDialogPanelType.ExpendAreaDialog );
	}
#endregion
	
	/// <summary>
	/// Truncates the float price toward zero, so 12.7 returns 12, unlike ConfirmExpandArea, which
	/// rounds up.
	/// </summary>
	public static int GetSellPrice( GameObject go ) {
		ItemData itemData = go.GetComponent< ItemData >();
		return GetSellPrice( itemData.categoryIndex, itemData.itemIndex );
	}

	public static int GetSellPrice( string categoryIndex, string itemIndex ) {
		return ( int )InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].sellPrice;
	}

	public static int GetBuyPrice( GameObject go, CurrencyType ct ) {
		ItemData itemData = go.GetComponent< ItemData >();
		return GetBuyPrice( itemData.categoryIndex, itemData.itemIndex, ct );
	}

	/// <summary>
	/// Any currency other than the two coins logs an error and returns -1.
	/// </summary>
	public static int GetBuyPrice( string categoryIndex, string itemIndex, CurrencyType ct ) {
		if ( ct == CurrencyType.BasicCoin ) {
			return ( int )InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].buyPrice;
		} else if ( ct == CurrencyType.PremiumCoin ) {
			return ( int )InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].buyPremiumPrice;
		} else {
			Debug.LogError( "Market System only supports basic and premium coins by now" );
			return -1;
		}
	}

	public static int GetItemExpGranted( string categoryIndex, string itemIndex ) {
		return InventorySystem.MarketingItemDatas[ GameData.GetFullItemID( categoryIndex, itemIndex ) ].itemExp;
	}
}
