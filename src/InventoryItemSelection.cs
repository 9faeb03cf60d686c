using UnityEngine;
/// <summary>
/// Decides what selectedMarketItem does: place furniture or a host table, convert coins, or expand
/// the area.
/// </summary>
public enum InventoryItemType {
    FurnitureItem,
    ExchangeCurrency,
    HostTable,
    ExpandArea
}

/* item info
 */
public class InventoryItemInfo {
    public string categoryIndex;
    /// <summary>
    /// item index ="00000001";
    /// </summary>
    public string itemIndex;
    public InventoryItemType inventoryItemType;
    public int payPrice;
}

/* item model info, refer from MarketItemData
 * implement buyprice and premiumBuyPrice
 * because this logic has implement into GameData file, and we
 * need show the messages, so this class will offer the relative
 * functions
 */
public class InventoryItemSelectionInfo : MonoBehaviour {

    public InventoryItemInfo inventoryItemInfo;

    public GameObject coinIcon;
    public GameObject premiumCoinIcon;

    public GameObject storeIcon;

    public TextMesh itemname;
    public TextMesh itemPrice;
    public TextMesh numOfStored;
    public TextMesh unlockLvText;
    public Renderer ItemIcon;
    public GameObject lockLvBg;


    public void displayGameCoins(bool isOn) {
        if (isOn) {
            coinIcon.SetActiveRecursively(true);
            premiumCoinIcon.SetActiveRecursively(false);
        } else {
            coinIcon.SetActiveRecursively(false);
            premiumCoinIcon.SetActiveRecursively(true);
        }
    }

    /* 當需要展示道具不能出現數量相關資訊的時候，啟動這個Method
     */
    public void showCustomePriceInfo(string customMsg) {
        coinIcon.SetActiveRecursively(false);
        premiumCoinIcon.SetActiveRecursively(false);
        itemPrice.text = customMsg;
    }

    public void displayStore(bool isDisplay) {
        displayStore(isDisplay,0);
    }

    /// <summary>
    /// The count is shown only when isDisplay is true; otherwise the old text stays but is hidden.
    /// </summary>
    public void displayStore(bool isDisplay, int numOfStore) {
        if (isDisplay) {
            storeIcon.SetActiveRecursively(true);
            numOfStored.text = numOfStore.ToString();
        } else {
            storeIcon.SetActiveRecursively(false);
        }
    }

    public void marketSelectionLock(bool isOn) {
        lockLvBg.SetActiveRecursively(isOn);
    }
}
