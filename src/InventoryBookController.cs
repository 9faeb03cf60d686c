/*
 * Drives a paged shop book in which each page fills a fixed row of selection slots from the market
 * items of the chosen category tab. changeCategory highlights the tab, loads that category's list
 * into currentCategoryMarketItemList and redraws. updateMarketItemBookPage then computes the page
 * count, clamps currentPage, and fills or hides each slot with name, price, stored count,
 * thumbnail and level lock; checkPage shows or hides the page buttons. Page turns read the list
 * and page count that changeCategory sets, so a category must be chosen first, which
 * initInventoryBook does. For product creators a blocker reflects slot limits, and
 * selectedMarketItem routes a chosen slot by item type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InventoryBookController : MonoBehaviour
{
    //reference
    //button
    public GameObject[] inventoryCategoryPage;
    public GameObject[] inventorySelectionItem;
    public GameObject prevPageBtn;
    public GameObject nextPageBtn;
    public Material categoryPageSelectedMat;
    public Material cateogoryPageUnselectedMat;

    //logic
    private InventoryPage currentCategoryPage;
    private InventoryPage previousCategoryPage;
    public InventoryLimitedItemLock inventoryLimitedItemLock;
    /// <summary>
    /// Number of tab renderers changeCategory iterates over; inventoryCategoryPage needs at least
    /// this many entries.
    /// </summary>
    private int ownedCategoryPage = 9;

    //page
    private int currentCategoryOwnPage;
    /// <summary>
    /// Zero-based page index, while currentCategoryOwnPage holds the page count, which is at least
    /// 1.
    /// </summary>
    private int currentPage;
    //items of current category of market list
    private List<MarketItemData> currentCategoryMarketItemList;


    private void Start() {
        initRef();
    }

    private void initRef() {
        // Gives the lock component a reference back to this controller.
        inventoryLimitedItemLock.initLimitItemLock(this);
    }

    /* initial market inventory book
     */
    public void initInventoryBook() {
        initInventoryBook(0, string.Empty);
    }

    public void initInventoryBook(int category, string itemIndex) {

        Resources.UnloadUnusedAssets();

        gameObject.SetActiveRecursively(true);

        if (itemIndex == string.Empty) {
            //home page is 0
            currentCategoryPage = InventoryPage.Table;
            // changeCategory resets the page to 0 only when the category differs from the one
            // shown before, so reopening the same category keeps its last page.
            changeCategory((InventoryPage)category);
        } else {
            //pay attention here about logic change, category = tag
            List<MarketItemData> categoryItems = InventorySystem.CategorizedMarketingItemDatas[((InventoryPage)category).ToString()];
            // The last matching item wins, and an item that is not found leaves the book at page
            // 0.
            int foundIndex = 0;
            for (int i = 0; i < categoryItems.Count; i++) {
                if (categoryItems[i].itemIndex == itemIndex) {
                    foundIndex = i;
                }
            }

            // The integer division already floors: with 8 slots, an item at position 19 is on page
            // 2.
            float def = Mathf.Floor(foundIndex / inventorySelectionItem.Length);
            currentPage = (int)def;
            // Passing false keeps the computed page instead of resetting it to 0.
            changeCategory((InventoryPage)category,false);
        }

        TutorSystem.ShowGameTips(TipsType.DesignModeExpTips);
    }

    /* 當打開一個category或翻頁的時候，須將物品更新到目前的頁面上
     */
    public void updateMarketItemBookPage() {

        //update page number
        currentCategoryOwnPage = Mathf.Max(1, (int)Mathf.Ceil(currentCategoryMarketItemList.Count / (float)inventorySelectionItem.Length));
        // With 19 items and 8 slots there are 3 pages. An empty category still counts as one page,
        // and a page index left over from a longer list is clamped to the last page.
        currentPage = Mathf.Clamp(currentPage, 0, currentCategoryOwnPage - 1);

        for (int i = 0; i < inventorySelectionItem.Length; i++) {
            // Slot i shows the item at i plus the page times the slot count; on page 2 of 19
            // items, slots 0 to 2 show items 16 to 18 and the rest are hidden.
            int itemCount = i + (currentPage * inventorySelectionItem.Length);
            if (itemCount < currentCategoryMarketItemList.Count) {
                inventorySelectionItem[i].SetActiveRecursively(true);
                InventoryItemSelectionInfo iisi = inventorySelectionItem[i].GetComponent<InventoryItemSelectionInfo>();
                MarketItemData mid = currentCategoryMarketItemList[itemCount];
                //update item info
                InventoryItemInfo inventoryItemInfo = new InventoryItemInfo();

                inventoryItemInfo.categoryIndex = mid.categoryIndex;
                inventoryItemInfo.itemIndex = mid.itemIndex;
                inventoryItemInfo.inventoryItemType = mid.inventoryItemType;
                iisi.inventoryItemInfo = inventoryItemInfo;
                //update item name
                iisi.itemname.text = LocalizedTextUtils.WordWrap(
                    GameData.GetItemGenericData(mid.categoryIndex, mid.itemIndex).getLocalizedName("Furniture"), 14);
               
                //展示道具的價格以及貨幣
                checkItemPrice(mid, iisi);

                //展示Store裡頭的數量
                checkStore(mid, iisi);


                //set thumbnail image
                Texture tex = (Texture)Resources.Load(GameData.GetItemGenericData(mid.categoryIndex, mid.itemIndex).thumbnailPath);
                iisi.ItemIcon.material.mainTexture = tex;
                //check unlock price
                if (GameData.CurrentPlayerData.playerLevel < mid.lvUnlock) {
                    // Items above the player's level stay listed but show a lock with the unlock
                    // level.
                    iisi.marketSelectionLock(true);
                    iisi.unlockLvText.text = LocalizedTextUtils.WordWrap(Language.Get("STORE_UNLOCK_BY") + " " + mid.lvUnlock, 15);
                } else {
                    iisi.marketSelectionLock(false);
                }
            } else {
                //deactive
                inventorySelectionItem[i].SetActiveRecursively(false);
            }
        }

        // Runs after the clamp so the buttons match the final page.
        checkPage();
    }

    private void checkStore(MarketItemData mid, InventoryItemSelectionInfo iisi) {
        string someKey = GameData.GetFullItemID(mid.categoryIndex, mid.itemIndex);
        if (InventorySystem.HaveStoreItem(someKey)) {
            // The stored count is shown only when InventorySystem has the item in store.
            iisi.displayStore(true, InventorySystem.InventoryItemStoreDatas[someKey]);
        } else {
            iisi.displayStore(false);
        }
    }

    private void checkItemPrice(MarketItemData mid, InventoryItemSelectionInfo iisi) {
        string someKey = GameData.GetFullItemID(mid.categoryIndex, mid.itemIndex);
        int itemPrice = 0;
        bool isGameCoins = true;
        // A nonzero game-coin price takes precedence; otherwise the premium price is shown with
        // the premium coin icon.
        if (mid.buyPrice != 0) {
            isGameCoins = true;
            itemPrice = (int)mid.buyPrice;
        } else {
            isGameCoins = false;
            itemPrice = (int)mid.buyPremiumPrice;
        }
        iisi.displayGameCoins(isGameCoins);
        // A negative price hides both coin icons and shows "locked" when none is stored, or an
        // empty text otherwise.
        if (itemPrice >= 0) {
            iisi.itemPrice.text = itemPrice.ToString();
        } else {
            //當該物品為設計模式專用的時候
            if (InventorySystem.InventoryItemStoreDatas[someKey] <= 0) {
                iisi.showCustomePriceInfo("locked");
            } else {
                iisi.showCustomePriceInfo(string.Empty);    
            }
        }

        // The shown price, negative ones included, is kept on the item info and used by
        // selectedMarketItem for currency exchange.
        iisi.inventoryItemInfo.payPrice = itemPrice;
    }

    //turn to next page
    public void turnNextPage() {
        int prevPage = currentPage;
        // On the last page the index stays put, but the page is still redrawn.
        if (currentPage != currentCategoryOwnPage - 1) {
            currentPage ++;
        }
        updateMarketItemBookPage();

        // Assets are unloaded only when the page actually changed and the new page is even: going
        // from 1 to 2 unloads, going from 0 to 1 does not.
        if (prevPage != currentPage) {
            if (currentPage % 2 == 0) {
                OptimizationUtils.UnloadResourceAssets(260f);
            }   
        }
    }

    //turn to previous page
    public void turnPrevPage() {
        int prevPage = currentPage;
        if (currentPage > 0) {
            currentPage--;
        }
        updateMarketItemBookPage();

        // Same unload rule as turnNextPage, applied when moving back.
        if (prevPage != currentPage) {
            if (currentPage % 2 == 0) {
                OptimizationUtils.UnloadResourceAssets(260f);
            }   
        }
    }

    //back to previous category
    public void backPreviousCategory() {
        changeCategory(previousCategoryPage);
    }

    //change category
    public void changeCategory(InventoryPage ip) {
        changeCategory(ip, true);
    }

    /** change category 
     * ip : target inventory page
     * needResetPage : whether need set 0 to page index 
     */
    public void changeCategory(InventoryPage ip, bool needResetPage) {

        // Unused assets are freed only when switching to a different category.
        if (ip != currentCategoryPage) {
            Resources.UnloadUnusedAssets();
        }
        currentCategoryPage = ip;
        if (ip != previousCategoryPage) {
            if (needResetPage) {
                currentPage = 0;
            }
        }
        int categoryPageNum = 0;
        // categoryPageNum becomes the matched tab index and stays 0 when ip matches none of the
        // first ownedCategoryPage tabs.
        for (int i = 0; i < ownedCategoryPage; i++) {
            Renderer r = inventoryCategoryPage[i].GetComponent<Renderer>();
            if (i == (int)ip) {
                r.material = categoryPageSelectedMat;
                categoryPageNum = i;
            } else {
                r.material = cateogoryPageUnselectedMat;
            }
        }

        previousCategoryPage = currentCategoryPage;
        // The list is looked up under the enum name of that index in the categorized market data.
        currentCategoryMarketItemList = InventorySystem.CategorizedMarketingItemDatas[((InventoryPage)categoryPageNum).ToString()];
        updateMarketItemBookPage();

        InventorySystem.ChangeMarketItemCategory();
        // The limit check runs after the redraw, on every category change.
        checkLimitedItem(ip);

        if (ip == InventoryPage.ProductCreator) {
            TutorSystem.ShowGameTips(TipsType.ProductCreatorTips);
        }
    }

    /* 檢查該物品是否達到上限，並做相應的處理
     */
    private void checkLimitedItem(InventoryPage ip) {
        if (ip == InventoryPage.ProductCreator) {
            /**已經出現的展示櫃數量不是目前允許的上限*/
            if (currentSceneUsedSlot() != MarketSystem.ProductCreatorLimit) {
                // When the scene is below the game-wide limit but already uses all the slots the
                // player owns, the blocker shows the level that unlocks the next slot.
                if (currentSceneUsedSlot() >= playerCurrentOwnSlot()) {
                    inventoryLimitedItemLock.reachMaxNumOfAppOfPlayerLv(ip, checkNextLvUnlockSlot());
                } else {
                    inventoryLimitedItemLock.switchOffBlocker();
                }
            } else {
                /**達到遊戲的最大上線*/
                inventoryLimitedItemLock.reachMaxNumOfAppOfGame();
            }
        } else {
            // Other categories have no slot limit here, so the blocker is hidden.
            inventoryLimitedItemLock.switchOffBlocker();
        }
    }

    /**
     * 檢查下一個解鎖的展示櫃是在第幾等解鎖
     */
    int checkNextLvUnlockSlot() {
        int lvSlot = 1;
        int playerlv = GameData.CurrentPlayerData.playerLevel;
        int currentSlot = GameData.CurrentPlayerData.ownProductCreatorSlot;
        // UnlockSlotReqDatas is keyed by level from 0, so Count - 1 is the top level.
        if (currentSlot != MarketSystem.UnlockSlotReqDatas[MarketSystem.UnlockSlotReqDatas.Count - 1].UnlockProductCreator) {
            // The search starts at the player's level and returns the first level whose unlock
            // count is one more than the player's slots. For a player at level 4 with 2 slots,
            // where level 6 is the first to unlock 3, it returns 6. It returns 1 when the player
            // already has the top level's count or no level matches.
            for (int i = playerlv; i < MarketSystem.UnlockSlotReqDatas.Count; i++) {
                if (MarketSystem.UnlockSlotReqDatas[i].UnlockProductCreator == (currentSlot + 1)) {
                    lvSlot = i;
                    break;
                }
            }
        }
        return lvSlot;
    }

    /* 玩家擁有的展示櫃總數
     */
    int playerCurrentOwnSlot() {
        int slot = GameData.CurrentPlayerData.ownProductCreatorSlot;

        return slot;
    }

    /* 目前場景擁有的主題商品數量
     */
    private int currentSceneUsedSlot() {
        int amount = Store.GetNumActiveProductCreators();
        return amount;
    }

    /* page will be changed into next, need check have previous and next page exist
     */
    void checkPage() {
        //next page
        if (currentPage == currentCategoryOwnPage - 1) {
            // On the last page the next button hides; with a single page the previous button below
            // hides too.
            nextPageBtn.SetActiveRecursively(false);
        } else {
            nextPageBtn.SetActiveRecursively(true);
        }

        //previous page
        if (currentPage > 0) {
            prevPageBtn.SetActiveRecursively(true);
        } else {
            prevPageBtn.SetActiveRecursively(false);
        }
    }

    public void selectedMarketItem(InventoryItemInfo iif) {
        // Furniture and host tables both go to InventorySystem selection, currency exchange passes
        // the recorded payPrice, and area expansion goes to MarketSystem.
        if (iif.inventoryItemType == InventoryItemType.FurnitureItem || iif.inventoryItemType == InventoryItemType.HostTable) {
            InventorySystem.SelectedMarketItem(iif.categoryIndex, iif.itemIndex);
        } else if (iif.inventoryItemType == InventoryItemType.ExchangeCurrency) {
            GameController.ConvertCoins(iif.payPrice);
        } else if (iif.inventoryItemType == InventoryItemType.ExpandArea) {
            MarketSystem.ConfirmExpandArea(iif.categoryIndex, iif.itemIndex);
        }
     }

    public void clickedInventoryBtn(InventoryBtnType ibt) {
        switch (ibt) {
            case InventoryBtnType.Close:
                // Each button plays its sound before acting.
                AudioController.PlayOneShot((int)AudioConfig.SoundEffects.Input_press);
                AudioController.PlayOneShot((int)AudioConfig.SoundEffects.Interface_books_close);
                closeInventoryScreen();
                break;
            case InventoryBtnType.NextPage:
                AudioController.PlayOneShot((int)AudioConfig.SoundEffects.Interface_page);
                turnNextPage();
                break;
            case InventoryBtnType.PreviousPage:
                AudioController.PlayOneShot((int)AudioConfig.SoundEffects.Interface_page);
                turnPrevPage();
                break;
        }
    }

    public void closeInventoryScreen() {
        InventorySystem.CloseMarketInventory();
        // Closing also frees resource assets through the same helper used on page turns.
        OptimizationUtils.UnloadResourceAssets(260f);
    }
}
