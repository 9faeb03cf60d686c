/*
 * A scene product that implements TablePlaceable by exposing its transform and destroying its
 * GameObject on request. init stores the product's life-cycle category and item indices as
 * strings, hidden in the Inspector.
 */
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Product.
/// Normal Product controller,  
/// </summary>
public class Product : MonoBehaviour, TablePlaceable
{

	public ProductData productData;
	
	[HideInInspector]
	public string productLifeCycleCategoryIndex;
	
	[HideInInspector]
	public string productLifeCycleItemIndex;
	
	public void init(string lifeCycleCategoryIndex, string lifeCycleItemIndex) {

		productLifeCycleCategoryIndex = lifeCycleCategoryIndex;
		
		productLifeCycleItemIndex = lifeCycleItemIndex;
		
	}
		
	public Transform getTransform() {
		
		return transform;
		
	}
	
	public void destroy() {
		
		Destroy(gameObject);
				
	}

		
}
