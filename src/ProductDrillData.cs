/*
 * Holds an experience value for one product, keyed by category and item index.
 */
using UnityEngine;

public class ProductDrillData
{
    public string categoryIndex;
    public string itemIndex;
    public int exp;
}
