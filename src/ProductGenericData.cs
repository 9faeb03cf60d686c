using UnityEngine;

/// <summary>
/// This class stores the generic data of a product.
/// Generic data will notbe persisted in player's device
/// Generic data includes
/// fooding fee, preparation time, counter-time before voided, so on and so on
/// </summary>
public class ProductGenericData
{
    public string categoryIndex;
    public string itemIndex;
    public int numPlatesPerPreparation;
    public int preparationTime;
    public int voidTime;
    public int productionFee;
    public int expGained;
    public int coinsEarnedPerDish;
    public int unlockedLevel;
    /// <summary>
    /// Level thresholds and gifts; ProductLevelUpDialog pays the gifts of the entry whose
    /// ToNextLvExp equals the current drill value.
    /// </summary>
    public ProductLevelUpInfo[] productLevelUpInfo;
}
