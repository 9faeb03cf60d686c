/*
 * Acts as a shop slot button. A touch start shows the selected background, and the slot's item is
 * passed to the book's selectedMarketItem when the finger lifts or moves too far. _canSelected is
 * set at touch start and cleared on the first end, so a touch selects at most once; a cancel only
 * restores the background.
 */
using UnityEngine;

public class InventoryItemSelectionBtn : GUI3D {

    public InventoryItemSelectionInfo inventoryItemSelectionInfo;

    public InventoryBookController inventoryBookController;

    private Renderer ownRenderer;

    private Texture selectedTexture;

    private Texture unselectedTexture;

    public string unselectedIcon = "MarketItemIcon/MarketItemIconBg_unselected";
    public string selectedIcon = "MarketItemIcon/MarketItemIconBg_selected";

    private Vector3 clickedStartPoint;
    private Vector3 movePosition;

    /// <summary>
    /// Largest change in hit-point x or y before a move ends the touch, so small jitter is
    /// tolerated.
    /// </summary>
    private float countSelect = 0.2f;

    private bool _canSelected = false;

    /// <summary>
    /// Both background textures are loaded once, from the Resources paths in the public fields.
    /// </summary>
    private void Start() {
        ownRenderer = gameObject.GetComponent<Renderer>();
        selectedTexture = (Texture)Resources.Load(selectedIcon);
        unselectedTexture = (Texture)Resources.Load(unselectedIcon);
    }

    void FingerBegin(FingerTouch fingerTouch) {
        ClickButton(fingerTouch);
    }

    void ClickButton(FingerTouch fingerTouch) {
        pressed();
        _canSelected = true;
        clickedStartPoint = fingerTouch.hitPt;
        movePosition = clickedStartPoint;

    }

    void FingerMove(FingerTouch fingerTouch) {
        touchMoveAction(fingerTouch);
    }

    void touchMoveAction(FingerTouch fingerTouch) {
        movePosition = fingerTouch.hitPt;
        // Moving past countSelect runs the same end path as lifting, so the item is selected then
        // and the later release does nothing.
        if (Mathf.Abs(movePosition.x - clickedStartPoint.x) > countSelect || Mathf.Abs(movePosition.y - clickedStartPoint.y) > countSelect) {
            touchEndAction();
        }
    }

    void FingerEnd(FingerTouch fingerTouch) {
        touchEndAction();
    }

    void touchEndAction() {
        if (_canSelected) {
            handsUp();
            _canSelected = false;
            inventoryBookController.selectedMarketItem(inventoryItemSelectionInfo.inventoryItemInfo);
        }
    }

    void FingerCancel() {
        touchCancelAction();
    }

    void touchCancelAction() {
        handsUp();
    }

    void pressed() {
        ownRenderer.material.mainTexture = selectedTexture;
    }

    void handsUp() {
        ownRenderer.material.mainTexture = unselectedTexture;
        
    }
}
