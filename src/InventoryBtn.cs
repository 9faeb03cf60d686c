/*
 * Forwards a touch start to the book's clickedInventoryBtn with the button type set on this
 * object.
 */
using UnityEngine;

public enum InventoryBtnType {
    Close,
    NextPage,
    PreviousPage
}

public class InventoryBtn : GUI3D {

    public InventoryBookController inventoryBookController;


    public InventoryBtnType inventoryBtnType;

    void FingerBegin( FingerTouch fingerTouch ) {
        ClickButton();
    }

    void ClickButton() {
        inventoryBookController.clickedInventoryBtn(inventoryBtnType);
    }
}
