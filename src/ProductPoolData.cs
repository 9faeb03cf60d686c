/*
 * Plain record of a saved pool: pool and life-cycle ids, quantity and grid cell.
 */
using UnityEngine;

public class ProductPoolData
{
	public string poolCategoryIndex;
	public string poolItemIndex;
	public string lifeCycleCategoryIndex;
	public string lifeCycleItemIndex;
	public int quantity;
	public int row;
	public int col;
}
