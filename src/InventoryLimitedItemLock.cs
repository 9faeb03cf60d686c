/*
 * Blocks an inventory page once its slot limit is reached and offers a paid unlock where one
 * exists. reachMaxNumOfAppOfPlayerLv shows the level requirement and a buy button retargeted to
 * the current page, while reachMaxNumOfAppOfGame shows the blocker with neither. A buy click comes
 * back through clickedBuySlot, and buyProductCreator spends premium coins, adds a slot and
 * refreshes the book, so initLimitItemLock must have supplied the book controller before any
 * purchase.
 */
using UnityEngine;

public class InventoryLimitedItemLock : MonoBehaviour {
	
	public GameObject buyBtn;
	/// <summary>
	/// Premium-coin price of one extra product creator slot, charged through
	/// GameController.SpendCoins.
	/// </summary>
	public int buyProductCreatorLimit = 36;
	public GameObject LvReqSentense;
	public TextMesh unlockLv;
	
	public InventoryBookController inventoryBookController;
	
	public void initLimitItemLock(InventoryBookController ibc){
		inventoryBookController = ibc;
	}
	
	public void reachMaxNumOfAppOfPlayerLv(InventoryPage ip, int requestLv){
		LvReqSentense.SetActiveRecursively(true);
		buyBtn.SetActiveRecursively(true);
		// switchBtnType also activates the blocker object itself and sets which slot type the buy
		// button will report when clicked.
		switchBtnType(ip);
		unlockLv.text = requestLv.ToString();
	}
	
	/// <summary>
	/// Used when no further slots can be unlocked at all, so there is no level text and nothing to
	/// buy.
	/// </summary>
	public void reachMaxNumOfAppOfGame(){
		gameObject.SetActiveRecursively(true);
		LvReqSentense.SetActiveRecursively(false);
		buyBtn.SetActiveRecursively(false);
		unlockLv.text = string.Empty;
	}
	
	public void switchOffBlocker(){
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Pages other than the two handled keep the BuyProductCreator default and play no sound.
	/// </summary>
	private void switchBtnType(InventoryPage ip){
		InventoryBuyLimitSlotBtn ibBtn = buyBtn.GetComponent<InventoryBuyLimitSlotBtn>();
		InventoryBuyMaxLimitBtnType ibLimitBtnType = InventoryBuyMaxLimitBtnType.BuyProductCreator;
		gameObject.SetActiveRecursively(true);
		switch(ip){
		case InventoryPage.ProductCounter:
			AudioController.PlayOneShot(0);
			ibLimitBtnType = InventoryBuyMaxLimitBtnType.BuyProductCounter;
		break;
		
		case InventoryPage.ProductCreator:
			AudioController.PlayOneShot(0);
			ibLimitBtnType = InventoryBuyMaxLimitBtnType.BuyProductCreator;
		break;
		}
		ibBtn.inventoryBuyMaxLimitBtnType = ibLimitBtnType;
	}
	
	public void clickedBuySlot(InventoryBuyMaxLimitBtnType ibBtn){
		// BuyProductCounter clicks are accepted here but trigger no purchase.
		switch(ibBtn){
			case InventoryBuyMaxLimitBtnType.BuyProductCounter:
			break;
			
			case InventoryBuyMaxLimitBtnType.BuyProductCreator:
				AudioController.PlayOneShot(0);
				buyProductCreator();
			break;
		}
	}
	
	public void buyProductCreator(){
		// On success the slot count rises by one, a confirmation shows and the ProductCreator page
		// is redrawn with the new slot; if the spend fails nothing changes except the
		// not-enough-premium-coins dialog.
		if(GameController.SpendCoins(CurrencyType.PremiumCoin, buyProductCreatorLimit)){
			GameData.CurrentPlayerData.ownProductCreatorSlot++;
			showManagePanel(GameDialogPanelType.MsgDialog, Language.Get("STORE_MAX_STOVE_UP"));
			inventoryBookController.changeCategory(InventoryPage.ProductCreator);
		}else{
			showManagePanel(GameDialogPanelType.NotEnoughPremiumCoinsDialog);
		}
	}
	
	public void showManagePanel(GameDialogPanelType gdpt){
		GameController.ShowManagePanel(gdpt, string.Empty);
	}
	
	public void showManagePanel(GameDialogPanelType gdpt, string msg){
		GameController.ShowManagePanel(gdpt, msg);
	}
	
	public void showManagePanel(GameDialogPanelType gdpt, int amount){
		GameController.ShowManagePanel(gdpt, amount);
	}
	
	public void showUnlockBtn(bool isOn){
		buyBtn.SetActiveRecursively(isOn);
	}
}
