using UnityEngine;

/// <summary>
/// The order matters: values cast to and from int index inventoryCategoryPage, and ToString names
/// key the category data. Table, at 0, is the home page.
/// </summary>
public enum InventoryPage {
    Table,
    Chair,
    LightElectronic,
    KitchenWareBathRoom,
    Decoration,
    Vegetation,
    Interior,
    Exterior,
    ProductCreator
}

/// <summary>
/// Switches the book to its assigned category, resetting to the first page.
/// </summary>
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
