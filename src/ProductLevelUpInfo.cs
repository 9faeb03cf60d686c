/*
 * Data for a product level: experience needed for the next level and the gifts awarded.
 */
using UnityEngine;

public class ProductLevelUpInfo {
	public int ToNextLvExp;
	public GiftInfo[] productLevelUpGift;
}
