/*
 * Stores the life-cycle item ids for a pool and hands them to its product when it starts.
 */
using UnityEngine;

public class ProductPool : MonoBehaviour
{
	[HideInInspector]public string lifeCycleCategoryIndex;
	[HideInInspector]public string lifeCycleItemIndex;
	
	public Product product;
	public int quantity;
	
	private void Start()
	{
		// init must run before this Start for the product to receive the ids.
		product.init( lifeCycleCategoryIndex,  lifeCycleItemIndex);
	}
	
	public void init(string lifeCycleCategoryIndex, string lifeCycleItemIndex)
	{
		this.lifeCycleCategoryIndex = lifeCycleCategoryIndex;
		this.lifeCycleItemIndex = lifeCycleItemIndex;
	}
}
