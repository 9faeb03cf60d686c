/// <summary>
/// Plain record linking a life-cycle product's category and item indices to a pool's category and
/// item indices.
/// </summary>
public class ProductLifeCycleToPoolMapData
{
	public string lifeCycleCategoryIndex;
	public string lifeCycleItemIndex;
	public string poolCategoryIndex;
	public string poolItemIndex;
}
