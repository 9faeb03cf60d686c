/*
 * Fills a level-up dialog for one product and pays out its level-up gifts as it does so. It loads
 * the name and thumbnail from the item's generic data and lights rating stars from the level
 * ProductSystem computes. It then pays every gift of each level-up entry whose ToNextLvExp equals
 * the product's current drill value, showing each paid amount.
 */
using UnityEngine;

public class ProductLevelUpDialog : MonoBehaviour
{
	public TextMesh productNameText;
	public TextMesh giftCoinsText;
	public TextMesh giftExpText;
	public TextMesh giftPCoinsText;
	public Renderer productIcon;
	public Renderer[] productLvRating;
	public Material ratingOnMat;
	public Material ratingOffMat;
	public GameObject expIcon;
	public GameObject coinsIcon;
    public GameObject pcoinsIcon;
    
	public void initProductLevel(string categoryIndex, string itemIndex)
	{
		ItemGenericData igd = GameData.GetItemGenericData(categoryIndex, itemIndex);
		//------------------------------------------------
		// Assign product names
		//------------------------------------------------
		productNameText.text = LocalizedTextUtils.WordWrap(igd.getLocalizedName("Product"), 16);

		productIcon.material.mainTexture = Resources.Load(igd.thumbnailPath) as Texture2D;
		
		float currentExp = 0f;
		// Stays -1 if the call below does not set it, which leaves every star off. A level of 0
		// lights only the first star, because the test is i <= currentLevel.
		int currentLevel = -1;
		//fullup rating star
		ProductGenericData pgd = ProductSystem.ProductGenericDataMaps[GameData.GetFullItemID(categoryIndex, itemIndex)];
		ProductSystem.checkProductCurrentExpPercentage(pgd, ref currentExp, ref currentLevel);
		for (int i = 0; i < productLvRating.Length; i++)
		{
			Renderer r = productLvRating[i].renderer;
			if (i <= currentLevel)
			{
				r.material = ratingOnMat;
			}
			else
			{
				r.material = ratingOffMat;
			}			
		}
		
		//------------------------------------------------
		// Level up and gift calculating section
		//------------------------------------------------
		bool isGiveCoins = false;
		bool isGivePCoins = false;
		bool isGiveExp = false;
		
		for (int i = 0; i < pgd.productLevelUpInfo.Length; i++)
		{
			// Matching uses exact equality, so a value between thresholds pays nothing. Gifts are
			// granted here, so calling this again for the same value pays again. When several
			// gifts share a type, the text shows the last one.
			if (ProductSystem.GetCurrentProductDrillData(categoryIndex, itemIndex) == pgd.productLevelUpInfo[i].ToNextLvExp)
			{
				for (int j = 0; j < pgd.productLevelUpInfo[i].productLevelUpGift.Length; j++)
				{
					GiftInfo gift = pgd.productLevelUpInfo[i].productLevelUpGift[j];
					if (gift.giftType == GiftType.Coins)
					{
						isGiveCoins = true;
						GameController.AddCoins(CurrencyType.BasicCoin ,gift.valueOfGift);
						giftCoinsText.text = "+" + gift.valueOfGift.ToString();
					}
					else if (gift.giftType == GiftType.DirectScore)
					{
						isGiveExp = true;
						GameController.GainExp(gift.valueOfGift);
						giftExpText.text = "+" + gift.valueOfGift.ToString();
					}
					else if (gift.giftType == GiftType.PremiumCoins)
					{
						isGivePCoins = true;
						GameController.AddCoins(CurrencyType.PremiumCoin ,gift.valueOfGift);
						giftPCoinsText.text = "+" + gift.valueOfGift.ToString();
					}
				}
			}
		}
		// Only the icons of the gift types paid are shown.
		coinsIcon.SetActiveRecursively(isGiveCoins);
        pcoinsIcon.SetActiveRecursively(isGivePCoins);
		expIcon.SetActiveRecursively(isGiveExp);
	}
}
