/*
 * Shows one star row of the shop info page for each challenge category. A category's renderer gets
 * its texture when currentInfoIndex is at or below that category's level; otherwise it gets
 * t_Empty. For example, index 3 with Product level 2 shows empty, while Env level 4 shows t_Env.
 */
using UnityEngine;

public class ShopCategoryStarInfo : MonoBehaviour {
	
	public Renderer ren_Product;
	public Renderer ren_Env;
	public Renderer ren_Staff;
	
	public int currentInfoIndex;
	
	public Texture t_Empty;
	public Texture t_Product;
	public Texture t_Env;
	public Texture t_Staff;
	
	
	public void updateInfo()
	{
		ren_Product.material.mainTexture = currentInfoIndex <= ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Product) ? t_Product : t_Empty;
		ren_Env.material.mainTexture = currentInfoIndex <= ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Env) ? t_Env : t_Empty;
		ren_Staff.material.mainTexture = currentInfoIndex <= ChallengeSystemController.sharedInstance.getLevel(ChallengeCategory.Staff) ? t_Staff : t_Empty;
	}
	
}
