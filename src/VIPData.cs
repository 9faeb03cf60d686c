/*
 * Per-VIP settings loaded from XML; the multipliers default to 1, and display text is looked up by
 * vipName in the VIP language table.
 */
using UnityEngine;

public class VIPData {
	public string assetPath;
	public int unlockedLevel;
	public int productBuyTips;
	public int expReward;
	public string vipName;
	public string description;
	public string thumbnailPath;

	public float customerGenerationFreqMultiplier = 1;
	public float customerUseProductTimeMutliplier = 1;
	public float productPoolQuantityMultiplier = 1;

	public string localizedName
	{
		get { return Language.Get(vipName, "VIP"); }
	}

	public string localizedDesc
	{
		get { return Language.Get("DESC_"+vipName, "VIP"); }
	}
}
