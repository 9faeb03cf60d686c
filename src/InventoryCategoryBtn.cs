/*
 * Switches the book to this button's configured category when a touch begins.
 */
using UnityEngine;

public class InventoryCategoryBtn : GUI3D {

    public InventoryBookController inventoryBookController;

    public InventoryPage inventoryPage;

    void FingerBegin( FingerTouch fingerTouch ) {
        ClickButton();
    }

    void ClickButton() {
        inventoryBookController.changeCategory(inventoryPage);
    }
}
