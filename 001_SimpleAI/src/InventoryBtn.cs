using UnityEngine;

/// <summary>
/// Forwards a touch to the book with the button's configured type.
/// </summary>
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
