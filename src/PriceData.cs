/*
 * Pairs a product name with a count of premium coins.
 */
using UnityEngine;

public class PriceData {
	public string productName;
	public int numOfPremiumCoins;
}
