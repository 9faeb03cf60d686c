/*
 * Fills the expand-area dialog for the next store size and routes its two buy buttons to
 * MarketSystem. init must run before clickedExpandAreaBuyBtn, because it resolves the coin and
 * premium market entries the buttons use. Only the coin option is gated by player level; the
 * premium option is always offered.
 */
using UnityEngine;

public class ExpandAreaDialogController : MonoBehaviour {
	
	public TextMesh title;
	public TextMesh coinsDialog_Text;
	public TextMesh premiumCoinsDialo_Text;
	
	public GameObject coinsBuyBtn;
	public GameObject premiumCoinsBtn;
	
	MarketItemData	midc;
	MarketItemData	midpc;
	
	public void init(){
		int colCount = Store.CurrentStore.storeData.numCols;
		int rowCount = Store.CurrentStore.storeData.numRow;
		int playerLevel = GameData.CurrentPlayerData.playerLevel;
		
		// Key is the next rows_cols. For example, a 3-row, 4-column store looks up "4_5_coins" and
		// "4_5_premiumCoins". A missing key throws.
		string expansionIndex = (rowCount+1).ToString()+"_"+(colCount+1).ToString();
		string expansionIndexCoin = expansionIndex + "_coins";
		string expansionIndexPC = expansionIndex + "_premiumCoins";
		
		midc = InventorySystem.ExpansionMarketDatas[expansionIndexCoin];
		midpc = InventorySystem.ExpansionMarketDatas[expansionIndexPC];
		
		title.text = Language.Get("STORE_EXPAND_TO") + " " + (rowCount+1) + "x" + (colCount+1) + "!";
		
		premiumCoinsDialo_Text.text =Language.Get("STORE_EXPAND_FOR")+" "+midpc.buyPremiumPrice + " " + Language.Get( CurrentPlatformSetting.premiumPointNameID ) + "!";
		
		// The unlock level comes from the coin entry's MarketingItemDatas row, not from the
		// expansion data itself.
		int expandReqLv = InventorySystem.MarketingItemDatas[GameData.GetFullItemID(midc.categoryIndex, midc.itemIndex)].lvUnlock;
		if(expandReqLv > playerLevel){
			coinsDialog_Text.text = Language.Get("STORE_EXPAND_FOR")+" "+midc.buyPrice + " " + Language.Get("COINS") + "!\n" + "(" + Language.Get("STORE_UNLOCK_BY") + " " + expandReqLv + "!)";
			enableCoinsBuyBtn(false);			
		}else{
			coinsDialog_Text.text = Language.Get("STORE_EXPAND_FOR")+" "+midc.buyPrice + " " + Language.Get("COINS") + "!";
			enableCoinsBuyBtn(true);
		}
	}
	
	/// <summary>
	/// Dims the button to 30% alpha and turns off its collider so touches no longer reach it.
	/// Passing true restores full alpha and input.
	/// </summary>
	public void enableCoinsBuyBtn(bool isOn){
		float buttonAlpha;
		
		if( isOn ){
			buttonAlpha = 1;
		} else {
			buttonAlpha = 0.3f;
		}
		
		Color orgColor = coinsBuyBtn.renderer.material.color;
		coinsBuyBtn.renderer.material.color = new Color(orgColor.r, orgColor.g, orgColor.b , buttonAlpha);
		coinsBuyBtn.collider.enabled = isOn;
	}
	
	public void clickedExpandAreaBuyBtn( ExpandAreaBuyBtnType eabbt ){
		
		switch ( eabbt )
		{
		
		case ExpandAreaBuyBtnType.BuyByCoins:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			// Passing true makes ConfirmExpandArea close the expand panel after a successful
			// purchase.
			MarketSystem.ConfirmExpandArea(midc.categoryIndex, midc.itemIndex, true );
			break;
		
		case ExpandAreaBuyBtnType.BuyByPremiumCoins:
			AudioController.PlayOneShot( (int) ChefLoveAudioController.audio_id.click );
			MarketSystem.ConfirmExpandArea(midpc.categoryIndex, midpc.itemIndex, true );
			break;
	
		}
	}
}
/// <summary>
/// Market row for one item. A nonzero buyPrice makes ConfirmExpandArea charge basic coins;
/// otherwise it charges buyPremiumPrice.
/// </summary>
public class MarketItemData{
	public string categoryIndex;	
	public string itemIndex;		
	
	public float buyPrice;			
	public float buyPremiumPrice;	
	public float sellPrice;			
	public int itemExp;				
	
	public string info;
	public int lvUnlock;
	public InventoryItemType inventoryItemType;
}
