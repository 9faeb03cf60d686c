/*
 * Forwards a touch start to InventoryLimitedItemLock.clickedBuySlot with the button type
 * configured on this object.
 */
using UnityEngine;

public class InventoryBuyLimitSlotBtn : GUI3D {

    public InventoryLimitedItemLock inventoryLimitedItemLock;

    public InventoryBuyMaxLimitBtnType inventoryBuyMaxLimitBtnType;

    void FingerBegin( FingerTouch fingerTouch ) {
        ClickButton();
    }

    void ClickButton() {
        inventoryLimitedItemLock.clickedBuySlot(inventoryBuyMaxLimitBtnType);
    }
}
